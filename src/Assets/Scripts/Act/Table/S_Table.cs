using System.Collections.Generic;

public class S_Table
{
    public string id;
    public int scene;
    public List<S_Role> role;
    public List<S_Fish> fishes;
    public long serverTime;
    public long unFrozen;
    public int timer;
}
