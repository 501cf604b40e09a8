/*
 * Settlement data for one dice player, with a list of reward items.
 */
using System.Collections.Generic;

public class S_DiceRewardItem
{
    public int type;
    public int multi;
    public long coin;
    public long reward;
}

public class S_DiceBalancePlayer
{
    public int uid;
    public long total;
    public long money;
    public List<S_DiceRewardItem> rewardArray;
}
