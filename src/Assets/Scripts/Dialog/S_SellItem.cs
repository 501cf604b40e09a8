using System.Collections.Generic;

public class S_SellItem
{
    public long money;
    public long modify;
    public List<S_BagItem> bag;
}
