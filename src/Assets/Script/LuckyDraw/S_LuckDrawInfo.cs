using System.Collections.Generic;

public class S_LuckDrawInfo
{
    public long pool;
    public int count;
    public List<S_LuckDrawTabInfo> list;
}
