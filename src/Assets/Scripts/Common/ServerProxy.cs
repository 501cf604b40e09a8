using System;
using Newtonsoft.Json;
using Pomelo.DotNetClient;
using SimpleJson;

/// <summary>
/// 游戏服务器代理：连接 Pomelo 服务器，进入游戏世界，并转发服务器推送
/// </summary>
public class ServerProxy
{
    static PomeloClient _proxy;
    static bool _isAvailiable;

    /// <summary>
    /// 世界消息推送，按 command 区分
    /// </summary>
    public static event Action<JsonObject> WorldChat;

    /// <summary>
    /// 桌子消息推送，按 command 区分
    /// </summary>
    public static event Action<JsonObject> TableChat;

    /// <summary>
    /// 网络状态变化（断线、被踢等）
    /// </summary>
    public static event Action<NetWorkState> NetWorkStateChangeEvent;

    public static PomeloClient Proxy
    {
        get { return _proxy; }
    }

    public static bool IsServerAvailiable
    {
        get { return _proxy != null && _isAvailiable; }
    }

    /// <summary>
    /// 用登录得到的 Token 和 UID 连接游戏服务器并进入世界
    /// 回调：是否成功，服务器时间，错误码，玩家信息
    /// </summary>
    public static void Init(Action<bool, long, int, S_Player> callback)
    {
        Dispose();
        PomeloClient client = new PomeloClient();
        _proxy = client;
        client.NetWorkStateChangedEvent += state =>
        {
            if (_proxy != client)
            {
                return;
            }
            _isAvailiable = false;
            if (NetWorkStateChangeEvent != null)
            {
                NetWorkStateChangeEvent(state);
            }
        };
        client.on("onWorldChat", json =>
        {
            if (WorldChat != null)
            {
                WorldChat(json);
            }
        });
        client.on("onTableChat", json =>
        {
            if (TableChat != null)
            {
                TableChat(json);
            }
        });
        client.Connect(Global.Instance.Host, Convert.ToInt32(Global.Instance.Port), isConnected =>
        {
            if (!isConnected)
            {
                callback(false, 0, 0, null);
                return;
            }
            JsonObject input = new JsonObject();
            input["uid"] = Global.Instance.UID;
            input["token"] = Global.Instance.Token;
            client.request("connector.entryHandler.enter", input, json =>
            {
                if (Convert.ToBoolean(json["error"]))
                {
                    callback(false, 0, Convert.ToInt32(json["code"]), null);
                    return;
                }
                _isAvailiable = _proxy == client;
                callback(true, Convert.ToInt64(json["serverTime"]), 0, JsonConvert.DeserializeObject<S_Player>(json["player"].ToString()));
            });
        });
    }

    /// <summary>
    /// 断开与游戏服务器的连接
    /// </summary>
    public static void Dispose()
    {
        _isAvailiable = false;
        if (_proxy != null)
        {
            _proxy.disconnect();
            _proxy = null;
        }
    }
}
