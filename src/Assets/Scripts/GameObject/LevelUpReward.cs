/*
 * Applies level-up rewards sent by the server. For the local chair it plays a dimmed level
 * animation and, when there is something to hand out, the reward dialog, and it syncs counts only
 * after that finishes. Other chairs are synced at once. DialogParent acts as a dimming overlay,
 * and its GUIRayIgnore flag blocks input during the sequence and is lifted only when no dialog is
 * stacked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using Newtonsoft.Json;
using UniRx;
using UnityEngine.UI;

public class LevelUpControl
{
    Transform DialogParent;
    List<PropButton> PropButtons;
    CannonsControl _cannonControl;
    public LevelUpControl(CannonsControl cannonControl ,Transform dialogParent, List<PropButton> propButtons)
    {
        _cannonControl = cannonControl;
        DialogParent = dialogParent;
        PropButtons = propButtons;
    }

    public void onChairLevelUp(JsonObject json)
    {
        S_LevelUpReward reward = JsonConvert.DeserializeObject<S_LevelUpReward>(json.ToString());
        if (reward != null)
        {
            if (reward.cid == _cannonControl.Me.ChairID)
            {
                MainThreadDispatcher.StartCoroutine(ShowLevelRewardAnimation(reward));
            }
            else
            {
                SynchronousRewardInfo(reward);
            }
        }
    }

    IEnumerator ShowLevelRewardAnimation(S_LevelUpReward reward)
    {
        // Dims and blocks clicks before the effect; both exit paths below undo this.
        DialogParent.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
        DialogParent.GetComponent<GUIRayIgnore>().Isignore = false;
        Transform levelFx = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.LevelFX);
        SoundControler.Instance.PlaySound(SoundTypeEnum.Levelup);
        yield return new WaitForSeconds(2f);
        DialogFactory.Instance.DeSpwan(levelFx);
        // Fades the overlay out only if nothing else is shown; an open dialog keeps it.
        if (DialogFactory.Instance.DialogStack.Count == 0)
        {
            LeanTween.value(DialogParent.gameObject, (float alpha) =>
            {
                DialogParent.GetComponent<Image>().color = new Color(0, 0, 0, alpha);
            }, 0.7f, 0, 0.3f);
        }
        // With no items, no gold and no diamonds there is nothing to show, so input is restored
        // and the sync happens directly.
        if (reward.reward.items == null || reward.reward.items.Count == 0)
        {
            if (reward.reward.gold == 0 && reward.reward.jewel == 0)
            {
                if (DialogFactory.Instance.DialogStack.Count == 0)
                {
                    DialogParent.GetComponent<GUIRayIgnore>().Isignore = true;
                }
                SynchronousRewardInfo(reward);
                yield break;
            }
        }
        // Waits out the 0.3 s fade before the reward dialog appears.
        yield return new WaitForSeconds(0.3f);
        Transform levelUpReward = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.LevelUpReward);
        levelUpReward.SetParent(DialogParent, false);
        levelUpReward.GetComponent<LevelUpReward>().Show(reward, _cannonControl.Me.transform.position, () =>
        {
            if (DialogFactory.Instance.DialogStack.Count == 0)
            {
                DialogParent.GetComponent<GUIRayIgnore>().Isignore = true;
            }
            // Counts are synced in the dialog's callback, so buttons and diamonds change only
            // after the reward has been shown.
            SynchronousRewardInfo(reward);
        },false);
    }

    private void SynchronousRewardInfo(S_LevelUpReward reward)
    {
        Cannon cannon = _cannonControl.GetCannonByChairID(reward.cid);
        if (cannon != null)
        {
            if (reward.cid == _cannonControl.Me.ChairID && reward.reward.items != null)
            {
                foreach (DropItem item in reward.reward.items)
                {
                    // Item ids 1 to 6 map to PropButtons at index id - 1, e.g. id 3 adds to
                    // PropButtons[2]; other ids are skipped.
                    if (item.id >0 && item.id < 7)
                    {
                        int buttonIndex = item.id - 1;
                        PropButtons[buttonIndex].Count += item.count;
                    }
                }
            }
            cannon.Diamond += reward.reward.jewel;
            cannon.Level = reward.level;
        }
    }
}
