/// <summary>
/// Two plain payment descriptions, each with a trade id, pay type and float amount, differing in
/// the goods counts they carry.
/// </summary>
public class S_BorkenSafePayInfo
{
    public int tradeId;
    public float payAmount;
    public int goodAmount;
    public int payType;
}

public class S_DiscountPayInfo
{
    public int tradeId;
    public int payType;
    public float payAmount;
    public int jewelAmount;
    public int goldAmount;
}
