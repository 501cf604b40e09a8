/*
 * Drives the client side of a networked dice betting table: it turns server pushes and callbacks
 * into table state, chip visuals, timers, result history and reward animations. Server messages
 * arrive through the overridden DiceBehavior handlers; each one deserializes its JSON and either
 * updates the bet panel (MultiArea) or changes GameState. The GameState setter is the single place
 * where a round's visual phase is applied. The shared LeftTime value must be set before GameState
 * is assigned, because the setter reads it. The round cycle is start, then betting, then balance,
 * then rest. The phase ends with GameBalance, which stores the player's own result from
 * onDiceBalancePlayer and hands off to Go2Rest.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using SimpleJson;
using Pomelo.DotNetClient;
using UniRx;

public class Dice : DiceBehavior
{
    /// <summary>
    /// Betting doors, indexed by the bet type sent by the server. Each door's transform is where
    /// that type's chips are dropped, and activating it lights it as a winning face.
    /// </summary>
    public List<GameObject> FlashDoors;
    public List<Sprite> DiceSprites;
    public Slider TimerSlider;

    public DiceAnimation DiceAnimationControler;
    public DiceMultiArea MultiArea;
    public RoomStatus RoomStatusControler;
    public GameObject GameStartWord;
    public GameObject GameBalanceWord;
    public float LeftTime;
    public DiceBalanceDialog BalanceDialog;
    public List<HistoryDiceItem> HistoryItems;
    public RectTransform HistoryDice;

    public GameObject StateMessageParent;
    public Text StateMessage;

    public LoudSpeaker LoudSpeakerInstance;

    private S_DiceBalancePlayer _balancePlayer;
    private S_DiceGameBalance _balanceInfo;

    enum StateEnum
    {
        GameStart,
        Balance,
        Rest,
        Waiting
    }

    /// <summary>
    /// Chips currently on the table, keyed by door/bet type. CleanDesk despawns every chip here and
    /// replaces the dictionary at each round start.
    /// </summary>
    private Dictionary<int, List<Transform>> ChipPools = new Dictionary<int, List<Transform>>();

    public GameObject BalanceRewardAnimationPrefab;

    private StateEnum _gameState;
    /// <summary>
    /// Assigning this property applies the whole visual phase as a side effect, so it must be
    /// assigned only after LeftTime holds the phase's remaining seconds.
    /// </summary>
    private StateEnum GameState
    {
        get
        {
            return _gameState;
        }
        set
        {
            _gameState = value;
            switch (value)
            {
                case StateEnum.GameStart:
                    // Clears the previous round's chips and lit doors, then refreshes the result
                    // history before betting begins.
                    CleanDesk();
                    GetDiceOutCome();
                    // Deactivating and then reactivating the banner makes its enable logic run
                    // again even if it was already active.
                    GameStartWord.SetActive(false);
                    GameStartWord.SetActive(true);
                    SetTimerSlider(LeftTime);
                    DiceAnimationControler.gameObject.SetActive(false);
                    RoomStatusControler.gameObject.SetActive(true);
                    break;
                case StateEnum.Balance:
                    GameBalanceWord.SetActive(false);
                    GameBalanceWord.SetActive(true);
                    DiceAnimationControler.gameObject.SetActive(false);
                    DiceAnimationControler.gameObject.SetActive(true);
                    RoomStatusControler.gameObject.SetActive(false);
                    break;
                case StateEnum.Rest:
                    StateMessageParent.SetActive(true);

                    // Counts from LeftTime down to 0 over LeftTime seconds and shows whole
                    // seconds; for example, 7.6 remaining displays 7 at first.
                    LeanTween.value(StateMessage.gameObject, v => {
                        StateMessage.text = string.Format(Word.BullFightRest, Mathf.FloorToInt(v));
                    }, LeftTime, 0, LeftTime).onComplete = () =>
                    {
                        StateMessageParent.SetActive(false);
                    };

                    // Drops the player's balance result so a later round cannot show it again if
                    // no new result arrives.
                    _balancePlayer = null;
                    break;
                case StateEnum.Waiting:
                    StateMessageParent.SetActive(true);
                    LeanTween.value(StateMessage.gameObject, v => {
                        StateMessage.text = string.Format(Word.BullFightWaitingNextRound, Mathf.FloorToInt(v));
                    }, LeftTime, 0, LeftTime).onComplete = () =>
                    {
                        StateMessageParent.SetActive(false);
                    };
                    break;
            }
        }
    }

    void Start()
    {
        // Keeps the device screen awake for the whole session at the table.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Niu_BGM);

        RegistDiceChat();
        Enter();

        StartCoroutine(RefreshRoomStatus());

        // Removing the handler before adding it keeps a single subscription even if Start runs for
        // a second instance of this scene.
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        ServerProxy.NetWorkStateChangeEvent += NetWorkStateChanged;
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
        Global.Instance.PlayerInfoChanged += OnPlayerInfoChanged;

        // The reward prefab's canvas is bound to the current main camera before any copy is
        // instantiated in ShowBalanceRewardAnimation.
        BalanceRewardAnimationPrefab.GetComponent<Canvas>().worldCamera = Camera.main;
    }

    void OnDestroy()
    {
        UnRegistDiceChat();

        Dispose();

        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
    }

    /// <summary>
    /// Keeps the bet panel's balance in step with global player money, which LotteryReward updates.
    /// </summary>
    void OnPlayerInfoChanged()
    {
        MultiArea.SelfMoney = Global.Instance.PlayerInfo.money;
    }

    void CleanDesk()
    {
        foreach (var chipPool in ChipPools)
        {
            if (chipPool.Value == null)
            { continue; }
            foreach (var chip in chipPool.Value)
            {
                DiceFactory.Instance.DeSpwan(chip);
            }
        }
        foreach (var door in FlashDoors)
        {
            if (door != null)
            {
                door.gameObject.SetActive(false);
            }
        }
        ChipPools = new Dictionary<int, List<Transform>>();
        MultiArea.CurrentBet = 0;
        StateMessageParent.SetActive(false);
    }

    /// <summary>
    /// Handles joining a room that may already be mid-round. If the server reports an error, it
    /// stops right after requesting the outcome history.
    /// </summary>
    protected override void OnEnterRoomCallBack(JsonObject json)
    {
        GetDiceOutCome();
        Debug.Log(json.ToString());
        S_CallBackPacketHeader callbackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callbackHeader.error)
        {
            return;
        }
        S_DiceRoomCache roomInfo = JsonConvert.DeserializeObject<S_DiceRoomCache>(json["table"].ToString());

        if (roomInfo != null)
        {
            if (roomInfo.gameStatus == "gameBalance")
            {
                // The server timer is in milliseconds; for example, 12500 becomes 12.5 seconds.
                LeftTime = roomInfo.timer / 1000f;
                GameState = StateEnum.Waiting;
            }
            else
            {
                LeftTime = roomInfo.timer / 1000f;
                // Assigns the backing field directly, skipping the setter, so joining mid-bet does
                // not clear the desk or replay the start banner. It only restarts the timer slider
                // from the remaining time.
                _gameState = StateEnum.GameStart;
                SetTimerSlider(LeftTime);
                // Rebuilds the chips already bet on each door by splitting each door's total coin
                // into chip denominations.
                foreach (var multi in roomInfo.diceMulti)
                {
                    var chips = MultiArea.GetChipsByMoney(multi.coin);
                    foreach (var money in chips)
                    {
                        var chip = GetChip(FlashDoors[multi.type].transform, MultiArea.GetChipTypeByMoney(money));
                        AddChip2Pool(chip, multi.type);
                    }
                }
            }
            MultiArea.Init(Global.Instance.PlayerInfo.money, roomInfo.maxMulti);
        }
    }

    public void OnDoorClicked(int door)
    {
        PlayerMulti(door, MultiArea.SelectedChipMoney);
    }

    /// <summary>
    /// Spawns a chip of the given denomination at the door's position. If the door has an
    /// XYMaxOffset, the chip is scattered by a random offset within its X and Y ranges; z is always
    /// 0.
    /// </summary>
    Transform GetChip(Transform locationTrans, DiceFactory.PrefabTypeEnum type)
    {
        var chip = DiceFactory.Instance.SpwanChip(type);
        var offset = locationTrans.GetComponent<XYMaxOffset>();
        var x = 0.0f;
        var y = 0.0f;
        if (offset != null)
        {
            x = UnityEngine.Random.Range(offset.XMinOffset, offset.XMaxOffset);
            y = UnityEngine.Random.Range(offset.YMinOffset, offset.YMaxOffset);
        }
        chip.transform.position = new Vector3(locationTrans.transform.position.x + x, locationTrans.transform.position.y + y, 0);
        return chip;
    }

    /// <summary>
    /// Caps each door's visible chips at MaxChipCountInPool. For example, with a cap of 50, adding
    /// the 51st chip despawns and removes the oldest one at index 0, so the count stays at 50.
    /// </summary>
    void AddChip2Pool(Transform chip, int poolId)
    {
        if (!ChipPools.ContainsKey(poolId))
        {
            ChipPools[poolId] = new List<Transform>();
        }
        ChipPools[poolId].Add(chip);
        if (ChipPools[poolId].Count > ConfigManager.GameConfig.MaxChipCountInPool)
        {
            DiceFactory.Instance.DeSpwan(ChipPools[poolId][0]);
            ChipPools[poolId].RemoveAt(0);
        }
    }

    public void OnBackButtonClicked()
    {
        // A confirmation is required only while betting is open and the player has already placed
        // a bet this round.
        if (GameState == StateEnum.GameStart && MultiArea.CurrentBet > 0)
        {
            MessageBox.ShowDialog(Word.BullFightLeaveWarning, MessageBox.StyleEnum.OKCancel,
            (isLeave) =>
            {
                if (isLeave)
                {
                    Exit();
                }
            });
            return;
        }
        Exit();
    }

    public void Exit()
    {
        LeaveRoom();
        SceneControler.Go2MainPage();
    }

    /// <summary>
    /// Polls table status once per second for as long as this behaviour keeps running; the reply
    /// arrives in onGetDiceTableStatus.
    /// </summary>
    IEnumerator RefreshRoomStatus()
    {
        while (true)
        {
            GetTableStatus();
            yield return new WaitForSeconds(1f);
        }
    }

    protected override void onGetDiceTableStatus(JsonObject json)
    {
        var info = JsonConvert.DeserializeObject<S_DiceTableStatus>(json["info"].ToString());
        RoomStatusControler.Refresh(info);
    }

    protected override void onGameStart(JsonObject json)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.DiceGameStart);

        // A fresh round always gets the full configured betting time.
        LeftTime = ConfigManager.GameConfig.DiceMultiTime;
        GameState = StateEnum.GameStart;
    }

    /// <summary>
    /// Tweens the slider down to 0 over time seconds, normalized against the full betting time. For
    /// example, 10 seconds left of 15 starts the slider at about 0.67.
    /// </summary>
    private void SetTimerSlider(float time)
    {
        LeanTween.value(this.gameObject, v => {
            TimerSlider.value = v / ConfigManager.GameConfig.DiceMultiTime;
        }, time, 0 , time);
    }

    protected override void onGameBalance(JsonObject json)
    {
        var balanceInfo = JsonConvert.DeserializeObject<S_DiceGameBalance>(json.ToString());
        // Stored so that BalanceDialog receives the round data together with the player's own
        // result.
        _balanceInfo = balanceInfo;
        StartCoroutine(GameBalance(balanceInfo));
    }

    protected override void onDiceBalancePlayer(JsonObject json)
    {
        Debug.Log(json.ToString());
        var playerBalance = JsonConvert.DeserializeObject<S_DiceBalancePlayer>(json.ToString());
        // Read later by GameBalance and Go2Rest. This has to arrive before GameBalance checks it,
        // about 5.1 seconds into the balance, for the reward animation and dialog to include it.
        _balancePlayer = playerBalance;
    }

    protected override void onPlayerDiceMultiCallBack(JsonObject json)
    {
        Debug.Log(json.ToString());
        var callbackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callbackHeader.error)
        {
            var errorText = string.Empty;
            // Maps server error codes to messages. The VIP case only opens a quick-pay panel and
            // leaves the text empty, so no message is shown; codes that are not listed also show
            // nothing.
            switch ((ServerErrorCode)callbackHeader.code)
            {
                case ServerErrorCode.FA_MONEY_TOO_LESS:
                    errorText = Word.TooPoorOnGold;
                    // The gold quick-pay panel appears only when the balance is below 1000.
                    if (MultiArea.SelfMoney < 1000L)
                    {
                        DiceFactory.Instance.Spwan(DiceFactory.PrefabTypeEnum.GoldQuickPay);
                    }
                    break;
                case ServerErrorCode.CASION_VIP_TOO_LOW:
                    DiceFactory.Instance.Spwan(DiceFactory.PrefabTypeEnum.VIPQuickPay);
                    break;
                case ServerErrorCode.PLAYER_NOT_LOGIN:
                    errorText = Word.PLAYER_NOT_LOGIN;
                    break;
                case ServerErrorCode.FA_OUT_RANGE_ROOM_RULE:
                    errorText = Word.FA_OUT_RANGE_ROOM_RULE;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    errorText = Word.CanNotBetInCurrentStage;
                    break;
                case ServerErrorCode.FAIL:
                    errorText = Word.FAIL;
                    break;
            }
            if (!string.IsNullOrEmpty(errorText))
            {
                ShowMessageText(errorText);
            }
        }
        else
        {
            // On success the server returns the new balance and the amount just bet, which is
            // added to this round's total.
            var money = Convert.ToInt64(json["money"].ToString());
            var modifyMoney = Convert.ToInt64(json["modifyMoney"].ToString());
            MultiArea.SelfMoney = money;
            MultiArea.CurrentBet += modifyMoney;
            SoundControler.Instance.PlaySound(SoundTypeEnum.DiceBet);
        }
    }

    /// <summary>
    /// Runs the balance phase in this order: dice animation (3.1 s), lighting of the winning doors
    /// (2 s), an optional reward animation (2.5 s), then the result dialog for up to 6 s. preTime
    /// is captured first so that Go2Rest can subtract all this elapsed time from the server's rest
    /// timer.
    /// </summary>
    IEnumerator GameBalance(S_DiceGameBalance info)
    {
        var preTime = DateTime.Now;
        GameState = StateEnum.Balance;
        DiceAnimationControler.Refresh(info.dice);
        yield return new WaitForSeconds(3.1f);
        foreach (var item in info.face)
        {
            FlashDoors[item.type].gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(2);

        // The reward animation plays only for a positive total that belongs to the local player.
        if (_balancePlayer != null && _balancePlayer.total > 0L && _balancePlayer.uid == Global.Instance.UID)
        {
            yield return StartCoroutine(ShowBalanceRewardAnimation(_balancePlayer.total));
        }

        // 显示面板
        BalanceDialog.gameObject.SetActive(true);
        BalanceDialog.SetData(_balanceInfo, _balancePlayer);

        // Closing the dialog by hand moves to rest immediately. Otherwise the check after 6
        // seconds closes it, and finding it already closed skips a second Go2Rest.
        BalanceDialog.CloseHandler = () =>
        {
            Go2Rest(preTime, info.timer);
        };
        yield return new WaitForSeconds(6);
        if (BalanceDialog.gameObject.activeSelf)
        {
            BalanceDialog.gameObject.SetActive(false);
            Go2Rest(preTime, info.timer);
        }
    }

    IEnumerator ShowBalanceRewardAnimation(long reward)
    {
        if (reward > 0)
        {
            var specialReward = Instantiate(BalanceRewardAnimationPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            StartCoroutine(specialReward.GetComponent<LotteryWinAnimation>().Show(BullFightUtility.ConvertNumber2String(reward)));
            yield return new WaitForSeconds(2.5f);
            Destroy(specialReward);
        }
    }

    /// <summary>
    /// Applies the final balance from the player's result, then converts the remaining rest time to
    /// seconds. For example, a maxTime of 15000 ms with 11.1 s elapsed leaves 3.9 s.
    /// </summary>
    void Go2Rest(DateTime preTime, long maxTime)
    {
        if (_balancePlayer != null)
        {
            MultiArea.SelfMoney = _balancePlayer.money;
        }
        LeftTime = (maxTime - (long)(DateTime.Now - preTime).TotalMilliseconds) / 1000f;
        GameState = StateEnum.Rest;
    }

    /// <summary>
    /// Places a chip for a bet that the server broadcasts; the chip's denomination comes from the
    /// bet amount.
    /// </summary>
    protected override void onPlayerDiceMulti(JsonObject json)
    {
        var playerMulti = JsonConvert.DeserializeObject<S_DiceFace>(json.ToString());
        if (playerMulti != null)
        {
            var chip = GetChip(FlashDoors[playerMulti.type].transform, MultiArea.GetChipTypeByMoney(playerMulti.multi));
            AddChip2Pool(chip, playerMulti.type);
        }
    }

    /// <summary>
    /// Hides every history slot, then fills one slot per outcome in order. HistoryItems must have
    /// at least as many entries as the outcome list.
    /// </summary>
    protected override void onGetDiceOutCome(JsonObject json)
    {
        var outCome = JsonConvert.DeserializeObject<List<S_DiceOutComeItem>>(json["outCome"].ToString());
        if (outCome != null)
        {
            foreach (var item in HistoryItems)
            {
                item.gameObject.SetActive(false);
            }
            for (int i = 0; i < outCome.Count; i++)
            {
                HistoryItems[i].gameObject.SetActive(true);
                HistoryItems[i].SetData(outCome[i].dice);
            }
        }
    }

    public void OnClickHistoryDice()
    {
        // Toggles the history panel between a collapsed height of 285 and an expanded height of
        // 705, with the width fixed at 463.
        if (HistoryDice.sizeDelta.y < 705)
        {
            HistoryDice.sizeDelta = new Vector2(463, 705);
        }
        else
        {
            HistoryDice.sizeDelta = new Vector2(463, 285);
        }
    }

    public void ShowMessageText(string message)
    {
        // The floating message is returned to the factory after 2 seconds.
        var messageText = DiceFactory.Instance.Spwan(DiceFactory.PrefabTypeEnum.MessageText);
        messageText.GetComponent<MessageText>().Show(message);

        LeanTween.delayedCall(messageText.gameObject, 2f, () =>
        {
            DiceFactory.Instance.DeSpwan(messageText);
        });
    }

    protected void NetWorkStateChanged(NetWorkState state)
    {
        // Posts the handling to the UniRx main-thread dispatcher, because Unity UI and scene calls
        // must run on the main thread.
        MainThreadDispatcher.Post(() =>
        {
            // For disconnect, timeout or kick, the connection is disposed and the player chooses
            // between the main page (OK) and the login screen.
            if (state == NetWorkState.DISCONNECTED ||
            state == NetWorkState.TIMEOUT ||
            state == NetWorkState.KICK)
            {
                Loading.Hidden();
                ServerProxy.Dispose();
                MessageBox.ShowDialog(Word.RequestTimeOut, MessageBox.StyleEnum.ReconnectOrReturn, (isOK) =>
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
            else if (state == NetWorkState.KICK)
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                MessageBox.ShowDialog(Word.Kick, MessageBox.StyleEnum.OK, (isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });
            }
            else if (state == NetWorkState.KICK_BY_SERVER)
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                MessageBox.ShowDialog(Word.KickByServer, MessageBox.StyleEnum.OK, (isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });
            }
        });
    }

    protected override void onPlayerColorReward(JsonObject json)
    {
        // Ignores rewards that arrive while another page is showing.
        if (SceneControler.CurrentPage == SceneControler.PageEnum.Dice)
        {
            StartCoroutine(LotteryReward(json));
        }
    }

    IEnumerator LotteryReward(JsonObject json)
    {
        int uid = Convert.ToInt32(json["uid"].ToString());
        long reward = Convert.ToInt64(json["total"].ToString());
        if (uid == Global.Instance.UID)
        {
            // Credits the reward locally and raises the change event; OnPlayerInfoChanged then
            // copies the new money into the bet panel.
            Global.Instance.PlayerInfo.money += reward;
            Global.Instance.OnPlayerInfoChanged();
            var winAnimationPrefeb = Resources.Load("Parts/LotteryWinAnimation") as GameObject;
            winAnimationPrefeb.GetComponent<Canvas>().worldCamera = Camera.main;
            var winAnimation = Instantiate(winAnimationPrefeb);
            yield return StartCoroutine(winAnimation.GetComponent<LotteryWinAnimation>().Show(Utility.ConvertNumber2String(reward)));
            Destroy(winAnimation);
        }
    }

    protected override void onWorldHornChat(JsonObject json)
    {
        // Forwards the broadcast text to the loudspeaker display.
        LoudSpeakerInstance.PushMessage(json["message"].ToString());
    }

    public void OnDiceRankButtonClicked()
    {
        DiceFactory.Instance.Spwan(DiceFactory.PrefabTypeEnum.LotteryRankList);
    }

}
