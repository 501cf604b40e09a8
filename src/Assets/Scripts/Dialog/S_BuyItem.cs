using System.Collections.Generic;

public class S_BuyItem
{
    public long jewel;
    public List<S_BagItem> bag;
}
