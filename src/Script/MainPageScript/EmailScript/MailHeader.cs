/*
 * Binds one S_MailItem to a row of the mail list, showing the title, the send time, the days and
 * hours left before the clear time, and an icon for read or unread. Selection is copied into the
 * IsSelected flag of the data object. When the scroller binds a row to a mail that is already
 * flagged, SetData restores the highlight and raises the selection again through ItemSelected. The
 * Mail dialog calls OnClick to focus a row after a delete and SetReadFlag to mark a row as read.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;

/// <summary>
/// <remarks>只是显示</remarks>
/// 邮件标题
/// </summary>
public class MailHeader : ListItemBase
{
    /// <summary>
    /// 邮件图标
    /// </summary>
    public Image Icon;
    /// <summary>
    /// 标题
    /// </summary>
    public Text Title;
    /// <summary>
    /// 发送时间
    /// </summary>
    public Text SendTime;
    /// <summary>
    /// 剩余时间
    /// </summary>
    public Text LeftTime;

    /// <summary>
    /// 正常背景
    /// </summary>
    public Sprite NormalBackSprite;
    /// <summary>
    /// 选中背景
    /// </summary>
    public Sprite SelectedBackSprite;
    /// <summary>
    /// 已读
    /// </summary>
    public Sprite ReadIcon;
    /// <summary>
    /// 未读
    /// </summary>
    public Sprite UnReadIcon;

    public Image DarkForeground;
    public Image BackgroundImage;

    /// <summary>
    /// Tint for the dark foreground while a row is selected: white at 40% alpha. Unselected rows
    /// use opaque white.
    /// </summary>
    private static readonly Color SelectedDard = new Color(1, 1, 1, 0.4f);

    bool _isSelected;

    public S_MailItem ItemData;
    
    /// <summary>
    /// Setting it updates the background, the foreground tint and the data's flag together.
    /// </summary>
    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            BackgroundImage.sprite = value ? SelectedBackSprite : NormalBackSprite;
            DarkForeground.color = value ? SelectedDard : Color.white;
            if (ItemData != null)
            {
                ItemData.IsSelected = value;
            }
        }
    }

    public override void SetData(object objectData)
    {
        ItemData = objectData as S_MailItem;
        if (ItemData == null)
            return;

        IsSelected = ItemData.IsSelected;
        if (ItemData.IsSelected)
        {
            ItemSelected();
        }
        Title.text = ItemData.title;

        System.DateTime clearTime = Utility.ConvertIntDateTime(this.ItemData.clearTime);
        // Time left is the clear time minus the current timestamp from TimeStampManager. Example:
        // 2 days and 5 hours left fills MailLeftTime with 2 and 5.
        System.TimeSpan delta = clearTime - Utility.ConvertIntDateTime(TimeStampManager.Now);

        SendTime.text = Utility.ConvertIntDateTime(ItemData.time).ToString();
        LeftTime.text = string.Format(Word.MailLeftTime, delta.Days, delta.Hours);

        Icon.sprite = ItemData.status == (int)MailStateEnum.UnRead? UnReadIcon : ReadIcon;
    }

    public void OnClick()
    {
        IsSelected = true;
        ItemSelected();
    }

    public void SetReadFlag()
    {
        ItemData.status = (int)MailStateEnum.Read;
        // The icon follows the status, which was just set to read, so it shows ReadIcon.
        Icon.sprite = ItemData.status == (int)MailStateEnum.UnRead ? UnReadIcon : ReadIcon;
    }
}
