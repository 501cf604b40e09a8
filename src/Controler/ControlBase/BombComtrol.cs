/*
 * Runs the bomb skill for one prop button. A click checks VIP access, diamonds and stock, then
 * starts the cooldown coroutine. While that cooldown is running, a pointer press sends a release
 * request at the pressed point. The server's bomb notice then plays the aim, blast and multiplier
 * effects. _BombState moves from Default to PreWarm to Action and back to Default when the
 * cooldown ends, so only one release per cooldown is sent.
 */
using UnityEngine;
using Newtonsoft.Json;
using SimpleJson;
public class BombComtrol: SkillControlBase
{
    CannonsControl _cannonControl;
    public BombComtrol(CannonsControl cannonControl, PropButton propButton)
        : base(propButton)
    {
        _cannonControl = cannonControl;
    }

    ActionStateEnum _BombState;

    public ActionStateEnum BombState
    {
        get { return _BombState; }
    }
    /// <summary>
    /// Checks run in order: VIP access, then cost (only when there is no stock and too few
    /// diamonds), then a cooldown already running.
    /// </summary>
    public override void OnButtonClicked()
    {
        if (!_propButton.IsEnable)
        {
            MessageBox.ShowDialog(string.Format(Word.VIPLevelNotEnough, _propButton.VIPLevel), MessageBox.StyleEnum.OK, null);
            return;
        }

        // A stocked item can be used even with too few diamonds; only zero stock plus a shortfall
        // sends the player to the payment prompt.
        if ((_cannonControl.Me.Diamond < ConfigManager.ItemTemplateConfig[(int)UnityTempleteID.BombableItem].jewel) && _propButton.Count == 0)
        {
            GameControler.Instance.GetBrokenSafePay(false);
            return;
        }

        if (_propButton.IsInProgress)
        {
            return;
        }

        // The cooldown runs from now to now + BombCDTime, and IsInProgress stays true during that
        // time, which arms HandlePointerDown.
        GameControler.Instance.StartCoroutine(Display_CD_Progress(TimeStampManager.Now, TimeStampManager.Now + ConfigManager.GameConfig.BombCDTime));
        _cannonControl.Me.ShowNote(Word.BombNote);
    }

    /// <summary>
    /// Effects and diamond sync run only when the notice's chair matches a known cannon.
    /// </summary>
    public override void OnServerNotify(JsonObject json)
    {
        S_Bomb bomb = JsonConvert.DeserializeObject<S_Bomb>(json.ToString());
        Cannon cannon = _cannonControl.GetCannonByChairID(bomb.chairId);

        if (bomb != null && cannon != null)
        {
            DisplayBombAnimation(bomb);
            SynchronousDiamondInfo(cannon, bomb.jewel);
        }
    }

    /// <summary>
    /// The mouse point goes from screen to world, then into server coordinates, then through seat
    /// calibration. It returns true only when a release was sent.
    /// </summary>
    public override bool HandlePointerDown()
    {
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 serverPos = ScreenCalibration.CalibratPosClient2Server(mousePos);
        serverPos = SelfSeatCalibration.Instance.CalibratePosition2World(serverPos);
        // After the server notice sets PreWarm, later presses do nothing until OnCDCompleted
        // restores Default.
        if (_propButton.IsInProgress && _BombState == ActionStateEnum . Default)
        {
            GameControler.Instance.ReleaseSkill((int)SkillTypeEnum.Bomb, serverPos.x, serverPos.y, 0);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Timeline from the notice: the aim marker appears at 0 s, the bomb effect at 1 s, and shake,
    /// multiplier and explosion sound at 2 s. The bomb effect and multiplier are despawned at 7 s.
    /// The note is hidden for every player's bomb, but state changes only for this player's chair.
    /// </summary>
    public void DisplayBombAnimation(S_Bomb bomb)
    {
        Vector3 bombPos = new Vector2(bomb.position.x, bomb.position.y);
        bombPos = ScreenCalibration.CalibratPosServer2Client(bombPos);
        bombPos = SelfSeatCalibration.Instance.CalibratePosition2Local(bombPos);
        _cannonControl.Me.HiddenNote();
        SoundControler.Instance.PlaySound(SoundTypeEnum.Bomb);
        if (_cannonControl.IsChairBelongToMe(bomb.chairId))
        {
            _BombState = ActionStateEnum.PreWarm;
        }

        var aimAnimation = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.BombAim);
        aimAnimation.transform.position = bombPos;
        LeanTween.delayedCall(_propButton.gameObject, 1, delegate()
        {
            var animation = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.Bomb);
            animation.position = bombPos;

           // Declared outside both timers so the 6-second cleanup can see whether the 1-second
           // timer has already spawned the multiplier.
           Transform goldFingerMulti = null;
            LeanTween.delayedCall(_propButton.gameObject, 1, delegate()
            {
                CameraShake.shakeCamera();
                goldFingerMulti = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.GoldFingerMulti);
                goldFingerMulti.position = bombPos;
                goldFingerMulti.GetComponent<GoldFingerAnimation>().Show(bomb.multi);

                if (_cannonControl.IsChairBelongToMe(bomb.chairId))
                {
                    _BombState = ActionStateEnum.Action;
                }
            SoundControler.Instance.PlaySound(SoundTypeEnum.Explosion);
            });


            LeanTween.delayedCall(_propButton.gameObject, 6, delegate()
            {
                FXFactory.Instance.DeSpwan(animation);
                if (goldFingerMulti != null)
                {
                    FXFactory.Instance.DeSpwan(goldFingerMulti);
                }
            });
        });
    }

    /// <summary>
    /// Returning to Default lets the next cooldown's pointer press send a release again.
    /// </summary>
    public override void OnCDCompleted()
    {
        _BombState = ActionStateEnum.Default;
    }

}
