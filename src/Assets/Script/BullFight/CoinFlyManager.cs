/*
 * Animates coin and gold-brick objects between seats and each door's pool. Coins are spawned
 * through BullFightFactory, parked off screen, added to a caller-owned pool list and then tweened
 * with LeanTween after a random delay started by a coroutine. The seat-to-pool methods return the
 * time at which the slowest coin lands, so callers can schedule what follows. MoveFromPool2Seat
 * sends every pooled object to a seat, returns each one to the factory on arrival and empties the
 * list. Instance is set in Awake, so callers need that to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 金币飞行的类
/// </summary>
public class CoinFlyManager : MonoBehaviour
{
    public LeanTweenType GlobalMoveTweenType;

    private static GenericDelegate<GameObject> mw;


    /// <summary>
    /// Assigned in Awake; the last instance to wake wins.
    /// </summary>
    public static CoinFlyManager Instance = null;


    //金币出现的随机半径
    public float StartRandomRadius = 50f;
    //金币消失的随机半径
    public float EndRandomRadius = 25f;
    //金币飞行的基础时间
    public float FlyBaseTime = 0.6f;
    //金币飞行的最大延时间
    public float MaxDelayTime = 0.3f;

    /// <summary>
    /// Half-width of the rectangle that GetHundredPoint scatters points in.
    /// </summary>
    public float HundredWidth = 60f;

    /// <summary>
    /// Half-height of that same rectangle.
    /// </summary>
    public float HundredHeight = 35f;

    public float GoldMoveSpeed = 800f;

    //远远地方
    private static readonly Vector3 FarFarAwayPosition = new Vector3(-10000, -10000, 0);

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 为水池创建一定数量的金币
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="amount"></param>
    /// <param name="pool"></param>
    public void InitGoldPool(Vector3 pos,long amount,List<GameObject> pool)
    {
        // Coins are placed at once, without a flight, scattered around pos.
        for (int i = 0; i < amount; i++)
        {
            Vector3 v = pos + GetHundredPoint();
            Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightCoin);
            t.position = v;
            pool.Add(t.gameObject);
        }
    }

    /// <summary>
    /// 从座子飘入水池
    /// </summary>
    /// <param name="from"></param>
    /// <returns></returns>
    public float MoveFromSeat2Pool(Vector3 from, Vector3 to, ulong amount, List<GameObject> pool)
    {
        //播放音效
        SoundControler.Instance.PlaySound(SoundTypeEnum.CoinFly);

        //生成金币
        var list = CreateBirthGolds(amount);
        // Coins join the pool before they fly, so the pool already owns them while they are still
        // in the air.
        pool.AddRange(list);

        //开始飘动时间
        float totleTime = 0f;
        foreach (var gold in list)
        {
            //随机出生位置
            Vector3 goldStartPos = GetRandomPos(from, StartRandomRadius);

            //百分比点
            Vector3 goldEndPos = to + GetHundredPoint();

            //飘动的时间
            float flyTime = FlyBaseTime;
            //出生和行动的延时
            float delayTime = GetDelayTime();
            //总时间
            float delayAndFlyTime = flyTime + delayTime;
            //获得最后金币飞行的总时间
            if (delayAndFlyTime > totleTime)
            {
                totleTime = delayAndFlyTime;
            }

            //从座子上飘动到水池里
            MoveGold(gold, goldStartPos, goldEndPos, flyTime, delayTime, null);
        }

        //返回该轮飘动结束的时间
        return totleTime;
    }

    /// <summary>
    /// 从座子飘入水池
    /// </summary>
    /// <param name="from"></param>
    /// <returns></returns>
    public float MoveGoldbrickFromSeat2Pool(Vector3 from, Vector3 to, ulong amount, List<GameObject> pool)
    {
        //生成金币
        var list = CreateBirthGolds(amount,true);
        pool.AddRange(list);

        //开始飘动时间
        float totleTime = 0f;
        foreach (var gold in list)
        {
            //随机出生位置
            Vector3 goldStartPos = GetRandomPos(from, StartRandomRadius);

            //终点
            Vector3 goldEndPos = to;

            //飘动的时间
            float flyTime = FlyBaseTime;
            //出生和行动的延时
            float delayTime = GetDelayTime();
            //总时间
            float delayAndFlyTime = flyTime + delayTime;
            //获得最后金币飞行的总时间
            if (delayAndFlyTime > totleTime)
            {
                totleTime = delayAndFlyTime;
            }
            // Each brick gets its own tilt between -45 and 45 degrees.
            Utility.SetRotation(gold.transform, UnityEngine.Random.Range(-45f, 45f));
            //从座子上飘动到水池里
            MoveGold(gold, goldStartPos, goldEndPos, flyTime, delayTime,null);
        }

        //返回该轮飘动结束的时间
        return totleTime;
    }

    /// <summary>
    /// 从水池往座子移动
    /// </summary>
    /// <returns></returns>
    public float MoveFromPool2Seat(List<GameObject> pool,Vector3 to)
    {
        return MoveGoldFromPoolToSeat(pool,to);
    }


    /// <summary>
    /// 破池做的动画的写死的文件
    /// </summary>
    /// <param name="pool"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    private float MoveGoldFromPoolToSeat(List<GameObject> pool, Vector3 to)
    {
        //播放音效
        SoundControler.Instance.PlaySound(SoundTypeEnum.CoinFly);

        float totleTime = 0f;
        foreach (var item in pool)
        {
            // The integer overload excludes 50, so delays run from 0 to 0.49 seconds in steps of
            // 0.01. This ignores MaxDelayTime.
            float delayTime = UnityEngine.Random.Range(0, 50) * 0.01f;

            if (FlyBaseTime + delayTime > totleTime)
            {
                totleTime = FlyBaseTime + delayTime;
            }

            // Each object goes back to the factory when its own tween finishes.
            MoveGold(item, item.transform.position, to, FlyBaseTime, delayTime, (obj) =>
            {
                BullFightFactory.Instance.DeSpwan(obj.transform);
            });
        }

        // The list is emptied right away while the tweens keep running; the closures still hold
        // the objects until they are despawned.
        pool.Clear();
        return totleTime;
    }

    /// <summary>
    /// The tween is built only after the delay. A null from means the tween starts from wherever
    /// the object is at that moment.
    /// </summary>
    private void MoveGold(GameObject gold, Vector3? from, Vector3 to, float flyTime, float delayTime, GenericDelegate<GameObject> action)
    {
        StartCoroutine(DelayCall(delayTime, () =>
        {
            LTDescr lt = LeanTween.move(gold, to, flyTime).setEase(GlobalMoveTweenType);
            lt.onComplete += () =>
            {
                //干活
                if (action != null)
                {
                    action(gold);
                }
            };

            if (from != null)
            {
                //设置飘动的起始位置
                lt.setFrom(from.Value);
            }
        }));
    }

    /// <summary>
    /// 获取随机一个位置
    /// </summary>
    /// <param name="basePos"></param>
    /// <param name="randomRadius"></param>
    /// <returns></returns>
    private Vector3 GetRandomPos(Vector3 basePos, float randomRadius)
    {
        Vector2 posOffset = UnityEngine.Random.insideUnitCircle * randomRadius;
        // z is dropped to 0, whatever basePos.z was.
        return new Vector3(basePos.x + posOffset.x, basePos.y + posOffset.y);
    }


    /// <summary>
    /// 获得一个随机出生出现或者结束的延时时间
    /// </summary>
    /// <returns></returns>
    private float GetDelayTime()
    {
        return UnityEngine.Random.Range(0f, MaxDelayTime);
    }

    /// <summary>
    /// 生成金币
    /// </summary>
    /// <param name="num"></param>
    /// <param name="isGoldBrick"></param>
    public List<GameObject> CreateBirthGolds(ulong num,bool isGoldBrick = false)
    {
        List<GameObject> pool = new List<GameObject>();
        for (ulong i = 0; i < num; i++)
        {
            Transform obj = null;
            if (isGoldBrick)
            {
                obj = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightBrick);
                obj.name = "BullFightBrick";
            }
            else
            {
                obj = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightCoin);
                obj.name = "BullFightCoin";
            }
            // Detaching and re-adding to the same parent makes the object its parent's last child,
            // so it draws above its siblings in the UI.
            Transform oldParent = obj.transform.parent;
            obj.transform.SetParent(null);
            obj.transform.SetParent(oldParent);

            obj.transform.position = FarFarAwayPosition;
            pool.Add(obj.gameObject);
        }
        return pool;
    }



    /// <summary>
    /// 获取水池的百分比随机一个点
    /// </summary>
    /// <returns></returns>
    public Vector3 GetHundredPoint()
    {
        // Each axis is uniform in -1..1 and then scaled. A width of 0.5 and a height of -1 give
        // (30, -35, 1) with the defaults.
        float width = UnityEngine.Random.Range(-1f, 1f);
        float height = UnityEngine.Random.Range(-1f, 1f);

        width = width * HundredWidth;
        height = height * HundredHeight;

        //将百分比加权
        return new Vector3(width, height,1);
    }

    /// <summary>
    /// Coroutine helper that runs action once, after time seconds.
    /// </summary>
    public IEnumerator DelayCall(float time, GenericDelegate action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
