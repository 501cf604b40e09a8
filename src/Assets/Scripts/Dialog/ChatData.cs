public class ChatData
{
    public string NickName { get; set; }
    public string Message { get; set; }
}
