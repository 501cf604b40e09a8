/*
 * Runs the mail dialog, with a scroller of mail headers on the left and a detail pane on the right
 * that shows attachments and a button to collect or delete. OnCreate clears the view and requests
 * page 0. The responses for the list, a collect, a delete, a delete-all and a read come back
 * through the overridden handlers, and each one updates _mailItems, the scroller and the buttons.
 * The selection is kept in two places: the header object in _selectedItem and the IsSelected flag
 * on its S_MailItem, so a header the scroller binds again can restore its highlight. The static
 * Instance, set in OnCreate, lets MailItem and MailDetal reach ShowDetail and RemoveItems.
 */
using System.Collections.Generic;
using EnhancedUI;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using SimpleJson;

/// <summary>
/// 邮件系统
/// </summary>
public class Mail : DialogBase
{
    #region Inspector
    /// <summary>
    /// Row height passed to every Reload and Refresh of the scroller.
    /// </summary>
    private const float ItemHeight = 124f;
    /// <summary>
    /// 滚动条
    /// </summary>
    public EnhancedScroller Scroller;
    /// <summary>
    /// 邮件附件
    /// </summary>
    public Transform AttachmentList;
    /// <summary>
    /// 邮件标题容器
    /// </summary>
    public Transform TitleContainer;
    /// <summary>
    /// 邮件标题
    /// </summary>
    public Text Title;
    /// <summary>
    /// 邮件来源
    /// </summary>
    public Text From;
    /// <summary>
    /// 邮件内容
    /// </summary>
    public Text Detail;
    /// <summary>
    /// 无邮件文字说明
    /// </summary>
    public GameObject NoMail;
    /// <summary>
    /// Detail pane. It is shown only while the current list holds at least one mail; otherwise
    /// NoMail is shown in its place.
    /// </summary>
    public GameObject RightArea;
    /// <summary>
    /// Page count and current page as reported by the last list response. OnCreate sets both back
    /// to 0.
    /// </summary>
    public int TotlePage = 0;
    /// <summary>
    /// 当前页码
    /// </summary>
    public int CurrentPage = 0;

    /// <summary>
    /// Mails of the current page, sorted when they arrive. This stays null until the first list
    /// response and becomes null again after delete-all, which is why the code that reads it checks
    /// for null.
    /// </summary>
    List<S_MailItem> _mailItems;
    /// <summary>
    /// 附件物品
    /// </summary>
    public GameObject AttachmentPrefab;
    /// <summary>
    /// 领取附件特效prefab
    /// </summary>
    public GameObject RewardCanvasPrefab;
    /// <summary>
    /// 右边按钮
    /// </summary>
    public Image RightButtonImage;
    /// <summary>
    /// 领取
    /// </summary>
    public Sprite GetSprite;
    /// <summary>
    /// 删除
    /// </summary>
    public Sprite DeleteSprite;

    /// <summary>
    /// 删除所有按钮
    /// </summary>
    public GameObject DeleteAllButton;

    /// <summary>
    /// 领取所有按钮
    /// </summary>
    public GameObject ReceiveAllButton;

    /// <summary>
    /// 领取或删除按钮
    /// </summary>
    public GameObject GetOrDeleteButton;

    /// <summary>
    /// Backing field of IsGet. True means the right button collects attachments; false means it
    /// deletes the mail.
    /// </summary>
    bool _isGet;

    /// <summary>
    /// Header that is currently highlighted, together with its data. Both are cleared in OnCreate
    /// and replaced together in OnSelectChanged.
    /// </summary>
    MailHeader _selectedItem;
    S_MailItem _selectedItemData;
    #endregion

    /// <summary>
    /// 静态实例
    /// </summary>
    public static Mail Instance = null;

    /// <summary>
    /// Setting it also swaps the sprite on the right button, so the image matches the flag whenever
    /// the flag is set through this property.
    /// </summary>
    public bool IsGet
    {
        get { return _isGet; }
        set
        {
            _isGet = value;
            RightButtonImage.sprite = value ? GetSprite : DeleteSprite;
        }
    }

