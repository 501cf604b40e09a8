public class S_QuickStartInfo
{
    public bool error;
    public int code;
    public string nickname;
    public string password;
    public string token;
    public int uid;
    public string host;
    public string port;
    public bool isOpen;
}
