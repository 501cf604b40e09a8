public class S_ExchangeConfigItem
{
    /// <summary>
    /// 兑换项ID
    /// </summary>
    public int id;
    public string name;
    /// <summary>
    /// 0 钻石或金币（Id 0 钻石），1 道具，2 话费
    /// </summary>
    public int type;
    /// <summary>
    /// 兑换得到的物品ID
    /// </summary>
    public int Id;
    public int count;
    /// <summary>
    /// 需要的奖券
    /// </summary>
    public int need;
}
