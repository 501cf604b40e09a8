/*
 * Plain data holders for a water slot round: wager, money and a result with winning lines, cards,
 * multiplier, coin and an all-in flag.
 */
using System.Collections.Generic;

public class WaterSlotLine
{
    public int lineId;
    public List<int> indexArray;
}

public class WaterSlotResult
{
    public List<WaterSlotLine> lines;
    public List<int> cards;
    public int multi;
    public int coin;
    public bool allIn;
}

public class WaterSlotGameData
{
    public long wager;
    public long money;
    public WaterSlotResult result;
}
