/// <summary>
/// 邮件
/// </summary>
public class S_MailItem : System.IComparable
{
    public bool IsSelected { get; set; }
    public string id;
    public string title;
    public string dispatcher;
    public string content;
    /// <summary>
    /// 0 未读，1 已读，2 已领取附件
    /// </summary>
    public int status;
    public long time;
    public long clearTime;
    public DropInfo attachment;

    /// <summary>
    /// 未读的在前，同状态的新邮件在前
    /// </summary>
    public int CompareTo(object obj)
    {
        var item = obj as S_MailItem;

        if (item == null) return 0;

        bool unRead = status == (int)MailStateEnum.UnRead;
        bool itemUnRead = item.status == (int)MailStateEnum.UnRead;
        if (unRead != itemUnRead)
        {
            return unRead ? -1 : 1;
        }
        return item.time.CompareTo(time);
    }
}
