using System.Collections.Generic;

public class S_UnlockEnergyInfo
{
    public int cannonMulti;
    public List<S_ForgingMaterial> needItem;
    public int stone;
    public int needJewel;
}
