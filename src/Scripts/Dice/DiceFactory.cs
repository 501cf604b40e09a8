/*
 * Singleton wrapper over two PathologicalGames spawn pools, with each prefab looked up by its enum
 * name. Chips come from ChipPool, and dialogs and other UI come from UIPool. Spawned chips are
 * renamed "chip", and DeSpwan uses that name to pick the pool to return them to.
 */
using PathologicalGames;
using UnityEngine;

public class DiceFactory : MonoBehaviour
{
    public enum PrefabTypeEnum
    {
        Chip_0, Chip_1, Chip_2, Chip_3, Chip_4, Chip_5, MessageText,
        GoldQuickPay, PayWay, LotteryRankList, VIPQuickPay, Shop
    }
    public static DiceFactory Instance;

    public SpawnPool ChipPool;
    public SpawnPool UIPool;

    void Awake()
    {
        Instance = this;
    }

    public Transform SpwanChip(DiceFactory.PrefabTypeEnum type)
    {
        var t = ChipPool.Spawn(type.ToString());
        t.name = "chip";
        t.SetParent(null);
        t.SetParent(this.transform);

        return t;
    }

    public Transform Spwan(DiceFactory.PrefabTypeEnum type)
    {
        var t = UIPool.Spawn(type.ToString());
        // Dialogs get Create on spawn and Dispose on despawn, so pooled instances are reset each
        // time they are reused.
        var dialog = t.GetComponent<DialogBase>();
        if (dialog != null)
        {
            dialog.Create();
        }
        t.localScale = Vector3.one;
        return t;
    }

    public void DeSpwan(Transform trans)
    {
        // Any UI object named "chip" would be sent to ChipPool, so UI prefabs must not carry that
        // name.
        if (trans.name == "chip")
        {
            ChipPool.Despawn(trans);
        }
        else
        {
            var dialog = trans.GetComponent<DialogBase>();
            if (dialog != null)
            {
                dialog.Dispose();
            }
            UIPool.Despawn(trans);
        }
    }
}
