using System.Collections.Generic;

public class S_VIPConfigs
{
    public int vipLevel;
    public int currVipExp;
    public int nextVipExp;
    public int needExp;
    public List<S_VIPConfigItem> vipConfig;
}
