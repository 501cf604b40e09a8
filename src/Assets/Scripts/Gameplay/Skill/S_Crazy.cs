public class S_Crazy
{
    public int chairId;
    public long CrazyTime;
    public long endTime;
    public long jewel;
}
