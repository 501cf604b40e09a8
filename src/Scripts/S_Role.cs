public class S_Role
{
    public int chairId;
    public int uid;
    public string nickName;
    public string avatar;
    public int level;
    public int vip;
    public long gold;
    public long jewel;
    public long score;
    public long bulletCount;
    public int cannonType;
    public int energyCannon;
    public int hitExp;
}
