public class S_SinInNobleNotify
{
    public bool request;
    public bool isNoble;
    public bool needNobleReward;
    public bool isDiscount;
    public bool isNewQuest;
    public bool isNewNotice;
    public bool isNeed;
}
