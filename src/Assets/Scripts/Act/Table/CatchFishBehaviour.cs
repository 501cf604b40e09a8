/*
 * Runs a fish-table scene against a game server: it connects through ServerProxy, enters a table,
 * sends player actions as routed requests and hands server pushes to handlers that subclasses
 * override. Start calls OnStart, which either initializes the proxy first (then starts clock sync
 * and enters the table) or, when the proxy is already available, just registers events and enters
 * the table. Pushes arrive on the WorldChat and TableChat events, are switched on their "command"
 * string on the main thread via MainThreadDispatcher, and go to abstract or virtual handlers.
 * Request methods build a JsonObject, call ServerProxy.Proxy.request with a route, and either pass
 * the reply to Utility.HandlerError or post it to a callback on the main thread. A clock-sync
 * coroutine keeps asking for server time and briefly speeds up or slows every pooled fish so that
 * the local clock catches up with the server's.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Pomelo.DotNetClient;
using SimpleJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public abstract class CatchFishBehaviour : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance of every subclass; EnterTable is the only place
    /// shown that writes it, resetting it to false.
    /// </summary>
    protected static bool IsApplicationPause = false;
    /// <summary>
    /// Backing field for Context. It must be assigned before Start runs, because EnterTable reads
    /// context.TrackUID and context.RoomType with no null check.
    /// </summary>
    private GameContext _contex;
    /// <summary>
    /// Loop flag for CheckTime. The server-time reply clears it once a round trip takes under 10
    /// ms, and nothing shown sets it back to true.
    /// </summary>
    private bool ContinueCheckTime = true;


    /// <summary>
    /// Always false, whatever Context.RoomType holds; EnterTable decides the private route by
    /// comparing RoomType itself.
    /// </summary>
    public bool IsPrivateRoom
    {
        get { return false; }
    }

    public GameContext Context
    {
        get { return _contex; }
        set { _contex = value; }
    }

    private void Start()
    {
        // A global Unity setting, so it stays in effect for later scenes as well unless something
        // else resets it.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        OnStart();
    }

    protected virtual void OnStart()
    {
        // With no live server connection, the proxy must be initialized first; otherwise the
        // existing connection is reused and only the handlers and table entry are redone.
        if (!ServerProxy.IsServerAvailiable)
        {
            // Handlers are attached before Init so that pushes raised during or right after
            // connection already reach this instance.
            RegisterEvent();
            // The Init callback may run off Unity's main thread, so every UI or Unity call inside
            // it is posted to the dispatcher.
            ServerProxy.Init((isSuccess, serverTime, code, playerInfo) =>
            {
                if (isSuccess == false)
                {
                    MainThreadDispatcher.Post(() =>
                    {
                        // A banned account gets its own message; any other failure code gets the
                        // generic quit alert. Both dialogs dispose the proxy and quit to the main
                        // page once dismissed.
                        if (code == (int)ServerErrorCode.YOU_ARE_BANED)
                        {
                            MessageBox.ShowDialog(Word.YOU_ARE_BANED,
                                MessageBox.StyleEnum.OK, delegate(bool isOK)
                                {
                                    ServerProxy.Dispose();
                                    Quit(true);
                                });
                        }
                        else
                        {
                            MessageBox.ShowDialog(Word.QUITEALERT,
                                MessageBox.StyleEnum.OK, delegate(bool isOK)
                                {
                                    ServerProxy.Dispose();
                                    Quit(true);
                                });
                        }
                       
                    });
                }
                else
                {
                    // Setting ServerTime and starting the coroutine are posted, but EnterTable
                    // below runs at once from the callback thread. The enter request can therefore
                    // go out before ServerTime has been set.
                    MainThreadDispatcher.Post(() =>
                    {
                        TimeStampManager.ServerTime = serverTime;
                        StartCoroutine(CheckTime());
                    });
                    EnterTable();
                }
            });
        }
        else
        {
            // This path neither sets ServerTime nor starts CheckTime; clock sync only starts after
            // a fresh Init.
            RegisterEvent();
            EnterTable();
        }
    }

    /// <summary>
    /// Removing each handler before adding it leaves exactly one copy of each delegate from this
    /// instance, so calling this again does not make pushes dispatch twice.
    /// </summary>
    protected void RegisterEvent()
    {
        ServerProxy.WorldChat -= OnWorldChat;
        ServerProxy.WorldChat += OnWorldChat;
        ServerProxy.TableChat -= onTableChat;
        ServerProxy.TableChat += onTableChat;
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        ServerProxy.NetWorkStateChangeEvent += NetWorkStateChanged;
    }

    /// <summary>
    /// Dispose calls this. Subclasses that override Dispose should call the base version, or the
    /// static proxy events keep pointing at this object.
    /// </summary>
    protected void UnRegisterEvent()
    {
        ServerProxy.WorldChat -= OnWorldChat;
        ServerProxy.TableChat -= onTableChat;
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
    }

    private void OnWorldChat(JsonObject json)
    {
        // The command is read on the thread that raised the event. A push without a "command" key
        // throws here, before anything is posted.
        string command = json["command"].ToString();
        MainThreadDispatcher.Post(() =>
        {
            // Unity's overloaded == reports a destroyed behaviour as null, so posted work that
            // lands after the object is destroyed is dropped instead of touching dead components.
            if (this == null) return;
            // Commands not listed here are ignored without logging.
            switch (command)
            {
                case "onWorldHornChat":
                    LoudSpeaker.Instance.PushMessage(json["message"].ToString());
                    break;
                case "onGetPlayerBag":
                    onGetPlayerBag(json);
                    break;
                case "onGetGoldenInfo":
                    onGetGoldenInfo(json);
                    break;
                case "onPlayerColorReward":
                    onPlayerColorReward(json);
                    break;
                case "onPlayerColorMulti":
                    onPlayerColorMulti(json);
                    break;
                case "onPlayerColorMultiContinue":
                    onPlayerColorMultiContinue(json);
                    break;
                case "onGetEveryColorInfo":
                    onGetEveryColorInfo(json);
                    break;
                case "onRedPacketsTime":
                    onRedPacketsTime(json);
                    break;
                case "onOpenRedPacket":
                    onOpenRedPacket(json);
                    break;
                case "onBullBalancePlayer":
                    onBullBalancePlayer(json);
                    break;
                case "onDiceBalancePlayer":
                    onDiceBalancePlayer(json);
                    break;
                case "onWorldWarningNotify":
                    onWorldWarningNotify(json);
                    break;
                case "onGetBrokenSafePay":
                    onGetBrokenSafePay(json);
                    break;
                case "onPlayerNobleReward":
                    onPlayerNobleReward(json);
                    break;
                case "onUseLuckDraw":
                    onUseLuckDraw(json);
                    break;
            }
        });
    }

    /// <summary>
    /// Called on the main thread with the deserialized reply, only when the enter request succeeds.
    /// </summary>
    protected abstract void OnEnterTable(S_RoomCache roomInfo);

    protected void EnterTable()
    {
        // Route choice: a non-null TrackUID always wins; otherwise a RoomType equal to the
        // configured private type uses the private handler, and any other value uses the normal
        // table handler.
        string route = string.Empty;
        GameContext context = Context;
        if (context.TrackUID != null)
        {
            route = "connector.entryTrackTableHandler.enter";
        }
        else
        {
            if (context.RoomType == ConfigManager.GameConfig.PrivateRoomType)
                route = "connector.entryPrivateHandler.enter";
            else
                route = "connector.entryTableHandler.enter";
        }

        IsApplicationPause = false;
        JsonObject enterJson = new JsonObject();
        // The payload follows the same choice as the route: tracking sends only the uid, and every
        // other case sends only enterType.
        if (context.TrackUID != null)
        {
            enterJson["uid"] = context.TrackUID.Value;
        }
        else
        {
            enterJson["enterType"] = context.RoomType;
        }
        ServerProxy.Proxy.request(route, enterJson, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                // The reply is deserialized twice: first as the header, to read error and code,
                // and then, on success, in full as S_RoomCache.
                S_CallBackPacketHeader callBack = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
                if (!callBack.error)
                {
                    S_RoomCache roomCache = JsonConvert.DeserializeObject<S_RoomCache>(json.ToString());
                    OnEnterTable(roomCache);
                }
                else
                {
                    // The default message formats the raw code into UNKNOWN_ERROR, and the switch
                    // replaces it for known codes. For example, ROOM_IS_FULL shows
                    // Word.ROOM_IS_FULL. Every error path ends by disposing the proxy and
                    // quitting.
                    string msg = string.Format(Word.UNKNOWN_ERROR, callBack.code);
                    switch ((ServerErrorCode) callBack.code)
                    {
                        case ServerErrorCode.FA_USER_NOT_EXIST:
                            msg = Word.FA_USER_NOT_EXIST;
                            break;
                        case ServerErrorCode.FA_ERROR_PARAMS:
                            msg = Word.FA_ERROR_PARAMSL;
                            break;
                        case ServerErrorCode.FA_ROOM_CONFIG_ERR:
                            msg = Word.FA_ROOM_CONFIG_ERR;
                            break;
                        case ServerErrorCode.FA_CAN_NOT_ENTER_ROOM:
                            msg = Word.FA_CAN_NOT_ENTER_ROOM;
                            break;
                        case ServerErrorCode.ROOM_IS_FULL:
                            msg = Word.ROOM_IS_FULL;
                            break;
                        case ServerErrorCode.FA_IN_PVP_ROOM:
                            msg = Word.YOU_ARE_ON_PVP_LOCK_STATUS;
                            break;

                    }
                    MessageBox.ShowDialog(msg,
                        MessageBox.StyleEnum.OK, delegate(bool isOK)
                        {
                            ServerProxy.Dispose();
                            Quit(true);
                        });
                }
            });
        });
    }

    protected void LeaveTable()
    {
        // Any exception from building or sending the request is swallowed, so the caller gets no
        // sign that the leave request was never sent.
        try
        {
            string route = "table.tableHandler.onLeaveTable";
            JsonObject input = new JsonObject();
            ServerProxy.Proxy.request(route, input, (Json) => { Utility.HandlerError(Json, input); });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Sends the hit report for one bullet; the outcome is not returned here, and the reply only
    /// goes through HandlerError.
    /// </summary>
    public void QueryFishLiveOrDie(ulong bulletID, List<int> targetIds, List<int> bombIds)
    {
        string route = "table.tableHandler.onBulletHitOnFish";
        JsonObject input = new JsonObject();
        input["BulletId"] = bulletID;
        // Both id lists are embedded as JSON text strings, not as arrays. An empty list becomes
        // "[]", and Newtonsoft turns a null list into "null".
        input["TargetIds"] = JsonConvert.SerializeObject(targetIds);
        input["BombIds"] = JsonConvert.SerializeObject(bombIds);
        ServerProxy.Proxy.request(route, input, (Json) => { Utility.HandlerError(Json, input); });
    }

    public void ReleaseSkill(int type, float x, float y, int targetID = 0)
    {
        string route = "table.tableHandler.onTableChairUseItem";
        JsonObject input = new JsonObject();
        input["Type"] = type;
        input["x"] = x;
        input["y"] = y;
        // A targetID of 0 means no target, so the key is left out entirely instead of being sent
        // as 0.
        if (targetID != 0)
        {
            input["targetId"] = targetID;
        }
        ServerProxy.Proxy.request(route, input, (Json) =>
        {
            Debug.Log(Json);
            Utility.HandlerError(Json, input);
        });
    }

    public void ChangeChairCannon(int cannonType, int cannonMultiType)
    {
        string route = "table.tableHandler.onChairChangeCannon";
        JsonObject input = new JsonObject();
        input["Type"] = cannonType;
        // The multiplier choice is sent under the key "Energy".
        input["Energy"] = cannonMultiType;
        ServerProxy.Proxy.request(route, input, (Json) => { Utility.HandlerError(Json, input); });
    }

    public void UnlockEnergy()
    {
        string route = "object.playerHandler.onUnlockEnergy";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (Json) => { Utility.HandlerError(Json, input); });
    }

    /// <summary>
    /// Virtual teardown hook; overrides should call base so that UnRegisterEvent still runs.
    /// </summary>
    protected virtual void Dispose()
    {
        UnRegisterEvent();
    }

    /// <summary>
    /// Subscribed directly to NetWorkStateChangeEvent. Unlike the chat pushes, it is not routed
    /// through MainThreadDispatcher here.
    /// </summary>
    protected abstract void NetWorkStateChanged(NetWorkState state);

    protected abstract void onTableSendFish(JsonObject json);

    protected abstract void onTableChangeScene(JsonObject json);

    protected void GetBagInfo()
    {
        string route = "object.playerHandler.onGetPlayerBag";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { Utility.HandlerError(json, input); });
    }

    /// <summary>
    /// Fire request. It is stamped with TimeStampManager.Now, the server-adjusted clock that the
    /// sync coroutine maintains, so shots fired before the first sync carry an unsynced time.
    /// </summary>
    protected void SendBullet(float angle, ulong bulletId, int target = 0)
    {
        string route = "table.tableHandler.onTableChairFire";
        JsonObject input = new JsonObject();
        input["Angle"] = angle;
        input["Time"] = TimeStampManager.Now;
        input["targetId"] = target;
        // The ulong id is sent as decimal text; for example, 18446744073709551615 stays exact as a
        // string, which a JSON number would not guarantee.
        input["bulletId"] = bulletId.ToString();
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                // Unlike most requests, the reply goes to the subclass on the main thread rather
                // than through Utility.HandlerError.
                HandleSendBulletResult(json);
            });
        });
    }

    public void GetEntity(int type, int id)
    {
        string route = "table.tableHandler.getEntity";
        JsonObject input = new JsonObject();
        input["type"] = type;
        input["id"] = id;

        ServerProxy.Proxy.request(route, input, (json) =>
        {
            Utility.HandlerError(json, input);
        });
    }

    /// <summary>
    /// The abstract handlers from here on are called only from onTableChat, on the main thread,
    /// with the full push JSON.
    /// </summary>
    protected abstract void onChairCatchFish(JsonObject json);
    
    protected abstract void onChairFire(JsonObject json);
    
    protected abstract void onSitDownChair(JsonObject json);
    
    protected abstract void onLeaveUpChair(JsonObject json);
    
    protected abstract void onTableFrozen(JsonObject json);
    
    protected abstract void onTableLockFish(JsonObject json);
    
    protected abstract void onTableCrazy(JsonObject json);
    
    protected abstract void onTableChairBomb(JsonObject json);
    
    protected abstract void onTableChairSummon(JsonObject json);
    
    protected abstract void onTableChairFinger(JsonObject json);
    
    protected abstract void onChairChangeCannon(JsonObject json);

    protected abstract void onUnlockEnergy(JsonObject json);

    protected abstract void onBrokenSafe(JsonObject json);

    protected abstract void onTableMsgChat(JsonObject json);

    protected abstract void onGetPlayerBag(JsonObject json);
    
    protected abstract void onUpdatePool(JsonObject json);

    protected abstract void onGetGoldenInfo(JsonObject json);

    protected abstract void onChairLevelUp(JsonObject json);

    protected abstract void onRefreshRole(JsonObject json);

    /// <summary>
    /// Virtual no-op hooks: subclasses override only the features they show, and the rest ignore
    /// their pushes.
    /// </summary>
    protected virtual void onPlayerColorReward(JsonObject json) { }

    protected virtual void onPlayerColorMulti(JsonObject json) { }

    protected virtual void onPlayerColorMultiContinue(JsonObject json) { }

    /// <summary>
    /// Receives the reply to SendBullet, not a push.
    /// </summary>
    protected abstract void HandleSendBulletResult(JsonObject Json);

    protected abstract void onGiftToPlayer(JsonObject json);
    
    /// <summary>
    /// Receives the reply to CheckBullet on the main thread.
    /// </summary>
    protected virtual void onCheckBulletCallBack(JsonObject json) { }

    protected virtual void onGetEveryColorInfo(JsonObject json) { }

    /// <summary>
    /// The key names "Massage" and "Cid" are sent exactly as spelled, and Cid is fixed to "*". The
    /// reply goes to SendChatMessageCallBack on the main thread.
    /// </summary>
    public void SendChatMessage(string message)
    {
        string route = "table.tableHandler.onTableMsgChat";
        JsonObject input = new JsonObject();
        input["Massage"] = message;
        input["Cid"] = "*";
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() => { SendChatMessageCallBack(json); });
        });
    }

    public void GetGoldenInfo()
    {
        string route = "table.tableHandler.onGetGoldenInfo";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { Utility.HandlerError(json, input); });
    }

    /// <summary>
    /// The reply goes to OnCheckMoney on the main thread; it is not passed through HandlerError.
    /// </summary>
    public void CheckMoney()
    {
        string route = "table.tableHandler.checkMoney";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) =>
         {
             MainThreadDispatcher.Post(() => { OnCheckMoney(json); });
         });
    }

    public void CheckBullet(string clientBulletID)
    {
        string route = "table.tableHandler.checkBullet";
        JsonObject input = new JsonObject();
        input["clientId"] = clientBulletID;
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() => { onCheckBulletCallBack(json); });
        });
    }
   

    protected virtual void OnCheckMoney(JsonObject json) { }

    /// <summary>
    /// The reply is posted to the main thread, but only for error handling; no subclass hook sees
    /// it.
    /// </summary>
    protected void GetEveryColorInfo()
    {
        string route = "miniColor.colorHandler.onGetEveryColorInfo";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { Utility.HandlerError(json, input); }); });
    }

    public void ApplyBankSafe()
    {
        string route = "table.tableHandler.onBrokenSafe";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { Utility.HandlerError(json, input); }); });
    }

    public void GetPVPRank()
    {
        string route = "table.tableHandler.onGetPlayerCheckRank";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (Json) => { MainThreadDispatcher.Post(() => { Utility.HandlerError(Json, input); }); });
    }

    /// <summary>
    /// Takes no arguments; the dispatcher drops the push payload for this command.
    /// </summary>
    protected virtual void onLockFishNotify() { }

    protected virtual void onOpenRedPacket(JsonObject json) { }

    protected virtual void onGetPlayerCheckRank(JsonObject json) { }

    protected virtual void onPvPBalanceReward(JsonObject json) { }
	
    protected virtual void onCannonEnergyUpdate(JsonObject json) { }
    /// <summary>
    /// First step of the finger-guess flow: request info, then StartFingerGuess with a choice, then
    /// FingerGuessBalance. Each reply goes to its OnXxxCallBack, while the matching PSRBox pushes
    /// reach OnGetFingerGuessInfo, OnStartFingerGuess and OnFingerGuessBalance through onTableChat.
    /// </summary>
    protected void GetFingerGuessInfo()
    {
        string route = "table.tableHandler.onGetPSRBoxInfo";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { OnGetFingerGuessInfoCallBack(json); }); });
    }

    protected virtual void OnGetFingerGuessInfoCallBack(JsonObject json) { }

    public void StartFingerGuess(int type)
    {
        string route = "table.tableHandler.onCheckPSRBoxResult";
        JsonObject input = new JsonObject();
        input["type"] = type;
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { OnStartFingerGuessCallBack(json); }); });
    }

    protected virtual void OnGetFingerGuessInfo(JsonObject json) { }

    protected virtual void StartFingerGuessCallBack(JsonObject json) { }

    protected virtual void OnStartFingerGuess(JsonObject json) { }

    protected virtual void OnStartFingerGuessCallBack(JsonObject json) { }

    public void FingerGuessBalance()
    {
        string route = "table.tableHandler.onCheckPSRBoxFinished";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { OnFingerGuessBalanceCallBack(json); }); });
    }

    protected virtual void OnFingerGuessBalanceCallBack(JsonObject json) { }

    protected virtual void OnFingerGuessBalance(JsonObject json) { }

    /// <summary>
    /// Implementations decide how to leave the scene. Every fatal error path here disposes the
    /// proxy first and then calls this with true.
    /// </summary>
    protected abstract void Quit(bool isToMainPage = true);

    protected virtual void SendChatMessageCallBack(JsonObject json) { }

    /// <summary>
    /// Started only on the successful Init path of OnStart. Each pass sends a request and then
    /// waits the configured interval without waiting for the reply, so several checks can be in
    /// flight when the interval is shorter than a round trip.
    /// </summary>
    protected IEnumerator CheckTime()
    {
        while (ContinueCheckTime)
        {
            CheckServerTime();
            yield return new WaitForSeconds(ConfigManager.GameConfig.CheckTimeInterval);
        }
    }

    private void CheckServerTime()
    {
        string route = "table.tableHandler.checkTime";
        JsonObject input = new JsonObject();
        input["time"] = TimeStampManager.Now;
        // Measured with the local Utility.NowTimeStamp, not the adjusted clock, so the difference
        // below is the real round trip in milliseconds.
        long tiemBeforeCheck = Utility.NowTimeStamp;
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            long timeAfterCheck = Utility.NowTimeStamp;
            // Example: sent at 1000 and answered at 1080, the round trip is 80 ms, so 40 is added
            // to the server's reported time.
            S_CheckTimeResult result = JsonConvert.DeserializeObject<S_CheckTimeResult>(json.ToString());
            //网络通路时间->计算依据是通讯是对半的
            long serverTime = result.serverTime + (long) ((timeAfterCheck - tiemBeforeCheck)/2.0);
            // The result is applied through a main-thread coroutine, because StartCoroutine and
            // the fish pool must be touched there.
            MainThreadDispatcher.Post(() => { StartCoroutine(DelayApplyServerTime(serverTime)); });
            // Written on the reply thread and read by the CheckTime loop on the main thread; the
            // loop stops at its next check after its current wait ends.
            if (timeAfterCheck - tiemBeforeCheck < 10)
            {
                //如果往返时间小于10毫秒就已经足够准确了
                ContinueCheckTime = false;
            }
        });
    }

    /// <summary>
    /// Instead of jumping the clock, this runs every pooled fish at double or half speed for |diff|
    /// seconds and then commits the new time. Example: serverTime 5000 and client 4700 give diff
    /// 0.3, so fish run at 2x for 0.3 s, and ServerTime then becomes 5000 + 300 = 5300.
    /// </summary>
    private IEnumerator DelayApplyServerTime(long serverTime)
    {
        //服务器时间 - 客户端时间 => 正数表示客户端慢了，负数表示客户端已经超前
        long clientTime = TimeStampManager.Now;
        float diff = (serverTime - clientTime) / 1000f;
        // With diff exactly 0, speeds are left unchanged and the wait below takes no time.
        foreach (var fish in FishFactory.Instance.FishPool)
        {
            //客户端慢了，就会加快速度
            if (diff > 0) fish.Value.SpeedMulti = 2;
            //客户端快了，就会减慢速度
            else if (diff < 0) fish.Value.SpeedMulti = 0.5f;
        }
        yield return new WaitForSeconds(Mathf.Abs(diff));
        // Every fish still in the pool after the wait, including any spawned during it, is reset
        // to normal speed.
        foreach (var fish in FishFactory.Instance.FishPool)
        {
            //重新回到正常时间
            fish.Value.SpeedMulti = 1;
        }
        // The waited time is added because serverTime was estimated before the wait began; without
        // it the stored clock would lag by |diff|.
        TimeStampManager.ServerTime = serverTime + (long)(Mathf.Abs(diff) * 1000);
    }

    /// <summary>
    /// Called from the red packet UI's click delegate; the reply goes to OnOpenRedPacketCallBack on
    /// the main thread.
    /// </summary>
    protected void CrabRedPacket(int id)
    {
        string route = "redPackets.redPacketsHandler.onOpenRedPacket";
        JsonObject input = new JsonObject();
        input["id"] = id;
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { OnOpenRedPacketCallBack(json); }); });
    }

    /// <summary>
    /// Only one red packet UI exists at a time, found by the configured object name; a push that
    /// arrives while one is showing is dropped.
    /// </summary>
    private void onRedPacketsTime(JsonObject json)
    {
        GameObject obj = GameObject.Find(ConfigManager.GameConfig.RedPacketGameObjectName);
        //证明已经有一个红包在显示了
        if (obj != null) return;
        // Convert.ToInt32 throws on non-numeric text, so a malformed id stops the handler before
        // any UI is created. The parsed id is captured by the click delegate below.
        int redPacketId = Convert.ToInt32(json["redPacketId"].ToString());
       
        {
            var rplPrefab = Resources.Load("UI/RedPacket") as GameObject;
            if (rplPrefab != null)
            {
                // The camera is set on the loaded prefab asset itself, before cloning, so the
                // instance inherits it.
                rplPrefab.GetComponent<Canvas>().worldCamera = Camera.main;
                var rpl =
                    Instantiate(rplPrefab, Vector3.zero, Quaternion.identity) as
                        GameObject;
                if (rpl != null)
                {
                    // The rename lets later pushes and OnOpenRedPacketCallBack find this instance
                    // with GameObject.Find.
                    rpl.name = ConfigManager.GameConfig.RedPacketGameObjectName;
                    rpl.GetComponent<RedPacket>().OnClick = delegate
                    {
                        CrabRedPacket(redPacketId);
                    };
                }
            }
        }
    }
    /// <summary>
    /// Only the error case is handled: the visible packet is told that the grab failed. On success
    /// nothing happens here.
    /// </summary>
    private void OnOpenRedPacketCallBack(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_CallBackPacketHeader header = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (header.error)
        {
            GameObject obj = GameObject.Find(ConfigManager.GameConfig.RedPacketGameObjectName);
            if (obj != null)
            {
                obj.GetComponent<RedPacket>().CrabFailed();
            }
        }
    }

    protected virtual void onBullBalancePlayer(JsonObject json)
    {
    }

    protected virtual void onWorldWarningNotify(JsonObject json)
    {
        Debug.Log(json.ToString());
        // A push without the "massage" key is only logged, and no tip is shown.
        if (json.ContainsKey("massage"))
        {
            GlobalTips.Show(json["massage"].ToString());
        }
    }

    protected virtual void onDiceBalancePlayer(JsonObject json) { }

    protected virtual void onGetBrokenSafePay(JsonObject json) { }

    protected virtual void onPlayerNobleReward(JsonObject json) { }

    protected virtual void onUseLuckDraw(JsonObject json) { }
    
    protected virtual void onGetJigsawPageCallBack(JsonObject json) { }

    protected virtual void onGetJigsawPage(JsonObject json) { }
    
    protected virtual void onGetJigsawRewardCallBack(JsonObject json) { }

    protected virtual void onGetJigsawReward(JsonObject json) { }

    protected virtual void onGiveJigsawItemsCallBack(JsonObject json,int id,int count) { }

    protected virtual void onGiveJigsawItems(JsonObject json) { }

    /// <summary>
    /// The type comes from Global.Instance.FragmentConfig, so that config must be loaded before
    /// this is called.
    /// </summary>
    protected virtual void GetJigsawPage()
    {
        string route = "table.tableHandler.onGetJigsawPage";
        JsonObject input = new JsonObject();
        input["type"] = Global.Instance.FragmentConfig.type;
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { onGetJigsawPageCallBack(json); }); });
    }

    public virtual void GetJigsawReward()
    {
        string route = "table.tableHandler.onGetJigsawReward";
        JsonObject input = new JsonObject();
        input["type"] = Global.Instance.FragmentConfig.type;
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { onGetJigsawRewardCallBack(json); }); });
    }

    /// <summary>
    /// The callback receives itemId and itemCount, captured from this call, alongside the reply.
    /// </summary>
    public virtual void GiveJigsawItems(int itemId,int itemCount,int recvId)
    {
        string route = "table.tableHandler.onGiveJigsawItems";
        JsonObject input = new JsonObject();
        input["itemId"] = itemId;
        input["itemCount"] = itemCount;
        input["recvId"] = recvId;
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() => { onGiveJigsawItemsCallBack(json, itemId, itemCount); });
        });
    }

    protected virtual void onCheckFruiteMachineResult(JsonObject json) { }

    protected virtual void onGetFruiteMachineInfo(JsonObject json) { }

    public virtual void GetFruiteMachinePageInfo()
    {
        string route = "table.tableHandler.onGetPSRSlotBoxInfo";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { Utility.HandlerError(json, input); }); });
    }


    /// <summary>
    /// The message string is sent verbatim as "multiArray"; no parsing or validation is done here.
    /// </summary>
    public virtual void CheckFruiteMachineResult(string message)
    {
        string route = "table.tableHandler.onCheckPSRSlotBoxResult";
        JsonObject input = new JsonObject();
        input["multiArray"] = message;
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { CheckFruiteMachineResultCallBack(json); }); });
    }

    protected virtual void CheckFruiteMachineResultCallBack(JsonObject json) { }

    public virtual void CheckFruiteMachineGameBalance()
    {
        string route = "table.tableHandler.onCheckPSRSlotBoxFinished";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { Utility.HandlerError(json, input); }); });
    }

    protected virtual void onFruiteMachineGameBalance(JsonObject json) { }

    public virtual void CheckSuddenReward()
    {
        string route = "table.tableHandler.onCheckSuddenReward";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Debug.Log(json.ToString());
                Utility.HandlerError(json, input);
            });
        });
    }

    protected virtual void onCheckSuddenReward(JsonObject json) { }

    protected virtual void onRandomSuddenReward(JsonObject json) { }

    /// <summary>
    /// true sends type 1, and false sends type 0.
    /// </summary>
    public void GetBrokenSafePay(bool isGold)
    {
        string route = "object.payHandler.onGetBrokenSafePay";
        JsonObject input = new JsonObject();
        input["type"] = isGold ? 1 : 0;
        ServerProxy.Proxy.request(route, input, (json) => { MainThreadDispatcher.Post(() => { Utility.HandlerError(json, input); }); });
    }
    

    /// <summary>
    /// Same pattern as OnWorldChat: the command is read on the raising thread, then the switch runs
    /// on the main thread unless the behaviour has been destroyed; unlisted commands are ignored.
    /// </summary>
    private void onTableChat(JsonObject json)
    {
        string command = json["command"].ToString();
        MainThreadDispatcher.Post(() =>
        {
            if (this == null) return;
            switch (command)
            {
                case "onTableSendFish":
                    onTableSendFish(json);
                    break;
                case "onTableChangeScene":
                    onTableChangeScene(json);
                    break;
                case "onChairCatchFish":
                    onChairCatchFish(json);
                    break;
                case "onChairFire":
                    onChairFire(json);
                    break;
                case "onSitDownChair":
                    onSitDownChair(json);
                    break;
                case "onLeaveUpChair":
                    onLeaveUpChair(json);
                    break;
                case "onTableFrozen":
                    onTableFrozen(json);
                    break;
                case "onTableLockFish":
                    onTableLockFish(json);
                    break;
                case "onTableCrazy":
                    onTableCrazy(json);
                    break;
                case "onTableChairBomb":
                    onTableChairBomb(json);
                    break;
                case "onTableChairFinger":
                    onTableChairFinger(json);
                    break;
                case "onTableChairSummon":
                    onTableChairSummon(json);
                    break;
                case "onChairChangeCannon":
                    onChairChangeCannon(json);
                    break;
                case "onUnlockEnergy":
                    onUnlockEnergy(json);
                    break;
                case "onBrokenSafe":
                    onBrokenSafe(json);
                    break;
                case "onTableMsgChat":
                    onTableMsgChat(json);
                    break;
                case "onUpdatePool":
                    onUpdatePool(json);
                    break;
                case "onChairLevelUp":
                    onChairLevelUp(json);
                    break;
                case "onRefreshRole":
                    onRefreshRole(json);
                    break;
                case "onGiftToPlayer":
                    onGiftToPlayer(json);
                    break;
                case "onLockFishNotify":
                    onLockFishNotify();
                    break;
                case "onGetPlayerCheckRank":
                    onGetPlayerCheckRank(json);
                    break;
                case "onPvPBalanceReward":
                    onPvPBalanceReward(json);
                    break;
                // Server PSRBox pushes are renamed to the finger-guess hooks: info, result and
                // finished map to OnGetFingerGuessInfo, OnStartFingerGuess and
                // OnFingerGuessBalance.
                case "onGetPSRBoxInfo":
                    OnGetFingerGuessInfo(json);
                    break;
                case "onCheckPSRBoxResult":
                    OnStartFingerGuess(json);
                    break;
                case "onCheckPSRBoxFinished":
                    OnFingerGuessBalance(json);
                    break;
                case "onGetJigsawPage":
                    onGetJigsawPage(json);
                    break;
                case "onGetJigsawReward":
                    onGetJigsawReward(json);
                    break;
                // PSRSlotBox pushes map to the fruit-machine hooks in the same way: result, info
                // and finished.
                case "onCheckPSRSlotBoxResult":
                    onCheckFruiteMachineResult(json);
                    break;
                case "onGetPSRSlotBoxInfo":
                    onGetFruiteMachineInfo(json);
                    break;
                case "onCheckPSRSlotBoxFinished":
                    onFruiteMachineGameBalance(json);
                    break;
                case "onRandomSuddenReward":
                    onRandomSuddenReward(json);
                    break;
                case "onCheckSuddenReward":
                    onCheckSuddenReward(json);
                    break;
                  }
        });
    }
}
