/*
 * Runs the slot game screen. A start click goes through StartAction, which checks funds, requests
 * a round from the server and sets the Start state. onCheckWaterMarginBox then deducts the wager
 * and runs the Go coroutine: scroll, highlight lines, card animation, GotScore, then result.
 * Display_Result waits until the state returns to Completed, which happens when the score is
 * collected, a dice bet settles, or the server reports an error. Each state change through the
 * CurrentState setter redraws the buttons and progress area. Hang-up mode repeats rounds without
 * clicks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using Pomelo.DotNetClient;
using UnityEngine.UI;

public class WaterSlotControler : WorldBehaviour
{
    /// <summary>
    /// Timings in seconds: how long all items scroll together, the stagger between items appearing,
    /// and how long the collected score takes to count down.
    /// </summary>
    private const float ScrollStayTime = 1f;
    private const float ItemAppearSpaceTime = 0.15f;
    private const float GetScoreTime = 2f;

    public Transform GridTransform;
    public GameObject InstructionsPrefab;
    public List<WaterSlotItem> ClientSlotItems;
    public List<WaterSlotItem> ServerSlotItems;
    public LineTypeDot DotControler;
    public GameObject ButtonsPanel;
    public Text MultiText;
    public Text BettingText;
    public Text ProgressText;
    public Image ProgressImage;
    public Text GoldText;
    public GameObject BettingButton;
    public GameObject HungUpButton;
    public GameObject StartButton;
    public GameObject WaterSlotDetail;
    public Sprite StartNormalSprite;
    public Sprite StopSprite;
    public Sprite GetScoreSprite;
    public Sprite NormalMultiSprite;
    public Sprite DisableMultiSprite;
    public Sprite StartWordSprite;
    public Sprite GoodLuckSprite;
    public ScoreNumber Score;
    public GameObject HangUpFX;
    public Image SoundImage;
    public Sprite SoundEnableSprite;
    public Sprite SoundDisableSprite;
    
    public Button HalfTimeBetButton;
    public Button OneTimeBetButton;
    public Button DoubleTimeBetButton;

    /// <summary>
    /// Mute applies only to effects sent through PlaySound; background music is handled separately
    /// in Start and OnReturnButtonClicked.
    /// </summary>
    private bool _isMute;
    public bool IsMute
    {
        get
        {
            return _isMute;
        }
        set
        {
            _isMute = value;
            SoundImage.sprite = value ? SoundDisableSprite : SoundEnableSprite;
        }
    }

    /// <summary>
    /// Hang-up is auto-play: Go, the GotScore state and the hang-up toggle all call StartAction
    /// themselves while it is set.
    /// </summary>
    private bool _isHangUp;
    public bool IsHangUp
    {
        get
        {
            return _isHangUp;
        }
        set
        {
            _isHangUp = value;
            HangUpFX.SetActive(value);
        }
    }

    private enum StateEnum
    {
        /// <summary>
        /// 开始转动
        /// </summary>
        Start,
        /// <summary>
        /// 获取得分 可领取得分
        /// </summary>
        GotScore,
        /// <summary>
        /// 领取得分中 
        /// </summary>
        Receiving,
        /// <summary>
        /// 全部完成 触发下一条消息
        /// </summary>
        Completed
    }

    private WaterSlotGameData _data;
    private int _currentMulti;
    private long _currentMoney;
    private List<Transform> Lines = new List<Transform>();
    /// <summary>
    /// Starting in Completed lets the first StartAction send a request.
    /// </summary>
    private StateEnum _currentState = StateEnum.Completed;
    private float _soundVolumn = 1f;


    /// <summary>
    /// In GotScore with hang-up on, the setter calls StartAction, which sees GotScore and runs
    /// DisplayScore, so the state switches again to Receiving inside this setter.
    /// </summary>
    private StateEnum CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            Debug.Log(string.Format("Current State is {0}", value));
            _currentState = value;
            
            switch (value)
            {
                case StateEnum.Start:
                    StartButton.GetComponent<Image>().sprite = StopSprite;
                    BettingButton.GetComponent<Image>().sprite = DisableMultiSprite;
                    StartButton.GetComponent<Button>().enabled = false;
                    BettingButton.GetComponent<Button>().enabled = false;
                    ProgressText.gameObject.SetActive(false);
                    ProgressImage.gameObject.SetActive(true);
                    ProgressImage.sprite = GoodLuckSprite;
                    IsDiceBetButtonEnable = false;
                    break;
                case StateEnum.GotScore:
                    StartButton.GetComponent<Image>().sprite = GetScoreSprite;
                    StartButton.GetComponent<Button>().enabled = true;
                    ProgressText.gameObject.SetActive(true);
                    ProgressImage.gameObject.SetActive(false);
                    ProgressText.text = string.Format(Word.WATER_WIN, _data.result.coin);
                    if (IsHangUp)
                    {
                        StartAction();
                    }
                    IsDiceBetButtonEnable = false;
                    break;
                case StateEnum.Completed:
                    StartButton.GetComponent<Image>().sprite = StartNormalSprite;
                    BettingButton.GetComponent<Image>().sprite = NormalMultiSprite;
                    StartButton.GetComponent<Button>().enabled = true;
                    BettingButton.GetComponent<Button>().enabled = true;
                    DotControler.EnableAllDot();
                    foreach (Transform line in Lines)
                    {
                        WaterSlotFactory.Insance.DeSpwan(line);
                    }
                    Lines.Clear();
                    Score.gameObject.SetActive(false);
                    ProgressText.gameObject.SetActive(false);
                    ProgressImage.gameObject.SetActive(true);
                    ProgressImage.sprite = StartWordSprite;
                    // Server items are reset to Normal only when the previous round had winning
                    // lines.
                    if (_data != null && _data.result.lines.Count != 0)
                    {
                        foreach(var item in ServerSlotItems)
                        {
                            item.State = WaterCardStateEnum.Normal;
                        }
                    }
                    IsDiceBetButtonEnable = false;
                    break;
                case StateEnum.Receiving:
                    IsDiceBetButtonEnable = false;
                    break;
                default:
                    break;
            }
        }
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        RegisterEvent();
        // The current music volume is saved before music is muted for this scene, and
        // OnReturnButtonClicked restores it.
        _soundVolumn = SoundControler.Instance.MusicVolumn;
        SoundControler.Instance.SetMusicVolumn(0f);
        CurrentMoney = Global.Instance.PlayerInfo.money;
        Init();
        PlaySound(SoundTypeEnum.Win);
        // Removing before adding keeps a second Start from subscribing the handlers twice.
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        ServerProxy.NetWorkStateChangeEvent += NetWorkStateChanged;
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
        Global.Instance.PlayerInfoChanged += OnPlayerInfoChanged;
        IsDiceBetButtonEnable = false;
    }

    void Update()
    {
        if (Utility.IsPressedEscKey)
        {
            OnReturnButtonClicked();
        }
    }

    private void OnPlayerInfoChanged()
    {
        CurrentMoney = Global.Instance.PlayerInfo.money;
    }

    void OnDestroy()
    {
        base.Dispose();
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
    }

    public int CurrentMulti
    {
        get
        {
            return _currentMulti;
        }
        set
        {
            _currentMulti = value;
            MultiText.text = value.ToString();
            // The total bet is nine times the multiplier; for example, 100 shows a bet of 900.
            // Setting a multiplier also closes the multiplier picker.
            BettingText.text = (9 * value).ToString();
            ButtonsPanel.SetActive(false);
        }
    }

    private long CurrentMoney
    {
        get
        {
            return _currentMoney;
        }
        set
        {
            _currentMoney = value;
            GoldText.text = value.ToString();
        }
    }

    public void Init()
    {
        foreach (WaterSlotItem item in ClientSlotItems)
        {
            // The integer overload of Random.Range excludes its upper bound, so the placeholder
            // cards are types 1 to 9.
            item.CardType = UnityEngine.Random.Range(1, 10);
            item.State = WaterCardStateEnum.Init;
        }
        CurrentMulti = 100;
    }

    public void OnStartButtonClicked()
    {
        if (!IsHangUp)
        {
            StartAction();
        }
    }

    /// <summary>
    /// Acts only in Completed (starts a round) or GotScore (collects the score). Clicks in Start or
    /// Receiving do nothing.
    /// </summary>
    private void StartAction()
    {
        if (CurrentState == StateEnum.Completed)
        {
            Debug.Log("StartAction");
            // For example, a multiplier of 100 needs at least 900 coins; otherwise the quick-pay
            // dialog opens and no request is sent.
            if (CurrentMoney < CurrentMulti * 9)
            {
                LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.GoldQuickPay);
                return;
            }
            GetWaterSlotData(CurrentMulti);
            CurrentState = StateEnum.Start;
        }
        else if (CurrentState == StateEnum.GotScore)
        {
            Debug.Log("DisplayScore");
            DisplayScore();
        }
    }

    private void DisplayScore()
    {
        // Entering Receiving first keeps a second click from starting another collection.
        CurrentState = StateEnum.Receiving;
        long money = CurrentMoney;
        if (_data.result.lines.Count != 0)
        {
            // v runs from the win down to 0 while the money shown rises by coin - v. For a win of
            // 500, at v = 200 the score shows 200 and the money shows the old amount plus 300. On
            // completion the money is replaced by the server's total.
            LeanTween.value(gameObject, (float v) =>
            {
                Score.ShowNumber((int)v);
                CurrentMoney = money + (long)(_data.result.coin - v);
            }, _data.result.coin, 0f, GetScoreTime).setEase(LeanTweenType.easeOutQuad).onComplete = () =>
            {
                CurrentState = StateEnum.Completed;
                CurrentMoney = _data.money;
            };
        }
        if (_data.result.lines.Count != 0)
        {
            PlaySound(SoundTypeEnum.GetScore);
        }
    }

    public void OnHangUpButtonClicked()
    {
        IsHangUp = !IsHangUp;
        // Turning hang-up on while idle or waiting for collection acts at once instead of waiting
        // for the next click.
        if (IsHangUp && (CurrentState == StateEnum.Completed || CurrentState == StateEnum.GotScore))
        {
            StartAction();
        }
    }

    public void ShowInstructions()
    {
        WaterSlotDetail.SetActive(true);
    }

    public void HiddenInstructions()
    {
        WaterSlotDetail.SetActive(false);
    }

    public void OnPayButtonClicked()
    {
    }

    public void OnMuteButtonClicked()
    {
        IsMute = !IsMute;
    }

    public void OnReturnButtonClicked()
    {
        SoundControler.Instance.SetMusicVolumn(_soundVolumn);
        Dispose();
        SceneControler.Go2MainPage();
    }

    public void ChangeBettingMulti()
    {
        ButtonsPanel.gameObject.SetActive(!ButtonsPanel.gameObject.activeSelf);
    }

    public void ChangeMulti(int multi)
    {
        CurrentMulti = multi;
    }
    
    #region 游戏核心部分

    /// <summary>
    /// The steps must run in this order: the cards must be assigned before lines are highlighted.
    /// GotScore is set before Display_Result so the start button can collect while the result
    /// waits.
    /// </summary>
    private IEnumerator Go(WaterSlotGameData data)
    {
        CurrentState = StateEnum.Start;
        yield return StartCoroutine(Display_RandomScroll(data.result.cards));
        yield return StartCoroutine(Display_Line(data.result.lines));
        yield return StartCoroutine(Display_CardAnimation(data.result.lines));
        CurrentState = StateEnum.GotScore;
        yield return StartCoroutine(Display_Result(data.result.lines));
        CurrentState = StateEnum.Completed;
        if (IsHangUp)
        {
            yield return new WaitForSeconds(1f);
            StartAction();
        }
    }

    /// <summary>
    /// Server cards are assigned at once to the server items. The client items all scroll for one
    /// second and then appear one by one, 0.15 s apart.
    /// </summary>
    public IEnumerator Display_RandomScroll(List<int> cards)
    {
        PlaySound(SoundTypeEnum.Sha);
        for (int i = 0; i < cards.Count; i++)
        {
            ServerSlotItems[i].CardType = cards[i];
        }
        foreach (WaterSlotItem item in ClientSlotItems)
        {
            item.State = WaterCardStateEnum.RandomScroll;
        }
        yield return new WaitForSeconds(ScrollStayTime);
        foreach (WaterSlotItem item in ClientSlotItems)
        {
            item.State = WaterCardStateEnum.Appear;
            yield return new WaitForSeconds(ItemAppearSpaceTime);
        }
    }

    /// <summary>
    /// Each winning line is shown for one second: its drawing is spawned, its cells are marked as
    /// chosen with the line's length, and it is despawned before the next line.
    /// </summary>
    public IEnumerator Display_Line(List<WaterSlotLine> lines)
    {
        foreach (WaterSlotItem item in ServerSlotItems)
        {
            item.IsSelected = false;
        }
        foreach (WaterSlotLine line in lines)
        {
            Transform lineInstance = WaterSlotFactory.Insance.SpwanLine(line.lineId);
            foreach (int index in line.indexArray)
            {
                ServerSlotItems[index].IsSelected = true;
                ServerSlotItems[index].LineItemsCount = line.indexArray.Count;
                ServerSlotItems[index].State = WaterCardStateEnum.BeChosen;
            }
            PlaySound(SoundTypeEnum.Connecting);
            yield return new WaitForSeconds(1f);
            WaterSlotFactory.Insance.DeSpwan(lineInstance);
        }
    }

    /// <summary>
    /// Picks one sound for all lines. A line made only of type 9 cards selects 9. Otherwise the
    /// line offers the last non-9 type it contains, and the highest offer wins. With no lines
    /// nothing plays and there is no 2 s wait.
    /// </summary>
    public IEnumerator Display_CardAnimation(List<WaterSlotLine> lines)
    {
        int maxSoundType = -1;
        foreach (WaterSlotLine line in lines)
        {
            if (line.indexArray.Count == 0)
            {
                continue;
            }
            int normalCardType = 0;
            int shuiHuCount = 0;
            foreach (int card in line.indexArray)
            {
                if (ServerSlotItems[card].CardType == 9)
                {
                    shuiHuCount++;
                }
                else
                {
                    normalCardType = ServerSlotItems[card].CardType;
                }
            }
            // Type 9 can only be reached this way, and no single non-9 type from a later line can
            // replace it, because it must be greater than 9 to do so.
            if (shuiHuCount == line.indexArray.Count && normalCardType == 0)
            {
                maxSoundType = 9;
            }
            else if (normalCardType > maxSoundType)
            {
                maxSoundType = normalCardType;
            }
        }
        foreach (WaterSlotItem item in ServerSlotItems)
        {
            item.State = WaterCardStateEnum.DisplayAnimation;
        }
        if (lines.Count > 0)
        {
            PlayAnimationSound(maxSoundType);
            yield return new WaitForSeconds(2f);
        }
    }

    private void PlayAnimationSound(int cardType)
    {
        switch (cardType)
        {
            // Types 1 to 3 share one sound; any value outside 1-9, such as the initial -1, plays
            // nothing.
            case 1:
            case 2:
            case 3:
                PlaySound(SoundTypeEnum.Iron);
                break;
            case 4:
                PlaySound(SoundTypeEnum.LuZhiShen);
                break;
            case 5:
                PlaySound(SoundTypeEnum.LinChong);
                break;
            case 6:
                PlaySound(SoundTypeEnum.SongJiang);
                break;
            case 7:
                PlaySound(SoundTypeEnum.TiTianXingDao);
                break;
            case 8:
                PlaySound(SoundTypeEnum.ZhongYiTang);
                break;
            case 9:
                PlaySound(SoundTypeEnum.ShuiHuZhuan);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unlike Display_Line, the line drawings here are kept in Lines and stay until the Completed
    /// setter despawns them. Only the dots of winning lines stay enabled.
    /// </summary>
    public IEnumerator Display_Result(List<WaterSlotLine> lines)
    {
        Lines.Clear();
        DotControler.DisableAllDot();
        foreach (WaterSlotLine line in lines)
        {
            Transform lineInstance = WaterSlotFactory.Insance.SpwanLine(line.lineId);
            Lines.Add(lineInstance);
            DotControler.EnableDot(line.lineId);
        }
        foreach (WaterSlotItem item in ServerSlotItems)
        {
            if (lines.Count != 0)
            {
                item.State = WaterCardStateEnum.ShowResult;
            }
        }
        if (lines.Count != 0)
        {
            if (!IsHangUp)
            {
                // The dice bets appear only for a manual win. The double bet is clickable only
                // while the win is below the current money.
                IsDiceBetButtonEnable = true;
                DoubleTimeBetButton.interactable = _data.result.coin < CurrentMoney;
            }
            Score.ShowNumber(_data.result.coin);
            // Polls each frame until Completed is set by DisplayScore's tween,
            // OnDiceBalanceCompleted or an error callback.
            while (CurrentState != StateEnum.Completed)
            {
                yield return null;
            }
        }
        else
        {
            IsDiceBetButtonEnable = false;
        }
    }

    #endregion

    protected override void onCheckWaterMarginBox(JsonObject json)
    {
        Debug.Log(json.ToString());
        // The whole response is deserialized into WaterSlotGameData, and the wager is taken from
        // the displayed money before the animation starts.
        _data = JsonConvert.DeserializeObject<WaterSlotGameData>(json.ToString());
        CurrentMoney -= _data.wager;
        if (_data != null)
        {
            StartCoroutine(Go(_data));
        }
    }

    protected override void WaterSlotBeginCallBack(JsonObject json)
    {
        // A response without the error flag is ignored here. Every error path resets to Completed
        // so the player can start again.
        bool error = System.Convert.ToBoolean(json["error"].ToString());
        int code = System.Convert.ToInt32(json["code"].ToString());
        if (!error)
        {
            return;
        }
        if (code == (int)ServerErrorCode.CASION_VIP_TOO_LOW)
        {
            LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.VIPQuickPay);
            CurrentState = StateEnum.Completed;
        }
        else if (code == (int)ServerErrorCode.NOT_ENOUGH_MONEY)
        {
            LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.GoldQuickPay);
            CurrentState = StateEnum.Completed;
        }
        else
        {
            string message = string.Empty;
            switch ((ServerErrorCode)code)
            {
                case ServerErrorCode.FA_ERROR_PARAMS:
                    message = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.NOT_ENOUGH_MONEY:
                    message = Word.NOT_ENOUGH_MONEY;
                    break;
                case ServerErrorCode.FAIL:
                    message = Word.FAIL;
                    break;
                case ServerErrorCode.PLAYER_NOT_LOGIN:
                    message = Word.PLAYER_NOT_LOGIN;
                    break;
                default:
                    break;
            }
            // Codes not listed in the switch show a dialog with an empty message.
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK, null);
            CurrentState = StateEnum.Completed;
        }
    }

    private void PlaySound(SoundTypeEnum sound)
    {
        if (!IsMute)
        {
            SoundControler.Instance.PlaySound(sound);
        }
    }

    protected override void onPlayerColorReward(JsonObject json)
    {
        StartCoroutine(LotteryReward(json));
    }

    /// <summary>
    /// Only a reward whose uid matches this player is shown. The money is credited after the win
    /// animation finishes and has been destroyed.
    /// </summary>
    private IEnumerator LotteryReward(JsonObject json)
    {
        int uid = System.Convert.ToInt32(json["uid"].ToString());
        long reward = System.Convert.ToInt64(json["total"].ToString());
        if (uid == Global.Instance.UID)
        {
            GameObject winAnimationPrefeb = Resources.Load("Parts/LotteryWinAnimation") as GameObject;
            // The camera is set on the loaded prefab before Instantiate, so the new instance gets
            // it.
            winAnimationPrefeb.GetComponent<Canvas>().worldCamera = Camera.main;
            GameObject winAnimation = Instantiate(winAnimationPrefeb);
            yield return StartCoroutine(winAnimation.GetComponent<LotteryWinAnimation>().Show(Utility.ConvertNumber2String(reward)));
            Destroy(winAnimation);
            CurrentMoney += reward;
        }
    }

    private void NetWorkStateChanged(NetWorkState state)
    {
        // All handling runs on Unity's main thread through MainThreadDispatcher.Post.
        UniRx.MainThreadDispatcher.Post(() =>
        {
            if (state == NetWorkState.CLOSED || state == NetWorkState.DISCONNECTED || state == NetWorkState.ERROR || state == NetWorkState.TIMEOUT)
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                Debug.LogError(string.Format("NetWorkStateChanged currstate is {0}", state));
                // After the connection is closed, lost, errored or timed out, OK returns to the
                // main page and the other choice goes to login.
                MessageBox.ShowDialog(Word.RequestTimeOut, MessageBox.StyleEnum.ReconnectOrReturn, isOK =>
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
                Debug.LogError(string.Format("NetWorkStateChanged current state is {0}", state));
                Loading.Hidden();
                MessageBox.ShowDialog(Word.Kick, MessageBox.StyleEnum.OK, isOK =>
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
                MessageBox.ShowDialog(Word.KickByServer, MessageBox.StyleEnum.OK, isOK =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });
            }
        });
    }

    protected override void onWorldHornChat(JsonObject json)
    {
        LoudSpeaker.Instance.SetPosition(ConfigManager.GameConfig.WaterSlotLoudSpeakerPosition);
        LoudSpeaker.Instance.PushMessage(json["message"].ToString());
    }

    /// <summary>
    /// Placing a dice bet turns off auto-play, then passes this controller to the dice dialog so it
    /// can report back through OnDiceBalanceCompleted.
    /// </summary>
    public void OnDiceBetButtonClicked(int type)
    {
        IsHangUp = false;
        Transform dice = LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.WaterDice);
        dice.gameObject.GetComponent<WaterSlotDice>().SetData(type, this);
    }

    /// <summary>
    /// Write-only: shows or hides all three dice bet buttons together.
    /// </summary>
    private bool IsDiceBetButtonEnable
    {
        set
        {
            HalfTimeBetButton.gameObject.SetActive(value);
            OneTimeBetButton.gameObject.SetActive(value);
            DoubleTimeBetButton.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Setting Completed here ends the wait in Display_Result and clears the round's lines.
    /// </summary>
    public void OnDiceBalanceCompleted(long money)
    {
        CurrentMoney = money;
        CurrentState = StateEnum.Completed;
    }
}
