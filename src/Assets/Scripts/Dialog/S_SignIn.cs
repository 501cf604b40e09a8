public class S_SignIn
{
    public int rewardCount;
    public long reward;
    public float vipMulti;
    public long money;
}
