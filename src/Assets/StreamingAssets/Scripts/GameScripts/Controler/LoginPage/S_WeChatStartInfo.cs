public class S_WeChatStartInfo
{
    public string nickname;
    public string password;
}
