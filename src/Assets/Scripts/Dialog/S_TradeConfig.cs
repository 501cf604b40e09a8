using System.Collections.Generic;

public class S_TradeConfig
{
    public List<S_TradeItem> tradeList;
    public string tradeStoreText;
    public int vipLevel;
    public int currVipExp;
    public int nextVipExp;
    public int needExp;
}
