/*
 * Runs the fishing table scene. Awake builds a set of skill, drop, gift, network and level-up
 * helpers that all share one CannonsControl, then hooks the scene's EventListener so a pointer
 * press fires the player's cannon and a pointer down goes to the first skill that takes it. The
 * remaining methods override CatchFishBehaviour callbacks: each turns a server JsonObject into a
 * typed packet and hands it to the matching cannon, the fish factory or a helper. Table state
 * lives in fields such as _tableID, _roomType, _lottery, _fingerGuessControl and _balanceInfo,
 * which later callbacks read to filter or defer work. OnDestroy tears everything down and copies
 * the player's gold and diamonds back into Global.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using System;
using Pomelo.DotNetClient;
using Newtonsoft.Json;
using UnityEngine.UI;
using UniRx;
using System.Threading;
/// <summary>
/// Scene-level controller for a fishing table, exposed through the static Instance while the scene
/// is alive.
/// </summary>
public class GameControler : CatchFishBehaviour
{
    /// <summary>
    /// Assigned in Awake and set back to null in Dispose, so other objects see null before Awake
    /// has run and after the scene is destroyed.
    /// </summary>
    public static GameControler Instance;

    #region Editor Prop

    public GameObject CannonPrefab;
    public Text LotteryText;
	public List<GameObject> WaitingForJoins;
	public List<InfoBoard> InfoBoards;
	public Transform CannonContainer;
    public List<PropButton> PropButtons;
	public GameObject FlyCoinPrefab;
	public GameObject ScorePrefab;
    public SceneControl SceneManager;
    public GameObject FrozenPrefab;
    public GameObject LampPrefab;
    public Transform RootCanvas;
    public List<GameObject> PopupBubbles;
    public List<GameObject> GiftPrefabs;
    public Transform DialogParent;
    public Transform FXCanvas;
    public GameObject LightningPrefab;
    public GameObject GreatePrefab;
    public UnLockCannonDrawer Drawer;
    public TicketDrawer LuckyDrawer;
    public Transform BottomToolBar;
    public GameObject AimGuaid;
    public GameObject FireworksPrefab;
    [HideInInspector]
    public bool IsChangingScene;           
    public GameObject LotteryButton;
    public GameObject FingerGuessButton;
    public GameObject RewardCanvasPrefab;
    public GameObject AttachmentPrefab;
    public GameObject FingerGuessPrefab;
    public EnergyBar EnergyBarControl;
    public Image AutoFireImage;
    public Sprite StartAutoFireSprite;
    public Sprite StopAutoFireSprite;


    #endregion

    #region Control

    private CannonsControl _cannonControl;
    private FishDieControl _fishDieControl;
    private LockingControler _lockingControl;
    private FrozenControl _frozenControl;
    private LampControl _lampControl;
    private BombComtrol _bombControl;
    private CrazyControl _crazyControl;
    private GoldFingerControl _goldFingerControl;
    private Gift2PlayerControl _gift2PlayerControl;
    private NetWorkQualityControl _netWorkQualityControl;
    private LevelUpControl _levelUpControl;

    /// <summary>
    /// The order matters: OnPointerDown asks bomb, then gold finger, then locking, and stops at the
    /// first handler that returns true.
    /// </summary>
    private List<SkillControlBase> PointerDownHandlers;

    private int _lockingFishID;

    #endregion

    void Awake()
    {
        // Shown only when the feature is open and the lowest bit of MiniMask is set; for example a
        // mask of 5 shows the button and a mask of 4 hides it.
        if(LotteryButton != null)
            LotteryButton.SetActive(Global.Instance.IsOpen && (Global.Instance.MiniMask & 1) != 0);

        // The 'as' cast gives null when the global context is not a GameContext, which is why
        // later code checks Context before reading RoomType.
        Context = (Global.Instance.Context as GameContext);

        // Built first because every helper below takes this same cannon control and reads seats
        // and the player's cannon through it.
        _cannonControl = new CannonsControl(CannonPrefab, WaitingForJoins, InfoBoards, CannonContainer);
        _fishDieControl = new FishDieControl(_cannonControl, LightningPrefab, GetComponent<DropManager>(), FlyCoinPrefab, ScorePrefab, PropButtons, IsPrivateRoom);
        // GetPropButton maps a skill to a button by enum value minus one, so PropButtons must be
        // listed in skill enum order.
        _lockingControl = new LockingControler(GetPropButton(SkillTypeEnum.Locking), _cannonControl, AimGuaid);
        _frozenControl = new FrozenControl(GetPropButton(SkillTypeEnum.Frozen), _cannonControl, FrozenPrefab, PopupBubbles);
        _lampControl = new LampControl(_cannonControl, LampPrefab, GetPropButton(SkillTypeEnum.Lamp));
        _bombControl = new BombComtrol(_cannonControl, GetPropButton(SkillTypeEnum.Bomb));
        _crazyControl = new CrazyControl(_cannonControl, GetPropButton(SkillTypeEnum.Crazy));

        _gift2PlayerControl = new Gift2PlayerControl(_cannonControl, DialogParent, GiftPrefabs);
        _goldFingerControl = new GoldFingerControl(_cannonControl, GetPropButton(SkillTypeEnum.GoldFinger), Context);

        _netWorkQualityControl = new NetWorkQualityControl(DialogParent);
        _levelUpControl = new LevelUpControl(_cannonControl, DialogParent, PropButtons);

        PointerDownHandlers = new List<SkillControlBase> { _bombControl, _goldFingerControl, _lockingControl };

		Instance = this;
        // Requires a scene object named EventListener; if none exists, Find returns null and the
        // next line throws.
        EventListener listener = GameObject.Find("EventListener").GetComponent<EventListener>();
        listener.PointDown += OnPointerDown;
        listener.Pressed += OnPointerPressed;

        ///背景图淡入动画
        LeanTween.value(gameObject, (v) => 
        { 
            if(DialogParent != null)
                DialogParent.GetComponent<Image>().color = new Color(0,0,0,v); 
        }, 1, 0, 1);

        BottomToolBar.localScale = ScreenCalibration.CalibratToolBarScale();
    
        // IsPVP is read once here, so the background music follows whatever the concrete class
        // returns.
        if(IsPVP)
            SoundControler.Instance.PlaySound(SoundTypeEnum.PVPBGM);
        else
            SoundControler.Instance.PlaySound(SoundTypeEnum.Combat);
    }

    /// <summary>
    /// Returns false here; an override that returns true switches Awake to the PVP music and makes
    /// ProcessHitExp skip energy bar updates.
    /// </summary>
    public virtual bool IsPVP
    {
        get
        {
            return false;
        }
    }


    protected virtual void OnAwake()
    {
    }

    /// <summary>
    /// Dispose runs first so tweens and coroutines stop before the table is left; the cannon
    /// control is still alive afterwards, so Me can still be read to copy the final gold and
    /// diamonds into Global.
    /// </summary>
    void OnDestroy()
    {
        Dispose();
        LeaveTable();

        //当切换场景的时候会出现FishFactory没有被销毁
        if (FishFactory.Instance != null)
            Destroy(FishFactory.Instance.gameObject);

        if (Me != null)
        {
            Global.Instance.PlayerInfo.money = Me.Gold;
            Global.Instance.PlayerInfo.jewel = Me.Diamond;
        }
    }

    protected override void Dispose()
    {
        // LeanTween.cancelAll stops every active tween, not only those on this object.
        base.Dispose();
        LeanTween.cancelAll();
        Instance = null;
        StopAllCoroutines();
    }

    void OnApplicationPause()
    {
        // Unity calls this both when the app pauses and when it resumes, and auto fire is turned
        // off on either call.
        if(_cannonControl != null && _cannonControl.Me != null)
            _cannonControl.Me.IsAutoFire = false;
    }

    void Update()
    {
        // Esc opens the quit prompt only when no dialog is on the stack.
        if (Utility.IsPressedEscKey && DialogFactory.Instance.DialogStack.Count == 0)
            OnQuiteButtonClicked();
    }

    private PropButton GetPropButton(SkillTypeEnum skill)
    {
        // A skill whose enum value is 3 reads PropButtons[2]; a value of 0 would index -1 and
        // throw.
        return PropButtons[(int)skill - 1];
    }

    //炮台发射
    public void Fire(float angle, UInt64 bulletID, int targetID)
    {
        SendBullet(angle, bulletID, targetID);
    }
         
    /// <summary>
    /// Called while the pointer is held. No shot is fired while locking is in progress, or while a
    /// bomb or gold finger is in progress but not yet in its Action state; once that state reaches
    /// Action, firing resumes.
    /// </summary>
    public void OnPointerPressed()
    {
        if(Me == null)
            return;
        if (_lockingControl.IsInProgress ||             
            (_bombControl.IsInProgress && _bombControl.BombState != ActionStateEnum.Action) || 
            (_goldFingerControl.IsInProgress && _goldFingerControl.GoldFingerState != ActionStateEnum.Action))
            return;
        Me.Fire();
    }

    public void OnPointerDown()
    {
        // Converts the screen point to world space and flattens z to 0 so the bubble effect sits
        // on the play plane.
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouse = new Vector3(mouse.x, mouse.y, 0);
        FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.Bubble, mouse);

        // Gives the pointer to each skill in turn; a handler returning true consumes it and the
        // rest are not asked.
        foreach (SkillControlBase handle in PointerDownHandlers)
        {
            if(handle.HandlePointerDown())
                break;
        }
    }

    public Cannon GetCannonByChairID(int chairID)
    {
        return _cannonControl.GetCannonByChairID(chairID);
    }
 
    protected override void onChairCatchFish(JsonObject json)
    {
        // Updates the energy bar first, then lets FishDieControl play the catch effects for the
        // same packet.
        ProcessHitExp(json);
        _fishDieControl.onChairCatchFish(json);
    }


    /// <summary>
    /// Updates the energy bar from the local player's entry in a catch packet; other chairs'
    /// entries are ignored. HitReward grows only while the bar is in its Release state, so rewards
    /// that arrive in other states are not added. Me must be set, since its ChairID is compared on
    /// every item.
    /// </summary>
    void ProcessHitExp(JsonObject json)
    {
        if (IsPVP)
            return;
        S_CatchFish data = JsonConvert.DeserializeObject<S_CatchFish>(json.ToString());
        if (data != null && data.catchFish != null)
        {
            foreach (S_CatchFishItem item in data.catchFish)
            {
                if (item.chairId == Me.ChairID)
                {
                    EnergyBarControl.MaxValue = item.hitExpTotal;
                    EnergyBarControl.CurrentValue = item.hitExp;
                    if (EnergyBarControl.CurrentState == EnergyBar.EnergyBarStateEnum.Release)
                        EnergyBarControl.HitReward += item.hitReward;
                }
            }
        }
    }

    protected override void onGetPlayerBag(JsonObject json)
    {
        UnityEngine.Debug.Log(json.ToString());
        // Replaces the whole cached bag, then rebuilds every prop button from it.
        Global.Instance.BagInfo = JsonConvert.DeserializeObject<List<S_BagItem>>(json["bag"].ToString());
        InitPropButtons();
    }

    protected override void onUnlockEnergy(JsonObject json)
    {
        S_UnlockEnergy data = JsonConvert.DeserializeObject<S_UnlockEnergy>(json.ToString());
        if(data != null)
        {
            Cannon cannon = GetCannonByChairID(data.chairId);
            if(cannon == null)
                return;
            // Max and current energy are both set to the unlocked level, so the cannon switches
            // straight to its new highest multiplier.
            cannon.MaxEnergyCannon = data.energy;
            cannon.CurrentEnergyCannon = data.energy;
            cannon.Gold = data.money;
            cannon.Diamond = data.jewel;
            
            if(cannon == Me)
            {
                Me.UnLockEnergyReward(data.reward);
                // The unlock dialog stays referenced after it is spawned, so it is reloaded with
                // the new level only while it is still showing.
                if(_unlockDialog != null && _unlockDialog.gameObject.activeSelf)
                {
                    _unlockDialog.GetComponent<UnlockCannonMulti>().Reload(Me.MaxEnergyCannon, Me.CannonType);
                }
            }
        }
    }

    /// <summary>
    /// Kicks the local player out of the low room once the multiplier of its highest unlocked
    /// energy reaches the room's limit. The dialog callback ignores isOK, so closing it always
    /// moves the player to the middle room.
    /// </summary>
    public void CheckKickFromLowRoom(Cannon cannon)
    {
        if(cannon == null)
            return;
        if (cannon != null && cannon.IsMe && _roomType == ConfigManager.GameConfig.LowRoomType && ConfigManager.GetCannonMulti(cannon.MaxEnergyCannon) >= ConfigManager.GameConfig.MaxCannonMultiInLowRoom)
        {
            MessageBox.ShowDialog(Word.KickFreshMan, MessageBox.StyleEnum.OK, (isOK) =>
            {
                Jump2IntermediateField();
            });
        }
    }

    void Jump2IntermediateField()
    {
        // The fish factory is destroyed by hand before the scene load.
        if (FishFactory.Instance != null)
            Destroy(FishFactory.Instance.gameObject);
        // A fresh GameContext with the middle room type is put in Global, so the loading scene
        // enters that room next.
        GameContext context = new GameContext();
        context.RoomType = ConfigManager.GameConfig.MiddleRoomType;
        Global.Instance.Context = context;
        SceneControler.Go2GameLoading();
    }

	[HideInInspector]
	public Cannon Me
    {
		get
        {
			return _cannonControl.Me;
		}
    }

    string _tableID;
	/// <summary>
	/// Seats the cannons first so Me exists when the drawer is filled, then sets the scene and
	/// requests the bag. If the table is still frozen, the remaining time is unFrozen minus
	/// serverTime: for example 5000 minus 3000 gives 2000, which is positive, so the fish spawn and
	/// a freeze with chairId -1 is replayed from serverTime to unFrozen. A delta of 0 or less only
	/// spawns the fish.
	/// </summary>
	protected override void OnEnterTable(S_RoomCache roomInfo)
    {
        _cannonControl.InitCannonAfterEnterTable(roomInfo);
        UpdateDrawerInfo();
        SceneManager.InitScene(roomInfo.table.scene);
        GetBagInfo();

        if (roomInfo.table.fishes != null)
        {
            long delta = roomInfo.table.unFrozen - roomInfo.table.serverTime;
            if (delta > 0)
            {
                FishFactory.Instance.SpwanImmediately(roomInfo.table.fishes);
                S_Frozen info = new S_Frozen();
                info.chairId = -1;
                info.FrozenTime = roomInfo.table.serverTime;
                info.endTime = roomInfo.table.unFrozen;
                _frozenControl.onTableFrozen(info);
            }
            else
            {
                FishFactory.Instance.SpwanImmediately(roomInfo.table.fishes);
            }
        }

        // Stored after the spawn; onTableSendFish uses it to drop fish packets meant for another
        // table.
        _tableID = roomInfo.table.id;

        if(Context != null)
            _roomType = Context.RoomType;

        GetEveryColorInfo();
    }

    /// <summary>
    /// -1 means no room type is known yet; ShowSpeciesInstructions then falls through to its last
    /// branch.
    /// </summary>
    private int _roomType = -1;

    /// <summary>
    /// Parsing runs on a thread-pool thread. A packet whose tableId differs from the current table
    /// is logged and dropped; a packet with no tableId, or one that arrives before _tableID is set,
    /// is accepted. Spawning is posted back to Unity's main thread and skipped if the fish factory
    /// is already gone.
    /// </summary>
    protected override void onTableSendFish(JsonObject json)
    {
        ThreadPool.QueueUserWorkItem((o) => 
            {
                if (json.ContainsKey("tableId") && !string.IsNullOrEmpty(_tableID))
                {
                    string id = json["tableId"].ToString();
                    if (id != _tableID)
                    {
                        UnityEngine.Debug.Log(string.Format("onTableSendFish send fish table id is {0}, current table id is {1}", id, _tableID));
                        return;
                    }
                }
                List<S_Fish> fishes = JsonConvert.DeserializeObject<List<S_Fish>>(json["fishes"].ToString());
                MainThreadDispatcher.Post(()=>
                    {
                        if(FishFactory.Instance != null)
                        {
                            // Fish are first passed through the freeze handling so that new fish
                            // match an active freeze, then spawned.
                            _frozenControl.ProcessFishOnFrozen(fishes);
                            FishFactory.Instance.Spwan(fishes);
                        }
                    });
            });
    }

	/// <summary>
	/// Every live fish is told to leave faster and queued spawns are cleared, so the coroutine only
	/// waits for fish that are already on screen.
	/// </summary>
	protected override void onTableChangeScene(JsonObject json)
    {
		int scene = Convert.ToInt32(json["scene"].ToString());
        foreach (KeyValuePair<int, Fish> item in FishFactory.Instance.FishPool)
        {
			item.Value.AccelerateLeave();
		}
        FishFactory.Instance.ClearSpwanBuffer();
		StartCoroutine(ChangeScene(scene));
    }

    /// <summary>
    /// Checks every frame until no fish in the pool has Leaving status, then removes the group-fish
    /// banner. It then waits for the duration SceneManager.ChangeScene returns before clearing
    /// IsChangingScene.
    /// </summary>
    IEnumerator ChangeScene(int scene)
    {
        Transform groupFishCommingText = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.GroupFishComming);
		IsChangingScene = true;
		bool isWaiting = true;
		while (isWaiting)
        {
			isWaiting = false;
            foreach (KeyValuePair<int, Fish> item in FishFactory.Instance.FishPool)
            {
				if(item.Value.FishStatus == Fish.FishStatusEnum.Leaving)
                    isWaiting = true;
            }
			yield return null;
		}
        FXFactory.Instance.DeSpwan(groupFishCommingText);
		float waitTime = SceneManager.ChangeScene(scene);
		yield return new WaitForSeconds(waitTime);
		IsChangingScene = false;
    }
		
    protected override void onChairFire(JsonObject json)
    {
        // The bullet and the firing player's new money come in one packet; a chair with no cannon
        // is ignored.
        S_Bullet bullet = JsonConvert.DeserializeObject<S_Bullet>(json["sendBullet"].ToString());
        long gold = Convert.ToInt64(json["money"].ToString());
        Cannon cannon = GetCannonByChairID(bullet.chairId);
        if(cannon != null)
            cannon.Server_SendBullet(bullet, gold);
    }

    protected override void HandleSendBulletResult(JsonObject json)
    {
        S_SendBulletResult result = JsonConvert.DeserializeObject<S_SendBulletResult>(json.ToString());
        // Only error results are acted on; a successful send needs nothing here.
        if(result.error)
        {
            Cannon cannon = GetCannonByChairID(result.chairId);
            if(cannon != null)
                cannon.Server_SendBulletError(result);
        }
    }

    void InitRoomBullet(S_Bullet bullet)
    {
        Cannon cannon = GetCannonByChairID(bullet.chairId);
        if(cannon != null)
            cannon.Server_InitBullet(bullet);
    }
	

	protected override void onSitDownChair(JsonObject json)
    {
        UnityEngine.Debug.Log(json.ToString());
        _cannonControl.onSitDownChair(json);
        if(Me != null)
            EnergyBarControl.CurrentValue = Me.RoleConfig.hitExp;
    }

    protected override void onLeaveUpChair(JsonObject json)
    {
        _cannonControl.onLeaveUpChair(json);   
    }

    protected override void onChairChangeCannon(JsonObject json)
    {
		_cannonControl.onChairChangeCannon(json);   
        int chartId = Convert.ToInt32(json["chairId"].ToString());
        Cannon cannon = GetCannonByChairID(chartId);
        // When the local player's cannon changes while the equipment panel is open, the panel
        // refreshes its state.
        if(cannon != null && cannon.IsMe && _equipment != null && _equipment.gameObject.activeSelf)
        {
            _equipment.SetState();
        }
    }

    /// <summary>
    /// Item ids are indexed in a dictionary, so a later duplicate id replaces an earlier one.
    /// Button i stands for item id i + 1: its price comes from the item template and its count from
    /// the bag. For example, with a bag holding id 2 with count 4, button 1 shows 4, and a missing
    /// id shows 0 and keeps its previous VIPLevel. Every id from 1 to PropButtons.Count must exist
    /// in ItemTemplateConfig.
    /// </summary>
    void InitPropButtons()
    {
        Dictionary<int, S_BagItem> itemInfo = new Dictionary<int, S_BagItem>();
        if(Global.Instance != null && Global.Instance.BagInfo != null && Global.Instance.BagInfo != null)
        {
            foreach (S_BagItem item in Global.Instance.BagInfo)
            {
                itemInfo[item.id] = item;
            }
        }
        for(int i = 0; i < PropButtons.Count; i ++)
        {
            int id = i + 1;
            PropButtons[i].Price = ConfigManager.ItemTemplateConfig[id].jewel;

            if(itemInfo.ContainsKey(id))
            {
                PropButtons[i].Count = itemInfo[id].count;
                PropButtons[i].VIPLevel = itemInfo[id].vipLevel;
            }
            else
            {
                PropButtons[i].Count = 0;
            }
        }
    }

    void RefreshPropButtonState()
    {
        for(int i = 0; i < PropButtons.Count; i ++)
        {
            PropButtons[i].VIPLevel = PropButtons[i].VIPLevel;
        }
    }

    public Fish TargetFish
    {
        get
        {
            return _lockingControl.TargetFish;
        }
    }


    #region Skill


    /// <summary>
    /// Each skill notification below is passed unchanged to the helper that owns that skill.
    /// </summary>
    protected override void onTableFrozen(JsonObject json)
    {
        _frozenControl.OnServerNotify(json);
    }

    protected override void onTableLockFish(JsonObject json)
    {
        _lockingControl.OnServerNotify(json);
    }

    protected override void onTableCrazy(JsonObject json)
    {
        _crazyControl.OnServerNotify(json);
    }

    protected override void onTableChairSummon(JsonObject json)
    {
        _lampControl.OnServerNotify(json);
    }

    protected override void onTableChairBomb(JsonObject json)
    {
        _bombControl.OnServerNotify(json);
    }

    protected override void onTableChairFinger(JsonObject json)
    {
        _goldFingerControl.OnServerNotify(json);
    }

    #endregion

    #region ChangeCannon

    /// <summary>
    /// Steps the energy level up and wraps around: with a maximum of 5, level 3 becomes 4 and level
    /// 5 becomes 0.
    /// </summary>
    public void IncreaseCannonLevel()
    {
        if (Me.CurrentEnergyCannon == Me.MaxEnergyCannon)
            ChangeChairCannon(Me.CannonType, 0);
        else
            ChangeChairCannon(Me.CannonType, Me.CurrentEnergyCannon + 1);
    }

    /// <summary>
    /// Steps the level down and wraps around: level 0 becomes the maximum, and any other level
    /// drops by one.
    /// </summary>
    public void DecreaseCannonLevel()
    {
        if (Me.CurrentEnergyCannon == 0)
            ChangeChairCannon(Me.CannonType, Me.MaxEnergyCannon);
        else
            ChangeChairCannon(Me.CannonType, Me.CurrentEnergyCannon - 1);
    }

    #endregion

	#region ButtonClicked

    public void OnSettingButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Setting);
    }	

    public void OnQuiteButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        MessageBox.ShowDialog(Word.QueryQuite, MessageBox.StyleEnum.OKCancel, (isOK) =>
        {
            if (isOK)
            {
                // Quits to the main page, and only after the player confirms.
                Quit(true);
            }
        });
    }

    /// <summary>
    /// Kept so onChairChangeCannon can refresh the panel while it is open.
    /// </summary>
    Equipment _equipment;
    public void ShowEquipment()
    {
        Transform equipment = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Equipment);
        equipment.SetParent(DialogParent, false);
        _equipment = equipment.GetComponent<Equipment>();
    }

    /// <summary>
    /// Kept so onUnlockEnergy can reload the dialog once the server confirms an unlock.
    /// </summary>
    Transform _unlockDialog;
    /// <summary>
    /// Unlocks the next energy level directly when the player has enough diamonds, or else opens
    /// the unlock dialog. For example, with a cost of 100 and 150 diamonds the unlock request is
    /// sent at once; with 80 diamonds the dialog is shown instead.
    /// </summary>
    public void UnLockCannonMulti()
    {
        int energy = Me.MaxEnergyCannon + 1;
        if(ConfigManager.GetCannonMultiConfig(energy).needJew <= Me.Diamond)
        {
            UnlockEnergy();
        }
        else
        {
            _unlockDialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UnlockCannonMulti);
            _unlockDialog.SetParent(DialogParent, false);
            _unlockDialog.GetComponent<UnlockCannonMulti>().Reload(Me.MaxEnergyCannon, Me.CannonType);
        }
    }

    public bool IsHeighNetWorkQuality
    {
        get
        {
            return _netWorkQualityControl.IsHeighNetWorkQuality;
        }
    }

    public void CheckNetWorkQualityEx()
    {
        _netWorkQualityControl.CheckNetWorkQualityEx();
    }

    protected override void NetWorkStateChanged(NetWorkState state)
    {
        _netWorkQualityControl.NetWorkStateChanged(state);
    }
    #endregion
    
    /// <summary>
    /// Does nothing in a private room. Otherwise it shows the warning with the price for 2 seconds,
    /// waits another 3 seconds, then plays the boss effect, the alarm and a banner showing the
    /// given snapshot. It must be run through StartCoroutine.
    /// </summary>
    public IEnumerator BossComing(Sprite snapShot, int price)
    {
        Debug.Log("BossComing Begin");
        if(Context != null && Context.RoomType == ConfigManager.GameConfig.PrivateRoomType)
            yield break;
        Transform warning = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.BossCommingWarning);
        VisualTreeHelper.FindChild<Text>(warning).text = price.ToString();
        yield return new WaitForSeconds(2f);
        Debug.Log("DialogFactory.Instance.DeSpwan(warning)");
        DialogFactory.Instance.DeSpwan(warning);
        yield return new WaitForSeconds(3f);
        FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.BossComming);
        Transform commingText = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.BossCommingText);
        SoundControler.Instance.PlaySound(SoundTypeEnum.Alarm);
        VisualTreeHelper.FindChild(commingText, "SnapShot").GetComponent<SpriteRenderer>().sprite = snapShot;
        Debug.Log("BossComing end");
    }

    #region Override
    
    //子类继承
    protected override void Quit(bool isToMainPage = true)
    {
        // True goes to the main page and false goes to the login scene.
        if (isToMainPage)
            SceneControler.Go2MainPage();
        else
            SceneControler.Go2Login();
    }

    protected override void onBrokenSafe(JsonObject json)
    {
        _cannonControl.onBrokenSafe(json);  
    }

    protected override void onChairLevelUp(JsonObject json)
    {
        _levelUpControl.onChairLevelUp(json);
    }

    #endregion

    #region Drawer

    /// <summary>
    /// Offers the next energy level in the drawer, but only while the drawer's object is active.
    /// Any exception, such as a failed config lookup for a level beyond the table, is caught and
    /// ignored, so the drawer simply does not open.
    /// </summary>
    public void OpenUnlockCannonDrawer()
    {
        try 
        {
            if (Me != null)
            {
                int newCannonMulti = Me.MaxEnergyCannon + 1;
                if(Drawer.gameObject.activeSelf)
                    Drawer.Open(ConfigManager.GetCannonMulti(newCannonMulti), ConfigManager.GetCannonMultiConfig(newCannonMulti).needJew, Me.Diamond);
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Refreshes the drawer's price and multiplier for the level after the player's current
    /// maximum; exceptions are ignored the same way.
    /// </summary>
    public void UpdateDrawerInfo()
    {
        try
        {
            if (Me != null && Drawer != null)
            {
                int newCannonMulti = Me.MaxEnergyCannon + 1;
                Drawer.UpdateInfo(ConfigManager.GetCannonMulti(newCannonMulti), ConfigManager.GetCannonMultiConfig(newCannonMulti).needJew, Me.Diamond);
            }
        }
        catch (Exception e)
        {
        }
    }

    public void OnClickOpenUnlockCannonDrawer()
    {
        // Acts as a toggle: an open drawer is closed, and a closed one is filled and opened.
        if(Drawer.IsOpen)
            Drawer.IsOpen = false;
        else
            OpenUnlockCannonDrawer();
    }

    #endregion



    #region Chat

    protected override void SendChatMessageCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callback = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        // Only the 'cannot do this' error gets a message, telling the player to wait before
        // chatting again; other errors are ignored.
        if(callback.error && callback.code == (int)ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP)
        {
            MessageBox.ShowDialog(Word.PleaseTalkLater, MessageBox.StyleEnum.OK, null);
        }
    }

    protected override void onTableMsgChat(JsonObject json)
    {
        int chairId = Convert.ToInt32(json["chairId"].ToString());
        Cannon cannon = _cannonControl.GetCannonByChairID(chairId);
        if(cannon != null)
        {
            // The message is read from the key "massage", exactly as it appears in the packet.
            string msg = json["massage"].ToString();
            ChatData data = new ChatData{ NickName = cannon.NickName, Message = msg};
            _chatHistory.Add(data);

            cannon.ShowChatMessage(msg);
        }
    }

    /// <summary>
    /// Grows for as long as this object lives, and the whole list is handed to each new chat
    /// dialog.
    /// </summary>
    public List<ChatData> _chatHistory = new List<ChatData>();

    public void ShowChatDialog()
    {
        Transform chatDialog = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.Chat);
        chatDialog.SetParent(DialogParent, false);
        chatDialog.GetComponent<Chat>().Refresh(_chatHistory);
    }

    #endregion

    #region 炸弹

    public virtual void OnReChangeButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
		ShowShopDialog(true);
    }

	private void ShowShopDialog(bool isGoodShop)
    {
        // Overwrites the global context with a bool before the shop opens; this object's own
        // Context field still holds the GameContext it read in Awake.
        Global.Instance.Context = isGoodShop;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
    }

    #endregion

    #region Draw
    
    public void ShowLuckyDraw()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.LuckyDraw);
        // Auto fire is stopped while the draw dialog is open.
        Me.IsAutoFire = false;
    }

    /// <summary>
    /// Type 0 with id 0 pays diamonds, type 0 with id 1 pays gold, and type 1 adds an item; any
    /// other combination gives an empty drop. After a one-second delay the drop flies to the
    /// player's cannon and the balances are overwritten with the server totals.
    /// </summary>
    public void ShowLuckyDrawResult(S_LuckyDrawRewardItem reward, long money, long diamon)
    {
        DropInfo info = new DropInfo();
        info.items = new List<DropItem>();
        if (reward.type == 0 && reward.id == 0)
            info.jewel = reward.count;
        else if (reward.type == 0 && reward.id == 1)
            info.gold = reward.count;
        else if (reward.type == 1)
            info.items.Add(new DropItem { id = reward.id, count = reward.count });

        FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.luckyDraw_FX2);
        LeanTween.delayedCall(gameObject, 1, new Action(()=>
            {
                gameObject.GetComponent<DropManager>().Drop(info, Vector2.zero, Me.transform.position);
                Me.Gold = money;
                Me.Diamond = diamon;
            }));
    }
    
    #endregion

    #region Config

    public void ShowSpeciesInstructions()
    {
        ShowSpeciesInstructions(null);
    }  

    /// <summary>
    /// Chooses the instructions dialog by room type; the high-room dialog also covers unknown
    /// types, including -1. The optional parent tells the dialog which dialog opened it.
    /// </summary>
    public void ShowSpeciesInstructions(DialogFactory.PrefabTypeEnum? parent)
    {
        Transform dialog = null;
        if (_roomType == ConfigManager.GameConfig.LowRoomType)
        {
            dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Low);
        }
        else if (_roomType == ConfigManager.GameConfig.MiddleRoomType)
        {
            dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Middle);
        }
        else if (_roomType == ConfigManager.GameConfig.HighRoomType)
        {
            dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Heigh);
        }
        else
        {
            dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Heigh);
        }

        if(dialog != null)
            dialog.GetComponent<DialogBase>().Parent = parent;
    }

    #endregion

    #region 摸金

    protected override void onUpdatePool(JsonObject json)
    {
        // A pool update reuses the golden-info handler, so the tickets drawer is reopened with the
        // new values.
        onGetGoldenInfo(json);
    }
    public void OnClickTicketsDrawer()
    {
        // Toggles the drawer: closing is local, while opening first requests fresh pool data and
        // the drawer opens when that data arrives.
        if(LuckyDrawer.IsOpen)
            LuckyDrawer.IsOpen = false;
        else
            GetGoldenInfo();
    }

    protected override void onGetGoldenInfo(JsonObject json)
    {
        int pool = Convert.ToInt32(json["pool"].ToString());
        int count = Convert.ToInt32(json["count"].ToString());
        LuckyDrawer.Open(pool, count, 5);

    }

    #endregion

    #region 玩家炮台信息刷新

    /// <summary>
    /// Gold and diamonds are changed by the server's deltas rather than replaced, and VIP is
    /// overwritten. For the local player the prop buttons and cannon energy are refreshed as well.
    /// </summary>
    protected override void onRefreshRole(JsonObject json)
    {
        S_RoleRefresh data = JsonConvert.DeserializeObject<S_RoleRefresh>(json.ToString());
        Cannon cannon = GetCannonByChairID(data.chairId);
        if (data != null && cannon != null)
        {
            cannon.Gold = cannon.Gold + data.modifyMoney;
            cannon.Diamond = cannon.Diamond + data.modifyJewel;
            cannon.VIP = data.role.vip;
            if (cannon.IsMe)
            {
                RefreshPropButtonState();
                cannon.ResetCannonEnergy();
            }
        }
    }

    #endregion

    #region Gift2Player

    protected override void onGiftToPlayer(JsonObject json)
    {
        _gift2PlayerControl.onGiftToPlayer(json);
    }

    #endregion

    #region Lottery

    protected override void onPlayerColorReward(JsonObject json)
    {
        // Runs as a coroutine so the win animation can play while the game goes on.
        StartCoroutine(LotteryReward(json));
    }

    /// <summary>
    /// Non-null while the lottery UI instance exists; it suppresses the win animation and the
    /// broken-safe pay dialog.
    /// </summary>
    GameObject _lottery;

    /// <summary>
    /// Players below the casino VIP limit get a VIP pay dialog instead. Otherwise auto fire stops
    /// and the current gold is written to Global. The camera is set on the loaded prefab itself
    /// before instantiating, so the instance inherits it.
    /// </summary>
    public void OnLotteryButtonClick()
    {
        if (Global.Instance.PlayerInfo.vip_level < Global.Instance.CasinoVIPLimit)
        {
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.VIPQuickPay);
            return;
        }

        _cannonControl.Me.IsAutoFire = false;
        Global.Instance.PlayerInfo.money = Me.Gold;
        GameObject lotteryPrefeb = Resources.Load("Lottery") as GameObject;
        lotteryPrefeb.GetComponent<Canvas>().worldCamera = Camera.main;
        Global.Instance.Context = true;
        _lottery = Instantiate(lotteryPrefeb, Vector3.zero, Quaternion.identity) as GameObject;
    }

    public Cannon GetCannonByUID(int uid)
    {
        return _cannonControl.GetCannonByUID(uid);
    }

    protected override void onPlayerColorMulti(JsonObject json)
    {
        PlayerColorMulti info = JsonConvert.DeserializeObject<PlayerColorMulti>(json.ToString());
        Cannon catcher = _cannonControl.GetCannonByUID(info.uid);
        if(catcher != null)
        {
            // The packet's money is an absolute total, so it replaces the cannon's gold.
            catcher.Gold = info.money;
        }
    }

    protected override void onPlayerColorMultiContinue(JsonObject json)
    {
        S_PlayerColorMultiContinue data = JsonConvert.DeserializeObject<S_PlayerColorMultiContinue>(json.ToString());
        Cannon catcher = _cannonControl.GetCannonByUID(data.uid);
        if(catcher != null)
        {
            catcher.Gold = data.money;
        }
    }

    /// <summary>
    /// The catcher's gold is set to the packet total first. The full-screen win animation plays
    /// only for the local player and only when the lottery UI is not open; it is destroyed once its
    /// Show coroutine finishes.
    /// </summary>
    IEnumerator LotteryReward(JsonObject json)
    {
        int uid = Convert.ToInt32(json["uid"].ToString());
        long reward = Convert.ToInt64(json["total"].ToString());
        long money = Convert.ToInt64(json["money"].ToString());
        Cannon catcher = _cannonControl.GetCannonByUID(uid);
        if(catcher != null)
        {    
            catcher.Gold = money;
        }

        if (uid == Global.Instance.UID && _lottery == null)
        {
            GameObject winAnimationPrefeb = Resources.Load("Parts/LotteryWinAnimation") as GameObject;
            winAnimationPrefeb.GetComponent<Canvas>().worldCamera = Camera.main;
            GameObject winAnimation = Instantiate(winAnimationPrefeb);

            yield return StartCoroutine(winAnimation.GetComponent<LotteryWinAnimation>().Show(Utility.ConvertNumber2String(reward)));

            Destroy(winAnimation);
        }
    }

    protected override void onCheckBulletCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callback = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        UInt64 id = Convert.ToUInt64(json["clientId"].ToString());
        // The client bullet is discarded on success and on every error except the 'no entity in
        // manager' code; only that code keeps the bullet.
        if (!callback.error || callback.code != (int)ServerErrorCode.FA_ERROR_HAVE_NO_ENTITY_IN_MANAGER)
            BulletFactory.Instance.Discarded(id);
    }

    public void OnHeaderClicked(int chairID)
    {
        // The clicked seat index goes through the seat calibration before the cannon lookup; a
        // seat with no cannon is ignored.
        int serverChairID = SelfSeatCalibration.Instance.GetClientChairID(chairID);
        Cannon cannon = _cannonControl.GetCannonByChairID(serverChairID);
        if(cannon != null)
            cannon.ShowDetailInfo();
    }


    #endregion

    #region 博饼

    protected override void onGetEveryColorInfo(JsonObject json)
    {
        LotteryRoomInfo info = JsonConvert.DeserializeObject<LotteryRoomInfo>(json["everyCache"].ToString());
        // Restarts the lottery countdown with the server's remaining time.
        if (info != null)
            this.CountDown(info.timer);
    }

    /// <summary>
    /// The time is in milliseconds. The tween counts from it down to 0 over time / 1000 seconds and
    /// shows whole minutes and seconds without padding: 125000 gives 125 seconds, shown as 2:5.
    /// When it completes, the info is requested again, so the countdown keeps repeating. Any
    /// earlier countdown on the text is cancelled first.
    /// </summary>
    void CountDown(int time)
    {
        LeanTween.cancel(LotteryText.gameObject);
        LeanTween.value(LotteryText.gameObject, (v) => 
        {
            int seconds = Mathf.FloorToInt(v / 1000);
            LotteryText.text = string.Format("{0}:{1}", seconds / 60, seconds % 60);
        }, time, 0, time / (float)1000).setOnComplete(()=>{
            GetEveryColorInfo();
        });
    }

    #endregion

    #region 活动

    protected override void OnCheckMoney(JsonObject json)
    {
        UnityEngine.Debug.Log(json.ToString());
        S_CheckMoney info = JsonConvert.DeserializeObject<S_CheckMoney>(json.ToString());
        // A failed check changes nothing. Positive money is applied and the cannon returns to its
        // highest energy; zero or less asks for the broken-safe offer, showing the bank wait first
        // when the safe is flagged as broken.
        if(info.error == false)
        {
            if(info.money > 0)
            {
                Me.Gold = info.money;
                Me.CurrentEnergyCannon = Me.MaxEnergyCannon;
            }
            else
            {
                if(info.brokenSafe == true)
                {
                    Me.ShowBankWaiting();
                }
                GetBrokenSafePay(true);
            }
        }
    }

    protected override void onLockFishNotify()
    {
        if(_lockingControl != null)
            _lockingControl.ShowAimGuaid();
    }

    protected override void onOpenRedPacket(JsonObject json)
    {
        // Money is added as a delta; only the local player's red packet box, when one is found by
        // name, is told the amount.
        int uid = Convert.ToInt32(json["uid"].ToString());
        long modifyMoney = Convert.ToInt64(json["modify"].ToString());
        Cannon cannon = _cannonControl.GetCannonByUID(uid);
        if(cannon != null)
        {
            cannon.Gold += modifyMoney;
            if(cannon.IsMe)
            {
                GameObject redPacketBox = GameObject.Find(ConfigManager.GameConfig.RedPacketGameObjectName);
                if(redPacketBox != null)
                {
                    redPacketBox.GetComponent<RedPacket>().CrabSuccess(modifyMoney);
                }
            }
        }   
    }

    /// <summary>
    /// Both balance handlers replace the cannon's gold with the server total for that uid.
    /// </summary>
    protected override void onBullBalancePlayer(JsonObject json)
    {
        S_BullFightBalancePlayer result = JsonConvert.DeserializeObject<S_BullFightBalancePlayer>(json.ToString());
        if(result != null)
        {
            Cannon cannon = _cannonControl.GetCannonByUID(result.uid);
            if(cannon != null)
            {
                cannon.Gold = result.money;
            }
        }
    }

    protected override void onDiceBalancePlayer(JsonObject json)
    {
        S_DiceBalancePlayer result = JsonConvert.DeserializeObject<S_DiceBalancePlayer>(json.ToString());
        if(result != null)
        {
            Cannon cannon = _cannonControl.GetCannonByUID(result.uid);
            if(cannon != null)
            {
                cannon.Gold = result.money;
            }
        }
    }

    #endregion

    #region 猜拳

    /// <summary>
    /// Holds the current finger-guess page; it is replaced each time new page info arrives.
    /// </summary>
    FingerGuess _fingerGuessControl;

    public void OnFingerGuessButtonClicked()
    {
        GetFingerGuessInfo();
    }

    /// <summary>
    /// Known error codes map to their own messages; any other code is formatted into the
    /// unknown-error text.
    /// </summary>
    protected override void OnGetFingerGuessInfoCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callback = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if(callback.error)
        {
            string message = string.Format(Word.UNKNOWN_ERROR, callback.code);
            switch((ServerErrorCode)callback.code)
            {
                case ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION:
                    message = Word.FA_HAVE_NO_TYPE_IN_SESSION;
                    break;
                case ServerErrorCode.FA_ERROR_PARAMS:
                    message = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER:
                    message = Word.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    message = Word.FINGER_GUESS_YOU_CAN_NOT_DO_THIS_YET;
                    break;
                default:
                    break;
            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK, null);
        }
    }

    protected override void OnGetFingerGuessInfo(JsonObject json)
    {
        Debug.Log(json.ToString());
        // An existing page is destroyed before the new one is created, so only one is open at a
        // time.
        if (_fingerGuessControl != null && _fingerGuessControl.gameObject != null)
        {
            Destroy(_fingerGuessControl.gameObject);
        }
        S_FingerGuessPageInfo info = JsonConvert.DeserializeObject<S_FingerGuessPageInfo>(json.ToString());
        GameObject fingerGuessUI = Instantiate(FingerGuessPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        fingerGuessUI.transform.SetParent(DialogParent);
        _fingerGuessControl = fingerGuessUI.GetComponent<FingerGuess>();
        _fingerGuessControl.SetData(info);
        // Opening the page hides the entrance button, stops auto fire and drops the locked target.
        FingerGuessButton.GetComponent<FingerGuessEntrance>().Hidden();
        Me.IsAutoFire = false;
        _lockingControl.OnTargetFishOutScreen();
    }

    protected override void OnStartFingerGuess(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_FingerGuessResult result = JsonConvert.DeserializeObject<S_FingerGuessResult>(json.ToString());
        if (_fingerGuessControl != null && result != null)
            _fingerGuessControl.OnStartFingerGuess(result);
    }

    protected override void OnStartFingerGuessCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callback = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if(callback.error)
        {
            string message = string.Format(Word.UNKNOWN_ERROR, callback.code);
            switch((ServerErrorCode)callback.code)
            {
                case ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION:
                    message = Word.FA_HAVE_NO_TYPE_IN_SESSION;
                    break;
                case ServerErrorCode.FA_ERROR_PARAMS:
                    message = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER:
                    message = Word.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    message = Word.FINGER_GUESS_YOU_CAN_NOT_DO_THIS_YET;
                    break;
                default:
                    break;
            }
            // Same mapping as the info callback, but confirming the message also closes the
            // finger-guess page.
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK, (isOK) => 
            {
                if(_fingerGuessControl != null)
                    _fingerGuessControl.OnCloseButtonClicked();
            });
        }
    }

    /// <summary>
    /// A balance held back while the page was open; OnFingerGuessPageClosed shows it and then
    /// clears it.
    /// </summary>
    S_FingerGuessBalanceInfo _balanceInfo;
    public void OnFingerGuessPageClosed()
    {
        // Shown only when the held balance belongs to the local player; the field is cleared in
        // every case.
        if (_balanceInfo != null && _balanceInfo.uid == Global.Instance.UID)
        {
            ShowFingerGuessBalanceAnimation(_balanceInfo);
        }
        _balanceInfo = null;
    }

    void ShowFingerGuessBalanceAnimation(S_FingerGuessBalanceInfo info)
    {
        // Nothing is shown for a zero award; otherwise the amount is displayed and the winner's
        // gold is replaced with the server total.
        if(info != null && info.AwardTotal > 0)
        {
            Transform balanceAnimation = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.FingerGuessBalanceAnimation);
            VisualTreeHelper.FindChild(balanceAnimation,"GoldText").GetComponent<Text>().text = Utility.ConvertNumber2String(info.AwardTotal);
            _cannonControl.GetCannonByUID(info.uid).Gold = info.money;
        }
    }

    protected override void OnFingerGuessBalance(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_FingerGuessBalanceInfo info = JsonConvert.DeserializeObject<S_FingerGuessBalanceInfo>(json.ToString());
        if(info.uid == Global.Instance.UID)
        {
            // Shown at once when no page exists or the page is hidden; otherwise it waits for the
            // page to close.
            if (_fingerGuessControl == null || _fingerGuessControl.gameObject.transform.gameObject.activeSelf == false)
            {
                ShowFingerGuessBalanceAnimation(info);
            }
            else
            {
                _balanceInfo = info;
            }
        }
    }

    protected override void OnFingerGuessBalanceCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callback = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if(callback.error)
        {
            string message = string.Format(Word.UNKNOWN_ERROR, callback.code);
            switch((ServerErrorCode)callback.code)
            {
                case ServerErrorCode.FA_HAVE_NO_TYPE_IN_SESSION:
                    message = Word.FA_HAVE_NO_TYPE_IN_SESSION;
                    break;
                case ServerErrorCode.FA_ERROR_PARAMS:
                    message = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER:
                    message = Word.FA_ERROR_HAVE_NO_TABLE_IN_MANAGER;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    message = Word.FINGER_GUESS_YOU_CAN_NOT_DO_THIS_YET;
                    break;
                default:
                    break;
            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK, null);
        }
    }

    #endregion

    #region 捕鱼精英赛

    /// <summary>
    /// The temporary button flies from the given point to the real entrance over 0.5 seconds with
    /// ease-in. On arrival it is removed, and the real button is shown and its timer started.
    /// </summary>
    public void ShowFingerGuessEntranceButton(Vector3 from)
    {
        Transform entranceButton = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.FingerGuessEntrance);
        entranceButton.transform.position = from;
        LeanTween.move(entranceButton.gameObject, FingerGuessButton.transform.position, 0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(()=>{
            DialogFactory.Instance.DeSpwan(entranceButton);
            FingerGuessButton.SetActive(true);
            FingerGuessButton.GetComponent<FingerGuessEntrance>().StartTimerTick();
        });
    }


    #endregion

    #region Drop


    protected override void onCheckSuddenReward(JsonObject json)
    {
        S_SuddenRewardInfo info =JsonConvert.DeserializeObject<S_SuddenRewardInfo>(json.ToString());
        if(info != null)
        {
            Cannon catcher = _cannonControl.GetCannonByUID(info.uid);
            if(catcher != null)
                catcher.UpdateCannonBufferInfo(info);
            if(info.uid == Global.Instance.UID)
            {
                EnergyBarControl.ReleaseBuff(info);
            }
            UnityEngine.Debug.Log(json.ToString());
        }
    }

    protected override void onRandomSuddenReward(JsonObject json)
    {
        UnityEngine.Debug.Log(json);
        S_SuddenRewardInfo info = JsonConvert.DeserializeObject<S_SuddenRewardInfo>(json.ToString());
        // Only a reward for the local player completes the energy bar.
        if(info != null && info.uid == Global.Instance.UID)
        {
            EnergyBarControl.EnergyBarFillComplete();
        }
    }

    public void OnClickEnergyBar()
    {
        CheckSuddenReward();
    }

    public void ShowHitRewardBalanceAnimation(long reward, int type)
    {
        // Zero or negative rewards show nothing. Type 0 uses the first format string and any other
        // type the second; the panel is removed after 3 seconds.
        if(reward > 0)
        {
            Transform animation = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.EnergyBarBalance);
            string content = type == 0 ? "{0}金币" : "{0}钻石";
            VisualTreeHelper.FindChild<Text>(animation).text = string.Format(content, Utility.ConvertNumber2String(reward));
            LeanTween.delayedCall(3f, new Action(() => 
                {
                    DialogFactory.Instance.DeSpwan(animation);
                }));
        }
    }
 
    #endregion

    #region 自动发射

    public void OnAutoFireButtonClicked()
    {
        if(Me != null)
            Me.OnClickAutoFire();
    }

    public bool IsAutoFire
    {
        // The assigned value is not used: the icon follows Me.IsAutoFire at the moment of
        // assignment.
        set
        {
            if(Me != null && AutoFireImage != null)
            {
                AutoFireImage.sprite = Me.IsAutoFire ? StopAutoFireSprite : StartAutoFireSprite;
            }
        }
    }

    #endregion

    #region 破产礼包
    protected override void onGetBrokenSafePay(JsonObject json)
    {
        // No pay dialog is shown while the lottery UI is open.
        if (_lottery != null) return;
        S_BorkenSafePayInfo info = JsonConvert.DeserializeObject<S_BorkenSafePayInfo>(json.ToString());
        // The trade id picks one of the quick-pay dialogs; any id not listed keeps the middle-gold
        // default.
        var type = DialogFactory.PrefabTypeEnum.MiddleGoldQuickPay;
        switch (info.tradeId)
        {
            case 37:
                type = DialogFactory.PrefabTypeEnum.LowDiamonQuickPay;
                break;
            case 38:
                type = DialogFactory.PrefabTypeEnum.LowGoldQuickPay;
                break;
            case 39:
                type = DialogFactory.PrefabTypeEnum.HighDiamonQuickPay;
                break;
            case 40:
                type = DialogFactory.PrefabTypeEnum.HighGoldQuickPay;
                break;
            case 31:
                type = DialogFactory.PrefabTypeEnum.MiddleDiamonQuickPay;
                break;
            case 32:
                type = DialogFactory.PrefabTypeEnum.MiddleGoldQuickPay;
                break;
        }
        var redPacket = DialogFactory.Instance.Spwan(type);
        redPacket.GetComponent<BankruptcyQuickPay>().SetData(info);
    }
    #endregion

    private void SynchronousRewardInfo(DropInfo reward)
    {
        if (Me != null)
        {
            foreach (var each in reward.items)
            {
                if (each.id > 0 && each.id < 7)
                {
                    int index = each.id - 1;
                    PropButtons[index].Count += each.count;
                }
            }
            Me.Diamond += reward.jewel;
            Me.Gold += reward.gold;
        }
    }

    protected override void onUseLuckDraw(JsonObject json)
    {
        UnityEngine.Debug.Log("Gamecontrol " + json.ToString());
        int uid = Convert.ToInt32(json["uid"].ToString());
        long money =  Convert.ToInt64(json["money"].ToString());
        long diamon = Convert.ToInt64(json["jewel"].ToString());
        // Only other players' cannons are updated here; the local player's own uid is skipped.
        if (uid != Global.Instance.UID)
        {
            Cannon cannon = _cannonControl.GetCannonByUID(uid);
            if (cannon != null)
            {
                cannon.Gold = money;
                cannon.Diamond = diamon;
            }
        }
    }

    #region 优惠充值
    public void OnPreferentialRechargeButtonClicked()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.PreferentialRecharge);
    }
    #endregion
}
