public class S_TradeItem
{
    public int id;
    /// <summary>
    /// 1 金币，其他 钻石
    /// </summary>
    public int type;
    public int count;
    public float pay;
    public int first;
    public int free;
}