    void Start()
    {
        // Routes scroller selection to OnSelectChanged, which drives the detail pane.
        Scroller.itemSelected = OnSelectChanged;
    }

    protected override void OnCreate()
    {   
        // Clears the selection and hides all three buttons before the list arrives.
        // RefreshButtonState turns them back on from the response.
        _selectedItem = null;
        _selectedItemData = null;

        DeleteAllButton.SetActive(false);
        ReceiveAllButton.SetActive(false);
        GetOrDeleteButton.SetActive(false);

        ClearDetail();

        // Requests page 0. The answer is handled in onGetMailList.
        GetMailList(0);
        TotlePage = 0;
        CurrentPage = 0;

        Instance = this;

        Loading.Show(false);
    }

    protected override void OnDispose()
    {
        Debug.Log("OnDispose");

        Scroller.Reset();
        GetComponent<DialogOpenAnimation>().End();
        ClearDetail();

        Debug.Log("ClearDetail");

        // Tells the main page whether any mail in the list is still unread before the dialog goes
        // away.
        Camera.main.GetComponent<MainPageControler>().HaveUnReadMails = GetUnReadState();

        Debug.Log("end");
    }

    void OnSelectChanged(ListItemBase selectedItem)
    {
        // Clears the highlight on the previous header and on its data, so only the newly selected
        // mail keeps IsSelected set.
        if (_selectedItem != null)
        {
            _selectedItem.IsSelected = false;
        }

        if (_selectedItemData != null)
        {
            _selectedItemData.IsSelected = false;
        }

        _selectedItem = selectedItem as MailHeader;
        _selectedItem.IsSelected = true;
        _selectedItemData = _selectedItem.ItemData;

        // Showing the detail also sends a read request when the mail is still unread.
        ShowDetail(_selectedItem.ItemData);
    }

    /// <summary>
    /// 获取邮件列表
    /// </summary>
    /// <param name="json"></param>
    protected override void onGetMailList(JsonObject json)
    {
        Loading.Hidden();

        Debug.Log(json.ToString());
        // Expects mailList to hold pageTotal, currPage and mails. The mails array is deserialized
        // into S_MailItem objects and sorted by their own ordering.
        var mailList = json["mailList"] as JsonObject;
        this.TotlePage = System.Convert.ToInt32(mailList["pageTotal"].ToString());
        this.CurrentPage = System.Convert.ToInt32(mailList["currPage"].ToString());
        _mailItems = JsonConvert.DeserializeObject<List<S_MailItem>>(mailList["mails"].ToString());
        _mailItems.Sort();

        if (_mailItems.Count > 0)
        {
            RightArea.SetActive(true);
            NoMail.SetActive(false);
            // Marks the first mail as selected before reloading, so the header bound to it comes
            // up highlighted and, through MailHeader.SetData, raises its selection and opens its
            // detail.
            _mailItems[0].IsSelected = true;
            Scroller.Reload(Utility.ToObjects(this._mailItems), ItemHeight);
        }
        else
        {
            RightArea.SetActive(false);
            NoMail.SetActive(true);
        }

        RefreshButtonState();
    }

    /// <summary>
    /// 获取邮件附件
    /// </summary>
    /// <param name="json"></param>
    protected override void onGetMailItem(JsonObject json)
    {
        Debug.Log(json.ToString());

        // The response carries the Ids of the mails whose attachments were collected, the amounts
        // that changed and the new currency totals.
        var reveiveAttachment =  JsonConvert.DeserializeObject<S_ReceiveMailAttachment>(json.ToString());
        SoundControler.Instance.PlaySound(SoundTypeEnum.GoldFinger);

        var rewardFX = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.GetReward);

        if (reveiveAttachment != null && reveiveAttachment.Ids != null)
        {
            // Indexes the list by id so each returned id is looked up directly. If two mails share
            // an id, the later one wins, and ids that are not on the current page are ignored.
            Dictionary<string, S_MailItem> dic = new Dictionary<string, S_MailItem>();
            foreach (var item in this._mailItems)
            {
                dic[item.id] = item;
            }

            foreach (var id in reveiveAttachment.Ids)
            {
                if (dic.ContainsKey(id))
                {
                    dic[id].status = (int)MailStateEnum.AlreadReceiveAttachment; //状态置为以领取
                }
            }

            Scroller.Refresh(Utility.ToObjects(this._mailItems), ItemHeight);
        }

