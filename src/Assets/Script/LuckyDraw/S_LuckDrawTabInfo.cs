using System.Collections.Generic;

public class S_LuckDrawTabInfo
{
    public long minGold;
    public long maxGold;
    public int minCount;
    public List<S_LuckyDrawRewardItem> rewardInfo;
}
