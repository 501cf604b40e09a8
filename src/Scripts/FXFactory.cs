using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 特效工厂：预制体按特效名命名（FXTypeEnum 的名字，爆炸为 Explosion_{n}）。
/// 放完就结束的特效（点击水泡、爆炸、炸弹瞄准、换炮、Boss 来临、大奖“掉爆了”、抽奖）由工厂到时回收。
/// </summary>
public class FXFactory : MonoBehaviour
{
    public enum FXTypeEnum
    {
        Bankruptcy,
        Bomb,
        BombAim,
        BossComming,
        BossCommingText,
        BounsFishDie,
        Bubble,
        Chat,
        ChatContent,
        Diaobaole,
        FX_Switch,
        FrozenText,
        GoldFinger,
        GoldFingerMulti,
        GroupFishComming,
        GuaidArrow,
        LockGuaid,
        MessageText,
        OneNet,
        SurroundAnimation,
        luckyDraw_FX2,
    }

    const float OneShotLifeTime = 3.0f;

    static readonly List<FXTypeEnum> OneShotFXs = new List<FXTypeEnum>
    {
        FXTypeEnum.Bubble,
        FXTypeEnum.BombAim,
        FXTypeEnum.FX_Switch,
        FXTypeEnum.BossComming,
        FXTypeEnum.BossCommingText,
        FXTypeEnum.Diaobaole,
        FXTypeEnum.luckyDraw_FX2,
    };

    public static FXFactory Instance;

    public SpawnPool FXPool;

    void Awake()
    {
        Instance = this;
    }

    public Transform Spwan(FXTypeEnum type)
    {
        Transform trans = FXPool.Spawn(type.ToString());
        if (OneShotFXs.Contains(type))
        {
            DeSpwanLater(trans);
        }
        return trans;
    }

    public Transform Spwan(FXTypeEnum type, Vector3 position)
    {
        Transform trans = Spwan(type);
        trans.position = position;
        return trans;
    }

    public Transform Spwan(string name, Vector3 position)
    {
        Transform trans = FXPool.Spawn(name);
        trans.position = position;
        DeSpwanLater(trans);
        return trans;
    }

    public void DeSpwan(Transform trans)
    {
        if (FXPool.Spwaned.Contains(trans))
        {
            FXPool.Despawn(trans);
        }
    }

    void DeSpwanLater(Transform trans)
    {
        LeanTween.delayedCall(trans.gameObject, OneShotLifeTime, () =>
        {
            DeSpwan(trans);
        });
    }
}
