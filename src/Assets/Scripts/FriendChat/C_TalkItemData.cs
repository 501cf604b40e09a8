/// <summary>
/// 聊天记录的一条在列表中的显示数据
/// </summary>
public class C_TalkItemData
{
    public C_TalkItemData(S_ChatHistory history)
    {
        IsSelf = history.source == Global.Instance.UID;
        ContentText = history.msg;
    }

    public bool IsSelf { get; private set; }

    public string ContentText { get; private set; }

    public string Avatar { get; set; }

    public float Width { get; set; }

    public float Height { get; set; }
}
