/*
 * Data shapes for a dice round's result: the dice values, each face's type and multiplier, and
 * per-player totals.
 */
using System.Collections.Generic;

public class S_DiceFace
{
    public int type;
    public int multi;
}

public class S_DiceBalanceGlobal
{
    public int uid;
    public long total;
    public string nickname;
}

public class S_DiceGameBalance
{
    public long timer;
    public List<int> dice;
    public List<S_DiceFace> face;
    public List<S_DiceBalanceGlobal> @global;
}
