using System.Collections.Generic;

public class S_ExchangeResult
{
    public long money;
    public long jewel;
    public List<S_BagItem> bag;
    public int itemCount;
}
