public class S_BagItem
{
    public int id;
    public int count;
    public string name;
    public string des;
    public int gold;
    public int jewel;
    public int typeMask;
    public int vipLevel;
}
