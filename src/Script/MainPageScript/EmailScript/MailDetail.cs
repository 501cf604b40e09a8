/*
 * Shows one mail on a panel of its own and closes that panel once a collect or delete is
 * confirmed. SetData first calls Dispose and then RegisterEvent, and only then stores the mail and
 * fills in the title, the formatted time and the content. Both response handlers remove the stored
 * mail from the Mail dialog through Mail.Instance.RemoveItems and then despawn this panel through
 * DialogFactory, so a Mail instance has to exist while this panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using SimpleJson;

/// <summary>
/// 邮件详情
/// </summary>
public class MailDetal : WorldBehaviour
{
    /// <summary>
    /// 邮件标题
    /// </summary>
    public Text TitleText;

    /// <summary>
    /// 邮件时间
    /// </summary>
    public Text TimeText;

    /// <summary>
    /// 邮件内容
    /// </summary>
    public Text ContentText;

    /// <summary>
    /// 附件列表
    /// </summary>
    public Transform Layout;

    /// <summary>
    /// Mail shown on this panel. The delete and collect requests use its id.
    /// </summary>
    S_MailItem _itemData;
    
    /// <summary>
    /// 设置邮件的数据
    /// </summary>
    /// <param name="itemData"></param>
    public void SetData(S_MailItem itemData)
    {
        Dispose();
        this.RegisterEvent();
        this._itemData = itemData;
        this.TitleText.text = itemData.title;

        // time is converted to a DateTime and formatted with the shared date-time format string.
        this.TimeText.text = Utility.ConvertIntDateTime(itemData.time).ToString(Word.DateTimeFormat);

        this.ContentText.text = itemData.content;
    }


    /// <summary>
    /// 获取道具之后，返回邮件列表
    /// </summary>
    /// <param name="json"></param>
    protected override void onGetMailItem(JsonObject json)
    {
        Mail.Instance.RemoveItems(this._itemData);
        Return2List();
    }

    /// <summary>
    /// 删除邮件，返回列表
    /// </summary>
    /// <param name="json"></param>
    protected override void onDelMail(JsonObject json)
    {
        Mail.Instance.RemoveItems(_itemData);
        Return2List();
    }

    /// <summary>
    /// 点击删除邮件按钮
    /// </summary>
    public void OnClickDeleteMailButton()
    {    
        GameObject messageBoxObject = Instantiate(ResourcesManager.MessageBoxPrefab);
        // The message box offers a choice between collecting and deleting. A true answer collects
        // the attachments; a false one deletes the mail.
        messageBoxObject.GetComponent<MessageBox>().Show(Word.ConfirmDeleteMail,
                                                         MessageBox.StyleEnum.DeleteOrGet,
                                                         (isReceiveAttachment) => {
                                                             if (isReceiveAttachment)
                                                             {
                                                                 ReceiveBagItems();
                                                             }
                                                             else
                                                             {
                                                                 DeleteMail(this._itemData.id);
                                                             }
                                                         });
    }

    /// <summary>
    /// 返回列表
    /// </summary>
    public void Return2List()
    {
        DialogFactory.Instance.DeSpwan(this.transform);
    }

    /// <summary>
    /// 领取物品
    /// </summary>
    public void ReceiveBagItems()
    {
        GetAttachment(this._itemData.id);
    }
}
