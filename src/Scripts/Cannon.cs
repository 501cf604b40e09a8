/*
 * Drives one seat's cannon at the table. It keeps that seat's S_Role record and copies its gold,
 * diamonds, score, bullet count, VIP and cannon level to an InfoBoard, and for the local player
 * also to Global.Instance.PlayerInfo. InitCannon must run before any other member, because most
 * properties read _roleConfig and _board. Fire aims the gun and builds a local bullet with a
 * counting-down ID. It parks that bullet in _prepareBulletBuffer and sends the angle through
 * GameControler. Server_SendBullet later spawns the parked bullet from server data, or re-keys one
 * that CheckPrepareBullet already spawned after a timeout. In PVP the balances go through Score
 * and BulletCount, otherwise through Gold; short-lived effects come from FXFactory and are removed
 * by LeanTween delayed calls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class Cannon : MonoBehaviour
{
    /// <summary>
    /// Rotation in degrees for seats whose layout is Up. It flips the cannon, the rotary table and
    /// the guide arrow, and Fire also uses it as the upper clamp bound for aiming.
    /// </summary>
    const float UPCannonRotation = 180;
    const float FrozenTextStayTime = 3.0f;
    /// <summary>
    /// Seconds used twice: as the lifetime of the surround animation and as the length of crazy
    /// mode in IsCrazy.
    /// </summary>
    const float SurrendAnimaStyTime = 10.0f;

    /// <summary>
    /// Indexed by cannon type. Index 10 is also used as the look for type 0 once the max multiplier
    /// reaches 30, so the list needs at least 11 entries.
    /// </summary>
    public List<Sprite> CannonSprtes;
    /// <summary>
    /// Indexed by cannon type, in parallel with CannonSprtes.
    /// </summary>
    public List<Sprite> PlatformSprtes;
    public Transform Gun;
    public Image GunRender;
    public Image Platform;
    public Transform FirePosition;
    public Transform TextPositiom;
    public GameObject RotaryTablePrefab;

    public  Button IncreaseButton;
    public  Button DecreaseButton;
    public Text LevelText;
    public GameObject ToolBar;
    public BankSafeButton BankWaiting;

    public static ulong BulletIDFactory;
    /// <summary>
    /// Time.time of the last bullet sent to the server. Fire only sends again once more than
    /// BulletInterval has passed since this value.
    /// </summary>
    private float _preTime;

    //Stretchout line part
    private Transform _Bankruptcy;
    private Transform _userDetail;
    private Transform _Note;
    private Transform _frozenText;
    private Transform _SurroundAnimation;


    /// <summary>
    /// Setting true first cancels every LeanTween action on this gameObject. It then schedules a
    /// switch back to false after SurrendAnimaStyTime seconds, so setting true again restarts the
    /// full period. Bullets created while this is true get CrazyBulletType.
    /// </summary>
    public bool IsCrazy
    {
        get { return _isCrazy; }
        set
        {
            _isCrazy = value;
            if (value)
            {
                LeanTween.cancel(gameObject);
                LeanTween.delayedCall(gameObject, SurrendAnimaStyTime, () =>
                {
                    // recover normal mode
                    IsCrazy = false;
                });
            }
        }
    }
    private bool _isCrazy;

    public Transform RotaryTablePosition;
    private GameObject _rotaryTable;

    /// <summary>
    /// True while the CheckRichEnough countdown runs. Fire returns early during that time, so only
    /// one countdown coroutine can be active.
    /// </summary>
    bool _isCheckingRichEnough;

    Transform _guidArrow;

    GameObject _rewardAnimation;
    Transform _messageText;

    public GameObject GuessingFlag;
    /// <summary>
    /// The active sudden-reward buff for this seat. UpdateCannonBufferInfo sets it, and its timer
    /// clears it. CreateLocalBulletConfig turns it into the bullet's hitRewardType.
    /// </summary>
    S_SuddenRewardInfo _energyBuffInfo;
    public ParticleSystem GoldBuffFlag = null;
    public ParticleSystem DiamondBuffFlag = null;

    /// <summary>
    /// Also pushed to GameControler. While true, Update calls Fire every frame, and Fire's own
    /// checks and BulletInterval throttle limit what is actually sent.
    /// </summary>
    public bool IsAutoFire
    {
        get { return _isAutoFire; }
        set
        {
            _isAutoFire = value;
            GameControler.Instance.IsAutoFire = value;
        }
    }
    private bool _isAutoFire = false;

    /// <summary>
    /// Looked up again on every access from the seat calibration by ChairID, so it needs
    /// _roleConfig to be set.
    /// </summary>
    CannonLayoutEnum Layout
    {
        get { return SelfSeatCalibration.Instance.GetCannonLayoutByID(ChairID); }
    }

    bool _isMe;
    public string NickName
    {
        // Returns an empty string until InitCannon has supplied a role.
        get { return _roleConfig == null? string.Empty : _roleConfig.nickName; }
    }
    public bool IsMe
    {
        get { return _isMe; }
    }

    public S_Role RoleConfig
    {
        get { return _roleConfig; }
    }

    InfoBoard _board;
    S_Role _roleConfig;
    /// <summary>
    /// Reads _roleConfig directly, so it fails before InitCannon.
    /// </summary>
    public int ChairID
    {
        get
        {
            return _roleConfig.chairId;
        }
    }

    /// <summary>
    /// In non-PVP any seat may set this; in PVP only the local seat may. Any other call only logs
    /// an error and changes nothing.
    /// </summary>
    public long Diamond
    {
        get { return _roleConfig.jewel; }
        set 
        {
            if (!GameControler.Instance.IsPVP || (GameControler.Instance.IsPVP && _isMe))
            {
                _board.DiamondNumber = value;
                // This must run before _roleConfig.jewel is overwritten, because Diamond still
                // returns the old value here. Example: 50→80 gives true and opens the unlock
                // drawer; 80→50 or 80→80 only refreshes the drawer info.
                bool autoDrawerShow = Diamond < value;
                _roleConfig.jewel = value;
                if (_isMe)
                {
                    if (autoDrawerShow)
                    {
                        GameControler.Instance.OpenUnlockCannonDrawer();
                    }
                    else
                    {
                        GameControler.Instance.UpdateDrawerInfo();
                    }
                }
                if (IsMe)
                {
                    Global.Instance.PlayerInfo.jewel = value;
                }
            }
            else
            {
                Debug.LogError(string.Format("Cannot user diamond property, ispvp:{0}, isMe:{1}", GameControler.Instance.IsPVP, _isMe));
            }
            
        }
    }

    /// <summary>
    /// Non-PVP only. The board receives the value with negatives raised to 0, and the role's gold
    /// is then copied back from the board's GoldNumber. Example: -5 sets the board to 0, the role
    /// gold to 0, and starts bankruptcy.
    /// </summary>
    public long Gold
    {
        get { return _roleConfig.gold; }
        set 
        {
            if (!GameControler.Instance.IsPVP)
            {
                _board.GoldNumber = (value < 0) ? 0 : value;
                _roleConfig.gold = _board.GoldNumber;
                if (IsMe)
                {
                    Global.Instance.PlayerInfo.money = _roleConfig.gold;
                }
                // At zero or below, the bankruptcy effect is spawned once at the cannon's position
                // and TriggerBankrupcy runs. A later positive value despawns the effect and hides
                // BankWaiting.
                if (_roleConfig.gold <= 0)
                {
                    if (_Bankruptcy == null)
                    {
                        _Bankruptcy = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.Bankruptcy);
                        _Bankruptcy.transform.position = this.transform.position;
                        TriggerBankrupcy();
                    }
                }
                else 
                {
                    if (_Bankruptcy != null)
                    {
                        FXFactory.Instance.DeSpwan(_Bankruptcy);
                        _Bankruptcy = null;
                        BankWaiting.Hidden();
                    }
                }
            }
            else
            {
                Debug.LogError("Use gold property but current mode is pvp");
            }
        }
    }

    long _score;
    /// <summary>
    /// PVP only. The score is shown in the board's gold slot.
    /// </summary>
    public long Score
    {
        get { return _score; }
        set 
        {
            if (GameControler.Instance.IsPVP)
            {
                _score = value;
                _board.GoldNumber = _score;
            }
            else
            {
                Debug.LogError("Use Score property but current mode is not pvp");
            }
        }
    }

    long _bulletCount;
    /// <summary>
    /// PVP only. For the local seat the count goes to the PVP bullet panel, and auto-fire stops at
    /// zero. For other seats it is shown in the board's diamond slot.
    /// </summary>
    public long BulletCount
    {
        get { return _bulletCount; }
        set 
        {
            if (GameControler.Instance.IsPVP)
            {
                _bulletCount = value;
                if (IsMe)
                {
                    if (BulletCountInfoBoard != null)
                    {
                        BulletCountInfoBoard.BulletCount = _bulletCount.ToString();
                    }
                    if (_bulletCount == 0)
                    {
                        IsAutoFire = false;
                    }
                }
                else
                {
                    _board.DiamondNumber = _bulletCount;
                }
            }
            else
            {
                Debug.LogError("Use BulletCount property but current mode is not pvp");
            }
        }
    }

    PVPBulletCount _BulletCountInfoBoard;
    /// <summary>
    /// Resolved lazily. Client chair 0 takes LeftBulletCount and hides the right panel; any other
    /// chair takes RightBulletCount and hides the left. If either object is not found, nothing is
    /// cached and the search runs again on the next access.
    /// </summary>
    PVPBulletCount BulletCountInfoBoard
    {
        get
        {
            if (_BulletCountInfoBoard == null)
            {
                // GameObject.Find only returns active objects, so both panels must still be active
                // the first time this runs.
                GameObject left = GameObject.Find("LeftBulletCount");
                GameObject right = GameObject.Find("RightBulletCount");
                int clientChairID = SelfSeatCalibration.Instance.GetClientChairID(ChairID);
                if (left != null && right != null)
                {
                    if (clientChairID == 0)
                    {
                        right.SetActive(false);
                        _BulletCountInfoBoard = left.GetComponent<PVPBulletCount>();
                    }
                    else
                    {
                        left.SetActive(false);
                        _BulletCountInfoBoard = right.GetComponent<PVPBulletCount>();
                    }
                }
            }
            return _BulletCountInfoBoard;
        }
    }

    /// <summary>
    /// Updates the role, the board and, for the local seat, PlayerInfo.vip_level.
    /// </summary>
    public int VIP
    {
        get { return _roleConfig.vip; }
        set 
        {
            _roleConfig.vip = value;
            _board.VIP = value;
            if (IsMe)
            {
                Global.Instance.PlayerInfo.vip_level = value;
            }
        }
    }
    public int Level
    {
        get { return _roleConfig.level; }
        set
        {
            _roleConfig.level = value;
        }
    }
    /// <summary>
    /// The setter always picks the sprites again. Type 0 with a max-level multiplier of 30 or more
    /// uses cannon sprite 10 and platform 0. Example: type 0 with a max multiplier of 50 gives
    /// sprite 10; type 3 gives sprite 3 and platform 3.
    /// </summary>
    public int CannonType
    {
        get { return _roleConfig.cannonType; }
        set
        {
            _roleConfig.cannonType = value;
            if (value == 0 && ConfigManager.GetCannonMulti(MaxEnergyCannon) >= 30)
            {
                GunRender.sprite = CannonSprtes[10];
                Platform.sprite = PlatformSprtes[0];
            }
            else
            {
                GunRender.sprite = CannonSprtes[value];
                Platform.sprite = PlatformSprtes[value];
            }
        }
    }
    /// <summary>
    /// For the local seat the setter does more work. It hides the unlock drawer once the max
    /// multiplier reaches 10000 and shows it below that. It then asks GameControler whether to kick
    /// the player from a low room, and publishes the new energy to PlayerInfo.
    /// </summary>
    public int MaxEnergyCannon
    {
        get { return _roleConfig.energyCannon; }
        set
        {
            _roleConfig.energyCannon = value;
            if (_isMe)
            {
                if (ConfigManager.GetCannonMulti(value) >= 10000)
                {
                    UnLockCannonDrawer.Instance.Hidden();
                }
                else
                {
                    UnLockCannonDrawer.Instance.Show();
                }
                GameControler.Instance.CheckKickFromLowRoom(this);
                Global.Instance.PlayerInfo.energy = _roleConfig.energyCannon;
                Global.Instance.OnPlayerInfoChanged();
            }
        }
    }

    /// <summary>
    /// -1 means no current level has been chosen yet; the getter then falls back to MaxEnergyCannon
    /// and caches it.
    /// </summary>
    private int _energyCannon = -1;

    /// <summary>
    /// The setter writes the level's multiplier into LevelText. Once the max multiplier is 30 or
    /// more, it reassigns CannonType so the sprite rule in that setter runs again.
    /// </summary>
    public int CurrentEnergyCannon
    {
        get 
        {
            if (_energyCannon < 0)
            {
                _energyCannon = MaxEnergyCannon;
            }
            return _energyCannon; 
        }
        set
        {
            _energyCannon = value;
            LevelText.text = ConfigManager.GetCannonMulti(value).ToString();
            //if the cannon multi >= 30, need to change cannon type
            if (ConfigManager.GetCannonMulti(MaxEnergyCannon) >= 30)
            {
                CannonType = CannonType;
            }
        }
    }

    /// <summary>
    /// Static, so all cannons share one counter. Each read returns the current value and then
    /// decrements it, so local bullet IDs come out as ulong.MaxValue, ulong.MaxValue-1, and so on.
    /// </summary>
    static ulong _localBulletID = ulong.MaxValue;
    static ulong LocalBulletID
    {
        get 
        {
            ulong id = _localBulletID;
            _localBulletID--;
            return id; 
        }
    }

    /// <summary>
    /// Plays the gun's Switch trigger, spawns the switch effect at the cannon and plays the
    /// equipment sound.
    /// </summary>
    public void DisplaySwitchAnimation()
    {
        this.GunRender.GetComponent<Animator>().SetTrigger("Switch");
        Transform animationFx = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.FX_Switch);
        animationFx.position = transform.position;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Equipment);
    }

    /// <summary>
    /// Must be the first call on a cannon. It decides _isMe by comparing the role's uid with the
    /// global UID, then sends the balances through their property setters so the board and
    /// PlayerInfo are filled. In PVP the local seat also shows diamonds in place of the bullet
    /// slot.
    /// </summary>
    public void InitCannon(S_Role role, InfoBoard board)
    {
        _roleConfig = role;
        _board = board;
        _board.gameObject.SetActive(true);
        _board.AvatarID = role.avatar;
        _board.VIP = role.vip;
        _isMe = role.uid == Global.Instance.UID;
        ToolBar.SetActive(_isMe);
        if (GameControler.Instance.IsPVP)
        {
            if (_isMe)
            {
                _board.ReplaceBulletWithDiamond();
                this.Score = _roleConfig.score;
                BulletCount = _roleConfig.bulletCount;
                Diamond = _roleConfig.jewel;
            }
            else
            {
                this.Score = _roleConfig.score;
                BulletCount = _roleConfig.bulletCount;
            }
        }
        else 
        {
            Gold = _roleConfig.gold;
            Diamond = _roleConfig.jewel;
        }
        LayoutCannon();
        if (!GameControler.Instance.IsPVP)
        {
            IncreaseButton.gameObject.SetActive(_isMe);
            DecreaseButton.gameObject.SetActive(_isMe);
        }
        else
        {
            IncreaseButton.gameObject.SetActive(false);
            DecreaseButton.gameObject.SetActive(false);
        }
        // These self-assignments exist to run the setters: they set the sprites, the unlock drawer
        // state and the level text from the role data.
        this.CannonType = this.CannonType;
        this.MaxEnergyCannon = this.MaxEnergyCannon;
        this.CurrentEnergyCannon = CurrentEnergyCannon;
        ShowGuaidArrow();
    }
    /// <summary>
    /// Preview-only setup that needs no role. It hides the level buttons and shows the given
    /// multiplier with the player's saved cannon sprites.
    /// </summary>
    public void InitDisplayModel(int multi)
    {
        IncreaseButton.gameObject.SetActive(false);
        DecreaseButton.gameObject.SetActive(false);
        LevelText.text = multi.ToString();

        GunRender.sprite = CannonSprtes[Global.Instance.PlayerInfo.cannon];
        Platform.sprite = PlatformSprtes[Global.Instance.PlayerInfo.cannon];
    }

    /// <summary>
    /// Acts only for the local seat at exactly zero gold: it stops auto-fire and lets GameControler
    /// check the money.
    /// </summary>
    void TriggerBankrupcy()
    {
        if (Gold == 0 && _isMe)
        {
            IsAutoFire = false;
            GameControler.Instance.CheckMoney();
        }
    }

    /// <summary>
    /// Hides the board, returns pooled effects to FXFactory, destroys the rotary table, and hides
    /// the guide arrow and the note.
    /// </summary>
    void OnDestroy()
    {
        if (this._board != null)
        {
            this._board.gameObject.SetActive(false);
        }
        if (_userDetail != null)
        {
            FXFactory.Instance.DeSpwan(_userDetail);
        }
        if (_Bankruptcy != null)
        {
            FXFactory.Instance.DeSpwan(_Bankruptcy);
            _Bankruptcy = null;
        }
        if (_frozenText != null)
        {
            FXFactory.Instance.DeSpwan(_frozenText);
            _frozenText = null;
        }
        if (_SurroundAnimation != null)
        {
            FXFactory.Instance.DeSpwan(_SurroundAnimation);
            _SurroundAnimation = null;
        }
        if (_rotaryTable != null)
        {
            GameObject.Destroy(_rotaryTable);
            _rotaryTable = null;
        }
        HiddenGuaidArrow();
        HiddenNote();
    }

    /// <summary>
    /// Up seats turn the whole cannon by 180 degrees and start both buff particle systems at PI
    /// radians; Down seats use 0.
    /// </summary>
    void LayoutCannon()
    {
        if (Layout == CannonLayoutEnum.Up)
        {
            Utility.SetRotation(this.transform, UPCannonRotation);
            this.GoldBuffFlag.startRotation = Mathf.PI;
            this.DiamondBuffFlag.startRotation = Mathf.PI;
        }
        else 
        {
            this.GoldBuffFlag.startRotation = 0.0f;
            this.DiamondBuffFlag.startRotation = 0.0f;
        }
    }

    /// <summary>
    /// Destroys any earlier table and spawns a new one at RotaryTablePosition, turned 180 degrees
    /// for Up seats.
    /// </summary>
    public void ShowRotaryTable(int gold, string name)
    {
        if (_rotaryTable != null)
        {
            GameObject.Destroy(_rotaryTable);
        }
        _rotaryTable = Instantiate(RotaryTablePrefab, RotaryTablePosition.position, Quaternion.identity) as GameObject;
        if (Layout == CannonLayoutEnum.Up)
        {
            Utility.SetRotation(_rotaryTable.transform, UPCannonRotation);
        }
        _rotaryTable.GetComponent<RotaryTable>().Show(gold, name);
    }

    /// <summary>
    /// Order each frame: auto-fire, then collapse the tool bar and detail when the EventListener
    /// object is selected, then spawn any parked bullets that have timed out.
    /// </summary>
    void Update()
    {
        if (IsAutoFire)
        {
            Fire();
        }
        GameObject selectObject = EventSystem.current.currentSelectedGameObject;
        if (selectObject != null && selectObject.transform.name == "EventListener")
        {
            HiddenStretchoutParts();
        }
        CheckPrepareBullet();
    }

    /// <summary>
    /// Each guard returns in turn. A showing lock guide eats the shot and unlocks instead; zero
    /// gold outside PVP or a running countdown blocks; gold below the current multiplier starts the
    /// countdown. Poor network quality only plays the fire animation.
    /// </summary>
    public void Fire()
    {
        if (IsLockingGuaid)
        {
            GameControler.Instance.UnLockCannonMulti();
            IsLockingGuaid = false;
            return;
        }
        if (_isMe)
        {
            HiddenGuaidArrow();
        }
        if (Gold == 0 && !GameControler.Instance.IsPVP)
        {
            return;
        }
        if (_isCheckingRichEnough)
        {
            return;
        }
        if (!GameControler.Instance.IsPVP && Gold < ConfigManager.GetCannonMulti(CurrentEnergyCannon))
        {
            StartCoroutine(CheckRichEnough());
            return;
        }
        if (!GameControler.Instance.IsHeighNetWorkQuality)
        {
            GunRender.GetComponent<Animator>().SetTrigger("Fire");
            return;
        }
        
        // rotate the cannon to the click point or target fish
        Vector3 clickPoint = Vector3.zero;
        // A locked target fish takes priority over the pointer position as the aim point.
        if (GameControler.Instance.TargetFish == null)
        {
            clickPoint = Camera.main.ScreenToWorldPoint(EventListener.Instance.CurrentInputPos);
        }
        else
        {
            clickPoint = GameControler.Instance.TargetFish.transform.position;
        }
        Vector3 relatePos = clickPoint - Gun.transform.position;
        relatePos = relatePos.normalized;
        // Vector3.Angle is unsigned (0 to 180), so a target to the right gets a negative angle.
        // Example: a point straight to the right gives (1,0), 90 degrees, and then -90.
        float angle = Vector3.Angle(Vector3.up, relatePos);
        angle = (relatePos.x > 0)? -angle : angle;
        // Down seats can only aim within ±90 degrees. Up seats are clamped to 90..180 or
        // -180..-90. Example: an Up seat with a raw angle of 30 is clamped to 90.
        if (Layout == CannonLayoutEnum.Down)
        {
            angle = Mathf.Clamp(angle, -90, 90);
        }
        else
        {
            angle = angle > 0 ? Mathf.Clamp(angle, 90, UPCannonRotation) : Mathf.Clamp(angle, -180, -90);
        }
        Utility.SetRotation(Gun.transform, angle);

        // Outside PVP, once the cache holds CacheMaxBulletCount or more of the player's own
        // bullets, the gun still turns and animates but sends nothing.
        if (BulletFactory.Instance.SelfBulletCount >= ConfigManager.GameConfig.CacheMaxBulletCount
            && !GameControler.Instance.IsPVP)
        {
            GunRender.GetComponent<Animator>().SetTrigger("Fire");
            return;
        }
        // if the frequency greater than the specify, send fire command to server
        if (Time.time - _preTime > ConfigManager.GameConfig.BulletInterval)
        {
            _preTime = Time.time;
            PrepareSendBullet(angle, clickPoint);
        }
    }

    /// <summary>
    /// Plays the fire trigger and spawns the muzzle effect on the "Net" sorting layer with the
    /// configured order.
    /// </summary>
    void DisplayFireAnimation()
    {
        GunRender.GetComponent<Animator>().SetTrigger("Fire");
        GameObject fireAnimation = Instantiate(ResourcesManager.CannonFirePrefab, FirePosition.transform.position, Quaternion.identity) as GameObject;
        fireAnimation.GetComponent<Renderer>().sortingLayerName = "Net";
        fireAnimation.GetComponent<Renderer>().sortingOrder = ConfigManager.GameConfig.CannonFireSortOrder;
    }

    /// <summary>
    /// Maps a local bullet ID to a bullet that has been sent to the server but not yet shown. An
    /// entry is removed when the server confirms it or when CheckPrepareBullet times it out.
    /// </summary>
    Dictionary<ulong, S_Bullet> _prepareBulletBuffer = new Dictionary<ulong, S_Bullet>();
    /// <summary>
    /// A bullet has expired when Now is greater than createTime plus BulletPrepareMaxTime. Expired
    /// keys are collected first and removed in a second loop, because removing entries from a
    /// Dictionary while enumerating it throws.
    /// </summary>
    void CheckPrepareBullet()
    {
        List<ulong> preLoadKeys = new List<ulong>();
        foreach (var each in _prepareBulletBuffer)
        {
            if (TimeStampManager.Now > each.Value.createTime + ConfigManager.GameConfig.BulletPrepareMaxTime)
            {
                preLoadKeys.Add(each.Key);
            }
        }
        foreach (var each in preLoadKeys)
        {
            // The expired bullet is spawned locally through Client_SendBullet. Its later server
            // reply then takes the re-key branch in Server_SendBullet.
            Client_SendBullet(_prepareBulletBuffer[each]);
            _prepareBulletBuffer.Remove(each);
        }
    }

    /// <summary>
    /// The bullet stored locally keeps the client-side angle. Only the copy sent to the server is
    /// converted, first to the seat frame and then to the server frame. A target ID of 0 means no
    /// fish is locked.
    /// </summary>
    void PrepareSendBullet(float angle, Vector3 targetPos) 
    {
        int targetID = GameControler.Instance.TargetFish == null ? 0 : GameControler.Instance.TargetFish.ActionConfig.ID;
        S_Bullet bulletConfig = CreateLocalBulletConfig(FirePosition.position, angle, targetID);
        _prepareBulletBuffer[bulletConfig.bulletId] = bulletConfig;
        angle = SelfSeatCalibration.Instance.CalibrateAngle(ChairID, angle);
        angle = ScreenCalibration.CalibratAngleClent2Server(angle, ChairID);
        GameControler.Instance.Fire(angle, bulletConfig.bulletId, targetID);
    }

    /// <summary>
    /// Shows the fire effect and spawns the bullet from its local config, with the flag set to
    /// true.
    /// </summary>
    void Client_SendBullet(S_Bullet bulletConfig)
    {
        DisplayFireAnimation();
        BulletActionConfig config = new BulletActionConfig(bulletConfig, true);
        BulletFactory.Instance.Spwan(config);
    }
    
    //  send success,display the bullet and cost the gold
    public void Server_SendBullet(S_Bullet bulletConfig, long money)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Fire);
        //if is others' bullet or self's the bullet created before,should received from server
        if (!_isMe || _prepareBulletBuffer.ContainsKey(bulletConfig.bulletId))
        {
            // re calibration the rotation for server data
            float angle = ScreenCalibration.CalibratAngleServer2Client(bulletConfig.rotation, bulletConfig.chairId);
            // The server angle is converted back to this client's seat frame, and the gun turns to
            // match.
            angle = SelfSeatCalibration.Instance.CalibrateAngle(ChairID, angle);
            bulletConfig.rotation = angle;
            DisplayFireAnimation();
            Utility.SetRotation(Gun.transform, bulletConfig.rotation);
            //  reset the create time and position to re-synchronized
            bulletConfig.createTime = TimeStampManager.Now;
            bulletConfig.position = new Point(FirePosition.position.x, FirePosition.position.y);
            BulletActionConfig config = new BulletActionConfig(bulletConfig, false);
            BulletFactory.Instance.Spwan(config);
            if (_prepareBulletBuffer.ContainsKey(bulletConfig.bulletId))
            {
                _prepareBulletBuffer.Remove(bulletConfig.bulletId);
            }
        }
        else
        {
            //    reset the bullet id
            ulong bulletID = bulletConfig.bulletId;
            Bullet bullet = BulletFactory.Instance.GetBullet(bulletID);
            if (bullet != null)
            {
                BulletFactory.Instance.ResetID(bulletID, bulletConfig.Id);
            }
        }
        // The returned money becomes the new BulletCount in PVP and the new Gold otherwise, so
        // Gold's bankruptcy rules apply.
        if (GameControler.Instance.IsPVP)
        {
            BulletCount = money;
        }
        else 
        {
            Gold = money;
        }
    }

    /// <summary>
    /// Only not-enough-money has an effect: the bullet's ID is reset to 0 and Gold is set to 0,
    /// which starts bankruptcy through the Gold setter. Out-of-range angles and every other code
    /// are ignored.
    /// </summary>
    public void Server_SendBulletError(S_SendBulletResult result)
    {
        if (result.error)
        {
            switch (result.code)
            {
                case (int)ServerErrorCode.FA_NOT_ENOUGH_MONEY:  //   not enough money
                    {
                        BulletFactory.Instance.ResetID(result.bulletId, 0);
                        Gold = 0;
                        break;
                    }
                case (int)ServerErrorCode.FA_OUT_RANGE_ANGLE:
                    {
                        break;
                    }
                default:
                    break;

            }
        }
    }

    // if the room contain the bullet fly when user enter,create the bullet action
    public void Server_InitBullet(S_Bullet bulletConfig)
    {
        // Spawned with the server data as received, without the angle conversion that
        // Server_SendBullet applies.
        BulletActionConfig config = new BulletActionConfig(bulletConfig, false);
        BulletFactory.Instance.Spwan(config);
    }

    /// <summary>
    /// A showing lock guide eats the click. After that, the local seat toggles its tool bar,
    /// another seat opens that player's info dialog, and auto-fire stops in both cases.
    /// </summary>
    public void OnClickCannon()
    {
        if (IsLockingGuaid)
        {
            GameControler.Instance.UnLockCannonMulti();
            IsLockingGuaid = false;
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if(_isMe)
        {
            ToolBar.SetActive(!ToolBar.activeSelf);
        }
        else
        {
            Transform userInfo = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UserInfo);
            userInfo.GetComponent<UserInfo>().SetData(_roleConfig.uid, ChairID, true);
        }
        IsAutoFire = false;
    }

    /// <summary>
    /// Opens the same user info dialog as clicking another player's cannon, but for any seat.
    /// </summary>
    public void ShowDetailInfo()
    {
        Transform userInfo = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UserInfo);
        userInfo.GetComponent<UserInfo>().SetData(_roleConfig.uid, ChairID, true);
    }

    /// <summary>
    /// At the max level with a multiplier below 1000, the first click shows the lock guide instead
    /// of raising the level. A second click hides it, and only a click with no guide showing raises
    /// the level.
    /// </summary>
    public void OnClickIncreaseButton()
    {
        if (CurrentEnergyCannon == MaxEnergyCannon && !IsLockingGuaid && ConfigManager.GetCannonMulti(CurrentEnergyCannon) < 1000)
        {
            IsLockingGuaid = true;
            return;
        }
        if (IsLockingGuaid)
        {
            IsLockingGuaid = false;
            return;
        }
        GameControler.Instance.IncreaseCannonLevel();
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
    }

    /// <summary>
    /// A showing lock guide eats the click; otherwise the cannon level is lowered.
    /// </summary>
    public void OnClickDecreaseButton()
    {
        if (IsLockingGuaid)
        {
            IsLockingGuaid = false;
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        GameControler.Instance.DecreaseCannonLevel();
    }

    /// <summary>
    /// Auto-fire needs PlayerInfo.isAutoFire; without it the NobleGift dialog opens instead.
    /// Outside PVP, zero gold runs the bankruptcy check in place of toggling.
    /// </summary>
    public void OnClickAutoFire()
    {
        if (Global.Instance.PlayerInfo == null || !Global.Instance.PlayerInfo.isAutoFire)
        {
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.NobleGift);
            return;
        }
        if (Gold == 0 && !GameControler.Instance.IsPVP)
        {
            TriggerBankrupcy();
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        IsAutoFire = !IsAutoFire;
        ToolBar.SetActive(false);
    }
    public void OnClickChangeButton()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        GameControler.Instance.ShowEquipment();
        ToolBar.SetActive(false);
    }

    public void OnClickChatButton()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (_isMe)
        {
            GameControler.Instance.ShowChatDialog();
        }
        ToolBar.SetActive(false);
    }

    /// <summary>
    /// Closes the tool bar and returns the detail effect. Update calls this when the EventListener
    /// object is selected.
    /// </summary>
    void HiddenStretchoutParts()
    {
        if (ToolBar.activeSelf)
        {
            ToolBar.SetActive(false);
        }
        if (_userDetail != null)
        {
            FXFactory.Instance.DeSpwan(_userDetail);
            _userDetail = null;
        }
    }

    /// <summary>
    /// The pending timer is cancelled before the old text is despawned, so its callback cannot
    /// later null out the newer text. The new text disappears after FrozenTextStayTime seconds.
    /// </summary>
    public void ShowFrozenText()
    {
        
        if (_frozenText != null)
        {
            LeanTween.cancel(_frozenText.gameObject);
            FXFactory.Instance.DeSpwan(_frozenText);
            _frozenText = null;
        }
        _frozenText = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.FrozenText);
        _frozenText.position = TextPositiom.position;
        LeanTween.delayedCall(_frozenText.gameObject, FrozenTextStayTime, () =>
        {
            FXFactory.Instance.DeSpwan(_frozenText);
            _frozenText = null;
        });
    }

    /// <summary>
    /// Same replace-and-expire pattern as ShowFrozenText, lasting SurrendAnimaStyTime seconds. The
    /// callback checks for null in case OnDestroy has already returned the effect.
    /// </summary>
    public void ShowSurroundAnimation()
    {

        if (_SurroundAnimation != null)
        {
            LeanTween.cancel(_SurroundAnimation.gameObject);
            FXFactory.Instance.DeSpwan(_SurroundAnimation);
            _SurroundAnimation = null;
        }
        _SurroundAnimation = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.SurroundAnimation);
        _SurroundAnimation.transform.position = this.transform.position;
        LeanTween.delayedCall(_SurroundAnimation.gameObject, SurrendAnimaStyTime, () =>
        {
            if (_SurroundAnimation != null)
            {
                FXFactory.Instance.DeSpwan(_SurroundAnimation);
                _SurroundAnimation = null;
            }
        });
    }

    /// <summary>
    /// Id stays 0 until the server supplies one; bulletId comes from the shared counting-down
    /// counter. hitRewardType is set only while a buff is active: rewardType 0 gives 1 and
    /// rewardType 1 gives 2.
    /// </summary>
    S_Bullet CreateLocalBulletConfig(Vector3 position, float rotation, int targetID)
    {
        S_Bullet bullet = new S_Bullet();
        bullet.Id = 0;
        bullet.bulletId = LocalBulletID;
        bullet.chairId = ChairID;
        bullet.cannonType = CannonType;
        bullet.energyCannon = CurrentEnergyCannon;
        bullet.position = new Point(position.x, position.y);
        bullet.rotation = rotation;
        bullet.targetId = targetID;
        bullet.type = (IsCrazy) ? ConfigManager.GameConfig.CrazyBulletType : 0;
        bullet.createTime = TimeStampManager.Now;
        if (_energyBuffInfo != null)
        {
            if (_energyBuffInfo.rewardType == 0)
            {
                bullet.hitRewardType = 1;
            }
            else if (_energyBuffInfo.rewardType == 1)
            {
                bullet.hitRewardType = 2;
            }
        }
        return bullet;
    }

    /// <summary>
    /// Replaces any current note with a new one at TextPositiom, which is removed after 2 seconds.
    /// </summary>
    public void ShowNote(string word)
    {
        HiddenNote();
        _Note = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.MessageText);
        _Note.transform.position = TextPositiom.position;
        _Note.GetComponent<MessageText>().Show(word);
        LeanTween.delayedCall(_Note.gameObject, 2.0f, () =>
            {
                if (_Note != null)
                {
                    FXFactory.Instance.DeSpwan(_Note);
                    _Note = null;
                }
            });
    }
    /// <summary>
    /// Cancels the note's pending timer before despawning it, so the stale callback cannot fire.
    /// </summary>
    public void HiddenNote()
    {
        if (_Note != null)
        {
            LeanTween.cancel(_Note.gameObject);
            FXFactory.Instance.DeSpwan(_Note);
            _Note = null;
        }
    }

    /// <summary>
    /// Coroutine that runs only for the local seat and checks the gold again on entry. It counts
    /// down 3, 2, 1 at one second each. It then picks the highest level at or below the current one
    /// whose multiplier the gold covers. If none qualifies, the current level is kept.
    /// </summary>
    IEnumerator CheckRichEnough()
    {
        if (!_isMe)
        {
            yield break;
        }

        if (Gold >= ConfigManager.GetCannonMulti(CurrentEnergyCannon))
        {
            yield break;
        }
        _isCheckingRichEnough = true;
        Transform messageText = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.MessageText);
        messageText.position = this.transform.position;
        int times = 3;
        while (times >= 1)
        {
            messageText.GetComponent<MessageText>().Show(string.Format(Word.ChangeMultiOnGoldNotEnough, times));
            yield return new WaitForSeconds(1.0f);
            times -= 1;
        }
        FXFactory.Instance.DeSpwan(messageText);
        int energy = CurrentEnergyCannon;
        // Example: if multiplier(4)=50, multiplier(3)=20 and gold is 25, level 4 fails, level 3
        // passes, and energy becomes 3.
        for (int i = CurrentEnergyCannon; i >= 0; i--)
        {
            if (Gold >= ConfigManager.GetCannonMulti(i))
            {
                energy = i;
                break;
            }
        }

        GameControler.Instance.ChangeChairCannon(CannonType, energy);
        _isCheckingRichEnough = false;
    }

    public void BankruptcyReward(long reward)
    {
        DisplayGoldRewardAnimation(string.Format(Word.BankruptcyReward, reward));
    }

    /// <summary>
    /// The message shows the multiplier of the _energyCannon field together with the reward amount.
    /// </summary>
    public void UnLockEnergyReward(long reward)
    {
        DisplayGoldRewardAnimation(string.Format(Word.UnLockReward, ConfigManager.GetCannonMulti(_energyCannon), reward));
    }

    /// <summary>
    /// Replaces any running reward display. The reward prefab is placed at the cannon's x and y 0,
    /// and both it and the message are removed after 3 seconds by a timer attached to the prefab.
    /// Cancelling that timer before Destroy stops the stale callback.
    /// </summary>
    void DisplayGoldRewardAnimation(string rewardText)
    {
        if (_rewardAnimation != null)
        {
            LeanTween.cancel(_rewardAnimation.gameObject);
            Destroy(_rewardAnimation);
        }

        if (_messageText != null)
        {
            FXFactory.Instance.DeSpwan(_messageText);
            _messageText = null;
        }
        _messageText = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.MessageText);
        _messageText.transform.position = this.transform.position;
        _rewardAnimation = Instantiate(ResourcesManager.RewardPrefab, new Vector2(this.transform.position.x, 0.0f), Quaternion.identity) as GameObject;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Glod);

        if (_messageText != null)
        {
            _messageText.GetComponent<MessageText>().Show(rewardText);
        }

        LeanTween.delayedCall(_rewardAnimation.gameObject, 3.0f, () =>
            {
                FXFactory.Instance.DeSpwan(_messageText);
                _messageText = null;
                Destroy(_rewardAnimation);
                _rewardAnimation = null;
            });
    }

    /// <summary>
    /// Shown only while the global context is a GameContext and only for the local seat. It sits
    /// 130 units above TextPositiom and is turned 180 degrees for Up seats.
    /// </summary>
    void ShowGuaidArrow()
    {
        GameContext context = Global.Instance.Context as GameContext;
        if (context == null)
        {
            return;
        }
        if (_isMe)
        {
            _guidArrow = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.GuaidArrow);
            _guidArrow.position = TextPositiom.position + new Vector3(0, 130, 0);
            if (Layout == CannonLayoutEnum.Up)
            {
                Utility.SetRotation(_guidArrow, UPCannonRotation);
            }
        }
    }

    void HiddenGuaidArrow()
    {
        // Despawns the arrow only while it is active; an inactive arrow keeps its reference.
        if (_guidArrow != null && _guidArrow.gameObject.activeSelf)
        {
            FXFactory.Instance.DeSpwan(_guidArrow);
            _guidArrow = null;
        }
    }

    bool _isLockingGuaid;
    /// <summary>
    /// Ignored for other seats and acts only when the value changes. Showing the guide spawns
    /// LockGuaid at the cannon's center and shows the multiplier of MaxEnergyCannon+1. Hiding it
    /// restores the max level's multiplier, not the current one.
    /// </summary>
    public bool IsLockingGuaid
    {
        get { return _isLockingGuaid; }
        set 
        {
            if (!_isMe)
            {
                return;
            }
            if (_isLockingGuaid != value)
            {
                _isLockingGuaid = value;
                if (_isLockingGuaid)
                {
                    _lockGuaid = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.LockGuaid);
                    _lockGuaid.transform.SetParent(this.transform, false);
                    _lockGuaid.transform.localPosition = Vector2.zero;
                    LevelText.text = ConfigManager.GetCannonMulti(MaxEnergyCannon + 1).ToString();
                }
                else 
                {
                    FXFactory.Instance.DeSpwan(_lockGuaid);
                    _lockGuaid = null;
                    LevelText.text = ConfigManager.GetCannonMulti(MaxEnergyCannon).ToString();
                }
            }
        }
    }
    Transform _lockGuaid;

    /// <summary>
    /// Placed under DialogParent, with its local position taken from RotaryTablePosition's world
    /// position.
    /// </summary>
    public void ShowChatMessage(string message)
    {
        Transform chatMessage = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.ChatContent);
        chatMessage.SetParent(GameControler.Instance.DialogParent, false);
        chatMessage.transform.localPosition = RotaryTablePosition.position;
        chatMessage.GetComponent<ChatContent>().Show(message);
    }

    /// <summary>
    /// Shown only for the local seat; the Gold setter hides it again once gold turns positive.
    /// </summary>
    public void ShowBankWaiting()
    {
        if (_isMe)
        {
            BankWaiting.Show();
        }
    }

    /// <summary>
    /// Scans from the max level down to the highest one the gold covers, and falls to level 0 if
    /// none does. This differs from CheckRichEnough, which starts from the current level and keeps
    /// it when nothing fits.
    /// </summary>
    public void ResetCannonEnergy()
    {
        // user current gold to change cannon             
        int energy = 0;
        for (int i = MaxEnergyCannon; i >= 0; i--)
        {
            if (Gold >= ConfigManager.GetCannonMulti(i))
            {
                energy = i;
                break;
            }
        }
        GameControler.Instance.ChangeChairCannon(CannonType, energy);
    }

    /// <summary>
    /// Ignores a null info, a missing role and buffs for other uids. Type 0 drives the gold flag
    /// and type 1 the diamond flag; other types are ignored. rewardTime is in milliseconds, so
    /// 15000 gives 15 seconds, and a repeat restarts the timer. Both types share _energyBuffInfo,
    /// so the newer buff replaces the older, and either timer ending clears it.
    /// </summary>
    public void UpdateCannonBufferInfo(S_SuddenRewardInfo info)
    {
        if (info == null || RoleConfig == null)
        {
            return;
        }
        if (info.uid != RoleConfig.uid)
        {
            return;
        }

        if (info.rewardType == 0)
        {
            _energyBuffInfo = info;
            GoldBuffFlag.gameObject.SetActive(true);
            LeanTween.cancel(GoldBuffFlag.gameObject);
            LeanTween.delayedCall(GoldBuffFlag.gameObject, info.rewardTime / 1000.0f, () =>
                {
                    GoldBuffFlag.gameObject.SetActive(false);
                    _energyBuffInfo = null;
                });
        }
        else if (info.rewardType == 1)
        {
            _energyBuffInfo = info;
            DiamondBuffFlag.gameObject.SetActive(true);
            LeanTween.cancel(DiamondBuffFlag.gameObject);
            LeanTween.delayedCall(DiamondBuffFlag.gameObject, info.rewardTime / 1000.0f, () =>
            {
                DiamondBuffFlag.gameObject.SetActive(false);
                _energyBuffInfo = null;
            });
        }
        
    }

}
