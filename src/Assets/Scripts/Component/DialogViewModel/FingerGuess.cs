/// <summary>
/// Three plain data holders: page state, a result that repeats the page fields and adds PSRResult
/// and winLostStatus, and a balance entry with uid, total and money.
/// </summary>
public class S_FingerGuessPageInfo
{
    public int psrGold;
    public int psrAward;
    public int waitTimer;
    public int psrCounter;
    public int nextAward;
}

public class S_FingerGuessResult
{
    public int PSRResult;
    public int psrGold;
    public int psrAward;
    public int waitTimer;
    public int winLostStatus;
    public int psrCounter;
    public int nextAward;
}

public class S_FingerGuessBalanceInfo
{
    public int uid;
    public int AwardTotal;
    public long money;
}