        // Timing: the reward effect stays for 2 seconds. At 1 second a reward canvas is built, and
        // it destroys itself 2 seconds later, so it is on screen from about 1 to 3 seconds after
        // the response.
        LeanTween.delayedCall(2f, () =>
            {
                DialogFactory.Instance.DeSpwan(rewardFX);
            });

        LeanTween.delayedCall(1f, () =>
        {
            GameObject canvas = Instantiate(RewardCanvasPrefab);
            Destroy(canvas, 2f);  //2秒之后删除自己

            Transform content = VisualTreeHelper.FindChild(canvas.transform, "Content");

            // Adds one icon for each currency that changed by a nonzero amount, then one icon per
            // item. The currencies use the gold and diamond drop ids from the game config.
            if (reveiveAttachment.modifyMoney != 0)
            {
                GameObject money = Instantiate(AttachmentPrefab);
                money.GetComponent<Attachment>()
                     .SetData(ConfigManager.GameConfig.GoldDropID, (int)reveiveAttachment.modifyMoney);
                money.transform.SetParent(content, false);
            }

            if (reveiveAttachment.modifyJewel != 0)
            {
                GameObject jewel = Instantiate(AttachmentPrefab);
                jewel.GetComponent<Attachment>()
                     .SetData(ConfigManager.GameConfig.DiamondDropID, (int)reveiveAttachment.modifyJewel);
                jewel.transform.SetParent(content, false);
            }

            if (reveiveAttachment.modifyItems != null)
            {
                foreach (var item in reveiveAttachment.modifyItems)
                {
                    GameObject attachment = Instantiate(AttachmentPrefab);
                    attachment.GetComponent<Attachment>().SetData(item.id, item.count);
                    attachment.transform.SetParent(content, false);
                }
            }
        });

        // The money and jewel values in the response are taken as the new totals rather than added
        // to the old ones. Listeners are then told that the player data changed.
        Global.Instance.PlayerInfo.money = reveiveAttachment.money;
        Global.Instance.PlayerInfo.jewel = reveiveAttachment.jewel;
        
        //玩家数据改变
        Global.Instance.OnPlayerInfoChanged();


