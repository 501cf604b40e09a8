public class S_VersionCheck
{
    public bool error;
    /// <summary>
    /// 1 维护中，显示 comment
    /// </summary>
    public int status;
    public string comment;
    /// <summary>
    /// 必须更新
    /// </summary>
    public bool change;
    public string url;
    public bool isOpen;
    public bool payFlag;
    public int miniVip;
    public long miniMoney;
    public int appMask;
    public int miniMask;
    public bool loginAuth;
}
