/*
 * Spawns and returns pooled UI and effect objects for the bull fight screen, picking one of five
 * SpawnPools by prefab type and looking up each prefab by its enum member's name. DeSpwan returns
 * an object to whichever pool lists it, and the two DisposeAll methods clear the coin and effect
 * pools. Instance is set in Start, so other code can use the static only after Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class BullFightFactory: MonoBehaviour
{
    public static BullFightFactory Instance;
    public enum PrefabTypeEnum
    {
        BullFightCoin,
        MessageText,
        WinPopupNum,
        LosePopupNum,
        hundred_0,
        hundred_1,
        hundred_2,
        hundred_3,
        hundred_4,
        BankerQueue,
        NoSeatPlayer,
        Trend,
        BullFightChat,

        LeftChatPopup,
        RightChatPopup,
        TopChatPopup,
        BullFightRule,
        RewardPool,
        GoldQuickPay,
        BullFightPlayerDetail,
        PayWay,
        VIP,
        RedPacketDialog,
        BullFightRank,
        BullFightBrick,
        BullFightRedPacketButton,
        SpecialPlayerDetail,
        VIPQuickPay,
        Shop,
        Back1,
        Back2,
        Back3,
        Back4,
        Back5
    }


    public PathologicalGames.SpawnPool FXPool;

    public PathologicalGames.SpawnPool CoinPool;

    public PathologicalGames.SpawnPool RedPacketPool;

    public PathologicalGames.SpawnPool RankPool;

    private void Start()
    {
        Instance = this;
    }

    /// <summary>
    /// The prefab name is type.ToString(), so each enum member must match a prefab name in its
    /// pool; for example, hundred_2 spawns "hundred_2" from FXPool. Coins and bricks share
    /// CoinPool.
    /// </summary>
    public Transform Spwan(PrefabTypeEnum type)
    {
        PathologicalGames.SpawnPool _spawnPool = null;
        Transform newTrans = null;

        if (type == PrefabTypeEnum.hundred_0
            || type == PrefabTypeEnum.hundred_1
            || type == PrefabTypeEnum.hundred_2
            || type == PrefabTypeEnum.hundred_3
            || type == PrefabTypeEnum.hundred_4)
        {
            _spawnPool = FXPool;
            newTrans = _spawnPool.Spawn(type.ToString());
        }
        else if (type == PrefabTypeEnum.BullFightRedPacketButton)
        {
            _spawnPool = RedPacketPool;
            newTrans = _spawnPool.Spawn(type.ToString());
        }
        else if (type == PrefabTypeEnum.BullFightCoin
            || type == PrefabTypeEnum.BullFightBrick)
        {
            _spawnPool = CoinPool;
            newTrans = _spawnPool.Spawn(type.ToString());
        }
        else if (type == PrefabTypeEnum.BullFightRank) 
        {
            _spawnPool = RankPool;
            newTrans = _spawnPool.Spawn(type.ToString());
        }
        else
        {
            // Every other type comes from the SpawnPool on this same GameObject. If the spawned
            // object has a DialogBase, its Create runs here, and DeSpwan pairs that with Dispose.
            _spawnPool = gameObject.GetComponent<PathologicalGames.SpawnPool>();
            newTrans = _spawnPool.Spawn(type.ToString());
            var dialog = newTrans.GetComponent<DialogBase>();
            if (dialog != null)
            {
                dialog.Create();
            }
        }
        return newTrans;
    }

    /// <summary>
    /// Pools are checked in order: this GameObject's own pool first, then FX, red packet and rank.
    /// Anything else is handed to CoinPool without a Spwaned check.
    /// </summary>
    public void DeSpwan(Transform trans)
    {
        if (gameObject.GetComponent<PathologicalGames.SpawnPool>().Spwaned.Contains(trans))
        {
            gameObject.GetComponent<PathologicalGames.SpawnPool>().Despawn(trans);
            var dialog = trans.GetComponent<DialogBase>();
            if(dialog!=null)
            {
                dialog.Dispose();
            }
        }
        else if (FXPool.Spwaned.Contains(trans))
        {
            FXPool.Despawn(trans);
        }
        else if (RedPacketPool.Spwaned.Contains(trans))
        {
            RedPacketPool.Despawn(trans);
        }
        else if (RankPool.Spwaned.Contains(trans))
        {
            RankPool.Despawn(trans);
        }
        else
        {
            CoinPool.Despawn(trans);
        }

    }

    /// <summary>
    /// Walks a copy of Spwaned so that Despawn never runs while that collection is being
    /// enumerated, and skips inactive entries. DisposeAllCards does the same for FXPool.
    /// </summary>
    public void DisposeAllCoin()
    {
        List<Transform> _coins = new List<Transform>(CoinPool.Spwaned);
        foreach (Transform info in _coins)
        {
            if (info.gameObject.activeSelf)
                CoinPool.Despawn(info);

        }
    }
    public void DisposeAllCards()
    {
        List<Transform> _cards = new List<Transform>(FXPool.Spwaned);
        foreach (Transform info in _cards)
        {
            if (info.gameObject.activeSelf)
                FXPool.Despawn(info);

        }
    }
}
