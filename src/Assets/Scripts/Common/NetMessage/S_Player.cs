public class S_Player
{
    public int uid;
    public string nickname;
    public string avatar;
    public long money;
    public long jewel;
    public int level;
    public int curr_exp;
    public int next_exp;
    public int vip_level;
    public int cannon;
    public long energy;
    public bool authPhone;
    public bool firstPay;
    public bool isAutoFire;
    public int miniMask;
}
