/*
 * Plain data holders for the PVP feature. A tab config item nests a list of S_PVPReward entries
 * and a list of S_PVPTime windows. Each window is built from two S_PVPTimeNode hour-and-minute
 * pairs. The remaining types describe table entry, ranking rows and balance rows, and the balance
 * rows carry a DropInfo reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_PVPReward
{
    public int id;
    public long count;
}

public class S_PVPTime
{
    public S_PVPTimeNode start;
    public S_PVPTimeNode end;
}

public class S_PVPTimeNode
{
    public int hour;
    public int min;
}

public class S_PVPTabConfigItem
{
    public int id;
    public int type;
    public string name;
    public int count;
    public int minMulti;
    public long gold;
    public long bulletCount;
    public long timer;
    public int startMulti;
    public List<S_PVPReward> reward;
    public List<S_PVPTime> openTime;
    public bool canEnter;
    public bool isPvP;
}

public class S_PVPEnterCallBack
{
    public int playerCount;
    public string tableId;
    public int chairId;
    public int tableType;
}

public class S_PVPRankItem
{
    public int uid;
    public int chairId;
    public int score;
    public string nickname;
    public int bullet;
    public int rank;
}

public class S_PVPBalanceItem
{
    public int uid;
    public string nickname;
    public long score;
    public DropInfo reward;
}
