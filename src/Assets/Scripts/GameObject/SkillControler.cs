/*
 * Base for prop skills bound to a PropButton. The constructor routes the button's click to
 * OnButtonClicked, and subclasses handle server notices and taps. Shared helpers pick a fish under
 * the pointer, animate the cooldown bar and sync diamonds.
 */
using Newtonsoft.Json;
using SimpleJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class SkillControlBase
{
    protected PropButton _propButton;

    public SkillControlBase(PropButton propButton)
    {
        _propButton = propButton;
        propButton.OnClickHandler = OnButtonClicked;
    }

    /// <summary>
    /// Returning false means this skill did not consume the tap.
    /// </summary>
    public virtual bool HandlePointerDown()
    {
        return false;
    }

    public abstract void OnButtonClicked();

    public abstract void OnServerNotify(JsonObject json);

    public virtual void OnCDCompleted() { }

    public bool IsInProgress { get { return _propButton.IsInProgress; } }

    protected Fish GetSelectedFish()
    {
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        point = new Vector3(point.x, point.y, 0);

        // Only colliders on the Fish layer are tested at the pointer's world point.
        Collider2D hit = Physics2D.OverlapPoint(new Vector2(point.x, point.y), 1 << LayerMask.NameToLayer("Fish"));
        Fish result = null;
        if (hit != null)
        {
            result = hit.transform.gameObject.GetComponent<Fish>();
        }
        else
        {
            // With no direct hit, the nearest fish in the pool wins; the result is null only when
            // the pool is empty.
            float minDistance = float.MaxValue;
            foreach (KeyValuePair<int, Fish> item in FishFactory.Instance.FishPool)
            {
                float distance = Vector2.Distance(item.Value.transform.position, point);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    result = item.Value;
                }
            }
        }
        return result;
    }

    protected IEnumerator Display_CD_Progress(long startTime, long endTime)
    {
        float progress = 0;
        while (progress < 1)
        {
            long totleTime = endTime - startTime;
            long passTime = TimeStampManager.Now - startTime;
            // E.g. start 1000, end 3000 and now 2500 give 0.75, so the bar shows 0.25. The loop
            // ends at 1, and then OnCDCompleted runs.
            progress = (float)passTime / totleTime;
            _propButton.Progress = 1 - progress;
            yield return null;
        }
        OnCDCompleted();
    }

    protected void SynchronousDiamondInfo(Cannon cannon, long diamond)
    {
        // Unchanged diamonds mean an owned item was used rather than paid for, so the local count
        // drops by one.
        if (cannon.Diamond == diamond)
        {
            if (cannon.IsMe)
            {
                _propButton.Count--;
            }
        }
        else
        {
            cannon.Diamond = diamond;
        }
    }

    protected void ShowShopDialog()
    {
        MessageBox.ShowDialog(Word.TooPoorOnDiamond, MessageBox.StyleEnum.OK, (isOK) =>
        {
            Global.Instance.Context = false;
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
        });
    }
}
