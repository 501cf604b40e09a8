/*
 * Plain data holders for sign-in. The page info nests lists of daily and weekly reward entries.
 * The sign-in result reports its reward as a DropInfo, along with money, jewel and the reward and
 * date counters.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_SignInDayReardInfo
{
    public int id;
    public int day;
    public int type;
    public int itemId;
    public int itemCount;
}

public class S_SignInWeeklyRewardItem
{
    public int id;
    public int day;
    public DropInfo reward;
}

public class S_SignInPageInfo
{
    public int weekDate;
    public bool isSigned;
    public int rewardCount;
    public int nextRewardCount;
    public int dateCount;
    public float vipMulti;
    public List<S_SignInDayReardInfo> signDayReward;
    public List<S_SignInWeeklyRewardItem> signWeekReward;
}

public class S_SigninNewInfo
{
    public DropInfo rewardInfo;
    public int signDay;
    public int rewardMulti;
    public long money;
    public long jewel;
    public int rewardCount;
    public int nextRewardCount;
    public int dateCount;
}
