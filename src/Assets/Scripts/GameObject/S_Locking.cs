public class S_Locking
{
    public int chairId;
    public long LockTime;
    public long endTime;
    public long jewel;
}
