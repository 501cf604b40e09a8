/*
 * Local player's seat. It extends SeatPlayer with six stake buttons whose indices line up with
 * Multis. A button is enabled only while Money covers its stake. UpdateMultiButtonState redraws
 * all buttons and keeps the chosen stake when it is still affordable; otherwise it selects a
 * fallback. The seat hides itself and disables its buttons and popups while the player is banker.
 * A Money value of 0 spawns the quick-pay prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelfSeat : SeatPlayer
{
    private const long WAN = 10000;

    private const int InvalidMultiIndex = -1;

    public List<MultiButton> MultiButtons;

    /// <summary>
    /// Ascending stakes from 1000 to 10,000,000; the buttons rely on this order.
    /// </summary>
    private static readonly List<long> Multis = new List<long>()
	{
        1000,
		WAN,
        10 * WAN,
        50 * WAN,
        100 * WAN,
        1000 * WAN,
	};

    /// <summary>
    /// Declares its own field, separate from the base NickNameText, for this seat's name label.
    /// </summary>
    public Text NickNameText;

    private string NickName
    {
        get
        {
            return _nickName;
        }

        set
        {
            _nickName = value;
            this.NickNameText.text = this.NickName;
        }
    }


    private string _nickName;

    public bool IsSelfMaster
    {
        get { return _isSelfMaster; }
        set
        {
            _isSelfMaster = value;
            // The whole seat is hidden while the player is banker.
            gameObject.SetActive(!value);
        }
    }

    public override long Money
    {
        get { return base.Money; }
        set
        {
            base.Money = value;
            if (value == 0)
            {
                // Runs on every set to 0, so repeated zero updates spawn the prefab again.
                BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.GoldQuickPay);
            }
        }
    }

    public long BetMoney { get; set; }

    private bool _isSelfMaster = false;

    private int _selectedMultiIndex = InvalidMultiIndex;

    /// <summary>
    /// Unaffordable clicks are ignored. The redraw that follows resets every button and reselects
    /// from _selectedMultiIndex.
    /// </summary>
    public void OnMultiSelectedChanged(MultiButton button)
    {
        int index = MultiButtons.IndexOf(button);
        if (Money >= Multis[index])
        {
            _selectedMultiIndex = index;
            button.CurrentState = MultiButton.StateEnum.Selected;
        }
        UpdateMultiButtonState();
    }

    public void UpdateMultiButtonState()
    {
        if (IsSelfMaster)
        {
            foreach (var item in MultiButtons)
            {
                item.CurrentState = MultiButton.StateEnum.Disable;
            }
            return;
        }
        // Because Multis ascends, the enabled buttons form a prefix, and this ends as the last
        // enabled index. With Money 150,000 that is 2.
        int largestEnableIndex = InvalidMultiIndex;
        for (int i = 0; i < Multis.Count; i++)
        {
            if (CheckIsMultiIndexEnable(i))
            {
                MultiButtons[i].CurrentState = MultiButton.StateEnum.Normal;
                if (!CheckIsMultiIndexEnable(i + 1))
                {
                    largestEnableIndex = i;
                }
            }
            else
            {
                MultiButtons[i].CurrentState = MultiButton.StateEnum.Disable;
            }
        }
        // When every stake is affordable, the default becomes the second-largest (index 4) instead
        // of 10,000,000.
        if (largestEnableIndex == Multis.Count - 1)
        {
            largestEnableIndex--;
        }
        // The initial -1 fails this check, so the fallback is used until the player picks a stake.
        if (CheckIsMultiIndexEnable(_selectedMultiIndex))
        {
            MultiButtons[_selectedMultiIndex].CurrentState = MultiButton.StateEnum.Selected;
        }
        else if (CheckIsMultiIndexEnable(largestEnableIndex))
        {
            MultiButtons[largestEnableIndex].CurrentState = MultiButton.StateEnum.Selected;
        }
    }

    private bool CheckIsMultiIndexEnable(int index)
    {
        if (index == InvalidMultiIndex)
        {
            return false;
        }
        if (index >= Multis.Count)
        {
            return false;
        }
        if (Multis[index] > Money)
        {
            return false;
        }
        return true;
    }

    public bool IsMoneyEnough
    {
        // True when at least the smallest stake of 1000 is affordable.
        get { return Money >= Multis[0]; }
    }

    public override void PlayerTakeSeat(S_BullFightRoleInfo role)
    {
        base.PlayerTakeSeat(role);
        NickName = role.nickName;
    }

    /// <summary>
    /// First Selected button's stake, or 0 when none is selected.
    /// </summary>
    public long CurrentMulti
    {
        get
        {
            for (int i = 0; i < MultiButtons.Count; i++)
            {
                if (MultiButtons[i].CurrentState == MultiButton.StateEnum.Selected)
                {
                    return Multis[i];
                }
            }
            return 0;
        }
    }

    public void DisableAllMultiButtons()
    {
        foreach (var item in MultiButtons)
        {
            item.CurrentState = MultiButton.StateEnum.Disable;
        }
    }

    public override void ShowPopupNumber(long modify)
    {
        if (!IsSelfMaster)
        {
            base.ShowPopupNumber(modify);
        }
    }
}
