using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 鱼的种类配置（Config/Fish.json）
/// </summary>
public class FishConfig
{
    public int Type;
    public string Name;
    /// <summary>
    /// 鱼的倍数
    /// </summary>
    public int Price;
    public Vector2 FishSize;
    /// <summary>
    /// 临死的台词：1-5 对应 SoundTypeEnum.L1-L5
    /// </summary>
    public List<int> LastWords;
    /// <summary>
    /// 爆炸特效 Explosion_{FXWay}，0 为没有
    /// </summary>
    public int FXWay;
    /// <summary>
    /// 0 淡出，1 挣扎，2 奖励鱼的死法
    /// </summary>
    public int DyingWay;
}
