/*
 * Drives the gold finger prop, which the player arms with its button and then aims at a fish. A
 * click checks the count and VIP level, then starts the local cooldown bar. While that bar runs,
 * HandlePointerDown sends one release request for the tapped fish, and the server notice plays the
 * effect for whichever chair used it and syncs diamonds. _goldFingerState goes from Default to
 * PreWarm when the request is sent, to Action one second into the local chair's effect, and back
 * to Default when the cooldown ends. Because of this, only one fish can be targeted per arming.
 */
using UnityEngine;
using SimpleJson;
using Newtonsoft.Json;
using UniRx;

public class GoldFingerControl : SkillControlBase
{
    private ActionStateEnum _goldFingerState;
    private CannonsControl _cannonControl;
    public GoldFingerControl(CannonsControl cannonControl ,PropButton propButton, GameContext context)
        : base(propButton)
    {
        _cannonControl = cannonControl;
        //在低倍房隐藏金手指
        if (context != null && context.RoomType == ConfigManager.GameConfig.LowRoomType)
        {
            propButton.gameObject.SetActive(false);
        }
    }

    public ActionStateEnum GoldFingerState
    {
        get { return _goldFingerState; }
    }

    #region button clicked
    public override void OnButtonClicked()
    {
        if (_propButton.Count == 0)
        {
            MessageBox.ShowDialog(Word.LackOfGoldFinger, MessageBox.StyleEnum.OK, null);
            return;
        }

        if (!_propButton.IsEnable)
        {
            MessageBox.ShowDialog(string.Format(Word.VIPLevelNotEnough, _propButton.VIPLevel), MessageBox.StyleEnum.OK, null);
            return;
        }
        if (_cannonControl.Me.Diamond < ConfigManager.ItemTemplateConfig[6].jewel && _propButton.Count == 0)
        {
            GameControler.Instance.GetBrokenSafePay(false);
            return;
        }
        //在冷却中，不允许使用
        if (_propButton.IsInProgress)
        {
            return;
        }

        _cannonControl.Me.ShowNote(Word.GoldFinger);
        // The cooldown starts here on click, not on the server reply, and its running state is
        // what lets HandlePointerDown accept a fish.
        GameControler.Instance.StartCoroutine(Display_CD_Progress(TimeStampManager.Now, TimeStampManager.Now + ConfigManager.GameConfig.BombCDTime));
    }
    #endregion

    public override void OnServerNotify(JsonObject json)
    {
        S_Finger info = JsonConvert.DeserializeObject<S_Finger>(json.ToString());
        Cannon cannon = _cannonControl.GetCannonByChairID(info.chairId);
        if (info != null && cannon != null)
        {
            DisplayGoldFingerAnimation(info);
            //同步钻石信息
            SynchronousDiamondInfo(cannon, info.jewel);
        }
    }

    public override bool HandlePointerDown()
    {
        Fish fish = GetSelectedFish();
        // Needs an armed skill in the Default state; returning true tells the caller the tap was
        // consumed.
        if (fish != null && _goldFingerState == ActionStateEnum.Default && _propButton.IsInProgress)
        {
            GoldFinger(fish);
            return true;
        }
        return false;
    }

    public void GoldFinger(Fish fish)
    {
        _cannonControl.Me.HiddenNote();
        // Fish above the configured type limit, or with a one-net action, are refused with a note.
        // The state stays Default, so the player can pick another fish.
        if (fish.FishConfig.Type > ConfigManager.GameConfig.FishTypeCanNotBeGoldFinger || fish.ActionConfig.IsOneNet)
        {
            _cannonControl.Me.ShowNote(Word.CanNotUserGoldFinger);
            return;
        }

        _goldFingerState = ActionStateEnum.PreWarm;
        GameControler.Instance.ReleaseSkill((int)SkillTypeEnum.GoldFinger, 0, 0, fish.ActionConfig.ID);
    }

    private void DisplayGoldFingerAnimation(S_Finger finger)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.GoldFinger);
        Fish fish = FishFactory.Instance.GetFish(finger.targetId);
        if (fish == null)
        {
            return;
        }
        // The fish is paused so both effects, placed at its position, stay on it.
        fish.Pause = true;

        Transform goldFingerFX = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.GoldFinger);
        goldFingerFX.position = fish.transform.position;

        Transform goldFingerMulti = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.GoldFingerMulti);
        goldFingerMulti.position = fish.transform.position;
        goldFingerMulti.GetComponent<GoldFingerAnimation>().Show(finger.multi);

        // Only the local chair's event moves the state to Action; other players' effects leave it
        // untouched.
        LeanTween.delayedCall(_propButton.gameObject, 1, () =>
        {
            if (_cannonControl.IsChairBelongToMe(finger.chairId))
            {
                _goldFingerState = ActionStateEnum.Action;
            }
        });

        LeanTween.delayedCall(_propButton.gameObject, 2, () =>
        {
            FXFactory.Instance.DeSpwan(goldFingerFX);
            FXFactory.Instance.DeSpwan(goldFingerMulti);
        });
    }

    public override void OnCDCompleted()
    {
        _goldFingerState = ActionStateEnum.Default;
    }
}
