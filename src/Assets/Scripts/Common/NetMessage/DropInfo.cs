using System.Collections.Generic;

public class DropInfo
{
    public List<DropItem> items;
    public long gold;
    public int jewel;
}
