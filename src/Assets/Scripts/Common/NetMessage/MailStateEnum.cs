/// <summary>
/// Three mail states, ordinal 0 to 2, with UnRead the default.
/// </summary>
public enum  MailStateEnum
{
    UnRead,
    Read,
    AlreadReceiveAttachment,
}
