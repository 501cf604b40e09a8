/*
 * One dice result: an id with its list of dice values.
 */
using System.Collections.Generic;

public class S_DiceOutComeItem
{
    public int id;
    public List<int> dice;
}
