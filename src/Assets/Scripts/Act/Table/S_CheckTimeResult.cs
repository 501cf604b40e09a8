public class S_CheckTimeResult
{
    public long serverTime;
}
