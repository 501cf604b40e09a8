/*
 * Client side of the bull fight table. Public methods send requests to named server routes through
 * ServerProxy.Proxy. Each reply is either posted to the main thread with MainThreadDispatcher.Post
 * and handed to a virtual callback, or only passed to Utility.HandlerError together with the sent
 * input. Messages on the "onBullChat" channel are also posted, then routed by their "command"
 * field to more virtual hooks, which are all empty here, so subclasses supply the behaviour by
 * overriding them. None of those hooks can fire until RegistBullChat has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJson;
using EnhancedUI;
using UniRx;

public class BullFightBehaver : WorldBehaviour
{

    #region 方法

    /// <summary>
    /// Enter is the only request here that sends Global.Instance.Token. The reply is posted to the
    /// main thread before OnEnterRoomCallBack runs, so overrides can work with Unity objects.
    /// </summary>
    public void Enter() 
    {
        string route = "connector.entryBullTableHandler.enter";

        JsonObject json = new JsonObject();

        json["token"] = Global.Instance.Token;
        json["uid"] = Global.Instance.UID;

        ServerProxy.Proxy.request(route, json, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                OnEnterRoomCallBack(response);
            });
        });
    }

    /// <summary>
    /// Only the chair number is sent; nothing changes locally until onTakeSeatCallBack handles the
    /// reply on the main thread.
    /// </summary>
    public void TakeSeat(int chairID)
    {
        string route = "miniBull.bullHandler.onPlayerSeatRole";

        JsonObject json = new JsonObject();

        json["chairId"] = chairID;

        ServerProxy.Proxy.request(route, json, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onTakeSeatCallBack(response);
            });
        });
    }

    /// <summary>
    /// Mirrors TakeSeat for the same chair number, with the reply going to onLeaveUpSeatCallBack.
    /// </summary>
    public void LeaveSeat(int chairID)
    {
        string route = "miniBull.bullHandler.onPlayerOffRole";

        JsonObject json = new JsonObject();

        json["chairId"] = chairID;

        ServerProxy.Proxy.request(route, json, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onLeaveUpSeatCallBack(response);
            });
        });
    }

    /// <summary>
    /// In this method and the other requests that end in Utility.HandlerError, the reply calls no
    /// hook and makes no main-thread post. The onBullChat switch has cases whose names match these
    /// route endings, such as onGetStandUsers, onGetBankerQueue, onGetBullPool, onGetBullOutCome,
    /// onGetRoomCache and onGetPlayerInfo.
    /// </summary>
    public void GetUsersList()
    {
        string route = "miniBull.bullHandler.onGetStandUsers";
        var input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json,input);
        });
    }

    public void LeaveRoom()
    {
        string route = "miniBull.bullHandler.onLeaveTable";
        var input = new JsonObject();

        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json, input);
        });
    }

    public void GetBanksQueue()
    {
        string route = "miniBull.bullHandler.onGetBankerQueue";
        var input = new JsonObject();

        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json, input);
        });
    }

    public void GetBullPool()
    {
        string route = "miniBull.bullHandler.onGetBullPool";
        var input = new JsonObject();

        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json, input);
        });
    }

    public void GetTrend()
    {
        string route = "miniBull.bullHandler.onGetBullOutCome";
        var input = new JsonObject();

        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json, input);
        });
    }

    public void GetRoomCache()
    {
        string route = "miniBull.bullHandler.onGetRoomCache";
        var input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json,input);
        });
    }

    public void EnterBankerQueue(long money)
    {
        string route = "miniBull.bullHandler.onPlayerQueueBanker";
        var input = new JsonObject();
        input["money"] = money;

        ServerProxy.Proxy.request(route, input, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onEnterBankerQueueCallBack(response);
            });
        });
    }

    /// <summary>
    /// The reply goes to onEnterBankerQueueCallBack, the same hook EnterBankerQueue uses, so an
    /// override of that hook receives replies to both joining and leaving the queue.
    /// </summary>
    public void LeaveBankerQueue()
    {
        string route = "miniBull.bullHandler.onPlayerOffBanker";
        var input = new JsonObject();

        ServerProxy.Proxy.request(route, input, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onEnterBankerQueueCallBack(response);
            });
        });
    }

    /// <summary>
    /// The money argument is sent under the "multi" key and target under "type". This public
    /// overload shares its name with the protected onPlayerBullMulti(JsonObject) push handler; the
    /// two differ only in their parameters.
    /// </summary>
    public void onPlayerBullMulti(int money, int target)
    {
        string route = "miniBull.bullHandler.onPlayerBullMulti";
        var input = new JsonObject();
        input["multi"] = money;
        input["type"] = target;

        ServerProxy.Proxy.request(route, input, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onPlayerBullMultiCallBack(response);
            });
        });
    }

    public void GetPlayerInfo(int uid)
    {
        string route = "miniBull.bullHandler.onGetPlayerInfo";
        var input = new JsonObject();
        input["uid"] = uid;
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json,input);
        });
    }

    /// <summary>
    /// The text is sent under the key "Massage", spelled exactly as written. The reply goes to
    /// onTableMsgChatCallBack, while chat lines from the table arrive through the onTableMsgChat
    /// command.
    /// </summary>
    public void TableChat(string message)
    {
        string route = "miniBull.bullHandler.onTableMsgChat";
        var input = new JsonObject();

        input["Massage"] = message;

        ServerProxy.Proxy.request(route, input, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onTableMsgChatCallBack(response);
            });
        });
    }

    /// <summary>
    /// Rankings have two hooks: the reply to this request goes to OnGetBullFightRankListCallBack,
    /// while an "onGetBullRankList" command on the chat channel goes to onGetBullRankList.
    /// </summary>
    public void GetBullFightRankList(int type) 
    {
        string route = "miniBull.bullHandler.onGetBullRankList";
        var input = new JsonObject();
        input["type"] = type;
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                OnGetBullFightRankListCallBack(json);
            });
        });

    }

    /// <summary>
    /// The amount is sent as "amount". The posted callback logs the sent input before calling
    /// onTableCreateRedPacketCallBack.
    /// </summary>
    public void CreateBullFightRedPacket(long money)
    {
        string route = "miniBull.bullHandler.onTableCreateRedPacket";
        var input = new JsonObject();
        input["amount"] = money;
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Debug.Log(input.ToString());
                onTableCreateRedPacketCallBack(json);
            
            });
        });
    }

    /// <summary>
    /// The reply goes to OnCrabBullFightRedPacketCallBack, whereas a pushed "onOpenRedPacket"
    /// command goes to onOpenBullFightRedPacket.
    /// </summary>
    public void CrabBullFightRedPacket(int id)
    {
        string route = "miniBull.bullHandler.onOpenRedPacket";
        var input = new JsonObject();
        input["id"] = id;
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                OnCrabBullFightRedPacketCallBack(json);
            });
        });
    }

    /// <summary>
    /// Sends an empty request. The reply reaches onFellowBankerCallBack, and the pushed
    /// "onPlayerFollowBanker" command reaches onPlayerFollowBanker.
    /// </summary>
    public void FellowBanker()
    {
        string route = "miniBull.bullHandler.onPlayerFollowBanker";
        var input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onFellowBankerCallBack(response);
            });
        });
    }

    #endregion

    #region 通信

    /// <summary>
    /// If there is no proxy yet, this does nothing, so it must be called again once
    /// ServerProxy.Proxy exists or no command hook will ever fire.
    /// </summary>
    protected void RegistBullChat()
    {
        if (ServerProxy.Proxy != null)
        {
            ServerProxy.Proxy.on("onBullChat", onBullChat);
        }
    }

    /// <summary>
    /// Passes only the channel name to RemoveOn, with the same null-proxy guard as RegistBullChat.
    /// </summary>
    protected void UnRegistBullChat()
    {
        if (ServerProxy.Proxy != null)
        {
            ServerProxy.Proxy.RemoveOn("onBullChat");
        }
    }

    /// <summary>
    /// The string argument is sent as "flag", a string like the flag fields of S_BullFightHeroInfo
    /// and S_BullFightHeroDetailInfo. This request is protected, so only subclasses can start it.
    /// </summary>
    protected void GetHeroInfo(string type)
    {
        string route = "miniBull.bullHandler.onGetHeroInfo";
        var input = new JsonObject();
        input["flag"] = type;
        ServerProxy.Proxy.request(route, input, (response) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                OnGetHeroInfoCallBack(response);
            });
        });
    }
    #endregion

    #region event

    /// <summary>
    /// All work is posted to the main thread first, so the hooks run there whatever thread
    /// delivered the message. Dispatch keys on the "command" string and passes on the whole
    /// JsonObject. For example, command "onOpenRedPacket" lands in onOpenBullFightRedPacket, whose
    /// name differs from the command.
    /// </summary>
    public void onBullChat(JsonObject json)
    {
        MainThreadDispatcher.Post(() =>
        {
            // This check runs inside the posted action, so it reflects the object's state when the
            // action runs, which can be later than when the message arrived.
            if (this == null)
            {
                return;
            }
            string command = json["command"].ToString();
            switch (command)
            {
                case "onGameStart":        //发牌
                    onGameStart(json);
                    break;
                case "onSitDownChair":
                    onSitDownChair(json);
                    break;
                case "onLeaveUpChair":
                    onLeaveUpChair(json);
                    break;
                case "onGetStandUsers":
                    onGetStandUsers(json);
                    break;
                case "onGameBalance":
                    onGameBalance(json);
                    break;
                case "onGetBankerQueue":
                    onGetBankerQueue(json);
                    break;
                case "onGetBullPool":
                    onGetBullPool(json);
                    break;
                case "onGetRoomCache":
                    onGetRoomCache(json);
                    break;
                case "onPlayerOffBanker":
                    onPlayerOffBanker(json);
                    break;
                case "onPlayerBullMulti":
                    onPlayerBullMulti(json);
                    break;
                case "onPushMultiCache":
                    onPushMultiCache(json);
                    break;
                case "onBullBalancePlayer":
                    onBullBalancePlayer(json);
                    break;
                case "onGetBullOutCome":
                    onGetBullOutCome(json);
                    break;
                case "onTableMsgChat"://桌子聊天
                    onTableMsgChat(json);
                    break;
                case "onGetPlayerInfo":
                    onGetPlayerInfo(json);
                    break;
                case "onGetBullRankList":
                    onGetBullRankList(json);
                    break;
                case "onRedPacketsTimeBull":
                    onRedPacketsTimeBull(json);
                    break;
                case "onTableCreateRedPacket":
                    onTableCreateRedPacket(json);
                    break;
                case "onOpenRedPacket":
                    onOpenBullFightRedPacket(json);
                    break;
                case "onBullRefreshHero":
                    onBullRefreshHero(json);
                    break;
                case "onHeroBullMulti":
                    onHeroBullMulti(json);
                    break;
                case "onGetHeroInfo":
                    onGetHeroInfo(json);
                    break;
                case "onPlayerFollowBanker":
                    onPlayerFollowBanker(json);
                    break;
                case "onBullClearHero":
                    onBullClearHero(json);
                    break;
                // Commands not listed here are dropped with no hook and no log; a new command
                // needs both a case here and a hook.
                default:
                    break;
            }
        });
    }

    /// <summary>
    /// Each default hook does nothing, and subclasses override the ones they need. Hooks named in
    /// the onBullChat switch receive pushed commands; those ending in CallBack receive replies to
    /// this class's own requests.
    /// </summary>
    protected virtual void OnEnterRoomCallBack(JsonObject json)
    {
    }

    protected virtual void onGameStart(JsonObject json)
    {
    }

    protected virtual void onSitDownChair(JsonObject json)
    {
    }

    protected virtual void onLeaveUpChair(JsonObject json)
    {
    }

    protected virtual void onGetStandUsers(JsonObject json)
    {
    }

    protected virtual void onPlayerBullMulti(JsonObject json)
    {
    }

    protected virtual void onGameBalance(JsonObject json)
    {
    }

    protected virtual void onGetBankerQueue(JsonObject json)
    {
    }

    protected virtual void onGetBullPool(JsonObject json)
    {
    }

    protected virtual void onGetRoomCache(JsonObject json)
    {
    }

    protected virtual void onPlayerOffBanker(JsonObject json)
    {
    }

    protected virtual void onPlayerQueueBanker(JsonObject json)
    {
    }

    protected virtual void onGetPlayerInfo(JsonObject json)
    {
    }

    protected virtual void onPlayerBullMultiCallBack(JsonObject json)
    {
    }

    protected virtual void onPushMultiCache(JsonObject json)
    {
    }

    protected virtual void onBullBalancePlayer(JsonObject json)
    {
    }

    protected virtual void onGetBullOutCome(JsonObject json)
    {

    }

    protected virtual void onEnterBankerQueueCallBack(JsonObject json)
    {
    }

    protected virtual void onTableMsgChat(JsonObject json)
    {
    }

    protected virtual void onTakeSeatCallBack(JsonObject json)
    {
    }

    protected virtual void onLeaveUpSeatCallBack(JsonObject json)
    {
    }

    protected virtual void onTableMsgChatCallBack(JsonObject json)
    {
    }

    protected virtual void OnGetBullFightRankListCallBack(JsonObject json) 
    {
    }

    protected virtual void onGetBullRankList(JsonObject json)
    {
    }

    protected virtual void onTableCreateRedPacketCallBack(JsonObject json)
    {
        
    }

    protected virtual void onTableCreateRedPacket(JsonObject json)
    {
        
    }

    protected virtual void onRedPacketsTimeBull(JsonObject json)
    {
    }

    protected virtual void OnCrabBullFightRedPacketCallBack(JsonObject json)
    {
    }

    protected virtual void onOpenBullFightRedPacket(JsonObject json)
    {
    }

    protected virtual void onBullRefreshHero(JsonObject json)
    {
    }

    protected virtual void onHeroBullMulti(JsonObject json)
    {
    }

    protected virtual void OnGetHeroInfoCallBack(JsonObject json)
    {
    }

    protected virtual void onGetHeroInfo(JsonObject json)
    {
    }

    protected virtual void onFellowBankerCallBack(JsonObject json)
    {
        
    }

    protected virtual void onPlayerFollowBanker(JsonObject json)
    {
    }

    protected virtual void onBullClearHero(JsonObject json)
    {
    }

    #endregion
}

#region 数据模型

/// <summary>
/// uid starts at ConfigManager.GameConfig.Invalid_UID rather than 0, so an instance that was never
/// filled keeps that marker value.
/// </summary>
public class S_BullFightRoleInfo
{
    public int uid = ConfigManager.GameConfig.Invalid_UID;
    public int chairId;
    public long money;
    public string nickName;
    public string avatar;
    public int level;
    public int vip;
}

public class S_BullFightTable
{
    public string id;
    public string status;
    public int timer;
    public List<S_BullFightRoleInfo> role;
    public List<long> selfMulti;//自己的倍率

    public List<long> tableMulti;// 桌子上的倍率

    public long pool;

    public List<string> follow;

    public List<long> redPacket;

    public S_BullFightPointRole pointRole;

}

public class S_BullFightGameStart
{
    public long timer;
    public string status;
    public long pool;
}

public class S_BullFighttCardFace
{
    public string face;
    public List<int> card;
    public int type;
    public int multi;
}

public class S_BullFightGameBalance
{
    public long timer;
    public string status;
    public List<List<long>> sceneN;
    public List<List<long>> scene;
    public List<S_BullFighttCardFace> cardFace;
    public long pool;
    public long special;
}

public class S_BullFightMulti
{
    public int uid;
    public long modify;
    public long money;
    public int type;
    public int coin;
}

/// <summary>
/// BullFightHeroCache builds one of these per type: modify is summed across messages, while chairId
/// and money are overwritten by the latest message.
/// </summary>
public class S_MultiCache
{
    public int chairId;
    public long modify;
    public long money;
    public int type;
}

public class S_BullFightBalancePlayer
{
    public int uid;//玩家id
    public int coin;//记账
    public int multi;//倍数
    public int frozen;//冻结金额
    public long modify;//玩家飘动金额
    public long money;//总金额
    public long reward;//赢得金额
    public long bankerMoney;//庄家金额
}

public class S_BullFightChat
{
    public int chairId;
    public string massage;
    public S_BullFightRoleInfo player;//玩家信息
    public int newChairId;
}

public class S_TakeSeatCallBack
{
    public bool error;
    public int code;
    public long rule;
    public int chairId;
}

public class S_BullFightRankItem
{
    public int uid;
    public long score;
    public string nickname;
    public int index;
}

public class S_BullFightRankListInfo
{
    public List<S_BullFightRankItem> rankList;
    public int uid;
    public long money;
    public string avatar;
    public string nickname;
    public string msg;
}

public class S_BullFightOpenRedPacketInfo
{
    public int uid;
    public long modify;
    public long money;
}

public class S_BullFightHeroInfo
{
    public string flag;
    public string nickname;
    public int vip;
    public string avatar;
    public long money;
    public int uid;
}

public class S_BullFightPointRole
{
    public S_BullFightRoleInfo scoWinner;
    public S_BullFightRoleInfo hitWinner;
    public bool hasScoWinner;
    public bool hasHitWinner;
}

/// <summary>
/// Input to BullFightHeroCache.OnHeroMulti, where flag selects the score list (1), the hit list (2)
/// or both (any other value); coin is not read there.
/// </summary>
public class S_BullFightHeroMultiCache
{
    public int flag;
    public long modify;
    public long money;
    public int type;
    public long coin;
}

/// <summary>
/// 富豪店家总和详情
/// </summary>
public class S_BullFightHeroDetailInfo
{
    public string flag;
    public int uid;
    public long TwentyMCount;
    public long TwentyMulti;
    public long totalReward;
    public long TwentyScore;
    public long TwentyCount;
    public long totalCount;
    public long money;
    public string avatar;
    public string nickname;
}

public class S_PlayerInfoFellowBankerInfo
{
    public int uid;
    public long modify;
    public long money;
    public string avatar;
}



#endregion
