/*
 * Moves a pooled bullet each frame and turns it into one or more nets when it hits or arrives.
 * Assigning Config runs Init, and Update moves the bullet only after Init has stamped _preTime.
 * Free bullets fly along their rotation and bounce off the screen edges. Locked bullets are placed
 * on the line from their cannon to the target fish, based on time since creation. OpenNet despawns
 * the bullet and spawns one to three nets. For the local player's bullets, HitTest gathers the
 * fish inside the nets and sends their IDs to GameControler.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
    /// <summary>
    /// A quarter turn, so that a z rotation of 0 gives a heading along +y: cos(0+π/2)=0 and
    /// sin(0+π/2)=1.
    /// </summary>
    private const float M_PI_2 = 1.5707964f;

    private BulletActionConfig _config;

    /// <summary>
    /// Real time of the previous step; while it is 0, Update does not move the bullet.
    /// </summary>
    private float _preTime = 0;

    /// <summary>
    /// 弃用，
    /// </summary>
    private bool IsDiscarded = false;

    /// <summary>
    /// Multiplied by elapsed real seconds, so this is a speed per second; it is recalculated in
    /// Init for each reuse.
    /// </summary>
    private float BulletSpeed = 0;
    /// <summary>
    /// Cached on first read from Camera.main.aspect; nothing in this class resets it.
    /// </summary>
    private float? _xMin = null;
    private float? _xMax = null;


    /// <summary>
    /// A pooled bullet may be reused later, so pending tweens and the scheduled network check are
    /// cancelled here.
    /// </summary>
    void OnDisable()
    {
        LeanTween.cancel(gameObject);
        CancelInvoke("CheckNetWorkQuality");
    }

    public BulletActionConfig Config
    {
        get { return _config; }
        // Every assignment re-initialises the bullet, which is how a pooled instance gets reused.
        set { this._config = value; Init(value); }
    }

    private void Init(BulletActionConfig config)
    {
        IsDiscarded = false;
        _preTime = 0;

        Utility.SetRotation(transform, config.Angle);
        transform.position = new Vector3(config.BeginPosition.x, config.BeginPosition.y, 0);
        BulletSpeed = ScreenCalibration.CalibratBulletSpeed(config.Angle, config.ChairID);
        // A nonzero TargetID marks a locked bullet; the first step runs now with no elapsed time,
        // so a free bullet only gets its bounds and rotation applied.
        if (config.TargetID != 0)
        {
            ProcessTargetBullet();
        }
        else
        {
            ProcessNormalBullet();
        }
        _preTime = Time.realtimeSinceStartup;
        if (Config.IsClientBullet)
        {
            // Fires after BulletCheckTime seconds unless ResetBulletID or OnDisable cancels it
            // first.
            Invoke("CheckNetWorkQuality", ConfigManager.GameConfig.BulletCheckTime);
        }
    }

    /// <summary>
    /// 检查网络链接，
    /// </summary>
    void CheckNetWorkQuality()
    {
        if (Config.IsClientBullet)
        {
            GameControler.Instance.CheckNetWorkQualityEx();
        }
    }


    /// <summary>
    /// 从服务端的返回重设ID
    /// </summary>
    /// <param name="bulletID"></param>
    public void ResetBulletID(ulong bulletID)
    {
        // Clearing IsClientBullet stops the pending check, and the nonzero ID lets
        // OnTriggerEnter2D handle this player's bullet.
        Config.ID = bulletID;
        Config.IsClientBullet = false;
        CancelInvoke("CheckNetWorkQuality");
    }

    public void Discarded()
    {
        // A discarded bullet skips the early returns in OnTriggerEnter2D and sends no server query
        // in HitTest.
        IsDiscarded = true;
    }

    float XMin
    {
        get
        {
            if (_xMin == null)
            {
                // The horizontal edge is the vertical one scaled by aspect; for example, YMin -5
                // at aspect 1.6 gives -8.
                _xMin = ConfigManager.GameConfig.ScreenYMin * Camera.main.aspect;
            }
            return _xMin.Value;
        }
    }

    float YMin
    {
        get { return ConfigManager.GameConfig.ScreenYMin; }
    }

    public float XMax
    {
        get
        {
            if (_xMax == null)
            {
                _xMax = ConfigManager.GameConfig.ScreenYMax * Camera.main.aspect;
            }
            return _xMax.Value;

        }
    }

    public float YMax
    {
        get { return ConfigManager.GameConfig.ScreenYMax; }
    }

    // Update is called once per frame
    void Update()
    {
        // A bullet without a config goes straight back to the pool.
        if (Config == null)
        {
            BulletFactory.Instance.DeSpwan(transform);
            return;
        }
        if (_preTime != 0)
        {
            // Real time is used, so Time.timeScale does not slow the bullet down.
            var timeDeltaTime = Time.realtimeSinceStartup - _preTime;

            if (Config.TargetID != 0)
            {
                ProcessTargetBullet();
            }
            else
            {
                ProcessNormalBullet(timeDeltaTime);
            }

            _preTime = Time.realtimeSinceStartup;
        }
    }

    void ProcessNormalBullet(float timeDeltaTime = 0)
    {
        if (Config == null)
        {
            return;
        }
        // The heading works out to (-sin α, cos α); for example, z = 90° moves the bullet toward
        // -x.
        float alpha = transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
        float speedX = Mathf.Cos(alpha + M_PI_2);
        float speedY = Mathf.Sin(alpha + M_PI_2);
        //1 先算位置
        Vector2 newPos = transform.position;
        newPos.x += timeDeltaTime * BulletSpeed * speedX;
        newPos.y += timeDeltaTime * BulletSpeed * speedY;
        //判断有没有出屏幕
        if (newPos.x < XMin)
        {
            newPos.x = XMin + (XMin - newPos.x);
            speedX = -speedX;
            alpha = -alpha;
        }
        if (newPos.x > XMax)
        {
            newPos.x = XMax - (newPos.x - XMax);
            speedX = -speedX;
            alpha = -alpha;
        }
        if (newPos.y < YMin)
        {
            newPos.y = YMin + (YMin - newPos.y);
            speedY = -speedY;
            // π-α turns the heading into (-sin α, -cos α), which flips only the y direction.
            alpha = Mathf.PI - alpha;
        }
        if (newPos.y > YMax)
        {
            newPos.y = YMax - (newPos.y - YMax);
            speedY = -speedY;
            alpha = Mathf.PI - alpha;
        }
        //算角度
        transform.position = newPos;
        // The new rotation sets the heading for the next frame, so a bounce carries on.
        Utility.SetRotation(transform, alpha * Mathf.Rad2Deg);
    }

    private void ProcessTargetBullet()
    {
        if (Config == null)
        {
            return;
        }

        Fish fish = null;
        if (FishFactory.Instance.FishPool.ContainsKey(Config.TargetID))
        {
            fish = FishFactory.Instance.FishPool[Config.TargetID];
        }
        //找不到鱼，
        if (fish == null || GameControler.Instance.GetCannonByChairID(Config.ChairID) == null)
        {
            BulletFactory.Instance.DeSpwan(transform);
            return;
        }

        //如果当前位置已经走出界面， 回收
        if (transform.position.x < XMin || transform.position.x > XMax || transform.position.y < YMin || transform.position.y > YMax)
        {
            BulletFactory.Instance.DeSpwan(transform);
            return;
        }

        var fishPos = fish.transform.position;
        var cannonPos = GameControler.Instance.GetCannonByChairID(Config.ChairID).transform.position;
        var dir = fishPos - cannonPos;
        dir.Normalize();
        // Vector3.Angle is unsigned (0 to 180), so the sign is taken from dir.x, matching the
        // rotation convention in which a positive z rotation heads toward -x.
        var angle = Vector3.Angle(Vector3.up, dir);
        angle = dir.x > 0 ? -angle : angle;
        Utility.SetRotation(transform, angle);
        //0 计算时间；
        var time = (TimeStampManager.Now - Config.CreateTime)/1000f;
        var distance = time*BulletSpeed;
        var t = distance/Vector3.Distance(fishPos, cannonPos);
        t = Mathf.Clamp01(t);
        var newPos = Vector3.Lerp(cannonPos, fish.transform.position, t);
        transform.position = newPos;
        // Reaching the fish (t clamped to 1) opens the net there.
        if (t >= 1)
        {
            OpenNet(fish.ActionConfig.ID);
        }
    }

    /// <summary>
    /// //如果是自己发的子弹，不用处理
    ///如果不同角色，不用处理，后续HitTest会处理
    ///如果是锁定拖的鱼
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnter2D(Collider2D other)
    {
        // Before it is discarded, a locked bullet ignores triggers here, and so does this player's
        // bullet while its server ID is still 0.
        if (!IsDiscarded)
        {
            if (Config.TargetID != 0)
            {
                return; //锁定的，不在此响应
            }
            if (GameControler.Instance.Me == null)
            {
                return;
            }

            if (Config.ChairID == GameControler.Instance.Me.ChairID && Config.ID == 0)
            {
                return;
            }
        }
        // A fish that is dying or leaving does not stop the bullet; a collider without a Fish
        // component still opens the net.
        var fish = other.gameObject.GetComponent<Fish>();
        if (fish != null)
        {
            if (fish.IsDying)
            {
                return; //鱼正在死亡，直接退出
            }
            else if (fish.FishStatus == Fish.FishStatusEnum.Leaving)
            {
                return; //正在离开
            }
        }
        else
        {

        }

        OpenNet();
    }

    public void OpenNet(int targetID = 0)
    {
        //发出碰撞声音
        SoundControler.Instance.PlaySound(SoundTypeEnum.Hit);
        //OpenNet也会隐藏子弹
        BulletFactory.Instance.DeSpwan(transform);

        if (ConfigManager.CannonTypeConfig == null ||
            ConfigManager.CannonTypeConfig.Count == 0)
        {
            return;
        }
        if (!ConfigManager.CannonTypeConfig.ContainsKey(Config.CannonType))
        {
            return;
        }

        // Buff bullets always make one net. Other bullets take their count from the cannon type,
        // and cannon type 0 at a multiplier of 30 or more makes two. Any count other than 1 or 2
        // produces three nets.
        int bulletCount = 1;
        //特殊子弹时
        if (Config.BuffBulletType == 1 || Config.BuffBulletType == 2)
        {
            bulletCount = 1;
        }
        else
        {
            bulletCount = ConfigManager.CannonTypeConfig[Config.CannonType].bulletCount;
            //如果是普通炮 30倍以上有二联发
            if (Config.CannonType == 0 && ConfigManager.GetCannonMulti(Config.CannonEnergy) >= 30)
            {
                bulletCount = 2;
            }
        }

        //生成网， 下单发
        if (bulletCount == 1)
        {
            HitTest(CreateSingleNet());
        }
        else if (bulletCount == 2)
        {
            HitTest(CreateDoubleNet());
        }
        else
        {
            HitTest(CreateThreeNet());
        }
    }

    List<Transform> CreateSingleNet()
    {
        var net = CreateNet();
        net.position = transform.position;
        return new List<Transform>() { net };
    }

    List<Transform> CreateDoubleNet()
    {
        //1 计算主方向
        var eulerAngles = transform.rotation.eulerAngles;
        float alpha = eulerAngles.z * Mathf.Deg2Rad;

        Vector3 p1 = new Vector3(-Mathf.Sin(alpha), Mathf.Cos(alpha), 0);
        Vector3 p2 = new Vector3(Mathf.Sin(alpha), -Mathf.Cos(alpha), 0);

        // p1-p2 is 2(-sin α, cos α), so dir is the heading. (dir.y, -dir.x) is perpendicular to
        // it, which places the two nets BulletSpace to either side. For example, at α=0 they go to
        // (±BulletSpace, 0).
        var dir = (p1 - p2);
        dir.Normalize();

        p1 = (new Vector2(dir.y, -dir.x)) * ConfigManager.GameConfig.BulletSpace;
        p2 = (new Vector2(-dir.y, dir.x)) * ConfigManager.GameConfig.BulletSpace;

        var net1 = CreateNet();
        net1.position = transform.position + new Vector3(p1.x, p1.y, 0);

        var net2 = CreateNet();
        net2.position = transform.position + new Vector3(p2.x, p2.y, 0);

        return new List<Transform>() { net1, net2 };
    }

    List<Transform> CreateThreeNet()
    {
        var netPositions = CreateDoubleNet();

        //3 处理三联网
        float alpha = transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
        // The third net goes BulletSpace ahead along the heading, in front of the pair.
        Vector3 p3 = new Vector3(Mathf.Cos(alpha + M_PI_2), Mathf.Sin(alpha + M_PI_2), 0);
        p3 = p3 * ConfigManager.GameConfig.BulletSpace;

        var net3 = CreateNet();
        net3.position = transform.position + p3;

        netPositions.Add(net3);
        return netPositions;
    }

    Transform CreateNet()
    {
        // Priority order for the prefab: crazy, then gold buff, then diamond buff, then the cannon
        // type index.
        int index = 0;
        if (Config.IsCrazy)
        {
            index = ConfigManager.GameConfig.CrazyBulletNetPrefabType;
        }
        else if (Config.BuffBulletType == 1)
        {
            index = ConfigManager.GameConfig.GoldBuffBulletPrefabType;
        }
        else if (Config.BuffBulletType == 2)
        {
            index = ConfigManager.GameConfig.DiamondBuffBulletPrefabType;
        }
        else
        {
            index = Config.CannonType;
        }
        return NetFactory.Instance.Spwan(index);
    }


    /// <summary>
    /// 执行碰撞检测这， 要求渔网的列表， 每个渔网， 都执行检测范围内的鱼， 
    /// 最终角色达到最最大功能
    /// </summary>
    /// <param name="netPositions"></param>
    private void HitTest(List<Transform> netPositions)
    {
        // Only bullets fired from the local player's chair perform hit detection.
        if (GameControler.Instance.Me.ChairID == Config.ChairID)
        {
            List<int> hitFishIDs = new List<int>();
            //2 遍历炮弹
            foreach (var net in netPositions)
            {
                var others = Physics2D.OverlapCircleAll(net.position, ConfigManager.GameConfig.NetOpenRadius);
                if (others != null)
                {
                    foreach (var collider in others)
                    {
                        //鱼对象上有Fish类
                        var fish = collider.gameObject.GetComponent<Fish>();
                        if (fish == null)
                        {
                            continue;
                        }
                        //特殊处理
                        if (Config.TargetID != 0 && fish.ActionConfig.ID != Config.TargetID)
                        {
                            continue;
                        }
                        //客户端响应
                        if (Config.ChairID == GameControler.Instance.Me.ChairID)
                        {
                            fish.BeAttcked();
                        }
                        // Overlapping nets can catch the same fish, so IDs are kept unique, though
                        // BeAttcked runs once for each catch.
                        if (!hitFishIDs.Contains(fish.ActionConfig.ID))
                        {
                            hitFishIDs.Add(fish.ActionConfig.ID);
                        }
                    }
                }
            }
            if (!IsDiscarded)
            {
                // A discarded bullet still plays the hit reactions on the fish but sends no query;
                // the third argument is always an empty list.
                GameControler.Instance.QueryFishLiveOrDie(Config.ID, hitFishIDs, new List<int>());
            }
        }
    }
}
