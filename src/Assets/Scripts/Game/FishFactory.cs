using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 鱼的工厂：在加载界面创建，切到游戏场景时保留（GameControler 离开时销毁）。
/// 预制体按鱼的种类命名：Fish_{type}
/// </summary>
public class FishFactory : MonoBehaviour
{
    public static FishFactory Instance;

    public SpawnPool FishSpawnPool;

    /// <summary>
    /// 游动中的鱼，键为鱼的ID
    /// </summary>
    public Dictionary<int, Fish> FishPool = new Dictionary<int, Fish>();

    /// <summary>
    /// 还没到出发时间的鱼
    /// </summary>
    public List<FishActionConfig> SpwanBuffer = new List<FishActionConfig>();

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        List<FishActionConfig> readyFishes = SpwanBuffer.FindAll(config => TimeStampManager.Now >= config.BeginTime + config.Delay);
        foreach (FishActionConfig config in readyFishes)
        {
            SpwanBuffer.Remove(config);
            Spwan(config);
        }
    }

    public Transform Spwan(int fishType)
    {
        return FishSpawnPool.Spawn("Fish_" + fishType);
    }

    /// <summary>
    /// 服务端下发的鱼，到出发时间再生成
    /// </summary>
    public void Spwan(List<S_Fish> fishes)
    {
        foreach (S_Fish fish in fishes)
        {
            SpwanBuffer.Add(CreateActionConfig(fish));
        }
    }

    /// <summary>
    /// 进入桌子时，桌上已有的鱼马上生成
    /// </summary>
    public void SpwanImmediately(List<S_Fish> fishes)
    {
        foreach (S_Fish fish in fishes)
        {
            Spwan(CreateActionConfig(fish));
        }
    }

    void Spwan(FishActionConfig config)
    {
        Fish fish = Spwan(config.ClientFishType).GetComponent<Fish>();
        fish.ActionConfig = config;
        FishPool[config.ID] = fish;
        fish.ForeUpdate();
    }

    public Fish GetFish(int id)
    {
        Fish fish;
        if (FishPool.TryGetValue(id, out fish))
        {
            return fish;
        }
        return null;
    }

    public void DeSpwan(Transform trans)
    {
        Fish fish = trans.GetComponent<Fish>();
        if (fish != null && GetFish(fish.FishID) == fish)
        {
            FishPool.Remove(fish.FishID);
        }
        if (FishSpawnPool.Spwaned.Contains(trans))
        {
            FishSpawnPool.Despawn(trans);
        }
    }

    /// <summary>
    /// 按ID回收鱼，还没出发的鱼从缓冲中去掉
    /// </summary>
    public void DeSpwan(int id)
    {
        Fish fish = GetFish(id);
        if (fish != null)
        {
            DeSpwan(fish.transform);
        }
        SpwanBuffer.RemoveAll(config => config.ID == id);
    }

    public void ClearSpwanBuffer()
    {
        SpwanBuffer.Clear();
    }

    FishActionConfig CreateActionConfig(S_Fish fish)
    {
        FishActionConfig config = new FishActionConfig();
        config.ID = fish.id;
        config.ClientFishType = fish.fishType;
        config.TraceID = fish.pathId;
        config.BeginTime = fish.createTime;
        config.Delay = fish.pathDelay;
        config.MoveSpeed = fish.speed;
        config.StartDuration = fish.startDuration;
        config.EndDuration = fish.endDuration;
        config.Offset = new Vector2(fish.offsetX, fish.offsetY);
        config.IsOneNet = fish.isOneNet;
        config.IsFingerGuessFish = fish.isPSR;
        return config;
    }
}