        RefreshButtonState();
    }

    /// <summary>
    /// 批量删除
    /// </summary>
    public void OnDeleteAllMailButtonClick()
    {
        // Asks for confirmation only when some mail still holds attachments that were not
        // collected; otherwise it deletes at once.
        if (CurrentMailsContainAttachment)
        {
            MessageBox.ShowDialog(Word.DeleteAllMailConfirm, MessageBox.StyleEnum.OKCancel, (isOK) =>
                {
                    if (isOK)
                    {
                        DeleteAllMail();
                    }
                });
        }
        else
        {
            DeleteAllMail();
        }
    }

    /// <summary>
    /// 一键领取
    /// </summary>
    public void OnReceiveAllMailClick()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        GetAllMailAttachment();
    }

    protected override void onDelAllMails()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);

        // Null, not an empty list, marks that no list is loaded, so RefreshButtonState hides
        // delete-all and receive-all.
        _mailItems = null;
        Scroller.Reset();
        RightArea.SetActive(false);
        NoMail.SetActive(true);

        RefreshButtonState();
    }

    /// <summary>
    /// 右侧按钮
    /// </summary>
    public void GetOrDeleteSelectedItem()
    {
        // A mail with no gold, no jewel and no items, or one whose attachments were already
        // collected, is deleted; any other mail is collected. Example: jewel 5 with a status other
        // than collected leads to GetAttachment.
        if (_selectedItem != null && _selectedItem.ItemData != null)
        {
            if ((_selectedItem.ItemData.attachment.gold == 0 &&
                    _selectedItem.ItemData.attachment.jewel == 0 &&
                    _selectedItem.ItemData.attachment.items.Count == 0)
                  || _selectedItem.ItemData.status == (int)MailStateEnum.AlreadReceiveAttachment)
            {
                //删除
                DeleteMail(_selectedItem.ItemData.id);
            }
            else
            {
                //领取
                GetAttachment(_selectedItem.ItemData.id);
            }
        }
    }
    #region 邮件操作列表

    public void ShowDetail(S_MailItem item)
    {
        // Clears the previous detail first, so a null item leaves the pane empty and the button in
        // delete mode.
        ClearDetail();
        if (item != null)
        {
            // Viewing an unread mail sends the read request. The local status is changed in
            // OnReadMailItem.
            if (item.status == (int)MailStateEnum.UnRead)
            {
                ReadMail(item.id);
            }

            Title.text = item.title;
            From.text = item.dispatcher;
            Detail.text = item.content;

            bool hasAttachment = false;
            // Attachments are listed only while they have not been collected. hasAttachment then
            // decides whether the right button collects or deletes.
            if (item.attachment != null && item.status != (int)MailStateEnum.AlreadReceiveAttachment)
            {
                if (item.attachment.gold != 0)
                {
                    GameObject gold = Instantiate(AttachmentPrefab);
                    gold.GetComponent<Attachment>().SetData(ConfigManager.GameConfig.GoldDropID, (int)item.attachment.gold);
                    gold.transform.SetParent(AttachmentList, false);
                    hasAttachment = true;
                }

                if (item.attachment.jewel != 0)
                {
                    GameObject diamond = Instantiate(AttachmentPrefab);
                    diamond.GetComponent<Attachment>().SetData(ConfigManager.GameConfig.DiamondDropID, item.attachment.jewel);
                    diamond.transform.SetParent(AttachmentList, false);
                    hasAttachment = true;
                }

                if (item.attachment.items != null)
                {
                    foreach (var dropitem in item.attachment.items)
                    {
                        GameObject attachment = Instantiate(AttachmentPrefab);
                        attachment.GetComponent<Attachment>().SetData(dropitem.id, dropitem.count);
                        attachment.transform.SetParent(AttachmentList, false);
                        hasAttachment = true;
                    }
                }
            }

            IsGet = hasAttachment;
        }
    }

    /// <summary>
    /// Called by MailDetal after a collect or a delete. It drops the mail from the list, rebuilds
    /// the scroller and refreshes the buttons.
    /// </summary>
    public void RemoveItems(S_MailItem item)
    {
        this._mailItems.Remove(item);
        this.Scroller.Refresh(Utility.ToObjects(this._mailItems), ItemHeight);

        RefreshButtonState();
    }
    #endregion

    #region 辅助函数
    void ClearDetail()
    {
        Title.text = string.Empty;
        From.text = string.Empty;
        Detail.text = string.Empty;
        IsGet = false;
        // Destroy takes effect at the end of the frame, so childCount stays the same during the
        // loop and every child is visited.
        for (int i = 0; i < AttachmentList.childCount; ++i)
        {
            Destroy(AttachmentList.GetChild(i).gameObject);
        }
    }
    #endregion

    #region 消息响应

    protected override void OnReadMailItem(string id)
    {
        //由于该函数用于小喇叭的消息处理，可能在还未获取到邮件列表的时候就会被调用，故此需要判断
        if (_mailItems == null)
            return;

        // First searches the header objects in the scroller, and a match updates its data and icon
        // through SetReadFlag. Only when no header shows the mail is the list entry updated
        // directly.
        for (int i = 0; i < this.Scroller.listItemContainer.childCount; ++i)
        {
            var item = this.Scroller.listItemContainer.GetChild(i).GetComponent<MailHeader>();
            if (item.ItemData.id == id)
            {
                item.SetReadFlag();
                return;
            }
        }

        foreach (var item in this._mailItems)
        {
            if (item.id == id)
            {
                item.status = (int)MailStateEnum.Read;
                break;
            }
        }
    }

    protected override void onDelMail(JsonObject json)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);

        ClearDetail();
        // Finds where the deleted mail sits in the list so the mail that takes focus next can be
        // chosen.
        string id = json["Id"].ToString();
        int index = -1;
        for (int i = 0; i < _mailItems.Count; ++i)
        {
            if (_mailItems[i].id == id)
            {
                index = i;
                break;
            }
        }

        // Prefers the following mail and falls back to the previous one. Example: with three
        // mails, deleting index 0 focuses the old index 1, and deleting index 2 also focuses index
        // 1. With one mail, neither branch runs and no next mail is picked.
        string nextFocusID = string.Empty;
        //选择下一封邮件
        if (index + 1 < _mailItems.Count)
        {
            nextFocusID = _mailItems[index + 1].id;
        }
        else if (index - 1 >= 0 && index - 1 < _mailItems.Count)    //上一封邮件
        {
            nextFocusID = _mailItems[index - 1].id;
        }

        _mailItems.RemoveAt(index);

        // An empty list resets the scroller instead of refreshing it.
        if (_mailItems.Count != 0)
        {
            Scroller.Refresh(Utility.ToObjects(this._mailItems), ItemHeight);
        }
        else
        {
            Scroller.Reset();
        }

        RefreshButtonState();

        //0.3秒之后通知打开邮件
        LeanTween.delayedCall(gameObject, 0.3f, () =>
        {
            // After 0.3 seconds, looks for the header that shows the chosen mail and clicks it,
            // which selects it and opens its detail. No click happens if no active header shows
            // that id.
            var item = GetMailItemByID(nextFocusID);
            if (item != null)
            {
                item.OnClick();
            }
        });
    }

    /// <summary>
    /// Scans the children of TitleContainer for an active MailHeader whose data has the given id.
    /// Inactive children and children without a MailHeader are skipped, and null is returned when
    /// nothing matches.
    /// </summary>
    MailHeader GetMailItemByID(string id)
    {
        if (TitleContainer == null)
            return null;

        for (int i = 0; i < TitleContainer.childCount; ++i)
        {
            var item = TitleContainer.GetChild(i);
            if (item == null)
            {
                continue;
            }

            if (item.GetComponent<MailHeader>() == null)
            { 
                continue;
            }

            var mailItem = item.GetComponent<MailHeader>().ItemData;
            if (item.gameObject.activeSelf)
            {
                if (mailItem != null && mailItem.id == id)
                {
                    return item.GetComponent<MailHeader>();
                }
            }
        }

        return null;
    }
    #endregion

    #region Other
    /// <summary>
    /// The right button needs a selection, delete-all needs at least one mail, and receive-all
    /// needs at least one attachment that was not collected.
    /// </summary>
    void RefreshButtonState()
    {
        GetOrDeleteButton.SetActive(_selectedItem != null);
        DeleteAllButton.SetActive(_mailItems != null && _mailItems.Count > 0);
        ReceiveAllButton.SetActive(CurrentMailsContainAttachment);
    }

    /// <summary>
    /// Returns true as soon as one mail that was not collected has nonzero gold, nonzero jewel or
    /// at least one item. Mails already collected are skipped.
    /// </summary>
    bool CurrentMailsContainAttachment
    {
        get
        {
            if (_mailItems != null)
            {
                foreach (var mailItem in _mailItems)
                {
                    if (mailItem.status == (int)MailStateEnum.AlreadReceiveAttachment)
                    { 
                        //已经领取附件了
                        continue;
                    }
                    else
                    {
                        if (mailItem.attachment.gold != 0 || mailItem.attachment.jewel != 0 || mailItem.attachment.items.Count != 0)
                            return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Stops at the first unread mail. A null list counts as having no unread mail.
    /// </summary>
    public bool GetUnReadState()
    {
        bool isHaveUnread = false;
        if (_mailItems != null)
        {
            foreach (var mailItem in _mailItems)
            {
                if (mailItem.status == (int)MailStateEnum.UnRead)
                {
                    isHaveUnread = true;
                    break;
                }
            }
        }

        Debug.Log(string.Format("GetUnReadState is have unread mails {0}", isHaveUnread));
        return isHaveUnread;
    }
    #endregion
}
