public class S_Summon
{
    public int chairId;
    public long SummonTime;
    public int fishType;
    public int fishPathId;
    public float speedMulti;
    public long fishCreateTime;
    public long jewel;
}
