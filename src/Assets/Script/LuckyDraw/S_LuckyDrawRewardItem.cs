public class S_LuckyDrawRewardItem
{
    /// <summary>
    /// 0 钻石或金币（id 0 钻石，id 1 金币），1 道具
    /// </summary>
    public int type;
    public int id;
    public int count;
}
