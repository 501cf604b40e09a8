using PathologicalGames;
using UnityEngine;

public class WaterSlotFactory : MonoBehaviour, IFactory
{
    /// <summary>
    /// 9 条中奖线，lineId 从 1 开始
    /// </summary>
    public enum PrefabTypeEnum
    {
        Line1, Line2, Line3, Line4, Line5, Line6, Line7, Line8, Line9
    }
    public static WaterSlotFactory Insance;

    public SpawnPool LinePool;

    void Awake()
    {
        Insance = this;
    }

    public Transform SpwanLine(int lineId)
    {
        return Spwan((int)PrefabTypeEnum.Line1 + lineId - 1);
    }

    public Transform Spwan(int type)
    {
        var t = LinePool.Spawn(((PrefabTypeEnum)type).ToString());
        t.localScale = Vector3.one;
        return t;
    }

    public void DeSpwan(Transform instance)
    {
        LinePool.Despawn(instance);
    }
}
