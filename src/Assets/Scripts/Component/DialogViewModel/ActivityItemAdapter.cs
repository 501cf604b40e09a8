/// <summary>
/// 活动和公告在列表中的显示数据
/// </summary>
public class ActivityItemAdapter
{
    public ActivityItemAdapter(S_ActivityItem item)
    {
        ID = item.id;
        Title = item.title;
        Content = item.content;
        Jump = item.jump;
        Flags = item.flags;
        IsActivity = true;
    }

    public ActivityItemAdapter(S_Notice notice)
    {
        Title = notice.title;
        Content = notice.content;
        IsActivity = false;
    }

    public bool IsSelected { get; set; }

    public int? ID { get; private set; }

    public string Title { get; private set; }

    public string Content { get; private set; }

    /// <summary>
    /// 公告没有前往按钮
    /// </summary>
    public int? Jump { get; private set; }

    public int Flags { get; private set; }

    public bool IsActivity { get; private set; }
}
