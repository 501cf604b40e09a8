/*
 * Runs the freeze skill for the table. A click checks the cost and asks GameControler to release
 * the skill. Each server freeze notice freezes every pooled fish, pushes back pooled and buffered
 * fish delays, plays effects and starts a progress coroutine. _frozens holds active freezes in
 * arrival order: onTableFrozen adds each one, the coroutine removes it when its time ends, and
 * ProcessFishOnFrozen reads the newest to delay fish that arrive mid-freeze.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;

public class FrozenControl : SkillControlBase
{
    CannonsControl _cannonControl;
    GameObject _frozenPrefab;
    List<GameObject> _popupBubbles;
    List<S_Frozen> _frozens = new List<S_Frozen>();

    public FrozenControl(PropButton propButton, CannonsControl cannonControl, GameObject frozenPrefab, List<GameObject> popupBubbles) : base(propButton)
    {
        _cannonControl = cannonControl;
        _frozenPrefab = frozenPrefab;
        _popupBubbles = popupBubbles;
    }

    override public void OnButtonClicked()
    {
        // Nothing happens until the local player's cannon exists.
        if (_cannonControl == null || _cannonControl.Me == null){return;}

        // Item template 2 holds the freeze price; only lacking both diamonds and stock sends the
        // player to the payment flow.
        if (_cannonControl.Me.Diamond < ConfigManager.ItemTemplateConfig[2].jewel && _propButton.Count == 0)
        {
            GameControler.Instance.GetBrokenSafePay(false);
            return;
        }

        if (!_propButton.IsInProgress)
        {
            SoundControler.Instance.PlaySound (SoundTypeEnum.Click);
            GameControler.Instance.ReleaseSkill ((int)SkillTypeEnum.Frozen, 0, 0);
        }
    }

    override public void OnServerNotify(JsonObject json)
    {
        Debug.Log(string.Format("Server notify frozen json is {0}", json.ToString()));
        S_Frozen frozen = JsonConvert.DeserializeObject<S_Frozen>(json.ToString());
        onTableFrozen(frozen);
    }

    public void ProcessFishOnFrozen (List<S_Fish> fishes) {
        if (_frozens == null || _frozens.Count == 0 || fishes == null || fishes.Count == 0) {
            return;
        }
        // Only the latest freeze counts: the remaining time is its end minus now, and fish get no
        // extra delay once that has passed.
        S_Frozen frozen = _frozens [_frozens.Count - 1];
        long frozenTimeRemain = frozen.endTime - TimeStampManager.Now;
        // still frozen time remain
        if (frozenTimeRemain > 0) {
            foreach (S_Fish serverFish in fishes) {
                // Summoned fish keep their own delay.
                if (serverFish.isSummon) {continue;}
                Debug.Log (string.Format ("ProcessFishOnFrozen add delay from {0}, to {1}", serverFish.pathDelay, serverFish.pathDelay + frozenTimeRemain));
                serverFish.pathDelay += frozenTimeRemain;
            }
        }
    }

    public void onTableFrozen(S_Frozen frozen)
    {
        // invoke all fishes in pool
        foreach (KeyValuePair<int, Fish> kvp in FishFactory.Instance.FishPool)
        {
            kvp.Value.Freeze(frozen);  
        }

        // calculate fish delay
        float extraDelay = frozen.endTime - TimeStampManager.Now;
        if (_frozens.Count != 0) {
            extraDelay -= _frozens [_frozens.Count - 1].endTime - TimeStampManager.Now;
        }
        foreach (KeyValuePair<int, Fish> kvp in FishFactory.Instance.FishPool)
        {
            kvp.Value.ActionConfig.Delay += (long)extraDelay;
        }
        foreach (FishActionConfig serverFish in FishFactory.Instance.SpwanBuffer)
        {
            serverFish.Delay += (long)extraDelay;
        }

        // Added after the delay step so the comparison above sees the previous freeze, not this
        // one.
        _frozens.Add (frozen);
        GameObject go = GameObject.Instantiate(_frozenPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        // Skips the effect animation ahead by 15 minus the freeze span in seconds, so a 10000 span
        // advances it by 5 and shorter freezes start further along.
        VisualTreeHelper.FindChild<Animator>(go.transform).Update(15f - (frozen.endTime - frozen.FrozenTime) / 1000f);
        SoundControler.Instance.PlaySound (SoundTypeEnum.Frozen);

        // show some animation in cannon
        Cannon cannon = _cannonControl.GetCannonByChairID(frozen.chairId);
        if(cannon != null)
        {
            bool isSelf = _cannonControl.IsChairBelongToMe(frozen.chairId);
            // Only the owner's button shows the countdown; the bubbles are hidden and the freeze
            // is removed from the list either way.
            GameControler.Instance.StartCoroutine(Display_CD_Progress(frozen.FrozenTime, frozen.endTime, frozen, isSelf));
            SynchronousDiamondInfo(cannon, frozen.jewel);
            cannon.ShowFrozenText();
        }
        else {
            GameControler.Instance.StartCoroutine(Display_CD_Progress(frozen.FrozenTime, frozen.endTime, frozen));
        }
    }

    IEnumerator Display_CD_Progress(long startTime, long endTime, S_Frozen frozen, bool isSelf = false)
    {
        float progress = 0;
        HiddenAllBubble();
        while (progress < 1) {
            long totleTime = endTime - startTime;
            long passTime = TimeStampManager.Now - startTime;
            // Elapsed fraction of the freeze, recomputed every frame until it reaches 1; the
            // button shows the remaining fraction.
            progress = (float)passTime / (float)totleTime;
            if(isSelf) {
                _propButton.Progress = 1 - progress;
            }
            yield return null;
        }
        ShowAllBubble();
        _frozens.Remove (frozen);
    }

    void HiddenAllBubble() {
        foreach (GameObject go in _popupBubbles) {
            go.SetActive (false);
        }
    }

    void ShowAllBubble() {
        foreach (GameObject go in _popupBubbles) {
            go.SetActive (true);
        }
    }

}
