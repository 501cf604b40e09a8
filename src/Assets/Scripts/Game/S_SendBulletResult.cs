public class S_SendBulletResult
{
    public bool error;
    public int code;
    public int chairId;
    public ulong bulletId;
}
