/*
 * Binds an S_MailItem to a list row that shows the title, the receive time, the time left and the
 * content with its new lines filtered out. Tapping the row plays a click sound and asks the Mail
 * dialog to show this mail's detail.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;

public class MailItem : ListItemBase
{
    /// <summary>
    /// 邮件标题
    /// </summary>
    public Text Title;

    /// <summary>
    /// 收到邮件的时间
    /// </summary>
    public Text ReceiveMailTime;

    /// <summary>
    /// 剩余时间
    /// </summary>
    public Text LeftTime;

    /// <summary>
    /// 内容
    /// </summary>
    public Text MailContent;
    
    /// <summary>
    /// 物品，背包里面存在的物品
    /// </summary>
    public List<Image> BagItems;

    S_MailItem _mailItem;

    public override void SetData(object objectData)
    {
        _mailItem = objectData as S_MailItem;
        if (_mailItem == null)
            return;

        Title.text = _mailItem.title;

        System.DateTime receiveTime = Utility.ConvertIntDateTime(_mailItem.time);
        
        //邮件失效时间
        System.DateTime dueTime = Utility.ConvertIntDateTime(_mailItem.clearTime);
        // Time left is the clear time minus now, written in TimeSpan's default format, so a clear
        // time that has passed shows a negative value.
        System.TimeSpan leftTime = dueTime - Utility.ConvertIntDateTime(TimeStampManager.Now);
        LeftTime.text = leftTime.ToString();

        ReceiveMailTime.text = receiveTime.ToString(Word.DateTimeFormat);

        this.MailContent.text = Utility.FilterNewLine(_mailItem.content);
    }

    public void ShowDetail()
    {
        SoundControler.Instance.PlaySound (SoundTypeEnum.Click);
        Mail.Instance.ShowDetail(_mailItem);
    }
}
