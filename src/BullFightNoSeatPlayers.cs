/*
 * Panel for players without a seat. SetData fills the scroller with the role list and shows the
 * player count. Closing clears both and hands the panel back to the factory.
 */
using EnhancedUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoSeatPlayers : MonoBehaviour
{
    public EnhancedScroller ListBox;
    public Text AcountText;

    public void SetData(List<S_BullFightRoleInfo> roles, int userCount)
    {
        ListBox.Refresh(Utility.ToObjects<S_BullFightRoleInfo>(roles), ConfigManager.GameConfig.BullFightItemHgiht);
        AcountText.text = string.Format(Word.BULL_NOSEAT_PLAYER_COUNT, userCount);
    }

    public void OnCloseButtonClicked()
    {
        ListBox.Reset();
        AcountText.text = string.Empty;
        BullFightFactory.Instance.DeSpwan(transform);
    }
}
