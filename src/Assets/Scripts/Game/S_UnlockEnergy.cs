public class S_UnlockEnergy
{
    public int chairId;
    public int energy;
    public long money;
    public long jewel;
    public long reward;
}
