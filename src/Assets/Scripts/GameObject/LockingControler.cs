/*
 * Runs the lock-on skill. After the server confirms it, the local player taps a fish, and the
 * cannon fires at it every frame while a marker and a dotted line follow it. OnServerNotify starts
 * the cooldown, marks bonus fish with a target halo and re-locks the last locked fish if it is
 * still alive. LockFish creates the marker once and starts TargetFellow, which follows TargetFish
 * until the fish leaves, dies or exits the screen, or the cooldown ends. OnTargetFishOutScreen
 * then removes the marker and dots. Bonus-fish halos show while the skill runs without a target
 * and are cleared on lock and at cooldown end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using Newtonsoft.Json;

public class LockingControler : SkillControlBase
{
    /// <summary>
    /// Number of dots in the line from cannon to target.
    /// </summary>
    const int DotCount = 10;
    CannonsControl _cannonControl;
    public Fish TargetFish { get; set; }
    GameObject _aimGuaid;
    /// <summary>
    /// Kept after a lock ends, so the next activation can lock the same fish again.
    /// </summary>
    int _lockingFishID;
    /// <summary>
    /// The marker object; non-null means a TargetFellow loop is running.
    /// </summary>
    GameObject _target;
    List<GameObject> _dots = new List<GameObject>();

    public LockingControler(PropButton propButton ,CannonsControl cannonControl,GameObject aimGuaid)
        : base(propButton)
    {
        _cannonControl = cannonControl;
        _aimGuaid = aimGuaid;
    }

    #region button clicked
    public override void OnButtonClicked()
    {
        HiddenAimGuaid();
        if (_cannonControl == null || _cannonControl.Me==null)
            return;
        // Goes to the rescue payment only with no owned locks and too few diamonds for the item's
        // price.
        if (_cannonControl.Me.Diamond < ConfigManager.ItemTemplateConfig[1].jewel && _propButton.Count == 0)
        {
            GameControler.Instance.GetBrokenSafePay(false);
            return;
        }
        if (!_propButton.IsInProgress)
        {
            SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
            GameControler.Instance.ReleaseSkill((int)SkillTypeEnum.Locking, 0, 0, 0);
        }
    }
    #endregion
    public override void OnServerNotify(JsonObject json)
    {
        S_Locking info = JsonConvert.DeserializeObject<S_Locking>(json.ToString());
        Cannon cannon = _cannonControl.GetCannonByChairID(info.chairId);
        if (info == null || cannon == null)
            return;
        //显示锁定光环
        cannon.ShowSurroundAnimation();
        if (cannon.IsMe)
        {
            GameControler.Instance.StartCoroutine(Display_CD_Progress(info.LockTime, info.endTime));
            cannon.ShowNote(Word.LockNote);
            //金钻鱼显示所谓目标光环
            ShowTargetOnBonusFish();
            //当前金钻鱼正处于显示状态
            Fish fish = FishFactory.Instance.GetFish(_lockingFishID);
            // The fish must exist and be flagged neither Die, Dying nor Leaving before it is
            // re-locked.
            if (fish != null && (fish.FishStatus & Fish.FishStatusEnum.Die) != Fish.FishStatusEnum.Die
                && (fish.FishStatus & Fish.FishStatusEnum.Dying) != Fish.FishStatusEnum.Dying
                && (fish.FishStatus & Fish.FishStatusEnum.Leaving) != Fish.FishStatusEnum.Leaving)
            {
                LockFish(fish);
            }
        }
        //同步钻石信息
        SynchronousDiamondInfo(cannon, info.jewel);
    }

    //此方法判断鼠标是否选中鱼，如果选中
    public override bool HandlePointerDown()
    {
        // Taps lock only while the cooldown bar runs. GetSelectedFish falls back to the nearest
        // fish, so any tap locks something while the pool has fish.
        if (_propButton == null || !_propButton.IsInProgress)
            return false;
        Fish fish = GetSelectedFish();
        if (fish != null)
        {
            LockFish(fish);
            return true;
        }
        return false;
    }

    // 锁定指定鱼
    private void LockFish(Fish fish)
    {
        //隐藏金钻鱼光环
        HiddenTargetOnBonusFish();
        TargetFish = fish;
        _lockingFishID = fish.ActionConfig.ID;

        // If a marker already exists, the running TargetFellow simply follows the new TargetFish,
        // so only one loop runs at a time.
        if (_target == null)
        {
            _target = GameObject.Instantiate(ResourcesManager.TargetPrefab, ConfigManager.GameConfig.InVisiablePosition, Quaternion.identity) as GameObject;
            GameControler.Instance.StartCoroutine(TargetFellow());
            _cannonControl.Me.HiddenNote();//隐藏提示信息
        }
    }

    /// <summary>
    /// 让金钻鱼上显示所谓目标光环
    /// </summary>
    private void ShowTargetOnBonusFish()
    {
        foreach (Fish fish in FishFactory.Instance.FishPool.Values)
        {
            if (fish.FishConfig.Type == ConfigManager.GameConfig.BonusFishType)
            {
                fish.IsLockingTargetVisiable = true;
            }
        }
    }
    /// <summary>
    /// 让金钻鱼上关闭所谓目标光环
    /// </summary>
    private void HiddenTargetOnBonusFish()
    {
        foreach (Fish fish in FishFactory.Instance.FishPool.Values)
        {
            // Clears the halo on every fish, not only bonus ones.
            fish.IsLockingTargetVisiable = false;
        }
    }

    IEnumerator TargetFellow()
    {
        while (_target != null)
        {
            // Checked each frame: a lost, leaving, dying or dead target ends the lock. Destroying
            // the marker ends the loop at the next while check.
            if (TargetFish == null || (TargetFish.FishStatus & Fish.FishStatusEnum.Leaving) == Fish.FishStatusEnum.Leaving 
                || (TargetFish.FishStatus & Fish.FishStatusEnum.Dying) == Fish.FishStatusEnum.Dying 
                || (TargetFish.FishStatus & Fish.FishStatusEnum.Die) == Fish.FishStatusEnum.Die)
            {
                OnTargetFishOutScreen();
            }
            else
            {
                _target.transform.position = TargetFish.transform.position;
                if (TargetFish.transform.position.x > ConfigManager.GameConfig.ScreenXMax
                    || TargetFish.transform.position.y > ConfigManager.GameConfig.ScreenYMax
                    || TargetFish.transform.position.x < ConfigManager.GameConfig.ScreenXMin
                    || TargetFish.transform.position.y < ConfigManager.GameConfig.ScreenYMin)
                {
                    OnTargetFishOutScreen();
                }
                else
                {
                    UpdateTargetLine(_cannonControl.Me.transform.position, _target.transform.position);
                    // Fires once per frame while the target stays on screen.
                    _cannonControl.Me.Fire();
                }
            }
            //如果技能冷却时间完成，目标光环消失
            if (!_propButton.IsInProgress)
            {
                OnTargetFishOutScreen();
            }
            // Yielding null waits one frame.
            yield return null;
        }

        OnTargetFishOutScreen();
    }

    /// <summary>
    /// 更新锁定线
    /// </summary>
    /// <param name="cannonPosition">炮的位置</param>
    /// <param name="fishPosition">鱼的位置</param>
    void UpdateTargetLine(Vector3 cannonPosition, Vector3 fishPosition)
    {
        if (_dots.Count == 0)
        {
            for (int i = 0; i < DotCount; i++)
            {
                GameObject dot = GameObject.Instantiate(ResourcesManager.DotPrefab, ConfigManager.GameConfig.InVisiablePosition, Quaternion.identity) as GameObject;
                _dots.Add(dot);
            }
        }
        for (int i = 0; i < _dots.Count; i++)
        {
            // Dot i sits at (i + 1) / 10 of the way: i = 0 at 0.1 and i = 9 at 1.0, so the last
            // dot lies on the fish.
            Vector3 dotPosition = Vector3.Lerp(cannonPosition, fishPosition, 1f / (DotCount) * (i + 1));
            _dots[i].transform.position = dotPosition;
        }
    }

    public void OnTargetFishOutScreen()
    {
        GameObject.Destroy(_target);
        _target = null;
        foreach (GameObject dot in _dots)
        {
            GameObject.Destroy(dot);
        }
        _dots.Clear();

        TargetFish = null;
        //如果技能没有冷却完，金钻鱼上继续显示目标
        if (_propButton.IsInProgress)
        {
            ShowTargetOnBonusFish();
        }
    }

    public override void OnCDCompleted()
    {
        HiddenTargetOnBonusFish();
    }

    public void ShowAimGuaid()
    {
        // The guide shows only when the skill is idle and the guide hidden, and it hides itself
        // after 5 seconds.
        if (!IsInProgress && _aimGuaid != null && !_aimGuaid.activeSelf)
        {
            _aimGuaid.SetActive(true);
            LeanTween.delayedCall(_aimGuaid, 5, () => { _aimGuaid.SetActive(false); });
        }
    }

    private void HiddenAimGuaid()
    {
        if (_aimGuaid != null)
        {
            // Cancels the pending 5-second hide so it cannot fire after a later show.
            LeanTween.cancel(_aimGuaid);
            _aimGuaid.SetActive(false);
        }
    }
}
