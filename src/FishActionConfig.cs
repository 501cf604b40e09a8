using UnityEngine;

/// <summary>
/// 一条鱼的游动数据，由服务端的 S_Fish 生成
/// </summary>
public class FishActionConfig
{
    public int ID;
    public int ClientFishType;
    public int TraceID;
    /// <summary>
    /// 出生时间（服务器时间，毫秒）
    /// </summary>
    public long BeginTime;
    /// <summary>
    /// 延后出发的时间（毫秒），冰冻时会加长
    /// </summary>
    public long Delay;
    /// <summary>
    /// 每秒走过的轨迹点数
    /// </summary>
    public float MoveSpeed;
    /// <summary>
    /// 出发后在 StartDuration 到 EndDuration（毫秒）之间停住
    /// </summary>
    public long StartDuration;
    public long EndDuration;
    public Vector2 Offset;
    public bool IsOneNet;
    public bool IsFingerGuessFish;
    public bool HasBeenSpwan;
}
