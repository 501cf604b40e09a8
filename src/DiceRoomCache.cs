/*
 * Dice room snapshot: bet totals, coin per type, player count, round timer, status and maximum
 * bet.
 */
using System.Collections.Generic;

public class S_DiceMulti
{
    public int type;
    public long coin;
}

public class S_DiceRoomCache
{
    public int userMulti;//玩家压分数
    public int multiCount;//所有玩家压分数
    public List<S_DiceMulti> diceMulti;
    public int diceCoin;
    public int userCount;//玩家人数
    public int timer;//局时间
    public string gameStatus;//当前状态
    public long maxMulti; //获取全局最大下注
}
