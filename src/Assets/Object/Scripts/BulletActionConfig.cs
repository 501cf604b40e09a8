/// <summary>
/// 一颗子弹的飞行数据
/// </summary>
public class BulletActionConfig
{
    /// <summary>
    /// 服务端的子弹ID，未确认的本地子弹为0
    /// </summary>
    public ulong ID;
    /// <summary>
    /// 客户端生成的子弹ID
    /// </summary>
    public ulong ClientBulletID;
    /// <summary>
    /// 本地先发出、服务端还未确认的子弹
    /// </summary>
    public bool IsClientBullet;
    public int ChairID;
    public int CannonType;
    public int CannonEnergy;
    public float Angle;
    public Point BeginPosition;
    public int TargetID;
    public long CreateTime;
    /// <summary>
    /// 1 金币加成子弹，2 钻石加成子弹
    /// </summary>
    public int BuffBulletType;
    public bool IsCrazy;

    public BulletActionConfig(S_Bullet bullet, bool isClientBullet)
    {
        ID = bullet.Id;
        ClientBulletID = bullet.bulletId;
        IsClientBullet = isClientBullet;
        ChairID = bullet.chairId;
        CannonType = bullet.cannonType;
        CannonEnergy = bullet.energyCannon;
        Angle = bullet.rotation;
        BeginPosition = bullet.position;
        TargetID = bullet.targetId;
        CreateTime = bullet.createTime;
        BuffBulletType = bullet.hitRewardType;
        IsCrazy = bullet.type == ConfigManager.GameConfig.CrazyBulletType;
    }
}
