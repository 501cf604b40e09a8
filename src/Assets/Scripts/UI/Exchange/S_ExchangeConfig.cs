using System.Collections.Generic;

public class S_ExchangeConfig
{
    public int ticketCount;
    public List<S_ExchangeConfigItem> exchange;
}
