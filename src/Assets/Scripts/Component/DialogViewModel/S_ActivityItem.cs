public class S_ActivityItem
{
    public int id;
    public string title;
    public string content;
    /// <summary>
    /// 前往按钮的去处，0 不显示
    /// </summary>
    public int jump;
    /// <summary>
    /// 0 无，1 惊喜，2 抢购，3 推荐
    /// </summary>
    public int flags;
}
