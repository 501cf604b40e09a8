public class S_Frozen
{
    public int chairId;
    public long FrozenTime;
    public long endTime;
    public long jewel;
}
