using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 子弹工厂：预制体 Bullet_{n}，n 与渔网相同（炮的种类，狂暴/加成子弹用配置里的预制体类型）。
/// 本地先发出的子弹以客户端ID登记，服务端确认后（ResetID）改用服务端ID。
/// </summary>
public class BulletFactory : MonoBehaviour
{
    public static BulletFactory Instance;

    public SpawnPool BulletSpawnPool;

    public Dictionary<ulong, Bullet> BulletPool = new Dictionary<ulong, Bullet>();

    /// <summary>
    /// 服务端已拒绝、还没上屏的本地子弹
    /// </summary>
    HashSet<ulong> _refusedBulletIDs = new HashSet<ulong>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 服务端还未确认的本地子弹数
    /// </summary>
    public int ClientBulletCount
    {
        get { return BulletPool.Values.Count(bullet => bullet.Config.IsClientBullet); }
    }

    /// <summary>
    /// 自己在飞的子弹数
    /// </summary>
    public int SelfBulletCount
    {
        get
        {
            Cannon me = GameControler.Instance.Me;
            if (me == null)
            {
                return 0;
            }
            return BulletPool.Values.Count(bullet => bullet.Config.ChairID == me.ChairID);
        }
    }

    public Transform Spwan(BulletActionConfig config)
    {
        Transform trans = BulletSpawnPool.Spawn("Bullet_" + GetPrefabType(config));
        Bullet bullet = trans.GetComponent<Bullet>();
        BulletPool[config.IsClientBullet ? config.ClientBulletID : config.ID] = bullet;
        bullet.Config = config;
        if (config.IsClientBullet && _refusedBulletIDs.Remove(config.ClientBulletID))
        {
            bullet.ResetBulletID(0);
        }
        return trans;
    }

    public void DeSpwan(Transform trans)
    {
        Bullet bullet = trans.GetComponent<Bullet>();
        foreach (ulong id in BulletPool.Where(pair => pair.Value == bullet).Select(pair => pair.Key).ToList())
        {
            BulletPool.Remove(id);
        }
        if (BulletSpawnPool.Spwaned.Contains(trans))
        {
            BulletSpawnPool.Despawn(trans);
        }
    }

    public Bullet GetBullet(ulong id)
    {
        Bullet bullet;
        if (BulletPool.TryGetValue(id, out bullet))
        {
            return bullet;
        }
        return null;
    }

    /// <summary>
    /// 服务端确认了本地子弹：换成服务端的ID。ID为0表示服务端拒绝了这颗子弹，仍按客户端ID登记；子弹还没上屏的，上屏时再拒绝。
    /// </summary>
    public void ResetID(ulong clientBulletID, ulong bulletID)
    {
        Bullet bullet = GetBullet(clientBulletID);
        if (bullet == null)
        {
            if (bulletID == 0)
            {
                _refusedBulletIDs.Add(clientBulletID);
            }
            return;
        }
        bullet.ResetBulletID(bulletID);
        if (bulletID != 0)
        {
            BulletPool.Remove(clientBulletID);
            BulletPool[bulletID] = bullet;
        }
    }

    /// <summary>
    /// 弃用这颗子弹（检查子弹的回复）：子弹照飞，打中的鱼不再上报
    /// </summary>
    public void Discarded(ulong clientBulletID)
    {
        Bullet bullet = GetBullet(clientBulletID);
        if (bullet != null)
        {
            bullet.Discarded();
        }
    }

    /// <summary>
    /// 回收所有子弹
    /// </summary>
    public void Dispose()
    {
        foreach (Bullet bullet in BulletPool.Values.ToList())
        {
            DeSpwan(bullet.transform);
        }
    }

    int GetPrefabType(BulletActionConfig config)
    {
        if (config.IsCrazy)
        {
            return ConfigManager.GameConfig.CrazyBulletNetPrefabType;
        }
        if (config.BuffBulletType == 1)
        {
            return ConfigManager.GameConfig.GoldBuffBulletPrefabType;
        }
        if (config.BuffBulletType == 2)
        {
            return ConfigManager.GameConfig.DiamondBuffBulletPrefabType;
        }
        return config.CannonType;
    }
}
