using System.Collections.Generic;

public class S_ForgingResult
{
    public bool Success;
    public long money;
    public long jewel;
    public int energy;
    public List<S_BagItem> bag;
}
