public class S_CatchFishItem
{
    public int id;
    public int chairId;
    public ulong bulletID;
    public int hitType;
    public int fishPrice;
    public bool isdrop;
    public DropInfo dropInfo;
    public bool isPSR;
    public int hitExp;
    public int hitExpTotal;
    public long hitReward;
}
