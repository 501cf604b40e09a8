/*
 * Two plain data holders: page state with a list of dice outcomes, money and win score, and a
 * balance with dice array, face and reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_WaterSlotDicePageInfo
{
    public List<int> diceOutCome;
    public long money;
    public long winScore;
}

public class S_WaterSlotBalanceInfo
{
    public long money;
    public long rewardMulti;
    public List<int> diceArray;
    public int diceFace;
    public long rewardScore;
}
