/*
 * Runs the client side of a timed colour-betting round and its dialog. Start reads a boxed bool
 * from the global context to choose the in-room or out-of-room mode, then starts a once-a-second
 * poll for the room state. The server's replies reach the overridden handlers: room info fills the
 * stats and starts the countdown, bet messages update gold, the total bet and the per-colour
 * counts, and a reward message stores a pending win. A balance message plays the RandomShow
 * reveal, saves the round's counts for Continue and clears the board. IsRandowmShowing is the
 * shared flag that holds off bets, Continue and info updates during the reveal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using SimpleJson;

public class Lottery : DialogBase
{
    public RandomCard Card;
    public Text MyGoldText;
    public Text CurrentBetText;
    public Text PreRewardText;
    public Text CurrentPeopleAccountText;
    public Text CurrentBetAccountText;
    public List<LotteryTarget> Targets;
    public List<DisplayNumber> DisplayNumbers;
    public Text CountDownText;
    public Button ChangeMultiButton;
    public Button ContinueButton;
    public List<Sprite> ChangeMultiBtn_NormalSprites;
    public List<Sprite> ChangeMultiBtn_PressedSprites;
    /// <summary>
    /// Multipliers cycled by the change button; a value's index here also selects its normal and
    /// pressed sprites, so both sprite lists must follow the same order.
    /// </summary>
    private List<int> MultiArray =new List<int> { 1, 5, 10 };
    /// <summary>
    /// Win for the local player, set by onPlayerColorReward and used up at the end of RandomShow;
    /// null means nothing to pay out.
    /// </summary>
    private long? _reward;
    private bool _isInRoom;
    private GameObject _winAnimation ;
    /// <summary>
    /// Set only for the length of RandomShow; bets, Continue and the room info handler return early
    /// while it is true.
    /// </summary>
    private bool IsRandowmShowing;


    /// <summary>
    /// Indexed by bet type minus one, so server types 1 to 6 map to entries 0 to 5.
    /// </summary>
    private List<SoundTypeEnum> BetSounds = new List<SoundTypeEnum>()
    {
        SoundTypeEnum.Lottery_1,
        SoundTypeEnum.Lottery_2,
        SoundTypeEnum.Lottery_3,
        SoundTypeEnum.Lottery_4,
        SoundTypeEnum.Lottery_5,
        SoundTypeEnum.Lottery_6,
    };


    private long _currentMoney;
    /// <summary>
    /// The setter is the only path that updates the gold label, so money must be assigned through
    /// it.
    /// </summary>
    private long CurrentMoney
    {
        get
        {
            return _currentMoney;
        }
        set
        {
            _currentMoney = value;
            MyGoldText.text = _currentMoney.ToString();
        }
    }

    private long _currentBet;
    private long CurrentBet
    {
        get { return _currentBet; }
        set
        {
            _currentBet = value;
            CurrentBetText.text = _currentBet.ToString();
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs so the chosen multiplier outlives the dialog, defaulting to 1. The
    /// setter maps the value to its list index, so setting 5 gives index 1, stores 5 and shows the
    /// sprites at position 1.
    /// </summary>
    private int LotteryCurrentMulti
    {
        get { return PlayerPrefs.GetInt("LotteryCurrentMulti", 1); }
        set
        {
            var index = MultiArray.IndexOf(value);
            var currentValue = MultiArray[index % 3];
            PlayerPrefs.SetInt("LotteryCurrentMulti", currentValue);
            ChangeMultiButton.GetComponent<Image>().sprite = ChangeMultiBtn_NormalSprites[index];
            SpriteState state;
            state = new SpriteState();
            state.pressedSprite = ChangeMultiBtn_PressedSprites[index];
            ChangeMultiButton.spriteState = state;
            SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        }
    }

    private List<int> _lotteryBetHistory;
    /// <summary>
    /// Created on first read and filled by RecordBetHistory with one count per DisplayNumber from
    /// the last finished round.
    /// </summary>
    private List<int> Lottery_BetHistory
    {
        get
        {
            if (_lotteryBetHistory == null)
            {
                _lotteryBetHistory = new List<int>();
            }
            return _lotteryBetHistory;
        }
        set
        {
            _lotteryBetHistory = value;
        }
    }

    /// <summary>
    /// True only if the history exists and holds at least one nonzero count; an all-zero round does
    /// not enable Continue.
    /// </summary>
    private bool HasBetHistory
    {
        get
        {
            if (_lotteryBetHistory == null)
            {
                return false;
            }

            bool hasHistory = false;
            foreach (var number in _lotteryBetHistory)
            {
                if (number != 0)
                {
                    hasHistory = true;
                    break;
                }
            }
            return hasHistory;
        }
    }

    protected void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //get room infomation
        var nullableIsInRoom = (Global.Instance.Context) as bool?;
        // Context must hold a boxed bool; any other value gives null and skips this whole setup,
        // the polling coroutine included.
        if (nullableIsInRoom != null)
        {
            _isInRoom = (bool)nullableIsInRoom;

            RegisterEvent();

            StartCoroutine(UpdatePageInfo());

            // Assigning the saved value to itself runs the setter, which puts the matching sprites
            // on the button.
            LotteryCurrentMulti = LotteryCurrentMulti;

            CurrentMoney = Global.Instance.PlayerInfo.money;

            // Out of room, this dialog handles network drops itself; removing before adding keeps
            // one subscription even if the code runs twice.
            if (_isInRoom == false)
            {
                //flush net state 
                ServerProxy.NetWorkStateChangeEvent -= new System.Action<Pomelo.DotNetClient.NetWorkState>(NetWorkStateChanged);
                ServerProxy.NetWorkStateChangeEvent += new System.Action<Pomelo.DotNetClient.NetWorkState>(NetWorkStateChanged);
            }
        }

        ContinueButton.interactable = HasBetHistory;
        // Unsubscribing first stops OnPlayerInfoChanged being registered twice, since OnCreate
        // adds the same handler.
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
        Global.Instance.PlayerInfoChanged += OnPlayerInfoChanged;
    }

    /// <summary>
    /// Releases the DialogBase resources and drops both subscriptions so no handler fires on a
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        Dispose();
        ServerProxy.NetWorkStateChangeEvent -= new System.Action<Pomelo.DotNetClient.NetWorkState>(NetWorkStateChanged);
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
    }

    void Update()
    {
        // The escape key behaves like the return button.
        if(Utility.IsPressedEscKey)
        {
            OnReturnButtonClicked();
        }
    }

    /// <summary>
    /// Sets the mode and asks for room info at once instead of waiting up to a second for the next
    /// poll.
    /// </summary>
    public void SetData(bool isInRoom)
    {
        _isInRoom = isInRoom;

        GetEveryColorInfo();
    }

    /// <summary>
    /// Runs when the dialog is spawned through LotteryDialog.Spwan, which calls Create.
    /// </summary>
    protected override void OnCreate()
    {
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
        Global.Instance.PlayerInfoChanged += OnPlayerInfoChanged;
    }

    protected override void OnDispose()
    {
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
    }

    void OnPlayerInfoChanged()
    {
        CurrentMoney = Global.Instance.PlayerInfo.money;
    }

    /// <summary>
    /// 切换投注开关
    /// </summary>
    public void OnChangeMultiButtonClicked()
    {
        // Cycles 1 to 5 to 10 and back to 1; a stored value outside these three is left unchanged.
        switch (LotteryCurrentMulti)
        {
            case 1:
                LotteryCurrentMulti = 5;
                break;
            case 5:
                LotteryCurrentMulti = 10;
                break;
            case 10:
                LotteryCurrentMulti = 1;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 去充值
    /// </summary> 
    public void OnReChargeButtonClick()
    {
        // Writes the same shared context field that Start reads as the in-room flag.
        Global.Instance.Context = true;
        LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.Shop);
    }


    /// <summary>
    /// The button index is zero-based and the server type is one-based, so button 0 sends type 1 at
    /// the current multiplier.
    /// </summary>
    public void OnBetButtonClicked(int type)
    {
        if (IsRandowmShowing)
        {
            return;
        }

        if (_isInRoom)
        {
            LotteryBetInRoom(type + 1, LotteryCurrentMulti);
        }
        else
        {
            LotteryBetOutOfRoom(type + 1, LotteryCurrentMulti);
        }
    }

    public void OnTrendButtonClicked()
    {
        LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.LotteryTrend);
    }

    public void OnRankListButtonClicked()
    {
        LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.LotteryRankList);
    }

    public void OnContinueButtonClicked()
    {
        if (IsRandowmShowing)
        {
            return;
        }

        if (HasBetHistory)
        {
            // Sends the previous round's counts as a JSON array, one number per colour.
            var betHistoryJson = JsonConvert.SerializeObject(Lottery_BetHistory);
            if (_isInRoom)
            {
                ContinueBetInRoom(betHistoryJson);
            }
            else 
            {
                ContinueBetOutOfRoom(betHistoryJson);
            }
        }
    }

    /// <summary>
    /// Shrinks all targets, plays the card's zoom-out, shuffle and zoom-in, highlights the winning
    /// target, then enlarges them again. The gold label rises only after the win animation ends,
    /// because the stored reward is added to CurrentMoney after Show finishes.
    /// </summary>
    public IEnumerator RandomShow(int type)
    {
        IsRandowmShowing = true;

        foreach (var item in Targets)
        {
            item.ZoomIn();
            item.IsLastReward = false;
        }

        yield return new WaitForSeconds(0.3f);

        yield return StartCoroutine(Card.ZoomOut());

        yield return StartCoroutine(Card.RandomShow(type));

        yield return StartCoroutine(Card.ZoomIn());

        Targets[type].IsLastReward = true;

        foreach (var item in Targets)
        {
            item.ZoomOut();
        }

        yield return new WaitForSeconds(0.3f);

        if (_reward != null)
        {
            // The canvas camera is set on the loaded prefab before it is instantiated, so the new
            // copy starts with it.
            var winAnimationPrefeb = Resources.Load("Parts/LotteryWinAnimation") as GameObject;

            winAnimationPrefeb.GetComponent<Canvas>().worldCamera = Camera.main;

            _winAnimation = Instantiate(winAnimationPrefeb);

            yield return StartCoroutine(_winAnimation.GetComponent<LotteryWinAnimation>().Show(_reward.Value.ToString()));

            Destroy(_winAnimation);

            CurrentMoney += _reward.Value;

            _reward = null;

            _winAnimation = null;
        }

        IsRandowmShowing = false;
    }

    public void OnReturnButtonClicked()
    {
        // In a room the dialog is simply destroyed; outside one the scene changes and any running
        // win animation is destroyed too.
        if (_isInRoom)
        {
            Destroy(gameObject);
        }
        else
        {
            SceneControler.Go2MainPage();

            if (_winAnimation != null)
            {
                Destroy(_winAnimation);
                _winAnimation = null;
            }
        }
    }

    /// <summary>
    /// Runs for the life of the component and skips its request while the reveal plays, so the
    /// shown result is not overwritten.
    /// </summary>
    IEnumerator UpdatePageInfo()
    {
        while (true)
        {
            if (!IsRandowmShowing)
            {
                GetEveryColorInfo();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    protected override void onGetEveryColorInfo(JsonObject json)
    {
        if (IsRandowmShowing)
        {
            return;
        }
        // Entry i of colorMulti fills DisplayNumbers[i - 1], skipping entry 0; each unit of bet
        // costs 20000, so counts of 2 and 1 give a bet of 60000.
        var everyCache = JsonConvert.DeserializeObject<LotteryRoomInfo>(json["everyCache"].ToString());
        if (everyCache != null)
        {
            PreRewardText.text = Utility.ConvertNumber2String(everyCache.lastCoin);
            CurrentPeopleAccountText.text = everyCache.userCount.ToString();
            CurrentBetAccountText.text = Utility.ConvertNumber2String(everyCache.colorCoin);
            Targets[everyCache.lastCard].IsLastReward = true;

            // The countdown text stays filled once the first tween runs, so counts and timer are
            // restored from this message only once after opening; later rounds rely on
            // onColorBalance.
            if (string.IsNullOrEmpty(CountDownText.text))
            {
                var totalMulti = 0;
                for(int i = 1; i < everyCache.colorMulti.Count; ++i)
                {
                    DisplayNumbers[i - 1].Number = everyCache.colorMulti[i];
                    totalMulti += everyCache.colorMulti[i];
                }
                CurrentBet = totalMulti * 20000;
                CountDown(everyCache.timer);
            }
        }
    }

    /// <summary>
    /// time is in milliseconds and is tweened down to 0 over time / 1000 seconds, showing whole
    /// seconds: 15000 shows 15 down to 0. Cancelling first stops two tweens writing the label.
    /// </summary>
    void CountDown(int time)
    {
        LeanTween.cancel(CountDownText.gameObject);
        LeanTween.value(CountDownText.gameObject, (v) =>
        {
            CountDownText.text = string.Format(Word.LotteryCountDown, Mathf.FloorToInt(v / 1000f));
        }, time, 0, time / 1000f);
    }

    /// <summary>
    /// End of a round: starts the reveal and the next countdown. RecordBetHistory must run before
    /// the counts are zeroed, or Continue would resend zeros.
    /// </summary>
    protected override void onColorBalance(JsonObject json)
    {
        var lastCard = System.Convert.ToInt32(json["lastCard"].ToString());
        var countDown = System.Convert.ToInt32(json["timer"].ToString());
        StartCoroutine(RandomShow(lastCard));
        CountDown(countDown);
        RecordBetHistory();

        foreach (var item in DisplayNumbers)
        {
            item.Number = 0;
        }

        CurrentBet = 0;

        ContinueButton.interactable = HasBetHistory;
    }

    protected override void onPlayerColorReward(JsonObject json)
    {
        var uid = System.Convert.ToInt32(json["uid"].ToString());
        // Rewards for other players are ignored; the stored amount is applied when a reveal
        // reaches its end.
        if (uid == Global.Instance.UID)
        {
            _reward = System.Convert.ToInt64(json["total"].ToString());
        }
    }

    /// <summary>
    /// 收到投注消息
    /// </summary>
    /// <param name="json"></param>
    protected override void onPlayerColorMulti(JsonObject json)
    {
        var betInfo = JsonConvert.DeserializeObject<PlayerColorMulti>(json.ToString());
        // Only the local player's bets change the screen. Money is taken as the server's absolute
        // value, while the bet total grows by the modify amount.
        if (betInfo.uid == Global.Instance.UID)
        {
            SoundControler.Instance.PlaySound(BetSounds[betInfo.type - 1]);
            CurrentMoney = betInfo.money;
            CurrentBet += betInfo.modify;

            // Continue stays off once the player has bet this round.
            ContinueButton.interactable = false;

        
            DisplayNumbers[betInfo.type - 1].Number = betInfo.multi;
        }
    }

    void RecordBetHistory()
    {
        Lottery_BetHistory.Clear();

        foreach (var item in DisplayNumbers)
        {
            Lottery_BetHistory.Add(item.Number);
        }
    }

    protected override void onWorldHornChat(JsonObject json)
    {
        LoudSpeaker.Instance.PushMessage(json["message"].ToString());
    }

    /// <summary>
    /// 投注回复
    /// </summary>
    /// <param name="json"></param>
    protected override void LotteryBetCallBack(JsonObject json)
    {
        // Success changes nothing here; gold and counts are updated by the later bet broadcast.
        S_CallBackPacketHeader result = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (result.error)
        {
            // Too little gold opens the gold quick-pay dialog and a low VIP level opens the VIP
            // one; any other code shows a message, falling back to UNKNOWN_ERROR formatted with
            // the code.
            if (result.error && result.code == (int)ServerErrorCode.FA_MONEY_TOO_LESS)
            {
                LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.GoldQuickPay);
            }
            else if (result.error && result.code == (int)ServerErrorCode.CASION_VIP_TOO_LOW)
            {
                LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.VIPQuickPay);
               
            }
            else
            {
                var strErr = string.Format(Word.UNKNOWN_ERROR, result.code);
                switch ((ServerErrorCode)result.code)
                {
                    case ServerErrorCode.FA_ERROR_PARAMS:
                        strErr = Word.FA_ERROR_PARAMSL;
                        break;
                    case ServerErrorCode.PLAYER_NOT_LOGIN:
                        strErr = Word.PLAYER_NOT_LOGIN;
                        break;
                    case ServerErrorCode.FA_YOU_CAN_NOT_MAX:
                        strErr = Word.FA_YOU_CAN_NOT_MAX;
                        break;
                    default:
                        break;
                }
                MessageBox.ShowDialog(strErr, MessageBox.StyleEnum.OK, null);
            }
        }
    }

    protected override void onPlayerColorMultiContinue(JsonObject json)
    {
        // Same as a single bet but for the whole repeated round; multiArray uses the colorMulti
        // layout with entry 0 skipped.
        var userColorMultiInfo = JsonConvert.DeserializeObject<S_PlayerColorMultiContinue>(json.ToString());
        if (userColorMultiInfo.uid == Global.Instance.UID)
        {
            CurrentMoney = userColorMultiInfo.money;
            CurrentBet += userColorMultiInfo.modify;

            ContinueButton.interactable = false;
            for(int i = 1 ; i < userColorMultiInfo.multiArray.Count; ++i)
            {
                DisplayNumbers[i - 1].Number = userColorMultiInfo.multiArray[i];
            }
            
        }
    }

    void NetWorkStateChanged(Pomelo.DotNetClient.NetWorkState state)
    {
        // The state callback is passed through the UniRx main-thread dispatcher so the dialogs and
        // scene changes below run on Unity's main thread.
        UniRx.MainThreadDispatcher.Post(() =>
        {
            // Error, disconnect and timeout close the connection and offer a choice: OK goes to
            // the main page, any other answer to login.
            if (state == Pomelo.DotNetClient.NetWorkState.ERROR ||
                state == Pomelo.DotNetClient.NetWorkState.DISCONNECTED ||
                state == Pomelo.DotNetClient.NetWorkState.TIMEOUT)
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                //重新连接
                Debug.LogError(string.Format("NetWorkStateChanged currstate is {0}", state));
                MessageBox.ShowDialog(Word.RequestTimeOut, MessageBox.StyleEnum.ReconnectOrReturn, (isOK)=> {
                    if (isOK)
                    {
                        SceneControler.Go2MainPage();
                    }
                    else
                    {
                        SceneControler.Go2Login();
                    }
                });
            }else if (state == Pomelo.DotNetClient.NetWorkState.KICK)//被踢
            {
                ServerProxy.Dispose();
                Debug.LogError(string.Format("NetWorkStateChanged current state is {0}", state));
                Loading.Hidden();
                //go 2 login scene
                MessageBox.ShowDialog(Word.Kick, MessageBox.StyleEnum.OK, (isOK) => {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });
            }else if (state == Pomelo.DotNetClient.NetWorkState.KICK_BY_SERVER)//被服务器踢
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                MessageBox.ShowDialog(Word.KickByServer, MessageBox.StyleEnum.OK, (isOK) => {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });
            }
        });
    }
}


/// <summary>
/// 幸运五彩的基本配置
/// </summary>
public class LotteryRoomInfo
{
    public long lastCoin;
    public int lastCard;
    public List<int> colorMulti;
    public long colorCoin;
    public int userCount;
    public int timer;
}

public class S_LotteryRankItem
{
    public string nickname;
    public long total;
    public int rank;
}

/// <summary>
/// A single bet broadcast; type is one-based and multi is the count shown for that colour.
/// </summary>
public class PlayerColorMulti
{
    public int uid;
    public long modify;
    public long money;
    public int type;
    public int multi;
}

public class S_PlayerColorMultiContinue
{
    public int uid;
    public long modify;
    public long money;
    public List<int> multiArray;
}

/// <summary>
/// Gives every dialog one point from which to open pooled prefabs, set up in Awake and cleared on
/// destroy.
/// </summary>
public class LotteryDialog : MonoBehaviour
{
    public static LotteryDialog Instance = null;
    public enum PrefabTypeEnum
    {
        LotteryTrend,
        LotteryRankList,
        Shop,
        GoldQuickPay,
        VIPQuickPay,
        DiamonQuickPay,
        PayWay,
        VIP,
        WaterDice
    }

    void Awake() { Instance = this; }

    void OnDestroy() { Instance = null; }

    public Transform Spwan(PrefabTypeEnum type)
    {
        // The pool is asked for a prefab named after the enum member, so each member needs a pool
        // entry with the same name.
        var trans = GetComponent<PathologicalGames.SpawnPool>().Spawn(type.ToString());
        var dialogBase = trans.GetComponent<DialogBase>();
        if (dialogBase != null)
        {
            // Create runs before the reparent, so DialogBase set-up happens as soon as the object
            // leaves the pool.
            dialogBase.Create();
        }

        trans.transform.parent = null;
        // Passing false keeps the prefab's local layout instead of its world position.
        trans.transform.SetParent(transform, false);
        return trans;
    }

    public void DeSpwan(Transform trans)
    {
        // Despawns first and then disposes the DialogBase, reversing the order used in Spwan.
        GetComponent<PathologicalGames.SpawnPool>().Despawn(trans);

        var dialogBase = trans.GetComponent<DialogBase>();
        if (dialogBase != null)
        {
            dialogBase.Dispose();
        }
    }
}
