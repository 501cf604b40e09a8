/*
 * Plain data holders: page counters, a result that repeats those counters and adds cardId and
 * name, and a balance entry with totals, card and money.
 */
using UnityEngine;

public class S_FruiteMachinePageInfo
{
    public int psrGold;
    public int psrAward;
    public int waitTimer;
    public int psrCounter;
}

public class S_FruiteMachineResultInfo
{
    public int cardId;
    public string name;
    public int psrGold;
    public int psrAward;
    public int waitTimer;
    public int psrCounter;
}

public class S_FruiteMachineBalanceInfo
{
    public int uid;
    public int total;
    public int score;
    public int cardId;
    public string name;
    public long money;
}
