public class S_Bullet
{
    public ulong Id;
    public ulong bulletId;
    public int chairId;
    public int cannonType;
    public int energyCannon;
    public Point position;
    public float rotation;
    public int targetId;
    public int type;
    public long createTime;
    public int hitRewardType;
}
