/*
 * Runs the client side of a banker-versus-doors card table. Server messages reach the overridden
 * handlers as JSON, are deserialized with Newtonsoft.Json, and update the seats, the four betting
 * doors, the banker seat, the pool label and the chat. Button handlers call request methods
 * inherited from the base class. The CurrentState setter is where phase changes clear the desk,
 * freeze or unfreeze doors and start countdowns. A round runs from onGameStart (betting) through
 * onPushMultiCache (other players' bets animated in batches) to onGameBalance, whose coroutine
 * deals, reveals, moves coins and ends in Rest. Start wires events and calls Enter; OnDestroy
 * unwires them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// Handlers marked override replace members of BullFightBehaver. Public methods here are the
/// targets for scene buttons, and the static Instance gives other components access to the live
/// table.
/// </summary>
public class BullFight : BullFightBehaver
{
    /// <summary>
    /// Chair IDs also serve as indexes into SeatPlayers and into the per-chair rows of balance
    /// data. Chair 0 is the banker, chairs 1 and 5 are filled only through the hero paths, and 9
    /// stands for players standing without a seat.
    /// </summary>
    const int NoSeatChairID = 9;
    const int MasterChaidID = 0;
    public static readonly int InvalidChairID = -1;
    /// <summary>
    /// Seconds to wait after each card face is revealed during balance, so five reveals take five
    /// seconds.
    /// </summary>
    const float OpenCardTime = 1f;
    const int NoSeatSceneIndex = 9;
    const int Master2PoolGoldCount = 10;
    /// <summary>
    /// Upper bound on _ChatHistory. When it is full, the oldest message is dropped before the new
    /// one is inserted.
    /// </summary>
    const int MAX_MESSAGE_COUNT = 20;
    const int HitWinnerChairID = 1;
    const int ScoreWinnerChairID = 5;
    const int CardCount = 5;

    /// <summary>
    /// Anchor for chat popups sent from chair 9, the seatless players.
    /// </summary>
    public Transform TalkTransform;
    /// <summary>
    /// Indexed by chair ID. Entries may be null, and most lookups guard against that.
    /// </summary>
    public List<SeatPlayer> SeatPlayers;
    /// <summary>
    /// Door index matches the bet type sent by the server, the column in each balance scene row,
    /// and cardFace index minus one.
    /// </summary>
    public List<Door> Doors;   
    /// <summary>
    /// Assigned in Start and cleared in OnDestroy, so it is null outside the scene's lifetime.
    /// </summary>
    public static BullFight Instance;
    /// <summary>
    /// Coins fly from here for seatless and hero bets, and coins left on a door after payouts fly
    /// back here.
    /// </summary>
    public Transform NoChairSeat;
    public SelfSeat Self;
    public Text StateMessage;  
    public Master MasterSeat;
    public Text PoolText;
    public LoudSpeaker LoudSpeakerInstance;
    public GameObject DropBox;
    public Sprite HeaderPlaceHolder;

    enum StateEnum
    {
        GameStart,
        Balance,
        Rest,
        Waiting
    }

    /// <summary>
    /// Per-uid results from onBullBalancePlayer. A later message for the same uid overwrites the
    /// earlier one. ShowPupUpNumber reads them and then clears the dictionary.
    /// </summary>
    Dictionary<int, S_BullFightBalancePlayer> _balancePlayers = new Dictionary<int, S_BullFightBalancePlayer>();


    /// <summary>
    /// Face-down cards spawned by SendCard. YieldGameBalance despawns them by index as the faces
    /// are shown.
    /// </summary>
    List<Transform> BackCards = new List<Transform>();
    /// <summary>
    /// Newest message first, at index 0, so the chat dialog receives it already in reverse arrival
    /// order.
    /// </summary>
    List<S_BullFightChat> _ChatHistory = new List<S_BullFightChat>();
    long _pool;
    /// <summary>
    /// Always assign through this property so PoolText stays in step with the stored value.
    /// </summary>
    long Pool
    {
        get { return _pool; }
        set
        {
            _pool = value;
            PoolText.text = value.ToString();
        }
    }


    /// <summary>
    /// Remaining betting time from the server, in milliseconds.
    /// </summary>
    long GameStartTime;
    /// <summary>
    /// Countdown length in seconds for the Rest and Waiting phases. It must be set before
    /// CurrentState is assigned, because the setter reads it.
    /// </summary>
    float LeftTime;
    StateEnum _currentState;
    /// <summary>
    /// Every assignment runs the side effects, even when the value does not change. Re-entering
    /// GameStart therefore clears the desk again and starts a fresh hero cache.
    /// </summary>
    StateEnum CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            // Stops any running countdown on the label, so two tweens never write the text at
            // once.
            LeanTween.cancel(StateMessage.gameObject);
            switch (value)
            {
                case StateEnum.GameStart:
                    {
                        Self.BetMoney = 0;
                        // Whole seconds. For example, a timer of 15800 ms becomes 15, and the
                        // tween counts from 15 to 0 over 15 seconds, showing the floor of the
                        // current value.
                        float initTime = Mathf.FloorToInt(GameStartTime / 1000f);
                        LeanTween.value(StateMessage.gameObject, (float v) =>
                        {
                            // The banker cannot bet, so the banker sees a waiting text and
                            // everyone else sees a bet prompt.
                            if(Self.IsSelfMaster)
                            {
                                StateMessage.text = string.Format(Word.WaitOtherBet, Mathf.FloorToInt(v));
                            }
                            else
                            {
                                StateMessage.text = string.Format(Word.PleaseBet, Mathf.FloorToInt(v));
                            }
                            
                           

                        }, initTime, 0, initTime);
                        // CleanDesk also stops all coroutines on this component, so a balance
                        // sequence still running is cut off when a new round starts.
                        CleanDesk();
                        foreach (var p in Doors)
                        {
                            p.IsFrozen = false;
                        }
                        // Bet buttons are re-evaluated after BetMoney is reset to zero above.
                        Self.UpdateMultiButtonState();

                        // A new cache collects hero bets for this round through onHeroBullMulti.
                        // onPushMultiCache drains it.
                        _heroCache = new BullFightHeroCache();
                    }
                    break;
                // No countdown here. The label stays fixed until YieldGameBalance clears it.
                case StateEnum.Balance:
                    {
                        StateMessage.text = Word.BullFightBalancing;
                        Self.DisableAllMultiButtons();
                        foreach (var p in Doors)
                        {
                            p.IsFrozen = true;
                        }
                        break;
                    }
                case StateEnum.Rest:
                    {
                        CleanDesk();
                        Self.DisableAllMultiButtons();
                        foreach (var p in Doors)
                        {
                            p.IsFrozen = true;
                        }
                        // Counts down from LeftTime. YieldGameBalance has already reduced that
                        // value by the time spent animating.
                        LeanTween.value(StateMessage.gameObject, (float v) =>
                        {
                            StateMessage.text = string.Format(Word.BullFightRest, Mathf.FloorToInt(v));
                        }, LeftTime, 0, LeftTime);
                        break;
                    }
                // Used when joining mid-round. The countdown goes to a pooled MessageText instead
                // of StateMessage, and the text is returned to the factory when the tween
                // completes.
                case StateEnum.Waiting:
                    {
                        foreach (var p in Doors)
                        {
                            p.IsFrozen = true;
                        }
                        Self.DisableAllMultiButtons();
                        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.MessageText);
                        MessageText messageText = t.GetComponent<MessageText>();                        
                        LeanTween.value(t.gameObject, (float v) =>
                        {
                            messageText.Show(string.Format(Word.BullFightWaitingNextRound, Mathf.FloorToInt(v)));
                        }, LeftTime, 0, LeftTime).onComplete = () =>
                        {
                            BullFightFactory.Instance.DeSpwan(t);
                        };                       
                        break;
                    }
            }

            // Stored only after the side effects run. UpDataFellowBankerButtonState reads
            // CurrentState, so it must run after this assignment.
            _currentState = value;
            UpDataFellowBankerButtonState();
        }
    }

    #region Message Handle method

    /// <summary>
    /// On error, the code is mapped to a message, and closing the dialog leaves the room. On
    /// success, the local seat is filled first, then table roles, pool, banker fallback, hero
    /// seats, phase and red packets are restored from the table snapshot.
    /// </summary>
    protected override void OnEnterRoomCallBack(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callback.error)
        {
            // Fallback text carrying the raw code, used for codes without a specific message.
            string errorMessage = string.Format(Word.UNKNOWN_ERROR, callback.code);
            switch (callback.code)
            {
                case (int)ServerErrorCode.FA_USER_NOT_EXIST:
                    errorMessage = Word.BULL_FA_USER_NOT_EXIST;
                    break;
                case (int)ServerErrorCode.FA_CAN_NOT_ENTER_ROOM:
                    errorMessage = Word.BULL_FA_CAN_NOT_ENTER_ROOM;
                    break;
                default:
                    break;
            }
            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK, (bool v) =>
            {
                Exit();
            });
        }
        else
        {
            S_BullFightTable table = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightTable>(json["table"].ToString());
            // The local seat is built from the global player profile rather than from a server
            // role entry.
            S_BullFightRoleInfo selfInfo = new S_BullFightRoleInfo();
            selfInfo.uid = Global.Instance.UID;
            selfInfo.nickName = Global.Instance.PlayerInfo.nickname;
            selfInfo.vip = Global.Instance.PlayerInfo.vip_level;
            selfInfo.money = Global.Instance.PlayerInfo.money;
            Self.PlayerTakeSeat(selfInfo);
            if (table != null)
            {
                if (table.role != null)
                {
                    foreach (var seatInfo in table.role)
                    {
                        if (seatInfo.chairId == MasterChaidID)
                        {
                            // If the local player holds the banker chair, bet buttons are
                            // refreshed immediately so banker-only rules take effect.
                            if (seatInfo.uid == Self.RoleInfo.uid)
                            {
                                Self.IsSelfMaster = true;
                                Self.UpdateMultiButtonState();
                            }
                            MasterSeat.PlayerTakeSeat(seatInfo);
                        }
                        else if (seatInfo.chairId != HitWinnerChairID&& seatInfo.chairId != ScoreWinnerChairID)
                        {
                            
                            // Chairs 1 and 5 are skipped in the role list. Heroes are seated from
                            // pointRole below.
                            SeatPlayers[seatInfo.chairId].PlayerTakeSeat(seatInfo);                            
                        }
                    }
                }

                Pool = table.pool;
                // With no human banker in the snapshot, a system banker fills the seat.
                if(!MasterSeat.HasBeenTaken)
                {
                    MasterSeat.SystemPlayerTakeSeat();
                }
                if(table.pointRole !=null)
                {
                    if(table.pointRole.hasHitWinner)
                    {
                        // Hero entries have their chair ID overwritten to the fixed hero chair
                        // before seating.
                        table.pointRole.hitWinner.chairId = HitWinnerChairID;
                        SeatPlayers[HitWinnerChairID].PlayerTakeSeat(table.pointRole.hitWinner);
                    }
                    if (table.pointRole.hasScoWinner)
                    {
                        table.pointRole.scoWinner.chairId = ScoreWinnerChairID;
                        SeatPlayers[ScoreWinnerChairID].PlayerTakeSeat(table.pointRole.scoWinner);
                    }
                }
            }
            

            // "gameStart" resumes betting with the remaining time and restores per-door totals.
            // Any other status shows the waiting countdown until the next round.
            if (table.status == "gameStart")
            {
                GameStartTime = table.timer;
                CurrentState = StateEnum.GameStart;

                for(int i =0;i< Doors.Count;i++)
                {
                    // tableMulti and selfMulti are read by door index, so both lists need at least
                    // Doors.Count entries.
                    Doors[i].Init(table.tableMulti[i], table.selfMulti[i]);
                }
            }
            else
            {
                // Milliseconds to seconds. For example, 8000 becomes 8.0.
                LeftTime = table.timer / 1000f;
                CurrentState = StateEnum.Waiting;
            }

            // Kept for the red packet dialog opened later by OnRedPacketButtonClicked.
            _redPacketAmount = table.redPacket;
            MasterSeat.AddBankerFellower(table.follow);
        }
    }

    List<long> _redPacketAmount;

    /// <summary>
    /// Ordinary sit-down messages for the hero chairs are ignored. Those seats change only through
    /// onBullRefreshHero and onBullClearHero.
    /// </summary>
    protected override void onSitDownChair(SimpleJson.JsonObject json)
    {
        S_BullFightRoleInfo roleInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightRoleInfo>(json["role"].ToString());
        if (roleInfo.chairId != HitWinnerChairID && roleInfo.chairId != ScoreWinnerChairID)
        {
            SitDownChairByRole(roleInfo);
        }        
    }

    /// <summary>
    /// The banker chair goes to MasterSeat, and the local banker flag is set when the role is the
    /// local player. Any other chair indexes SeatPlayers directly, with no range check. A null role
    /// is ignored.
    /// </summary>
    void SitDownChairByRole(S_BullFightRoleInfo role)
    {
        if (role != null)
        {
            if (role.chairId == MasterChaidID)
            {
                MasterSeat.PlayerTakeSeat(role);
                if (role.uid == Self.RoleInfo.uid)
                {
                    Self.IsSelfMaster = true;
                    Self.UpdateMultiButtonState();
                }
            }
            else
            {
                SeatPlayers[role.chairId].PlayerTakeSeat(role);
            }
        }
    }

    /// <summary>
    /// Hero chairs are ignored. Chair IDs outside SeatPlayers return null and are ignored too. The
    /// banker branch runs only when SeatPlayers holds a non-null entry at index 0.
    /// </summary>
    protected override void onLeaveUpChair(SimpleJson.JsonObject json)
    {
        int chairID = Convert.ToInt32(json["chairId"].ToString());
        if (chairID == HitWinnerChairID || chairID == ScoreWinnerChairID)
        {
            return;
        }
        SeatPlayer player = GetPlayerByChairId(chairID);
        if (player != null)
        {
            if (chairID == MasterChaidID)
            {                
                // Clears the local banker flag only when the departing banker is the local player,
                // before the seat is replaced.
                if (MasterSeat.RoleInfo != null && MasterSeat.RoleInfo.uid == Self.RoleInfo.uid)
                {
                    Self.IsSelfMaster = false;
                }
                // A vacated banker chair is refilled with the system banker rather than left
                // empty.
                MasterSeat.SystemPlayerTakeSeat();                               
            }
            else
            {                
                player.PlayerLeaveSeat();
            }
        }
    }

    /// <summary>
    /// Seats not found in SeatPlayers are ignored. Hero seats open hero details, the player's own
    /// seat stands up, another player's seat shows their profile, and an empty seat is taken unless
    /// the player already sits elsewhere.
    /// </summary>
    public void OnClickSeat(SeatPlayer player)
    {
        if(player!=null)
        {
            int? chairID = GetChairIDBySeat(player);
            if (chairID != null)
            {
                //jump hero detail.
                if (chairID == HitWinnerChairID || chairID == ScoreWinnerChairID)
                {
                    // The hero request uses the string key "hit" for chair 1 and "sco" for chair
                    // 5.
                    GetHeroInfo(chairID == HitWinnerChairID? "hit" : "sco");
                }
                else
                {
                    if (player.HasBeenTaken)
                    {
                        if (player.RoleInfo.uid == Global.Instance.UID)
                        {
                            LeaveSeat((int)chairID);
                        }
                        else
                        {
                            GetPlayerInfo(player.RoleInfo.uid);
                        }
                    }
                    else
                    {
                        if (IsSelfOnDesk)
                        {
                            ShowPupupTextOnChairID((int)chairID, Word.BULL_ON_DESK_ALREADY);
                        }
                        else
                        {
                            TakeSeat((int)chairID);
                        }
                    }
                }
            }                       
        }        
    }

    /// <summary>
    /// Opens a pooled detail panel with the requested player's profile.
    /// </summary>
    protected override void onGetPlayerInfo(SimpleJson.JsonObject json)
    {
        S_Player info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_Player>(json["player"].ToString());
        Transform trans = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightPlayerDetail);
        trans.GetComponent<BullFightPlayerDetail>().Show(info);
    }

    /// <summary>
    /// Only three error codes produce feedback, shown as a popup at the requested chair. Other
    /// codes and success do nothing here, since seats are filled by onSitDownChair.
    /// </summary>
    protected override void onTakeSeatCallBack(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        S_TakeSeatCallBack packet = Newtonsoft.Json.JsonConvert.DeserializeObject<S_TakeSeatCallBack>(json.ToString());
        if(packet.error)
        {
            if(packet.code == (int)ServerErrorCode.NOT_ENOUGH_MONEY)
            {
                // For a money shortfall, rule is formatted as an amount.
                string message = string.Format(Word.TakeSeatMoneyRule, BullFightUtility.ConvertNumber2String(packet.rule));
                ShowPupupTextOnChairID(packet.chairId, message);
            }  
            else if(packet.code == (int)ServerErrorCode.YOU_VIP_LEVEL_TOO_LOW)
            {
                // For a VIP shortfall, rule is inserted as-is.
                string message = string.Format(Word.TakeSeatVIPRule, packet.rule);
                ShowPupupTextOnChairID(packet.chairId, message);
            } else if(packet.code == (int)ServerErrorCode.YOU_CAN_NOT_MULTI_ENOUGH)
            {
                // roleMulti is read from the raw JSON because the typed packet does not carry it.
                int roleMulti = Convert.ToInt32(json["roleMulti"].ToString());
                string message = string.Format(Word.YOU_CAN_NOT_MULTI_ENOUGH, Utility.ConvertNumber2String(roleMulti));
                ShowPupupTextOnChairID(packet.chairId, message);
            }
        }
    }

    /// <summary>
    /// Acts only on the local player's own bets. Other players' bets are animated in batches by
    /// onPushMultiCache.
    /// </summary>
    protected override void onPlayerBullMulti(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        S_BullFightMulti packet = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightMulti>(json.ToString());
        //Self
        if (packet.uid == Global.Instance.UID)
        {            
            // Coin count comes from GetCoinNum, so coins scale in steps with the bet size rather
            // than matching it.
            CoinFlyManager.Instance.MoveFromSeat2Pool(Self.Location, Doors[packet.type].transform.position, GetCoinNum(packet.modify), Doors[packet.type].GoldPool);
            Doors[packet.type].SelfMulti += packet.modify;
            Doors[packet.type].TotleMulti += packet.modify;
            // Records what this client has already animated on the door since the last batch.
            // onPushMultiCache subtracts it from the seatless and hero totals so those coins are
            // not flown twice.
            Doors[packet.type].MultiOnCurrentStage += packet.modify;
            // Abs keeps BetMoney growing even if modify arrives negative.
            Self.BetMoney += (long)Mathf.Abs(packet.modify);
            Self.Money = packet.money;
            Self.UpdateMultiButtonState();

            // Mirrors the new balance onto any other seat widget showing the local uid, skipping
            // Self, which was updated above.
            foreach(SeatPlayer seat in GetPlayersByUID(Global.Instance.UID))
            {
                if(seat == Self || seat == null)
                {
                    continue;
                }
                seat.Money = packet.money;
            }            
        }
    }

    /// <summary>
    /// Each known error code maps to either a short message or a purchase prompt. Unknown codes are
    /// silently ignored.
    /// </summary>
    protected override void onPlayerBullMultiCallBack(SimpleJson.JsonObject json)
    {
        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if(callback.error)
        {
            switch (callback.code)
            {
                case (int)ServerErrorCode.PLAYER_NOT_LOGIN:
                    ShowMessageText(Word.PLAYER_NOT_LOGIN);
                    break;
                case (int)ServerErrorCode.FA_MONEY_TOO_LESS:
                    BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.GoldQuickPay);
                    break;
                case (int)ServerErrorCode.FA_OUT_RANGE_ROOM_RULE:
                    ShowMessageText(Word.FA_OUT_RANGE_ROOM_RULE);
                    break;
                case (int)ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    ShowMessageText(Word.CanNotBetNow);
                    break;
                case (int)ServerErrorCode.FA_ERROR_PARAMS:
                    ShowMessageText(Word.FA_ERROR_PARAMSL);
                    break;
                case (int)ServerErrorCode.CASION_VIP_TOO_LOW:
                    BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.VIPQuickPay);
                    break;
            }            
        }
    }
    /// <summary>
    /// Null until the first GameStart. onHeroBullMulti skips caching while it is null.
    /// </summary>
    BullFightHeroCache _heroCache;
    /// <summary>
    /// First flushes hero bets gathered since the last push, then replaces the cache so they are
    /// not flown again. Each entry is then animated from the bettor's seat, or from NoChairSeat for
    /// seatless and hero chairs, onto its door.
    /// </summary>
    protected override void onPushMultiCache(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString() + "   " + DateTime.Now.ToString());
        List<S_MultiCache> caches = Newtonsoft.Json.JsonConvert.DeserializeObject<List<S_MultiCache>>(json["multiCache"].ToString());
        //Handle Hero Multi cache. 
        HandleHeroCache(_heroCache.HitCache);
        HandleHeroCache(_heroCache.ScoreCache);
        _heroCache = new BullFightHeroCache();

        foreach (var cache in caches)
        {
            long showMoney = 0;
            Transform sourceTransform = null;
            // The local player's own bets were already animated by onPlayerBullMulti, so only the
            // money is synced. The door's MultiOnCurrentStage is left unchanged.
            if (IsChiardIDBelong2Self(cache.chairId))
            {
                Self.Money = cache.money;
                continue;
            }


            if (cache.chairId == NoSeatChairID || cache.chairId == HitWinnerChairID || cache.chairId == ScoreWinnerChairID)
            {
                // Seatless, hero and local standing bets share one entry per door. For example, a
                // modify of 5000 minus 2000 already flown locally leaves 3000 to animate.
                showMoney = cache.modify - Doors[cache.type].MultiOnCurrentStage;
                sourceTransform = NoChairSeat.transform;
            }
            else
            {
                showMoney = cache.modify;
                sourceTransform = SeatPlayers[cache.chairId].transform;
                SeatPlayers[cache.chairId].Money = cache.money;                
            }

            // Reset after each processed entry, so the next batch subtracts only bets made after
            // this push.
            Doors[cache.type].MultiOnCurrentStage = 0;
            // Zero or negative amounts add nothing to the door total and fly no coins.
            if(showMoney > 0)
            {
                Doors[cache.type].TotleMulti += showMoney;
                CoinFlyManager.Instance.MoveFromSeat2Pool(sourceTransform.position, Doors[cache.type].transform.position, GetCoinNum(showMoney), Doors[cache.type].GoldPool);
            }
                        
        }
    }

    /// <summary>
    /// Each hero entry indexes SeatPlayers by its chair ID directly. Entries belonging to the local
    /// player are skipped. Positive amounts fly coins onto the door, but door totals are not
    /// changed here.
    /// </summary>
    void HandleHeroCache(List<S_MultiCache> Caches)
    {
        foreach (var cache in Caches)
        {
            if (IsChiardIDBelong2Self(cache.chairId))
            {
                continue;
            }
            long showMoney = cache.modify;
            Transform sourceTransform = SeatPlayers[cache.chairId].transform;
            SeatPlayers[cache.chairId].Money = cache.money;
            if(showMoney>0)                                        
            CoinFlyManager.Instance.MoveFromSeat2Pool(sourceTransform.position, Doors[cache.type].transform.position, GetCoinNum(showMoney), Doors[cache.type].GoldPool);
        }
    }

    /// <summary>
    /// The timer must be stored before the state change, because the GameStart branch reads
    /// GameStartTime.
    /// </summary>
    protected override void onGameStart(SimpleJson.JsonObject json)
    {
        S_BullFightGameStart packet = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightGameStart>(json.ToString());
        GameStartTime = packet.timer;
        CurrentState = StateEnum.GameStart;
    }


    /// <summary>
    /// Deals five backs using consecutive prefab enum values from Back1, 0.3 seconds apart, then
    /// pauses 0.5 seconds. That is 2.0 seconds in total before reveals begin.
    /// </summary>
    IEnumerator SendCard()
    {
        BackCards.Clear();
        for (int i = 0; i < CardCount; i++)
        {
            Transform card = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.Back1 + i);
            BackCards.Add(card);
            yield return new WaitForSeconds(0.3f);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Resets the table between rounds. Banker and doors are hidden, all pooled coins and cards are
    /// returned, banker followers are cleared, and StopAllCoroutines ends every coroutine this
    /// component started.
    /// </summary>
    void CleanDesk()
    {
        MasterSeat.Hidden();
        foreach (Door door in Doors)
        {
            door.Hidden();
        }
        BullFightFactory.Instance.DisposeAllCoin();
        BullFightFactory.Instance.DisposeAllCards();
        StopAllCoroutines();
        MasterSeat.ClearAllFellower();

    }

    protected override void onGameBalance(SimpleJson.JsonObject json)
    {
        // Runs as a coroutine so the reveal and coin animations can wait on each other in
        // sequence.
        StartCoroutine(YieldGameBalance(json));
    }

    IEnumerator YieldGameBalance(SimpleJson.JsonObject json)
    {
        // Entering Balance freezes doors and disables bet buttons before any card is shown.
        CurrentState = StateEnum.Balance;

        // Start time of the sequence, used at the end to subtract animation time from the server's
        // rest timer.
        DateTime preTime = DateTime.Now;
        LeanTween.cancel(StateMessage.gameObject);
        StateMessage.text = string.Empty;
        S_BullFightGameBalance info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightGameBalance>(json.ToString());
        // sceneN is preferred. scene is used when sceneN is absent from the message.
        if (info.sceneN == null)
        {
            info.sceneN = info.scene;
        }
        // Row 0 holds the banker's result per door. A positive value sends that door's pile to the
        // banker, and a negative value makes the banker pay into the door.
        List<long> _masterBalance = info.sceneN[MasterChaidID];
        
        yield return StartCoroutine(SendCard());
        // Index 0 is the banker's hand and index i is Doors[i - 1]. BackCards holds five entries,
        // so at most five faces can be revealed.
        for (int i = 0; i < info.cardFace.Count; i++)
        {
            BullFightFactory.Instance.DeSpwan(BackCards[i]);
            if (i == MasterChaidID)
            {
                MasterSeat.Show(info.cardFace[i]);
            }
            else
            {
                Doors[i - 1].Show(info.cardFace[i]);
            }
            yield return new WaitForSeconds(OpenCardTime);
        }
        // Order matters. Winning piles are first pulled to the banker, then the banker pays losing
        // doors, then each door's pile is split among winning chairs.
        yield return StartCoroutine(MoveGoldFromPool2Master(_masterBalance));
        yield return StartCoroutine(MoveGoldFromMaster2Pool(_masterBalance));
        yield return StartCoroutine(MoveGoldFromPool2Seat(info.sceneN));
        yield return StartCoroutine(ShowSpecialReward(info.special));
        yield return StartCoroutine(ShowPupUpNumber());
        Pool = info.pool;
        // For example, a 20000 ms timer after 12.5 seconds of animation leaves (20000 - 12500) /
        // 1000 = 7.5 seconds of rest countdown.
        LeftTime = (info.timer - (long)(DateTime.Now - preTime).TotalMilliseconds) / 1000f;
        CurrentState = StateEnum.Rest;
    }

    public GameObject SpecialRewardPrefab;
    /// <summary>
    /// Shown only for a positive reward. The object is destroyed after a fixed 2.5 seconds,
    /// whatever the length of its animation.
    /// </summary>
    IEnumerator ShowSpecialReward(long reward)
    {
        if (reward > 0)
        {
            GameObject obj = Instantiate(SpecialRewardPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            StartCoroutine(obj.GetComponent<LotteryWinAnimation>().Show(BullFightUtility.ConvertNumber2String(reward)));
            yield return new WaitForSeconds(2.5f);
            Destroy(obj);
        }
    }

    public BullFightRedPacketManager RedPacketManager;

    public GameObject BullFightRedPacketRewardPrefab;

    GameObject _redPacketReward;

    /// <summary>
    /// Replaces any reward popup still on screen, so at most one exists. This method does not
    /// destroy it afterwards.
    /// </summary>
    void ShowBullFightRedPacketReward(long reward)
    {
        if (reward > 0)
        {
            if (_redPacketReward != null)
            {
                Destroy(_redPacketReward);
            }
            _redPacketReward = Instantiate(BullFightRedPacketRewardPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            StartCoroutine(_redPacketReward.GetComponent<LotteryWinAnimation>().Show(BullFightUtility.ConvertNumber2String(reward)));
        }
    }


    /// <summary>
    /// Indexes Doors by the position in the banker row. Waits for the longest flight returned by
    /// CoinFlyManager, so all piles land before the next step.
    /// </summary>
    IEnumerator MoveGoldFromPool2Master(List<long> info)
    {
        float maxTime = 0f;
        for (int doorIndex = 0; doorIndex < info.Count; doorIndex++)
        {
            if (info[doorIndex] > 0)
            {
                float time = CoinFlyManager.Instance.MoveFromPool2Seat(Doors[doorIndex].GoldPool, MasterSeat.LocationTransform.position);
                if (time > maxTime)
                {
                    maxTime = time;
                }
            }
        }
        yield return new WaitForSeconds(maxTime);
    }

    /// <summary>
    /// For each door the banker lost, flies as many coins as the door already holds from the banker
    /// into that door's pile.
    /// </summary>
    IEnumerator MoveGoldFromMaster2Pool(List<long> info)
    {
        float maxTime = 0f;
        for (int doorIndex = 0; doorIndex < info.Count; doorIndex++)
        {
            if (info[doorIndex] < 0)
            {
                float time = CoinFlyManager.Instance.MoveFromSeat2Pool(MasterSeat.Location, Doors[doorIndex].transform.position, (ulong) Doors[doorIndex].GoldPool.Count, Doors[doorIndex].GoldPool);
                if (time > maxTime)
                {
                    maxTime = time;
                }
            }
        }
        yield return new WaitForSeconds(maxTime);
    }

    /// <summary>
    /// First sums each door's winnings over rows 1 onwards. Each positive row then takes a
    /// proportional share of that door's coins, and any coins left over fly to NoChairSeat. Exactly
    /// four doors are processed.
    /// </summary>
    IEnumerator MoveGoldFromPool2Seat(List<List<long>> scene)
    {
        float maxTime = 0f;
        List<long> moneyOnDoor = new List<long>() { 0, 0, 0, 0 };
        for (int doorIndex = 0; doorIndex < moneyOnDoor.Count; doorIndex++)
        {
            for (int sceneIndex = 1; sceneIndex < scene.Count; sceneIndex++)
            {
                moneyOnDoor[doorIndex] += scene[sceneIndex][doorIndex];
            }
        }

        for (int doorIndex = 0; doorIndex < 4; doorIndex++)
        {
            // Snapshot taken before shares are removed, so every share is sized against the full
            // pile rather than what remains.
            int goldCount = Doors[doorIndex].GoldPool.Count;            
            for (int sceneIndex = 1; sceneIndex < scene.Count; sceneIndex++)
            {                
                if(scene[sceneIndex][doorIndex]>0)
                {
                    Vector3 targetPos = Vector3.zero;
                    List<GameObject> golds = null;
                    if(sceneIndex == NoSeatSceneIndex)
                    {
                        // From the seatless row, only the local player's share, via SelfWinMoney,
                        // flies to Self, and only when the local player is not seated. Other
                        // seatless winnings stay in the pile and end up at NoChairSeat.
                        if(!IsSelfOnDesk && Doors[doorIndex].SelfWinMoney>0)
                        {
                            targetPos = Self.Location;
                            golds = GetPartOfGoldPool(Doors[doorIndex].SelfWinMoney, moneyOnDoor[doorIndex], goldCount, Doors[doorIndex].GoldPool);
                        }
                    }
                    else
                    {                        
                        // The local player's seated chair pays into the Self widget rather than
                        // the seat widget.
                        if(IsChiardIDBelong2Self(sceneIndex))
                        {                            
                            targetPos = Self.Location;
                        }
                        else
                        {
                            targetPos = SeatPlayers[sceneIndex].transform.position;
                        }
                        golds = GetPartOfGoldPool(scene[sceneIndex][doorIndex], moneyOnDoor[doorIndex], goldCount, Doors[doorIndex].GoldPool);

                    }
                    if (golds != null)
                    {
                        float time = CoinFlyManager.Instance.MoveFromPool2Seat(golds, targetPos);
                        maxTime = time > maxTime ? time : maxTime;
                    }
                }                                
            }

            // Coins not assigned to any winner return to the seatless area, leaving every door
            // pile empty.
            if(Doors[doorIndex].GoldPool.Count>0)
            {
                float time = CoinFlyManager.Instance.MoveFromPool2Seat(Doors[doorIndex].GoldPool, NoChairSeat.position);
                maxTime = time > maxTime ? time : maxTime;
            }
        }
        yield return new WaitForSeconds(maxTime);
    }

    /// <summary>
    /// Share size is the rounded fraction of goldCount, clamped to between 1 and the coins
    /// remaining. For example, 3000 of 10000 with 12 coins gives 3.6, rounded to 4. An empty pool
    /// yields an empty list. Taken coins are removed from the front of the pool.
    /// </summary>
    List<GameObject> GetPartOfGoldPool(long seatMoney, float totleMoney, int goldCount, List<GameObject> pool)
    {
        List<GameObject> list = new List<GameObject>();
        int count = Mathf.RoundToInt((seatMoney / totleMoney) * goldCount);
        count = Mathf.Min(Mathf.Max(count,1), pool.Count);
        list.AddRange(pool.GetRange(0, count));
        pool.RemoveRange(0, count);
        return list;
    }

    /// <summary>
    /// Results are only stored here. They are shown after the coin animations by ShowPupUpNumber.
    /// </summary>
    protected override void onBullBalancePlayer(SimpleJson.JsonObject json)
    {
        S_BullFightBalancePlayer info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightBalancePlayer>(json.ToString());
        _balancePlayers[info.uid] = info;
    }

    /// <summary>
    /// Shows the win or loss number and the new money on each seat whose uid has a stored result.
    /// After two seconds the results are cleared so they cannot reappear in the next round.
    /// </summary>
    IEnumerator ShowPupUpNumber()
    {
        foreach (SeatPlayer seatplayer in SeatPlayers)
        {
            if (seatplayer == null)
            {
                continue;
            }
            if (seatplayer.RoleInfo == null)
            {
                continue;
            }
            if (!_balancePlayers.ContainsKey(seatplayer.RoleInfo.uid))
            {
                continue;
            }
            S_BullFightBalancePlayer info = _balancePlayers[seatplayer.RoleInfo.uid];
            if (info == null)
            {
                continue;
            }
            seatplayer.ShowPopupNumber(info.coin);
            seatplayer.Money = info.money;
        }
        yield return new WaitForSeconds(2f);
        _balancePlayers.Clear();
    }

    /// <summary>
    /// Latest queue dialog spawned. A successful banker-queue request returns it to the factory.
    /// </summary>
    Transform BankerQueueDialog;

    public void Want2BeBanker(long money)
    {
        EnterBankerQueue(money);
    }

    public void OnBankerButtonClicked()
    {
        GetBanksQueue();
    }

    /// <summary>
    /// The player counts as queued if already banker or listed in the queue. Spendable money passed
    /// to the dialog excludes this round's bets.
    /// </summary>
    protected override void onGetBankerQueue(SimpleJson.JsonObject json)
    {
        List<S_BullFightRoleInfo> bankQueue = Newtonsoft.Json.JsonConvert.DeserializeObject<List<S_BullFightRoleInfo>>(json["bankerQueue"].ToString());
        BankerQueueDialog = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BankerQueue);
        bool _isInQueue = false;
        if (MasterSeat.RoleInfo.uid == Self.RoleInfo.uid)
        {
            _isInQueue = true;
        }
        else
        {
            foreach (S_BullFightRoleInfo p in bankQueue)
            {
                if (p.uid == Self.RoleInfo.uid)
                {
                    _isInQueue = true;
                    break;
                }
            }
        }
        BankerQueueDialog.GetComponent<BankerQueue>().SetData(bankQueue, Self.Money - Self.BetMoney, _isInQueue);
    }

    /// <summary>
    /// Success closes the queue dialog. Errors keep it open and show a mapped message, with the raw
    /// code as a fallback.
    /// </summary>
    protected override void onEnterBankerQueueCallBack(SimpleJson.JsonObject json)
    {
        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callback.error)
        {
            string errorMessage = string.Format(Word.UNKNOWN_ERROR, callback.code);
            switch (callback.code)
            {
                case (int)ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION:
                    errorMessage = Word.FA_HAVE_NO_TYPE_IN_SESSION;
                    break;
                case (int)ServerErrorCode.FA_ERROR_HAVE_NO_ENTITY_IN_MANAGER:
                    errorMessage = Word.FA_ERROR_HAVE_NO_ENTITY_IN_MANAGER;
                    break;
                case (int)ServerErrorCode.IN_QUEUE_ALREADY:
                    errorMessage = Word.IN_QUEUE_ALREADY;
                    break;
                case (int)ServerErrorCode.NOT_ENOUGH_MONEY:
                    errorMessage = Word.Not_enough_money_2Banker;
                    break;
                case (int)ServerErrorCode.YOU_VIP_LEVEL_TOO_LOW:
                    errorMessage = Word.Vip_not_enough_2beBanker;
                    break;
                case (int)ServerErrorCode.WITH_OUT_OP_TARGET:
                    errorMessage = Word.BULL_CAN_NOT_LEAVE_BANKER;
                    break;
                case (int)ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    errorMessage = Word.BULL_BANKER_NOW_CAN_NOT_LEAVE;
                    break;
            }
            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK, null);
        }
        else
        {
            BullFightFactory.Instance.DeSpwan(BankerQueueDialog);
        }
    }

    /// <summary>
    /// Leaving with bets placed or while banker needs confirmation. Otherwise the player exits at
    /// once.
    /// </summary>
    public void OnQuite()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (IsBetAlready || IsSelfMaster)
        {
            MessageBox.ShowDialog(Word.BullFightLeaveWarning, MessageBox.StyleEnum.OKCancel, (bool isLeave) =>
            {
                if (isLeave)
                {
                    Exit();
                }
            });
        }
        else
        {
            Exit();
        }
    }

    /// <summary>
    /// Sends the leave request before switching scenes.
    /// </summary>
    void Exit()
    {
        LeaveRoom();
        SceneControler.Go2MainPage();
    }

    public void OnTrendButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        GetTrend();
    }

    protected override void onGetBullOutCome(SimpleJson.JsonObject json)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.Trend);
        // The trend is a grid of booleans, passed unchanged to the trend panel.
        List<List<bool>> outcome = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<bool>>>(json["outCome"].ToString());
        t.GetComponent<BullFightTrend>().SetData(outcome);
    }

    public void Talk(string message)
    {
        TableChat(message);
    }

    protected override void onTableMsgChatCallBack(SimpleJson.JsonObject json)
    {
        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callback.error && callback.code == (int)ServerErrorCode.FA_OUT_RANGE_ROOM_RULE)
        {
            ShowMessageText(Word.LEVEL_TOO_LOW_TO_TALK);
        }
        else if (callback.error && callback.code == (int)ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP) {
            ShowMessageText(Word.PleaseTalkLater);
        }
    }

    protected override void onTableMsgChat(SimpleJson.JsonObject json)
    {
        S_BullFightChat chat = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightChat>(json.ToString());
        // Popups and history use newChairId, copied over chairId.
        chat.chairId = chat.newChairId;
        // Drops the oldest message, stored last, so the history never exceeds 20 entries.
        if (_ChatHistory.Count >= MAX_MESSAGE_COUNT)
        {
            _ChatHistory.RemoveAt(_ChatHistory.Count - 1);
        }
        _ChatHistory.Insert(0, chat);
        ShowPupupTextOnChairID(chat.chairId, chat.massage);
    }

    public void OnTalkButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightChat);
        t.GetComponent<BullFightChat>().ShowHistory(_ChatHistory);
    }

    public void OnClickStandUser()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        GetUsersList();
    }

    /// <summary>
    /// userCount is passed separately from the list, so the panel can show a total larger than the
    /// users actually sent.
    /// </summary>
    protected override void onGetStandUsers(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        int count = Convert.ToInt32(json["userCount"].ToString());
        List<S_BullFightRoleInfo> users = Newtonsoft.Json.JsonConvert.DeserializeObject<List<S_BullFightRoleInfo>>(json["userArray"].ToString());

        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.NoSeatPlayer);
        t.GetComponent<NoSeatPlayers>().SetData(users, count);
    }

    public void OnClickRuleButton()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightRule);
        StartCoroutine(t.GetComponent<BullFightRule>().Show());
    }

    public void OnClickRewardPool()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.RewardPool);
        t.GetComponent<RewardPool>().Show(PoolText.text);
    }

    /// <summary>
    /// The handler is posted to the main thread, since it shows dialogs and disposes the proxy.
    /// Disconnect and timeout offer main page or login. Either kick sends the player to login on
    /// OK. Other states are ignored.
    /// </summary>
    protected void NetWorkStateChanged(Pomelo.DotNetClient.NetWorkState state)
    {
        UniRx.MainThreadDispatcher.Post(() =>
        {
            if (state == Pomelo.DotNetClient.NetWorkState.DISCONNECTED ||
                state == Pomelo.DotNetClient.NetWorkState.TIMEOUT)
            {
                Loading.Hidden();
                ServerProxy.Dispose();
                MessageBox.ShowDialog(Word.RequestTimeOut, MessageBox.StyleEnum.ReconnectOrReturn, (bool isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2MainPage();
                    }
                    else
                    {
                        SceneControler.Go2Login();
                    }
                });

            }
            else if (state == Pomelo.DotNetClient.NetWorkState.KICK)
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                MessageBox.ShowDialog(Word.Kick, MessageBox.StyleEnum.OK, (bool isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });

            }
            else if (state == Pomelo.DotNetClient.NetWorkState.KICK_BY_SERVER)
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                MessageBox.ShowDialog(Word.KickByServer, MessageBox.StyleEnum.OK, (bool isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });

            }
        });

    }

    /// <summary>
    /// Raised when the global profile changes, for example by LotteryReward. Copies the global
    /// balance to every seat showing the local uid.
    /// </summary>
    private void OnPlayerInfoChanged()
    {
        foreach (SeatPlayer seat in GetPlayersByUID(Global.Instance.UID))
        {
            if (seat != null)
            {
                seat.Money = Global.Instance.PlayerInfo.money;
            }
        }


    }

    protected override void onWorldHornChat(SimpleJson.JsonObject json)
    {
        LoudSpeakerInstance.PushMessage(json["message"].ToString());
    }

    #endregion

    #region tool method

    /// <summary>
    /// Keeps the screen awake and sets Instance before Enter so handlers can use it. Each event is
    /// removed before being added, so a second Start cannot double-subscribe; removing a handler
    /// never added has no effect.
    /// </summary>
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Niu_BGM);
        Instance = this;
        RegisterEvent();
        RegistBullChat();
        Enter();
        ServerProxy.NetWorkStateChangeEvent -= new Action<Pomelo.DotNetClient.NetWorkState>(NetWorkStateChanged);
        ServerProxy.NetWorkStateChangeEvent += new Action<Pomelo.DotNetClient.NetWorkState>(NetWorkStateChanged);
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
        Global.Instance.PlayerInfoChanged += OnPlayerInfoChanged;

        // Assigns the main camera to the reward prefab assets, so copies instantiated later render
        // with it.
        SpecialRewardPrefab.GetComponent<Canvas>().worldCamera = Camera.main;
        BullFightRedPacketRewardPrefab.GetComponent<Canvas>().worldCamera = Camera.main;
    }

    

    /// <summary>
    /// Clears both static singletons and unsubscribes, so events raised after the scene unloads do
    /// not reach a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        BullFightFactory.Instance = null;
        Dispose();
        UnRegistBullChat();
        ServerProxy.NetWorkStateChangeEvent -= new Action<Pomelo.DotNetClient.NetWorkState>(NetWorkStateChanged);
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
    } 
    

    void Update()
    {
        if (Utility.IsPressedEscKey)
        {
            OnQuite();
        }
    }

    public bool IsSelfMaster
    {
        get
        {
            return Self.IsSelfMaster;
        }
    }

    /// <summary>
    /// Returns null for any chair outside SeatPlayers, including 9 for seatless players, so callers
    /// can pass server chair IDs unchecked.
    /// </summary>
    SeatPlayer GetPlayerByChairId(int chairID)
    {
        if (chairID < 0)
        {
            return null;
        }
        if (chairID >= SeatPlayers.Count)
        {
            return null;
        }
        return SeatPlayers[chairID];
    }

    /// <summary>
    /// Returns the first seat showing the uid. Seats without a role are skipped.
    /// </summary>
    SeatPlayer GetPlayerByUID(int uid)
    {
        foreach (SeatPlayer seat in SeatPlayers)
        {
            if (seat != null && seat.RoleInfo != null && seat.RoleInfo.uid == uid)
            {
                return seat;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every seat showing the uid. The list is empty, never null, when none match.
    /// </summary>
    List<SeatPlayer> GetPlayersByUID(int uid)
    {
        List<SeatPlayer> list = new List<SeatPlayer>();
        foreach (SeatPlayer seat in SeatPlayers)
        {
            if (seat != null && seat.RoleInfo != null && seat.RoleInfo.uid == uid)
            {
                list.Add(seat);
            }
        }
        return list;
    }

    /// <summary>
    /// A seat's list position is its chair ID. Returns null for a seat not in SeatPlayers.
    /// </summary>
    int? GetChairIDBySeat(SeatPlayer seat)
    {
        if (SeatPlayers.Contains(seat))
        {
            return SeatPlayers.IndexOf(seat);
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// The banker cannot bet, and a short balance opens the purchase prompt instead. Otherwise the
    /// current multiplier is sent for the clicked door index. Door totals in this class change only
    /// when the JSON bet message arrives.
    /// </summary>
    public void OnClickDoor(Door door)
    {
        if (IsSelfMaster)
        {
            return;
        }
        if (!Self.IsMoneyEnough)
        {
            BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.GoldQuickPay);
            return;
        }        
        int index = Doors.IndexOf(door);
        if (Self.CurrentMulti > 0)
        {
            //request
            onPlayerBullMulti((int)Self.CurrentMulti, index);
        }
    }

    /// <summary>
    /// Pooled message that returns itself to the factory after two seconds.
    /// </summary>
    public void ShowMessageText(string message)
    {
        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.MessageText);
        t.GetComponent<MessageText>().Show(message);
        LeanTween.delayedCall(t.gameObject, 2f, () =>
        {
            BullFightFactory.Instance.DeSpwan(t);
        });
    }

    /// <summary>
    /// Coin count by bet size. 1,000,000 or more gives 5, 500,000 gives 4, 100,000 gives 3, 10,000
    /// gives 2, and anything smaller, zero or negative gives 1. For example, 250,000 flies 3 coins.
    /// </summary>
    ulong GetCoinNum(long money)
    {
        if (money >= 1000000)//1M
        {
            return 5;
        }
        else if (money >= 500000)//500K
        {
            return 4;
        }
        else if (money >= 100000)//100k
        {
            return 3;
        }
        else if (money >= 10000)//10k
        {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// Seatless chair 9 and chairs 1 to 4 use the left bubble, 5 to 8 the right, and the banker the
    /// top. Any other chair ID shows nothing. Seated chairs place the bubble at the seat's
    /// location.
    /// </summary>
    void ShowPupupTextOnChairID(int chairID, string message)
    {
        Transform trans = null;
        if (chairID == NoSeatChairID)
        {
            trans = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.LeftChatPopup);
        }
        else if (chairID == 1 || chairID == 2 || chairID == 3 || chairID == 4)
        {
            trans = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.LeftChatPopup);
        }
        else if (chairID == 5 || chairID == 6 || chairID == 7 || chairID == 8)
        {
            trans = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.RightChatPopup);
        }
        else if (chairID == MasterChaidID)
        {
            trans = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.TopChatPopup);
        }

        if (trans != null)
        {
            if (chairID == NoSeatChairID)
            {
                trans.transform.position = TalkTransform.position;
            }
            else if (chairID == MasterChaidID)
            {
                trans.transform.position = MasterSeat.Location;
            }
            else
            {
                SeatPlayer player = GetPlayerByChairId(chairID);
                trans.transform.position = player.Location;
            }
            trans.GetComponent<BullFightChatPopup>().Show(message);
        }

    }

    /// <summary>
    /// True once any door records a positive bet by the local player this round.
    /// </summary>
    bool IsBetAlready
    {
        get
        {
            foreach (Door door in Doors)
            {
                if (door.SelfMulti > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// True when the local uid occupies a SeatPlayers entry other than the Self widget itself.
    /// </summary>
    bool IsSelfOnDesk
    {
        get
        {
            SeatPlayer sp = GetPlayerByUID(Self.RoleInfo.uid);
            return sp != null && sp != Self;
        }
    }

    #endregion

    protected override void onGetRoomCache(SimpleJson.JsonObject json)
    {

    }

    protected override void onGetBullPool(SimpleJson.JsonObject json)
    {

    }

    protected override void onPlayerOffBanker(SimpleJson.JsonObject json)
    {

    }

    protected override void onPlayerQueueBanker(SimpleJson.JsonObject json)
    {

    }

    /// <summary>
    /// The reward is handled only while the table page is current.
    /// </summary>
    protected override void onPlayerColorReward(SimpleJson.JsonObject json)
    {
        if (SceneControler.CurrentPage == SceneControler.PageEnum.BullFight)
        {
            StartCoroutine(LotteryReward(json));
        }
    }

    /// <summary>
    /// For the local player, adds the reward to the global balance and raises the change event,
    /// which updates the seats. It then plays the win animation from Resources and destroys it when
    /// done. For others, the reward is added to every seat showing their uid.
    /// </summary>
    IEnumerator LotteryReward(SimpleJson.JsonObject json)
    {
        int uid = Convert.ToInt32(json["uid"].ToString());
        long reward = Convert.ToInt64(json["total"].ToString());
        if (uid == Global.Instance.UID)
        {
            Global.Instance.PlayerInfo.money += reward;
            Global.Instance.OnPlayerInfoChanged();
            GameObject winAnimationPrefeb = Resources.Load("Parts/LotteryWinAnimation") as GameObject;
            winAnimationPrefeb.GetComponent<Canvas>().worldCamera = Camera.main;
            GameObject winAnimation = Instantiate(winAnimationPrefeb);
            yield return StartCoroutine(winAnimation.GetComponent<LotteryWinAnimation>().Show(Utility.ConvertNumber2String(reward)));
            Destroy(winAnimation);
        }
        else
        {
            foreach (SeatPlayer seat in SeatPlayers)
            {
                if (seat != null && seat.RoleInfo != null && seat.RoleInfo.uid == uid)
                {
                    seat.Money += reward;
                }
            }
        }
    }

    /// <summary>
    /// Balances settled outside this table overwrite the money on matching seats.
    /// </summary>
    protected override void onBullBalancePlayerOutSide(SimpleJson.JsonObject json)
    {
        S_BullFightBalancePlayer balance = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightBalancePlayer>(json.ToString());
        if (balance != null)
        {
            foreach (SeatPlayer seat in SeatPlayers)
            {
                if (seat != null && seat.RoleInfo != null && seat.RoleInfo.uid == balance.uid)
                {
                    seat.Money = balance.money;
                }
            }
        }
    }

    protected override void onDiceBalancePlayer(SimpleJson.JsonObject json)
    {
        S_DiceBalancePlayer balance = Newtonsoft.Json.JsonConvert.DeserializeObject<S_DiceBalancePlayer>(json.ToString());
        if (balance != null)
        {
            foreach (SeatPlayer seat in SeatPlayers)
            {
                if (seat != null && seat.RoleInfo != null && seat.RoleInfo.uid == balance.uid)
                {
                    seat.Money = balance.money;
                }
            }
        }
    }

    /// <summary>
    /// Set while the rank page is open. OnBullFightRankPageClosed clears it, so later rank lists
    /// are dropped.
    /// </summary>
    BullFightRank _bullFightRank;

    public void OnRankButtonClicked()
    {
        var rankTransform = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightRank);
        _bullFightRank = rankTransform.GetComponent<BullFightRank>();
        _bullFightRank.OnCreate();
    }

    bool _isDropBoxOpen = false;

    /// <summary>
    /// The setter also shows or hides the DropBox object, so the flag and the visibility stay in
    /// step.
    /// </summary>
    public bool IsDropBoxOpen
    {
        get
        {
            return _isDropBoxOpen;
        }
        set
        {
            _isDropBoxOpen = value;
            DropBox.SetActive(value);
        }
    }
    public void OnClickDropBoxButton()
    {
        IsDropBoxOpen = !IsDropBoxOpen;
    }    
    
    #region Red Packet method
    public void OnRedPacketButtonClicked()
    {
        var redPacketTransform = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.RedPacketDialog);
        // Passes the amounts saved at room entry together with the current balance.
        redPacketTransform.GetComponent<BullFightRedPacket>().SetData(_redPacketAmount, Self.Money);
    }

    public void OnRunningRedPacketButtonClicked(int packetID)
    {
        Debug.Log(string.Format("CrabRedPacket ID:{0}", packetID));
        CrabBullFightRedPacket(packetID);
    }

    protected override void OnGetBullFightRankListCallBack(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());

        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callback.error)
        {
            string errorMessage = string.Format(Word.UNKNOWN_ERROR, callback.code);
            switch (callback.code)
            {
                case (int)ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION:
                    errorMessage = Word.FA_HAVE_NO_TYPE_IN_SESSION;
                    break;
                case (int)ServerErrorCode.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER:
                    errorMessage = Word.FAIL;
                    break;
                case (int)ServerErrorCode.FA_ERROR_PARAMS:
                    errorMessage = Word.FA_ERROR_PARAMSL;
                    break;
            }
            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK, null);
        }
    }

    protected override void onGetBullRankList(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());

        S_BullFightRankListInfo info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightRankListInfo>(json.ToString());

        if (_bullFightRank != null)
        {
            _bullFightRank.Refresh(info);
        }
    }

    public void OnBullFightRankPageClosed()
    {
        _bullFightRank = null;
    }

    /// <summary>
    /// Messages without a redPacketId are ignored.
    /// </summary>
    protected override void onRedPacketsTimeBull(SimpleJson.JsonObject json)
    {
        if (json != null && json.ContainsKey("redPacketId"))
        {
            int packetID = Convert.ToInt32(json["redPacketId"].ToString());
            RedPacketManager.AddNewPacket(packetID);
        }
    }

    /// <summary>
    /// Known codes get a short message or a dialog. Unmatched codes show nothing.
    /// </summary>
    protected override void OnCrabBullFightRedPacketCallBack(SimpleJson.JsonObject json)
    {
        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callback.error)
        {
            ServerErrorCode code = (ServerErrorCode)callback.code;
            if (code == ServerErrorCode.TARGET_COUNT_TOO_LESS)
            {
                ShowMessageText(Word.RedPacketHasBeenCrabComplete);
            }
            else if (code == ServerErrorCode.YOU_ID_IS_INVALID)
            {
                ShowMessageText(Word.RedPacketOutOfTime);
            }
            else if (code == ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION)
            {
                MessageBox.ShowDialog(Word.FA_HAVE_NO_TYPE_IN_SESSION, MessageBox.StyleEnum.OK, null);
            }
            else if (code == ServerErrorCode.PLAYER_NOT_LOGIN)
            {
                MessageBox.ShowDialog(Word.PLAYER_NOT_LOGIN, MessageBox.StyleEnum.OK, null);
            }
            else if (code == ServerErrorCode.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER)
            {
                MessageBox.ShowDialog(Word.FAIL, MessageBox.StyleEnum.OK, null);
            }
            else if (code == ServerErrorCode.FA_ERROR_PARAMS)
            {
                MessageBox.ShowDialog(Word.FA_ERROR_PARAMSL, MessageBox.StyleEnum.OK, null);
            }
        }
    }

    protected override void onTableCreateRedPacketCallBack(SimpleJson.JsonObject json)
    {
        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callback.error)
        {
            // Default text carrying the raw code, kept when no branch below matches.
            string errorMessage = string.Format(Word.UNKNOWN_ERROR, callback.code);
            ServerErrorCode code = (ServerErrorCode)callback.code;
            if (code == ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION)
            {
                errorMessage = Word.FA_HAVE_NO_TYPE_IN_SESSION;
            }
            else if (code == ServerErrorCode.PLAYER_NOT_LOGIN)
            {
                errorMessage = Word.PLAYER_NOT_LOGIN;
            }
            else if (code == ServerErrorCode.FA_MONEY_TOO_LESS)
            {
                errorMessage = Word.NOT_ENOUGH_MONEY;
            }
            else if (code == ServerErrorCode.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER)
            {
                errorMessage = Word.FAIL;
            }
            else if (code == ServerErrorCode.FA_ERROR_PARAMS_TABLE)
            {
                errorMessage = Word.FA_ERROR_PARAMSL;
            }
            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK, null);
        }
    }

    protected override void onTableCreateRedPacket(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        // The creator's new balance is applied to every seat showing their uid.
        S_Player player = Newtonsoft.Json.JsonConvert.DeserializeObject<S_Player>(json["player"].ToString());
        foreach (SeatPlayer seat in GetPlayersByUID(player.uid))
        {
            seat.Money = player.money;
        }
    }

    protected override void onOpenBullFightRedPacket(SimpleJson.JsonObject json)
    {
        S_BullFightOpenRedPacketInfo info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightOpenRedPacketInfo>(json.ToString());
        // Only the local player sees the reward popup, but every matching seat gets the new
        // balance.
        if (info.uid == Global.Instance.UID)
        {
            ShowBullFightRedPacketReward(info.modify);
        }
        foreach (SeatPlayer seat in GetPlayersByUID(info.uid))
        {
            seat.Money = info.money;
        }
    }

    #endregion
    #region Hero Tools
    /// <summary>
    /// Flag "hit" maps to chair 1, and any other flag to chair 5. The hero is then seated through
    /// the normal chair path with a role built from the message.
    /// </summary>
    protected override void onBullRefreshHero(SimpleJson.JsonObject json)
    {
        S_BullFightHeroInfo info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightHeroInfo>(json.ToString());
        S_BullFightRoleInfo roleInfo = new S_BullFightRoleInfo();
        roleInfo.chairId = info.flag == "hit"? HitWinnerChairID : ScoreWinnerChairID;
        roleInfo.avatar = info.avatar;
        roleInfo.money = info.money;
        roleInfo.vip = info.vip;
        roleInfo.nickName = info.nickname;
        roleInfo.uid = info.uid;
        SitDownChairByRole(roleInfo);
    }

    /// <summary>
    /// Ignored until the first GameStart has created a cache.
    /// </summary>
    protected override void onHeroBullMulti(SimpleJson.JsonObject json)
    {
        if (_heroCache != null)
        {
            S_BullFightHeroMultiCache cache = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightHeroMultiCache>(json.ToString());
            _heroCache.OnHeroMulti(cache);
        }
    }

    /// <summary>
    /// True only when the chair maps to a seat in SeatPlayers whose role has the local uid. Chair 9
    /// and empty seats give false.
    /// </summary>
    bool IsChiardIDBelong2Self(int chairID)
    {
        SeatPlayer player = GetPlayerByChairId(chairID);        
        if (player == null || player.RoleInfo == null)
        {
            return false;
        }
        if (player.RoleInfo.uid == Global.Instance.UID)
        {
            return true;
        }
        return false;
    }


    protected override void onGetHeroInfo(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        S_BullFightHeroDetailInfo info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_BullFightHeroDetailInfo>(json.ToString());

        Transform t = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.SpecialPlayerDetail);
        t.GetComponent<BullFightSpecialPlayerDetail>().SetData(info);
    }

    #endregion

    #region Fellow banker.

    public Button FellowBankerButton;

    public void OnFellowBankerButtonClicked()
    {
        FellowBanker();
    }

    /// <summary>
    /// PLAYER_NOT_LOGIN keeps the generic text with its code. Every error shows a dialog.
    /// </summary>
    protected override void onFellowBankerCallBack(SimpleJson.JsonObject json)
    {
        S_CallBackPacketHeader callback = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callback.error)
        {
            string errorMessage = string.Format(Word.UNKNOWN_ERROR, callback.code);
            switch (callback.code)
            {
                case (int)ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION:
                    errorMessage = Word.FA_HAVE_NO_TYPE_IN_SESSION;
                    break;
                case (int)ServerErrorCode.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER:
                    errorMessage = Word.FAIL;
                    break;
                case (int)ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    errorMessage = Word.CurrentStateCanNotFellowBanker;
                    break;
                case (int)ServerErrorCode.FA_FOLLOW_BANKER_ALREADY:
                    errorMessage = Word.FA_FOLLOW_BANKER_ALREADY;
                    break;
                case (int)ServerErrorCode.YOU_VIP_LEVEL_TOO_LOW:
                    errorMessage = Word.Vip_not_enough_FellowBanker;
                    break;
                case (int)ServerErrorCode.FA_MONEY_TOO_LESS:
                    errorMessage = Word.NotEnoughMoneyFellowBanker;
                    break;
                case (int)ServerErrorCode.FA_OUT_RANGE_ROOM_BANKER_RULE:
                    errorMessage = Word.FA_OUT_RANGE_ROOM_BANKER_RULE;
                    break;
                case (int)ServerErrorCode.FA_MASTER_BANKER:
                    errorMessage = Word.FA_MASTER_BANKER;
                    break;
                case (int)ServerErrorCode.FA_ERROR_PARAMS:
                    errorMessage = Word.FA_ERROR_PARAMSL;
                    break;
                case (int)ServerErrorCode.PLAYER_NOT_LOGIN:
                    break;
            }
            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK, null);
        }
    }

    /// <summary>
    /// Adds the follower to the banker seat, syncs their balance, then re-checks the follow button,
    /// since the local player may be the new follower.
    /// </summary>
    protected override void onPlayerFollowBanker(SimpleJson.JsonObject json)
    {
        S_PlayerInfoFellowBankerInfo info = Newtonsoft.Json.JsonConvert.DeserializeObject<S_PlayerInfoFellowBankerInfo>(json.ToString());
        MasterSeat.AddBankerFellower(info);
        foreach (SeatPlayer seat in GetPlayersByUID(info.uid))
        {
            seat.Money = info.money;
        }
        UpDataFellowBankerButtonState();
    }

    /// <summary>
    /// Following is allowed only during betting, with a human banker who is not the local player,
    /// when the player is not already following, and while the banker holds less than 200000000.
    /// </summary>
    public void UpDataFellowBankerButtonState()
    {
        bool state = true;
        if (CurrentState != StateEnum.GameStart)
        {
            state = false;
        }
        if (MasterSeat != null && MasterSeat.IsSystemBanker)
        {
            state = false;
        }
        if (Self.IsSelfMaster)
        {
            state = false;
        }
        if (MasterSeat.IsSelfFellowBanker)
        {
            state = false;
        }
        if (!MasterSeat.IsSystemBanker && MasterSeat.Money >= 200000000)
        {
            state = false;
        }
        FellowBankerButton.interactable = state;
    }

    /// <summary>
    /// Flag 1 clears the score hero chair, 2 the hit hero chair, and 3 both. Any other value clears
    /// nothing.
    /// </summary>
    protected override void onBullClearHero(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        int flag = Convert.ToInt32(json["flag"].ToString());
        List<int> heroChairs = new List<int>();
        if (flag == 1)
        {
            heroChairs.Add(ScoreWinnerChairID);
        }
        else if (flag == 2)
        {
            heroChairs.Add(HitWinnerChairID);
        }
        else if (flag == 3)
        {
            heroChairs.Add(ScoreWinnerChairID);
            heroChairs.Add(HitWinnerChairID);
        }
        foreach (int chairID in heroChairs)
        {
            SeatPlayer player = GetPlayerByChairId(chairID);
            if (player != null)
            {
                player.PlayerLeaveSeat();
            }

        }
    }

    #endregion
}
