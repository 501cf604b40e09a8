using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 配置：游戏常量、服务器地址，以及 Resources/Config 下的鱼、鱼线、炮台和道具配置
/// </summary>
public class ConfigManager
{
    public static GameConfig GameConfig = Load<GameConfig>("Server");

    /// <summary>
    /// 炮台类型（皮肤）配置，按类型索引
    /// </summary>
    public static Dictionary<int, CannonTypeConfigItem> CannonTypeConfig = LoadDictionary<CannonTypeConfigItem>("CannonType", c => c.type);

    /// <summary>
    /// 道具模板配置，按道具ID索引
    /// </summary>
    public static Dictionary<int, ItemTemplateConfigItem> ItemTemplateConfig = LoadDictionary<ItemTemplateConfigItem>("ItemTemplate", c => c.id);

    static readonly List<CannonMultiConfigItem> _cannonMultiConfig = Load<List<CannonMultiConfigItem>>("CannonMulti");
    static readonly Dictionary<int, FishConfig> _fishConfig = LoadDictionary<FishConfig>("Fish", c => c.Type);
    static readonly Dictionary<int, TrackConfig> _trackConfig = LoadDictionary<TrackConfig>("Track", c => c.ID);

    /// <summary>
    /// 所有鱼的类型
    /// </summary>
    public static List<int> AllFishes = new List<int>(_fishConfig.Keys);

    /// <summary>
    /// 所有鱼线的ID
    /// </summary>
    public static List<int> AllPathes = new List<int>(_trackConfig.Keys);

    static T Load<T>(string name)
    {
        return JsonConvert.DeserializeObject<T>(Resources.Load<TextAsset>("Config/" + name).text);
    }

    static Dictionary<int, T> LoadDictionary<T>(string name, System.Func<T, int> key)
    {
        var result = new Dictionary<int, T>();
        foreach (var item in Load<List<T>>(name))
        {
            result[key(item)] = item;
        }
        return result;
    }

    /// <summary>
    /// 炮台能量等级对应的配置，超出范围时取最近的一级
    /// </summary>
    public static CannonMultiConfigItem GetCannonMultiConfig(int energy)
    {
        return _cannonMultiConfig[Mathf.Clamp(energy, 0, _cannonMultiConfig.Count - 1)];
    }

    /// <summary>
    /// 炮台能量等级对应的倍数
    /// </summary>
    public static int GetCannonMulti(int energy)
    {
        return GetCannonMultiConfig(energy).cannonMulti;
    }

    public static FishConfig GetFishConfig(int type)
    {
        FishConfig config;
        return _fishConfig.TryGetValue(type, out config) ? config : null;
    }

    public static TrackConfig GetTrackConfig(int id)
    {
        TrackConfig config;
        return _trackConfig.TryGetValue(id, out config) ? config : null;
    }
}

public class CannonTypeConfigItem
{
    public int type;
    public int bulletCount;
}

public class ItemTemplateConfigItem
{
    public int id;
    public long jewel;
}

public class CannonMultiConfigItem
{
    public int cannonMulti;
    public long gold;
    public long needJew;
}
