using PathologicalGames;
using UnityEngine;

/// <summary>
/// 渔网工厂：预制体 Net_{n}，n 为炮的种类或特殊子弹的预制体类型（见 Bullet.CreateNet）
/// </summary>
public class NetFactory : MonoBehaviour
{
    public static NetFactory Instance;

    public SpawnPool NetPool;

    void Awake()
    {
        Instance = this;
    }

    public Transform Spwan(int type)
    {
        return NetPool.Spawn("Net_" + type);
    }

    public void DeSpwan(Transform trans)
    {
        if (NetPool.Spwaned.Contains(trans))
        {
            NetPool.Despawn(trans);
        }
    }
}
