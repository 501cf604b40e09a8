/*
 * Drives the lobby screen: it shows the player's money, jewels, level, VIP and avatar, switches
 * between the lobby, fish-room picker and not-open layouts, and opens the dialogs behind each
 * button. Start either enters the world or, when returning from another page, hooks events and
 * requests table config and player info; server replies arrive in the on-prefixed overrides, which
 * write into Global.Instance and refresh the UI through the PlayerInfoChanged event. Network-state
 * and player-info handlers are hooked with a remove-then-add pair and unhooked in OnDestroy. Room
 * entry is gated by CheckCanEnterRoom against the loaded table config, and casino entrances are
 * routed through CheckEntrance and CheckEntranceCallBack. Sign-in prompts are shown one after
 * another by coroutines that wait for each dialog to close.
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

public class MainPageControler : WorldBehaviour
{
    /// <summary>
    /// Room picker shown in the Fish and NotOpen states; its item clicks call EnterRoom with the
    /// room type as a string.
    /// </summary>
    public CoverFlow ConverFlowControl;
    public Text GoldText;
    public Text DiamonText;
    public Text NickText;
    public Text LevelText;
    public Image AvatarImage;
    public GameObject SignInPrefab;
    /// <summary>
    /// Unread-mail marker, driven only through HaveUnReadMails.
    /// </summary>
    public GameObject RedDot;
    public GameObject BindAccountButton;
    public GameObject SignInButton;
    public Transform DialogParent;
    /// <summary>
    /// Lit when either the offline-message or the new-social flag in Global is true.
    /// </summary>
    public GameObject FriendRedDot;
    public GameObject ActivityRedDot;
    public GameObject FirstPayButton;
    public GameObject VIPFrame;
    public GameObject PawnButton;
    public GameObject ConvertShopButton;
    public Text VIPText;
    //---改版主页
    public GameObject Event;
    public GameObject Buttons;
    public Animator PVPButtonAnimaControl;
    //---
    public List<GameObject> CasinoEntrances;
    public GameObject RealNameButton;
    /// <summary>
    /// Casino entrance dialog currently open, or null; CheckEntranceCallBack closes it before
    /// opening the quick-pay dialog.
    /// </summary>
    private Transform _casinoEntrance;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no lobby exists.
    /// </summary>
    public static MainPageControler Instance = null;
    public Carousel CarouselControl;
    public GameObject CarouselItemPrefab;
    public GameObject PreferentialRechargeButton;
    private Authen _authon = new Authen();

    public MainPageControler()
    { }

    /// <summary>
    /// Write-only switch that applies the same active state to every entry in CasinoEntrances.
    /// </summary>
    private bool IsCasionEntranceVisiable
    {
        set
        {
            foreach (var item in CasinoEntrances)
            {
                item.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Runs before Start, so the layout, button visibility and the cleared PVP selection are in
    /// place before any server reply is handled.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        // Cleared on every lobby load; onGetPvPRoomConfig sets it again just before loading a PVP
        // game.
        Global.Instance.SelectedPVPConfig = null;
        // The Event object stays hidden for the first second and is switched on by a LeanTween
        // delayed call tied to this game object.
        Event.SetActive(false);
        LeanTween.delayedCall(this.gameObject, 1.0f, delegate () {
            Event.SetActive(true);
        });

        // IsOpen picks the starting layout: Normal when true, NotOpen when false.
        if (Global.Instance.IsOpen)
            PageState = PageStateEnum.Normal;
        else
            PageState = PageStateEnum.NotOpen;
        PawnButton.SetActive(Global.Instance.IsOpen);
        ConvertShopButton.SetActive(Global.Instance.IsOpen);
        BindAccountButton.SetActive(!BindAccount.HaveBindAccount);

        // The fragment config is fetched only once and cached in Global, so later lobby loads skip
        // the request.
        if (Global.Instance.FragmentConfig == null)
        {
            StartCoroutine(
                Utility.GetFragmentConfig((config) =>
                {
                    Global.Instance.FragmentConfig = config;
                }));
        }
    }

    /// <summary>
    /// Write-only; onSysMailReceived is the only place in this class that sets it, and it only sets
    /// true.
    /// </summary>
    public bool HaveUnReadMails
    {
        set
        {
            RedDot.SetActive(value);
        }
    }


    /// <summary>
    /// Layouts of the lobby; Quite and OnClickFishing move between Normal and Fish.
    /// </summary>
    private enum PageStateEnum
    {
        Normal,
        Fish,
        NotOpen
    }

    private PageStateEnum _pageState;

    /// <summary>
    /// Setting the state immediately rearranges the page: Normal shows the buttons and casino
    /// entrances and hides the room picker; Fish hides the buttons and entrances and shows the
    /// picker; NotOpen shows both buttons and picker but hides the entrances and convert shop.
    /// </summary>
    private PageStateEnum PageState
    {
        get { return _pageState; }
        set
        {
            _pageState = value;

            if (_pageState == PageStateEnum.Normal)
            {
                Buttons.SetActive(true);
                ConverFlowControl.gameObject.SetActive(false);
                IsCasionEntranceVisiable = true;
                // In Normal the convert shop follows IsOpen; the other two states always hide it.
                ConvertShopButton.SetActive(Global.Instance.IsOpen);
            }
            else if (_pageState == PageStateEnum.Fish)
            {
                Buttons.SetActive(false);
                ConverFlowControl.gameObject.SetActive(true);
                IsCasionEntranceVisiable = false;
                ConvertShopButton.SetActive(false);
            }
            else if (_pageState==PageStateEnum.NotOpen)
            {
                Buttons.SetActive(true);
                ConverFlowControl.gameObject.SetActive(true);
                IsCasionEntranceVisiable = false;
                ConvertShopButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Coroutine form of Start, so the Android player-info loop at its end can wait across frames.
    /// </summary>
    IEnumerator Start()
    {
        // Keeps the device screen from dimming while the lobby is up.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // A fresh world entry is made when the server is unavailable, when there is no previous
        // page, or when the lobby is reloaded; otherwise the existing connection is reused and
        // only data is refreshed.
        if (!ServerProxy.IsServerAvailiable || SceneControler.PrePage == SceneControler.PageEnum.Null || SceneControler.PrePage == SceneControler.PageEnum.MainPage)
        {
            EnterWorld();
        }
        else
        {
            RegisterEvent();
            // Removing before adding keeps a single subscription even if AfterEnterWorld also
            // hooks the same handler.
            ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
            ServerProxy.NetWorkStateChangeEvent += NetWorkStateChanged;

            Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
            Global.Instance.PlayerInfoChanged += OnPlayerInfoChanged;

            this.GetTableConfig();
            this.GetPlayerInfo();
            Loading.Show(false);
            Debug.Log(SceneControler.PrePage.ToString());

            // Coming back from a game, players who are not noble are offered the noble gift
            // dialog.
            if (SceneControler.PrePage == SceneControler.PageEnum.GamePage)
            {
                if (!Global.Instance.IsNoble)
                    DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.NobleGift);
            }

            if (Global.Instance.isNeedNobleReward)
                this.PlayerNobleReward();

            ActivityRedDot.SetActive(Global.Instance.IsNewQuest);
            PreferentialRechargeButton.SetActive(Global.Instance.IsDiscount);
        }

        // Both branches reach here, so the room picker is always wired and the header is filled
        // from whatever PlayerInfo already holds.
        ConverFlowControl.ClickItem = this.EnterRoom;
        this.OnPlayerInfoChanged();

        SoundControler.Instance.PlaySound(SoundTypeEnum.Main);
        StartCoroutine(InitCarousel());
        //原生android设置参数
        while (Global.Instance.SetGamePlayerInfo)
        {
            if (Global.Instance.PlayerInfo != null)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("SetPlayerInfo", Global.Instance.PlayerInfo.nickname.ToString(), Global.Instance.PlayerInfo.uid.ToString(), Global.Instance.PlayerInfo.money, Global.Instance.PlayerInfo.level.ToString(), Global.Instance.PlayerInfo.vip_level.ToString());
                Global.Instance.SetGamePlayerInfo = false;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The escape key acts as back only when no dialog is on the DialogFactory stack; an open
    /// dialog takes the key instead.
    /// </summary>
    void Update()
    {
        if (Utility.IsPressedEscKey)
        {
            if (DialogFactory.Instance.DialogStack.Count == 0)
            {
                Quite();
            }
        }
    }

    /// <summary>
    /// Stores the received player, then hooks events, refreshes the header, requests table config
    /// and starts the pay order check.
    /// </summary>
    protected override void AfterEnterWorld(S_Player player)
    {
        Debug.Log("AfterEnterWorld");
        Global.Instance.PlayerInfo = player;
        // Bitwise AND keeps only the bits set both locally and in the player's mask, so a bit
        // cleared on either side stays cleared.
        Global.Instance.MiniMask &= player.miniMask;
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        ServerProxy.NetWorkStateChangeEvent += NetWorkStateChanged;

        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
        Global.Instance.PlayerInfoChanged += OnPlayerInfoChanged;
        this.OnPlayerInfoChanged();
        GetTableConfig();
  
        PayOrderChecker.Instance.Check();
        // Only resets the login-page flag; nothing else depends on it here.
        if (Global.Instance.IsComFomLoginPage)
        {
            Global.Instance.IsComFomLoginPage = false;
        }
    }

    /// <summary>
    /// Replaces PlayerInfo with the "player" object of the reply and raises the change event so
    /// every subscriber, including OnPlayerInfoChanged, redraws.
    /// </summary>
    protected override void onGetPlayerInfo(JsonObject json)
    {
        Debug.Log(json.ToString());
        Loading.Hidden();
        S_Player s_player = JsonConvert.DeserializeObject<S_Player>(json["player"].ToString());
        Global.Instance.PlayerInfo = s_player;
        Global.Instance.OnPlayerInfoChanged();
        // The PVP gold-fly reward plays only when the previous page was a PVP game and the stored
        // reward is positive; it flies toward the avatar.
        if (Global.Instance.PVPBalanceReward != null && Global.Instance.PVPBalanceReward.Value > 0 && SceneControler.PrePage == SceneControler.PageEnum.PVPGame)
        {
            var dialogTransform = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.PVPRewardGoldFly);
            if (dialogTransform != null)
            {
                dialogTransform.GetComponent<PVPRewardGoldFly>().Display(Global.Instance.PVPBalanceReward.Value, AvatarImage.transform.position);
            }
        }
        // Cleared unconditionally, so a reward is shown at most once and never carries over to a
        // later visit.
        Global.Instance.PVPBalanceReward = null;
    }

    /// <summary>
    /// Redraws the header from Global.Instance.PlayerInfo; each widget is optional and skipped when
    /// unassigned, and nothing happens until PlayerInfo exists.
    /// </summary>
    private void OnPlayerInfoChanged()
    {
        if (Global.Instance != null && Global.Instance.PlayerInfo != null)
        {
            if (GoldText != null)
            {
                GoldText.text = Global.Instance.PlayerInfo.money.ToString();
            }
            if (DiamonText != null)
            {
                DiamonText.text = Global.Instance.PlayerInfo.jewel.ToString();
            }
            if (NickText != null)
            {
                NickText.text = Global.Instance.PlayerInfo.nickname;
            }
            if (AvatarImage != null)
            {
                AsyncImageDownload.CreateSingleton().SetAsyncImage(Global.Instance.PlayerInfo.avatar, AvatarImage);
            }

            if (FirstPayButton != null)
            {
                FirstPayButton.SetActive(Global.Instance.PlayerInfo.firstPay);
            }

            if (LevelText != null)
            {
                // For example level 12 is displayed as "LV.12".
                LevelText.text = string.Format("LV.{0}", Global.Instance.PlayerInfo.level);
            }

            if (VIPFrame != null && VIPText != null)
            {
                // The VIP frame is visible only for a VIP level above zero, while the text is
                // always updated.
                VIPFrame.SetActive(Global.Instance.PlayerInfo.vip_level > 0);
                VIPText.text = Global.Instance.PlayerInfo.vip_level.ToString();
            }
            if (RealNameButton != null)
            {
                // When login authentication is on, the real-name button shows until the phone is
                // authenticated; when it is off, the player is marked as authenticated, so the
                // button is always hidden.
                if (Global.Instance.loginAuth.Value)
                {
                    RealNameButton.SetActive(!Global.Instance.PlayerInfo.authPhone);
                }
                else
                {
                    Global.Instance.PlayerInfo.authPhone = true;
                    RealNameButton.SetActive(!Global.Instance.PlayerInfo.authPhone);
                }
            }
        }
    }

    /// <summary>
    /// Unhooking both handlers stops ServerProxy and Global from calling into a destroyed page.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        base.Dispose();
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        Global.Instance.PlayerInfoChanged -= OnPlayerInfoChanged;
    }

    /// <summary>
    /// Entered from the room picker; does nothing when the network is unreachable or table config
    /// has not arrived yet, since CheckCanEnterRoom indexes into it.
    /// </summary>
    public void EnterRoom(string roomType)
    {
        if (!Utility.CheckNetWorkReachability()) return;
        if (Global.Instance.TableConfig == null)
        {
            return;
        }
        // Convert.ToInt32 throws FormatException for a non-numeric string.
        int type = Convert.ToInt32(roomType);
        if (CheckCanEnterRoom(type))
        {
            // The chosen room travels to the loading scene through a new GameContext stored in
            // Global.
            GameContext context = new GameContext();
            context.RoomType = type;
            Global.Instance.Context = context;
            SceneControler.Go2GameLoading();
        }
    }

    /// <summary>
    /// Decides entry from the player's energy and money against the room's config; needShowDialog
    /// false makes it a silent test for QuicklyStart and GetCanEnterRoom.
    /// </summary>
    private bool CheckCanEnterRoom(int roomType, bool needShowDialog = true)
    {
        // Cast to int drops any fractional part before comparison.
        int energy = (int)Global.Instance.PlayerInfo.energy;
        // TableConfig is indexed by room type, so the room type must be a valid list index.
        var config = Global.Instance.TableConfig[roomType];
        if (roomType == ConfigManager.GameConfig.LowRoomType)
        {
            // The low room refuses players above its ceiling: with maxMulti 10 and energy 20 entry
            // is refused, with energy 10 it is allowed.
            if (energy > config.maxMulti)
            {
                if (needShowDialog) MessageBox.ShowDialog(Word.CAN_NOT_ENTER_FRESHROOM);
                return false;
            }
        }
        else
        {
            // The high room first requires money of at least EnterHeighRoomLimit; only if that
            // passes is the minMulti floor checked.
            if (roomType == ConfigManager.GameConfig.HighRoomType && Global.Instance.PlayerInfo.money < ConfigManager.GameConfig.EnterHeighRoomLimit)
            {
                if (needShowDialog) MessageBox.ShowDialog(Word.CanNotEnterHeighRoom);
                return false;
            }
            else if (energy < config.minMulti)
            {
                // Any non-low room refuses energy below minMulti; the message shows the cannon
                // multiplier that ConfigManager maps from minMulti.
                if (needShowDialog) MessageBox.ShowDialog(String.Format(Word.CAN_NOT_ENTER_HEIGH_MULTI_ROOM, ConfigManager.GetCannonMulti(config.minMulti)));
                return false;
            }
        }
        return true;
    }

    //显示背包界面
    public void ShowBag()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Bag);
    }

    //显示排行榜界面
    public void ShowRankList()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.RankList);
    }

    //显示邮件界面
    public void ShowMail()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Mail);
    }

    //显示活动界面
    public void ShowActivity()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Activity);
    }

    //展示VIP
    public void ShowVIP()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.VIP);
    }

    //展示个人详细信息
    public void ShowUserInfo()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        // Returns quietly before PlayerInfo exists, since the choice below reads authPhone.
        if (Global.Instance == null || Global.Instance.PlayerInfo == null) return;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        // Players without a phone-authenticated account are sent to registration instead of their
        // detail page.
        if (Global.Instance.PlayerInfo.authPhone == false)
        {
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.RegisterAccount);
        }
        else
        {
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UserDetailInfo);
        }
    }

    //显示商城界面
    public void ShowGoldShop()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        // Both shop buttons open the same Shop dialog; they differ only in setting Context to true
        // here and false in ShowDiamonShop.
        Global.Instance.Context = true;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
    }

    public void ShowDiamonShop()
    {
        if (!Utility.CheckNetWorkReachability()) return;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Global.Instance.Context = false;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
    }

    //显示设置界面
    public void ShowSetting()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Setting);
    }

    /// <summary>
    /// Guards against stacking several quit confirmations when back is pressed repeatedly.
    /// </summary>
    private bool _isShowQuiteConfirm = false;
    /// <summary>
    /// Back handling: from Fish it returns to Normal without asking; otherwise it asks to quit.
    /// </summary>
    public void Quite()
    {
        if (PageState == PageStateEnum.Fish)
        {
            PageState = PageStateEnum.Normal;
            return;
        }
        if (!_isShowQuiteConfirm)
        {
            _isShowQuiteConfirm = true;
            MessageBox.ShowDialog(Word.QuiteConfirm, MessageBox.StyleEnum.OKCancel, delegate (bool isOK)
            {
                if (isOK)
                {
                    SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
                    // On confirm, the connection and global state are disposed before going to
                    // login, so the next login starts from nothing.
                    ServerProxy.Dispose();
                    Global.Instance.Dispose();
                    SceneControler.Go2Login();
                }
                // Reset for both answers, so a later back press can ask again.
                _isShowQuiteConfirm = false;
            });
        }
    }

    /// <summary>
    /// 当私人房按钮被点击的时候调用
    /// </summary>
    public void OnPrivateRoomClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (!Utility.CheckNetWorkReachability()) return;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.PrivateRoom);
    }

    protected override void onWorldHornChat(JsonObject json)
    {
        // Pushes the "message" field of each world horn broadcast onto the loudspeaker.
        LoudSpeaker.Instance.PushMessage(json["message"].ToString());
    }

    /// <summary>
    /// Reacts only to timeout, disconnect and the two kick states; every other state is ignored.
    /// </summary>
    private void NetWorkStateChanged(NetWorkState state)
    {
        // Posted through UniRx onto Unity's main thread so the dialogs and scene changes below run
        // there whatever thread raised the event.
        MainThreadDispatcher.Post(() =>
        {
            if (state == NetWorkState.TIMEOUT || state == NetWorkState.DISCONNECTED)
            {
                Loading.Hidden();
                ServerProxy.Dispose();
                Debug.LogError(string.Format("NetWorkStateChanged currstate is {0}", state));
                // Reconnect reloads the lobby scene, which enters the world again; the other
                // button goes to login.
                MessageBox.ShowDialog(Word.RequestTimeOut, MessageBox.StyleEnum.ReconnectOrReturn, delegate (bool isOK)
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
                // Both kick cases close the connection and offer only a way back to login.
                MessageBox.ShowDialog(Word.Kick, MessageBox.StyleEnum.OK, delegate (bool isOK)
                   {
                       if (isOK)
                           SceneControler.Go2Login();
                   });
            }
            else if (state == NetWorkState.KICK_BY_SERVER)
            {
                ServerProxy.Dispose();
                Loading.Hidden();
                MessageBox.ShowDialog(Word.KickByServer, MessageBox.StyleEnum.OK, delegate (bool isOK)
                {
                    if (isOK)
                        SceneControler.Go2Login();
                });
            }
        });
    }

    /// <summary>
    /// A notify whose request field is true is dropped; otherwise its four flags are copied into
    /// Global, the activity red dot and discount button updated, and the sign-in prompts started.
    /// </summary>
    protected override void onSignInNotify(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_SinInNobleNotify notify = JsonConvert.DeserializeObject<S_SinInNobleNotify>(json.ToString());
        if (notify.request == true)
        {
            return;
        }
        Global.Instance.IsNoble = notify.isNoble;
        Global.Instance.isNeedNobleReward = notify.needNobleReward;
        Global.Instance.IsDiscount = notify.isDiscount;
        Global.Instance.IsNewQuest = notify.isNewQuest;
        ActivityRedDot.SetActive(Global.Instance.IsNewQuest);
        PreferentialRechargeButton.SetActive(Global.Instance.IsDiscount);
        StartCoroutine(ShowPromptOneByOne(notify));
    }

    /// <summary>
    /// Applies a noble reward: shows the reward dialog flying toward the avatar, and only when it
    /// finishes writes the new money and jewel totals.
    /// </summary>
    protected override void onPlayerNobleReward(JsonObject json)
    {
        //座驾奖励领取
        Global.Instance.isNeedNobleReward = false;
        var reward = JsonConvert.DeserializeObject<DropInfo>(json["reward"].ToString());
        // money and jewel are totals assigned to PlayerInfo, not amounts added to it.
        long money = Convert.ToInt64(json["money"].ToString());
        long jewel = Convert.ToInt64(json["jewel"].ToString());
        Transform nobelDialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.LevelUpReward);
        S_LevelUpReward notify = new S_LevelUpReward();
        notify.reward = reward;

        // Makes the dialog layer catch input while the reward is shown.
        DialogParent.GetComponent<GUIRayIgnore>().Isignore = false;
        nobelDialog.GetComponent<LevelUpReward>().Show(notify, AvatarImage.transform.position, delegate ()
        {
            Color bgColor = DialogParent.GetComponent<Image>().color;
            // The dark background is made transparent and input passes through again only if no
            // other animated dialog is still open under DialogParent.
            if (IsBlackImageIgnore)
            {
                DialogParent.GetComponent<Image>().color = new Color(bgColor.r, bgColor.g, bgColor.b, 0);
                DialogParent.GetComponent<GUIRayIgnore>().Isignore = true;
            }
            Global.Instance.PlayerInfo.money = money;
            Global.Instance.PlayerInfo.jewel = jewel;
            Global.Instance.OnPlayerInfoChanged();
        }, true);
    }

    /// <summary>
    /// True when no active child of DialogParent other than this page carries a
    /// DialogOpenAnimation.
    /// </summary>
    private bool IsBlackImageIgnore
    {
        get
        {
            for (int index = 0; index < DialogParent.transform.childCount; index++)
            {
                Transform trans = DialogParent.transform.GetChild(index);
                if (trans.gameObject.activeSelf && trans != this.transform && trans.GetComponent<DialogOpenAnimation>() != null)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Stores the table config and scrolls the picker to the highest room the player can enter, or
    /// 0 when none passes.
    /// </summary>
    protected override void onGetTableConfig(JsonObject json)
    {
        Debug.Log(json.ToString());
        Global.Instance.TableConfig = JsonConvert.DeserializeObject<List<S_TableConfig>>(json["tableConfig"].ToString());
        ConverFlowControl.Move2CanEnterRoom(GetCanEnterRoom());
    }

    /// <summary>
    /// Walks room types from HighRoomType down to 1 and loads the first that passes the silent
    /// check, i.e. the highest enterable room; nothing happens when none passes.
    /// </summary>
    public void QuicklyStart()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (!Utility.CheckNetWorkReachability()) return;
        for (int roomType = ConfigManager.GameConfig.HighRoomType; roomType > 0; roomType--)
        {
            if (CheckCanEnterRoom(roomType, false))
            {
                GameContext context = new GameContext();
                context.RoomType = roomType;
                Global.Instance.Context = context;
                SceneControler.Go2GameLoading();
                break;
            }
        }
    }

    /// <summary>
    /// Same downward search as QuicklyStart, returning the room type or 0 if no room from 1 upward
    /// qualifies.
    /// </summary>
    private int GetCanEnterRoom()
    {
        for (int roomType = ConfigManager.GameConfig.HighRoomType; roomType > 0; roomType--)
        {
            if (CheckCanEnterRoom(roomType, false))
            {
                return roomType;
            }
        }
        return 0;
    }

    /// <summary>
    /// 当锻造按钮点击的时候调用
    /// </summary>
    public void OnForgingClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Forging);
    }

    /// <summary>
    /// 当显示贵族礼包按钮
    /// </summary>
    public void ShowNobelGift()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.NobleGift);
    }

    public void ShowFirstPay()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.FirstPay);
    }

    public void ShowConverter()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Converter);
    }

    public void ShowBindAccount()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.BindAccount);
    }

    protected override void onSysMailReceived(JsonObject json)
    {
        HaveUnReadMails = true;
    }

    public void OnSignInButtonClick()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.WeeklySignIn);
    }

    public void ShowFriend()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Friend);
    }

    public void ShowPawn()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Pawn);
    }

    /// <summary>
    /// Server form: overwrites both flags from the JSON; the red dot is lit if either is true.
    /// </summary>
    public override void onSysSocialNotify(JsonObject json)
    {
        Global.Instance.hasOfflineMessage = Convert.ToBoolean(json["hasOfflineMessage"].ToString());
        Global.Instance.hasNewSocial = Convert.ToBoolean(json["hasNewSocial"].ToString());
        FriendRedDot.SetActive(Global.Instance.hasOfflineMessage || Global.Instance.hasNewSocial);
    }

    /// <summary>
    /// Local form: a null argument leaves that flag as it was, so callers can update just one.
    /// </summary>
    public void onSysSocialNotify(bool? hasOfflineMessage, bool? hasNewSocial)
    {

        if (hasOfflineMessage != null)
        {
            Global.Instance.hasOfflineMessage = hasOfflineMessage.Value;
        }

        if (hasNewSocial != null)
        {
            Global.Instance.hasNewSocial = hasNewSocial.Value;
        }
        FriendRedDot.SetActive(Global.Instance.hasOfflineMessage || Global.Instance.hasNewSocial);
    }

    public void OnLoudSpeakerButtonClick()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.LoudSpeakerSender);
    }

    /// <summary>
    /// 玩家中彩金的
    /// </summary>
    /// <param name="json"></param>
    protected override void onPlayerColorReward(JsonObject json)
    {
        // Jackpot notices are acted on only while the lobby is the current page.
        if (SceneControler.CurrentPage == SceneControler.PageEnum.MainPage)
        {
            StartCoroutine(LotteryReward(json));
        }
    }

    /// <summary>
    /// 彩金动画
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    private IEnumerator LotteryReward(JsonObject json)
    {
        // The animation and money gain apply only when the notice names this player's uid; other
        // players' wins are ignored.
        int uid = Convert.ToInt32(json["uid"].ToString());
        long reward = Convert.ToInt64(json["total"].ToString());

        if (uid == Global.Instance.UID)
        {
            var winAnimationPrefeb = Resources.Load("Parts/LotteryWinAnimation") as GameObject;
            // The camera is set on the loaded prefab itself before instantiating, so the copy
            // inherits it.
            winAnimationPrefeb.GetComponent<Canvas>().worldCamera = Camera.main;
            var winAnimation = Instantiate(winAnimationPrefeb);
            // Waits for the win animation to finish before destroying it and crediting the money.
            yield return StartCoroutine(winAnimation.GetComponent<LotteryWinAnimation>().Show(Utility.ConvertNumber2String(reward)));
            Destroy(winAnimation);
            // Unlike the noble reward, this adds the reward to the local balance.
            Global.Instance.PlayerInfo.money += reward;
            Global.Instance.OnPlayerInfoChanged();
        }
    }

    /// <summary>
    /// 当点击入口时进入
    /// </summary>
    public void OnClickCasionoEntrance()
    {
        // A mini mask of zero means no casino game is available, so only a message is shown.
        if (Global.Instance.MiniMask == 0)
        {
            MessageBox.ShowDialog(Word.FunctionInValide, MessageBox.StyleEnum.OK);
        }
        else
        {
            // Kept so CheckEntranceCallBack can close it and link the quick-pay dialog back to it.
            _casinoEntrance = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.CasinoEntrance);
        }
    }

    /// <summary>
    /// 赌场入口关闭的时候
    /// </summary>
    public void OnCasionEntranceClosed()
    {
        // Cleared when the entrance dialog closes, so the callback no longer closes or links to
        // it.
        _casinoEntrance = null;
    }

    /// <summary>
    /// 彩金点击的时候
    /// </summary>
    public void OnLotteryClicked()
    {
        // CheckEntranceCallBack switches on the same S_EntranceEnum values, read back from the
        // reply's id.
        CheckEntrance((int)S_EntranceEnum.Lottery);
    }

    /// <summary>
    /// 斗牛点击的时候
    /// </summary>
    public void OnBullFightClicked()
    {
        CheckEntrance((int)S_EntranceEnum.Hundred);
    }

    public void OnClickDice()
    {
        CheckEntrance((int)S_EntranceEnum.Dice);
    }

    /// <summary>
    /// 水果机
    /// </summary>
    public void OnClickWaterSlotMachine()
    {
        CheckEntrance((int)S_EntranceEnum.Go2WaterSlotMachine);
    }

    /// <summary>
    /// 竞技
    /// </summary>
    public void OnClickCompetitive()
    {
        // If the lowest bit of AppMask is set, competitive mode only shows the not-open message.
        if (((Global.Instance.AppMask & 0x01) == 1))
        {
            MessageBox.ShowDialog(Word.NOT_OPEN, MessageBox.StyleEnum.OK);
            return;
        }
        GetPvPRoomConfig();
    }

    /// <summary>
    /// 捕鱼
    /// </summary>
    public void OnClickFishing()
    {
        // The switch to the Fish layout happens after a 0.3 second delay.
        LeanTween.delayedCall(this.gameObject, 0.3f, delegate () {
            PageState = PageStateEnum.Fish;
        });
    }

    /// <summary>
    /// If any entry is marked isPvP, the first such entry is selected and the game loads directly;
    /// otherwise the Competitive dialog gets the whole list, which may be null.
    /// </summary>
    protected override void onGetPvPRoomConfig(JsonObject json)
    {
        var tableConfig = JsonConvert.DeserializeObject<List<S_PVPTabConfigItem>>(json["tableConfig"].ToString());
        if (tableConfig != null)
        {
            foreach (var item in tableConfig)
            {
                if (item.isPvP == true)
                {
                    Global.Instance.SelectedPVPConfig = item;
                    SceneControler.Go2GameLoading();
                    return;
                }
            }
        }
        var dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Competitive);
        var competitive = dialog.gameObject.GetComponent<Competitive>();
        competitive.SetData(tableConfig);
    }

    protected override void CheckEntranceCallBack(SimpleJson.JsonObject json)
    {
        // The header is read first; error replies are routed by code and success replies by the id
        // field.
        S_CallBackPacketHeader header = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (header.error == true)
        {
            switch (((ServerErrorCode)header.code))
            {
                // VIP-too-low and not-enough-money both lead to quick pay; when opened from the
                // casino entrance, that dialog is closed and set as the quick-pay dialog's parent.
                case ServerErrorCode.YOU_VIP_LEVEL_TOO_LOW:
                case ServerErrorCode.NOT_ENOUGH_MONEY:
                    //情况赌场对话框的入口
                    if (_casinoEntrance != null)
                    {
                        DialogFactory.Instance.DeSpwan(_casinoEntrance);
                    }
                    var dialogTransform = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.VIPQuickPay);
                    if (_casinoEntrance != null)
                    {
                        dialogTransform.GetComponent<DialogBase>().Parent = DialogFactory.PrefabTypeEnum.CasinoEntrance;
                    }
                    break;
                case ServerErrorCode.YOU_LEVEL_TOO_LOW:
                    MessageBox.ShowDialog(Word.YOU_LEVEL_TOO_LOW, MessageBox.StyleEnum.OK);
                    break;
                case ServerErrorCode.NOT_ENOUGH_JEWEL:
                    MessageBox.ShowDialog(Word.TooPoorOnDiamond, MessageBox.StyleEnum.OK);
                    break;
                case ServerErrorCode.YOU_ARE_ON_PVP_LOCK_STATUS:
                    MessageBox.ShowDialog(Word.YOU_ARE_ON_PVP_LOCK_STATUS, MessageBox.StyleEnum.OK);
                    break;
                case ServerErrorCode.MINI_GAME_CLOSE:
                    MessageBox.ShowDialog(Word.FunctionInValide, MessageBox.StyleEnum.OK);
                    break;
                // Other error codes are ignored without any message.
                default:
                    break;
            }
        }
        else
        {
            int roomid = Convert.ToInt32(json["id"].ToString());
            switch ((S_EntranceEnum)roomid)
            {
                case S_EntranceEnum.Lottery:
                    // Context is set to false before the lottery scene is loaded.
                    Global.Instance.Context = false;
                    SceneControler.Go2Lottery();
                    break;
                case S_EntranceEnum.Hundred:
                    SceneControler.Go2BullFight();
                    break;
                case S_EntranceEnum.Dice:
                    SceneControler.Go2Dice();
                    break;
                case S_EntranceEnum.Go2WaterSlotMachine:
                    //进入水果机
                    SceneControler.Go2WaterSlotMachine();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 当点击实名认证的时候
    /// </summary>
    public void OnRealNameButtonClicked()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.RegisterAccount);
    }

    /// <summary>
    /// 当点击活动的时候
    /// </summary>
    public void OnActivityButtonClicked()
    {
        // Opens the activity for the carousel's current page; the id stays 0 when the index is out
        // of range or the config or entry is missing.
        Debug.Log(string.Format("Current index {0}", CarouselControl.CurrentIndex));
        int id = 0;
        if (Global.Instance.CarouselConfigInfo != null && CarouselControl.CurrentIndex >= 0 && CarouselControl.CurrentIndex < Global.Instance.CarouselConfigInfo.Count)
        {
            if (Global.Instance.CarouselConfigInfo[CarouselControl.CurrentIndex] != null)
            {
                id = Global.Instance.CarouselConfigInfo[CarouselControl.CurrentIndex].id;
            }
        }

        var dialogTransform = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.NewActivity);
        dialogTransform.GetComponent<NewActivity>().Show(id);
        // Viewing the activities clears the new-quest flag and hides its red dot.
        Global.Instance.IsNewQuest = false;
        ActivityRedDot.SetActive(Global.Instance.IsNewQuest);
    }

    /// <summary>
    /// Builds carousel pages from the activity config, downloading it only if Global has no copy;
    /// on an HTTP error it stops without building pages.
    /// </summary>
    private IEnumerator InitCarousel()
    {
        if (Global.Instance.ActivityConfigInfo == null)
        {
            var www = new WWW(ConfigManager.GameConfig.GetActivityConfigURL);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }
            var configInfo = JsonConvert.DeserializeObject<List<S_ActivityConfigItem>>(www.text);
            Debug.Log(www.text);
            if (configInfo != null)
            {
                Global.Instance.ActivityConfigInfo = configInfo;
                Global.Instance.CarouselConfigInfo = new List<S_ActivityConfigItem>();
                foreach (var item in configInfo)
                {
                    // Only activated activities whose end time is still in the future become
                    // carousel pages.
                    if (item.activated != 0 && !IsTimeOverdue(item.endTime))
                    {
                        Global.Instance.CarouselConfigInfo.Add(item);
                    }
                }
            }

        }
        if (Global.Instance.CarouselConfigInfo != null)
        {
            // A single activity is added twice, so the carousel always gets at least two pages
            // when there is any.
            if (Global.Instance.CarouselConfigInfo.Count == 1)
            {
                Global.Instance.CarouselConfigInfo.Add(Global.Instance.CarouselConfigInfo[0]);
            }
            foreach (var item in Global.Instance.CarouselConfigInfo)
            {
                var carouselItem = Instantiate(CarouselItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                CarouselControl.AddChild(carouselItem.GetComponent<RectTransform>());
                if (carouselItem != null)
                {
                    // Each page image is loaded asynchronously from the activity's smallUrl.
                    AsyncImageDownload.CreateSingleton().SetAsyncImage(item.smallUrl, carouselItem.GetComponent<Image>(), delegate (string url)
                    {
                        return true;
                    }, false);
                }
            }
        }
    }

    public void OnPreferentialRechargeButtonClicked()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.PreferentialRecharge);
    }

    /// <summary>
    /// Queues the sign-in prompts in order: notice, weekly sign-in, then new activity when IsOpen;
    /// the noble reward is applied only after the whole queue ends.
    /// </summary>
    private IEnumerator ShowPromptOneByOne(S_SinInNobleNotify notify)
    {
        List<DialogFactory.PrefabTypeEnum> dialogs = new List<DialogFactory.PrefabTypeEnum>();

        if (notify.isNewNotice)
        {
            dialogs.Add(DialogFactory.PrefabTypeEnum.Activity);
        }
        if (notify.isNeed)
        {
            dialogs.Add(DialogFactory.PrefabTypeEnum.WeeklySignIn);
        }
        if (Global.Instance.IsOpen)
        {
            dialogs.Add(DialogFactory.PrefabTypeEnum.NewActivity);
        }
        yield return StartCoroutine(YieldShowDialog(dialogs));

        if (notify.needNobleReward)
        {
            PlayerNobleReward();
        }
    }

    /// <summary>
    /// Shows each dialog in turn and waits for it to close before the next; if a NewActivity dialog
    /// jumps to another page, the remaining dialogs are skipped.
    /// </summary>
    private IEnumerator YieldShowDialog(List<DialogFactory.PrefabTypeEnum> dialogTypes)
    {
        if (dialogTypes != null)
        {
            bool needContine = true;
            foreach (var type in dialogTypes)
            {
                var dialogTransform = DialogFactory.Instance.Spwan(type);
                var dialogControl = dialogTransform.GetComponent<DialogBase>();
                var newActivity = dialogTransform.GetComponent<NewActivity>();
                if (newActivity != null)
                {
                    newActivity.Jump2OtherPageHandler = delegate ()
                     {
                         needContine = false;
                     };
                }
                while (dialogControl.IsShowing)
                {
                    yield return null;
                }
                // Checked after the dialog closes, so the dialog that triggered the jump finishes
                // first.
                if (!needContine)
                    break;
            }
        }
    }

    /// <summary>
    /// Treats a missing or unparseable end time as overdue, so such activities never appear in the
    /// carousel.
    /// </summary>
    public bool IsTimeOverdue(string endTime)
    {
        if (string.IsNullOrEmpty(endTime))
        {
            return true;
        }
        try
        {
            var dt = DateTime.Parse(endTime);
            // DateTime.Parse uses the current culture; a time earlier than now, e.g. yesterday's
            // date, counts as overdue.
            if (dt.CompareTo(DateTime.Now) == -1)
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return true;
        }
        return false;
    }

    public enum RoomTypeEnum
    {
        Low = 0,
        Normal = 1,
        Heigh = 2
    }
}
