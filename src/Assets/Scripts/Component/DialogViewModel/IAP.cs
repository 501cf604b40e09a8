/// <summary>
/// Plain data holders for purchase replies. S_IAPAuthenResult nests an S_IAPAuthenMsg as its msg.
/// Every result type here carries an error flag and a code beside its own fields. S_IAPAuthenMsg is
/// the exception and has neither.
/// </summary>
public class S_IAPAuthenMsg
{
    public float pay;
    public string orderId;
    public int tradeId;
}

public class S_IAPAuthenResult
{
    public bool error;
    public int code;
    public S_IAPAuthenMsg msg;
}

public class S_WeChatPrepareResult
{
    public bool error;
    public int code;
    public string OrderId;
    public int tradeId;
    public string appid;
    public string partnerid;
    public string prepayid;
    public string noncestr;
    public string timestamp;
    public string sign;
    public string result_code;
    public string package;
}

public class S_AiPayPrepareResult
{
    public bool error;
    public int code;
    public string transid;
    public string orderId;
}

public class S_CheckMoney
{
    public bool error;
    public int code;
    public long money;
    public bool brokenSafe;
}
