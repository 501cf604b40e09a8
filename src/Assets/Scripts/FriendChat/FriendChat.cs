/*
 * Runs the friend dialog, with four tabs: friends with a chat pane, a blacklist, an add-friend
 * popup and incoming applications. Changing CurrentTab resets both scrollers and the chat pane,
 * clears the selection, and asks for the social list of that tab. The overridden network callbacks
 * then fill the list, switching on CurrentTab, so a reply is always drawn for whichever tab is
 * current when it arrives. Most successful server actions redraw by assigning CurrentTab to
 * itself, which reruns that whole reset-and-fetch path. Selecting a friend loads that friend's
 * history into TalkingControler and marks the conversation read.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


public class FriendChat : DialogBase
{
    /// <summary>
    /// The integer values double as indexes into TabButtons and as the argument that
    /// OnTabItemClicked receives.
    /// </summary>
    public enum TabEnum
    {
        MyFriend = 0,
        BlackList = 1,
        AddFriend = 2,
        ApplyList = 3
    }

    /// <summary>
    /// Row heights handed to the scrollers: one friend per row, and one row of grouped
    /// applications.
    /// </summary>
    private const float FriendItemHeight = 119f;
    private const float ApplyItemHeight = 220f;

    /// <summary>
    /// Number of applications grouped into each ApplyList row.
    /// </summary>
    private const int ColumnCountOfApplyItem = 3;

    public GameObject ApplyPanel;
    public GameObject FriendChatPanel;
    public GameObject BlackListPanel;
    public GameObject ChatPanel;
    public GameObject ApplyRedDot;
    public GameObject FriendRedDot;
    public GameObject HaveNoFirend;
    public GameObject HaveNoHistory;
    public GameObject HaveNoApplyList;
    public EnhancedUI.EnhancedScroller FriendList;
    public Talking TalkingControler;
    public List<ToggleButton> TabButtons;
    public EnhancedUI.EnhancedScroller ApplyList;
    public InputField MessageInput;
    public InputField BlackListUID;
    public InputField SearchInput;
    public GameObject RemoveSearchContentButton;
    public GameObject SearchButton;

    /// <summary>
    /// Current selection as two fields: the item, and the uid used to ignore a click on the friend
    /// already open.
    /// </summary>
    private FriendItem _selectedFriendItem;
    private int? _selectedUID;
    /// <summary>
    /// Last list received for the current tab; searching, unread lookups and the red-dot recount
    /// all read it.
    /// </summary>
    private S_SocialList _currentSocialList;
    /// <summary>
    /// Uid kept between Track and its callback, which starts the game with it.
    /// </summary>
    private int _trackUID;

    /// <summary>
    /// Set in Start; FriendItem and Talking reach this dialog through it.
    /// </summary>
    public static FriendChat Instance;

    private TabEnum _currentTab;
    public TabEnum CurrentTab
    {
        get
        {
            return _currentTab;
        }
        // Even setting the same value runs the full reset and a new server request; callbacks use
        // CurrentTab = CurrentTab as a reload.
        set
        {
            // Unchecks the old button before _currentTab is overwritten, because the index comes
            // from the old value.
            TabButtons[(int)_currentTab].IsChecked = false;

            FriendList.Reset();
            ApplyList.Reset();

            _currentTab = value;
            TabButtons[(int)_currentTab].IsChecked = true;
            ApplyPanel.SetActive(false);
            FriendChatPanel.SetActive(false);
            ChatPanel.SetActive(false);
            BlackListPanel.SetActive(false);
            TalkingControler.Clear();

            _selectedFriendItem = null;
            _currentSocialList = null;

            // AddFriend has no case, so setting it would leave every panel hidden;
            // OnTabItemClicked opens a popup for it instead.
            switch (value)
            {
                case TabEnum.MyFriend:
                    FriendChatPanel.SetActive(true);
                    ChatPanel.SetActive(true);
                    // Asks from 0 to int.MaxValue, so the whole list comes back in one reply.
                    Getsocial(0, int.MaxValue, FriendType.GoodFriend);
                    break;
                case TabEnum.ApplyList:
                    ApplyPanel.SetActive(true);
                    Getsocial(0, int.MaxValue, FriendType.ApplyList);
                    break;
                case TabEnum.BlackList:
                    FriendChatPanel.SetActive(true);
                    BlackListPanel.SetActive(true);
                    Getsocial(0, int.MaxValue, FriendType.BlackList);
                    break;
            }
        }
    }

    void Start()
    {
        Instance = this;
    }

    protected override void OnCreate()
    {
        // Runs the setter, so opening the dialog always shows the friend tab and requests that
        // list.
        CurrentTab = TabEnum.MyFriend;
        FriendList.itemSelected = OnFriendItemSelected;
        FriendRedDot.SetActive(Global.Instance.hasOfflineMessage);
        ApplyRedDot.SetActive(Global.Instance.hasNewSocial);
    }

    /// <summary>
    /// Handler for a click on a friend row.
    /// </summary>
    private void OnFriendItemSelected(EnhancedUI.ListItemBase item)
    {
        FriendItem friendItem = item as FriendItem;
        if (friendItem == null) return;
        if (friendItem.FriendData == null) return;
        // A second click on the friend already open does nothing, so the history is not fetched
        // again.
        if (_selectedUID != null && _selectedUID == friendItem.FriendData.uid)
            return;
        // Only one row shows the selected background; the previous one is turned off first.
        if (_selectedFriendItem != null && _selectedFriendItem != friendItem)
            _selectedFriendItem.IsSelected = false;
        _selectedFriendItem = friendItem;
        _selectedUID = friendItem.FriendData.uid;
        // Chat loads only on the friend tab; on the blacklist, selecting just records the target
        // for FriendAction.
        if (CurrentTab == TabEnum.MyFriend && _selectedFriendItem != null)
        {
            TalkingControler.FriendAvatar = _selectedFriendItem.FriendData.avatar;
            TalkingControler.Clear();
            // The history is fetched as a coroutine while ReadMessageSocial goes out at once; the
            // two replies are handled independently.
            StartCoroutine(TalkingControler.Refresh(_selectedFriendItem.SocialID));
            ReadMessageSocial(_selectedFriendItem.SocialID);
        }
    }

    public void OnFindButtonClick()
    {
    }

    protected override void OnDispose()
    {
        SearchInput.text = string.Empty;
    }

    public void OnTabItemClicked(int tab)
    {
        if ((TabEnum)tab == TabEnum.AddFriend)
        {
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.AddFriend);
        }
        else
        {
            CurrentTab = (TabEnum)tab;
        }
    }

    /// <summary>
    /// Deserializes the reply and draws it by CurrentTab, not by the type that was requested.
    /// </summary>
    protected override void onGetSocialListByType(JsonObject json)
    {
        _currentSocialList = JsonConvert.DeserializeObject<S_SocialList>(json.ToString());
        if (_currentSocialList == null) return;
        switch (CurrentTab)
        {
            case TabEnum.MyFriend:
                if(_currentSocialList.socials.Count != 0)
                {
                    HaveNoFirend.SetActive(false);
                    // Sorts with S_Friend's default comparer before showing.
                    _currentSocialList.socials.Sort();
                    RefreshData(_currentSocialList.socials);
                }
                else
                {
                    HaveNoFirend.SetActive(true);
                }
                break;
            case TabEnum.ApplyList:
                // The scroller receives the grouped rows, so the red dot and the main-page flag
                // depend on the row count; any application makes at least one row.
                var list = Utility.SpliteList<S_Friend>(_currentSocialList.socials, ColumnCountOfApplyItem);
                ApplyRedDot.SetActive(list.Count != 0);
                MainPageControler mainPage = Camera.main.GetComponent<MainPageControler>();
                mainPage.onSysSocialNotify(null, list.Count != 0);
                if(list.Count != 0)
                {
                    HaveNoApplyList.SetActive(false);
                    ApplyList.Refresh(list, ApplyItemHeight);
                }
                else
                {
                    HaveNoApplyList.SetActive(true);
                }
                break;
            case TabEnum.BlackList:
                // The blacklist reuses the HaveNoFirend marker for its empty state and hides the
                // other two markers first.
                HaveNoFirend.SetActive(false);
                HaveNoApplyList.SetActive(false);
                HaveNoHistory.SetActive(false);
                if (_currentSocialList.socials.Count != 0)
                {
                    RefreshData(_currentSocialList.socials);
                }
                else
                {
                    HaveNoFirend.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// Clears the search text and the selection; the list itself is redrawn by OnSearchValueChanged
    /// when the text changes.
    /// </summary>
    public void OnRemoveSearchContentButtonClicked()
    {
        SearchInput.text = string.Empty;
        _selectedFriendItem = null;
        _selectedUID = null;
    }

    /// <summary>
    /// Server lookup by the typed text, only on the friend tab: the list is emptied now and
    /// onSelectSocialPlayerByUid fills it with the single result.
    /// </summary>
    public void OnSearch()
    {
        if (string.IsNullOrEmpty(SearchInput.text))
        {
            return;
        }
        if (CurrentTab != TabEnum.MyFriend)
        {
            return;
        }
        List<S_Friend> list = new List<S_Friend>();
        RefreshData(list);
        SelectSocialPlayerByUid(SearchInput.text);
    }

    /// <summary>
    /// Local filter as the user types: keeps each friend whose uid digits or nickname contain the
    /// text, case-sensitively; "12" keeps uid 31245 and the nickname "a12".
    /// </summary>
    public void OnSearchValueChanged(string content)
    {
        if (_currentSocialList == null) return;
        List<S_Friend> list = new List<S_Friend>();
        if (string.IsNullOrEmpty(content))
        {
            // Empty text shows the full cached list again and hides the clear and search buttons.
            list = _currentSocialList.socials;
            RemoveSearchContentButton.SetActive(false);
            SearchButton.SetActive(false);
        }
        else
        {
            foreach (var item in _currentSocialList.socials)
            {
                if (item.uid.ToString().Contains(content) || item.nickname.Contains(content))
                {
                    list.Add(item);
                }
            }
            RemoveSearchContentButton.SetActive(true);
            SearchButton.SetActive(true);
        }
        RefreshData(list);

    }

    /// <summary>
    /// Handles the reply to ReadMessageSocial; an "already read" error code counts as success.
    /// </summary>
    protected override void ReadMessageSocialCallBack(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_CallBackPacketHeader callBackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (!callBackHeader.error || callBackHeader.code == (int)ServerErrorCode.SOCIAL_MESG_ALLREAD)
        {
            string socialID = json["socialId"].ToString();
            // Prefers the row on screen, whose UnRead setter also updates its data and flag;
            // otherwise only the cached entry changes.
            FriendItem item = GetVisiableFriendItem(socialID);
            if (item != null)
                item.UnRead = false;
            else
            {
                S_Friend data = GetSocialData(socialID);
                if (data != null) data.unRead = false;
            }
            if (_currentSocialList == null) return;

            // Recounts every cached friend: the global flag, the main page and the red dot stay on
            // while any friend still has unread messages.
            bool hasOfflineMessage = false;
            foreach (var friend in _currentSocialList.socials)
            {
                if (friend.unRead)
                {
                    hasOfflineMessage = true;
                    break;
                }
            }
            Global.Instance.hasOfflineMessage = hasOfflineMessage;
            MainPageControler mainPage = Camera.main.GetComponent<MainPageControler>();
            mainPage.onSysSocialNotify(hasOfflineMessage, null);
            FriendRedDot.SetActive(hasOfflineMessage);
        }
    }

    public void AgreeApply(S_Friend friend)
    {
        AcceptSocial(friend.socialId);
    }

    public void RefuseApply(S_Friend friend)
    {
        Refusesocial(friend.socialId);
    }

    /// <summary>
    /// "*" is sent in place of a social id to accept or refuse every application at once.
    /// </summary>
    public void AdreeAll()
    {
        AcceptSocial("*");
    }

    public void RefusesAll()
    {
        Refusesocial("*");
    }

    /// <summary>
    /// Pushed when an application is accepted; redraws only if the applications tab is open.
    /// </summary>
    protected override void onAcceptSocialId(JsonObject json)
    {
        if (CurrentTab == TabEnum.ApplyList)
        {
            CurrentTab = CurrentTab;
        }
    }

    /// <summary>
    /// Pushed for a friend event: the friend tab redraws, any other tab only turns on the friend
    /// red dot and notifies the main page.
    /// </summary>
    protected override void onRequestSocialId(JsonObject json)
    {
        Debug.Log(json.ToString());
        if (CurrentTab == TabEnum.MyFriend)
        {
            CurrentTab = CurrentTab;
        }
        else
        {
            FriendRedDot.SetActive(true);
            MainPageControler mainPage = Camera.main.GetComponent<MainPageControler>();
            mainPage.onSysSocialNotify(true, false);
        }
    }

    protected override void onRefuseSocialId(JsonObject json)
    {
        Debug.Log(json.ToString());
        CurrentTab = CurrentTab;
    }

    protected override void onRequestSocialByUid(JsonObject json)
    {
        ApplyRedDot.SetActive(true);
    }

    /// <summary>
    /// Needs text and an open chat; the input is cleared only in SocialMessageCallBack on success,
    /// so a failed send keeps the typed text.
    /// </summary>
    public void SendMsg()
    {
        if (string.IsNullOrEmpty(MessageInput.text))
        {
            return;
        }
        if (_selectedFriendItem == null)
        {
            return;
        }
        SocialMessage(_selectedFriendItem.SocialID, MessageInput.text);
    }

    /// <summary>
    /// Pushed for an incoming chat message; ignored outside the friend tab.
    /// </summary>
    protected override void onSocialMessage(JsonObject json)
    {
        Debug.Log(json.ToString());
        if (CurrentTab != TabEnum.MyFriend)
        {
            return;
        }
        S_ChatHistory msg = JsonConvert.DeserializeObject<S_ChatHistory>(json.ToString());
        // A message for the open chat is appended and marked read at once; for any other chat it
        // only sets that friend's unread flag and the red dot.
        if (_selectedFriendItem != null && _selectedFriendItem.SocialID == msg.socialId)
        {
            TalkingControler.AddMessage(msg);
            ReadMessageSocial(msg.socialId);
        }
        else
        {
            FriendItem item = GetVisiableFriendItem(msg.socialId);
            if (item != null)
                item.UnRead = true;
            else
            {
                S_Friend data = GetSocialData(msg.socialId);
                if (data != null) data.unRead = true;
            }
            FriendRedDot.SetActive(true);
        }
    }

    protected override void SocialMessageCallBack(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_CallBackPacketHeader callBackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (!callBackHeader.error)
        {
            // On success the sent message sits under the "message" key and is appended to the chat
            // like an incoming one.
            S_ChatHistory msg = JsonConvert.DeserializeObject<S_ChatHistory>(json["message"].ToString());
            TalkingControler.AddMessage(msg);
            MessageInput.text = string.Empty;
        }
        else
        {
            // Maps known error codes to their texts; any other code shows the unknown-error text
            // formatted with the code.
            string tip = null;
            switch ((ServerErrorCode)callBackHeader.code)
            {
                case ServerErrorCode.FA_ERROR_PARAMS:
                    tip = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.HAVE_NO_SUCH_SOCIAL:
                    tip = Word.HAVE_NO_SUCH_SOCIAL;
                    break;
                case ServerErrorCode.SOCIAL_STATUS_NO_ALLOW_THIS:
                    tip = Word.SOCIAL_STATUS_NO_ALLOW_THIS;
                    break;
                default:
                    tip = string.Format(Word.UNKNOWN_ERROR, callBackHeader.code);
                    break;
            }
            MessageBox.ShowDialog(tip, MessageBox.StyleEnum.OK, null);
        }
    }

    /// <summary>
    /// Finds the uid of the row flagged selected among the rows in FriendList's container; null
    /// outside the friend tab or when no row is flagged.
    /// </summary>
    private int? GetSelectedFriendUID()
    {
        if (CurrentTab != TabEnum.MyFriend)
        {
            return null;
        }
        if (FriendList == null)
        {
            return null;
        }
        for (int i = 0; i < FriendList.listItemContainer.childCount; i++)
        {
            Transform child = FriendList.listItemContainer.GetChild(i);
            if (child == null)
            {
                continue;
            }
            FriendItem item = child.GetComponent<FriendItem>();
            if (item == null)
            {
                continue;
            }
            if (item.IsSelected && item.FriendData != null)
            {
                return item.FriendData.uid;
            }
        }
        return null;
    }

    /// <summary>
    /// Looks only through the rows in FriendList's container, so a friend without a row there gives
    /// null and callers update the cached data instead.
    /// </summary>
    private FriendItem GetVisiableFriendItem(string socialID)
    {
        if (CurrentTab != TabEnum.MyFriend)
        {
            return null;
        }
        if (FriendList == null)
        {
            return null;
        }
        for (int i = 0; i < FriendList.listItemContainer.childCount; i++)
        {
            FriendItem item = FriendList.listItemContainer.GetChild(i).GetComponent<FriendItem>();
            if (item == null)
            {
                continue;
            }
            if (item.SocialID == socialID)
                return item;
        }
        return null;
    }

    /// <summary>
    /// Linear search of the cached list by social id; null when nothing is cached or nothing
    /// matches.
    /// </summary>
    private S_Friend GetSocialData(string socialID)
    {
        if (_currentSocialList == null) return null;
        foreach (var data in _currentSocialList.socials)
        {
            if (data.socialId == socialID)
                return data;
        }
        return null;
    }

    /// <summary>
    /// The row's action button: on the friend tab it opens the action popup, on any other tab it
    /// removes the selected player from the blacklist.
    /// </summary>
    public void FriendAction()
    {
        if (CurrentTab == TabEnum.MyFriend)
        {
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.FriendAction);
        }
        else
        {
            if (_selectedFriendItem != null)
                RemoveIgnoreSocial(_selectedFriendItem.FriendData.socialId);
        }
    }

    /// <summary>
    /// Opens the profile only when the held item, the row flagged selected in the container and
    /// _selectedUID all agree on the same uid.
    /// </summary>
    public void ShowFriendDetail()
    {
        if (_selectedFriendItem == null)
            return;
        if (CurrentTab != TabEnum.MyFriend)
            return;
        if (_selectedFriendItem.FriendData == null)
            return;
        int? uid = GetSelectedFriendUID();
        if (uid != null && uid==_selectedFriendItem.FriendData.uid)
        {
            if(_selectedUID != null && _selectedFriendItem.FriendData.uid==_selectedUID.Value)
            {
                Transform showDetail = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UserInfo);
                showDetail.GetComponent<UserInfo>().SetData(_selectedFriendItem.FriendData.uid, 0, false);
            }
        }
    }

    /// <summary>
    /// Blacklists the selected friend; allowed only from the friend tab.
    /// </summary>
    public void Add2BlackList()
    {
        if (_selectedFriendItem == null)
        {
            return;
        }
        if (CurrentTab != TabEnum.MyFriend)
        {
            return;
        }
        Ignoresocial(_selectedFriendItem.FriendData.uid);
    }

    /// <summary>
    /// Pushed when an ignore takes effect; redraws only the friend tab.
    /// </summary>
    protected override void onIgnoreSocial(JsonObject json)
    {
        if (CurrentTab != TabEnum.MyFriend)
        {
            return;
        }
        CurrentTab = CurrentTab;
    }

    /// <summary>
    /// On success the current tab redraws so the friend or blacklist list reflects the change.
    /// </summary>
    protected override void IgnoresocialCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callBackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (!callBackHeader.error)
        {
            CurrentTab = CurrentTab;
        }
        else
        {
            string tip = null;
            switch ((ServerErrorCode)callBackHeader.code)
            {
                case ServerErrorCode.PLAYER_NOT_EXIST:
                    tip = Word.PLAYER_NOT_EXIST;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_OP_SELF:
                    tip = Word.BLACK_YOU_CAN_NOT_OP_SELF;
                    break;
                case ServerErrorCode.FA_ERROR_PARAMS:
                    tip = Word.FA_ERROR_PARAMSL;
                    break;
                default:
                    tip = string.Format(Word.UNKNOWN_ERROR, callBackHeader.code);
                    break;
            }
            MessageBox.ShowDialog(tip, MessageBox.StyleEnum.OK, null);
        }

    }

    /// <summary>
    /// Blacklists by a typed uid; a non-numeric entry shows an error, and the field is cleared once
    /// the request is sent, whatever the server replies.
    /// </summary>
    public void MoveUID2BlackList()
    {
        if (string.IsNullOrEmpty(BlackListUID.text))
        {
            return;
        }
        int uid;
        if (!int.TryParse(BlackListUID.text, out uid))
        {
            MessageBox.ShowDialog(Word.InvalideUID, MessageBox.StyleEnum.OK);
            return;
        }
        Ignoresocial(uid);
        BlackListUID.text = string.Empty;
    }

    public void Track()
    {
        // Uid 0 is treated as no target and nothing is sent.
        if (_selectedFriendItem != null && _selectedFriendItem.FriendData != null && _selectedFriendItem.FriendData.uid != 0)
        {
            _trackUID = _selectedFriendItem.FriendData.uid;
            CheckSocialCanTrack(_trackUID);
        }
    }

    protected override void CheckSocialCanTrackCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callBackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callBackHeader.error)
        {
            // Starts with the unknown-error text and replaces it for the four codes that have
            // their own message.
            string tip = string.Format(Word.UNKNOWN_ERROR, callBackHeader.code);
            switch ((ServerErrorCode)callBackHeader.code)
            {
                case ServerErrorCode.PLAYER_NOT_LOGIN:
                    tip = Word.TRACK_PLAYER_NOT_LOGIN;
                    break;
                case ServerErrorCode.FA_HAVE_NO_TC_ID_IN_SESSION:
                    tip = Word.TRACK_FA_HAVE_NO_TC_ID_IN_SESSION;
                    break;
                case ServerErrorCode.FA_CAN_NOT_ENTER_PRIVATE_ROOM:
                    tip = Word.TRACK_FA_CAN_NOT_ENTER_PRIVATE_ROOM;
                    break;
                case ServerErrorCode.FA_CAN_NOT_ENTER_ROOM:
                    tip = Word.TRACK_FA_CAN_NOT_ENTER_ROOM;
                    break;
            }
            MessageBox.ShowDialog(tip, MessageBox.StyleEnum.OK, null);
        }
        else
        {
            // On success the tracked uid travels to the game scene through a new GameContext set
            // on Global, and this dialog closes before loading starts.
            GameContext context = new GameContext();
            context.TrackUID = _trackUID;
            Global.Instance.Context = context;
            Close();
            SceneControler.Go2GameLoading();
        }
    }

    protected override void RemoveIgnoreSocialCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callBackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (!callBackHeader.error)
        {
            CurrentTab = CurrentTab;
        }
        else
        {
            string tip = null;
            switch ((ServerErrorCode)callBackHeader.code)
            {
                case ServerErrorCode.HAVE_NO_SUCH_SOCIAL:
                    tip = Word.HAVE_NO_SUCH_SOCIAL;
                    break;
                case ServerErrorCode.SOCIAL_STATUS_NO_ALLOW_THIS:
                    tip = Word.SOCIAL_STATUS_NO_ALLOW_THIS;
                    break;
                case ServerErrorCode.FA_ERROR_PARAMS:
                    tip = Word.FA_ERROR_PARAMSL;
                    break;
                default:
                    tip = string.Format(Word.UNKNOWN_ERROR, callBackHeader.code);
                    break;
            }
            MessageBox.ShowDialog(tip, MessageBox.StyleEnum.OK, null);
        }
    }

    /// <summary>
    /// Asks for confirmation first; the social id is read now, so the request targets this friend
    /// even if the selection changes while the box is open.
    /// </summary>
    public void DeleteFriend()
    {
        if (_selectedFriendItem == null)
        {
            return;
        }
        string socialId = _selectedFriendItem.FriendData.socialId;
        MessageBox.ShowDialog(Word.DeleteFriendConfirm, MessageBox.StyleEnum.OKCancel, (bool isok) =>
        {
            if (isok)
            {
                Relievesocial(socialId);
            }
        });
    }

    protected override void RelievesocialCallBack(JsonObject json)
    {
        S_CallBackPacketHeader callBackHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (!callBackHeader.error)
        {
            CurrentTab = CurrentTab;
        }
        else
        {
            string tip = null;
            switch ((ServerErrorCode)callBackHeader.code)
            {
                case ServerErrorCode.HAVE_NO_SUCH_SOCIAL:
                    tip = Word.HAVE_NO_SUCH_SOCIAL;
                    break;
                case ServerErrorCode.SOCIAL_STATUS_NO_ALLOW_THIS:
                    tip = Word.SOCIAL_STATUS_NO_ALLOW_THIS;
                    break;
                case ServerErrorCode.FA_ERROR_PARAMS:
                    tip = Word.FA_ERROR_PARAMSL;
                    break;
                default:
                    tip = string.Format(Word.UNKNOWN_ERROR, callBackHeader.code);
                    break;
            }
            MessageBox.ShowDialog(tip, MessageBox.StyleEnum.OK, null);
        }
    }

    /// <summary>
    /// Pushed when a friendship ends; redraws only the friend tab.
    /// </summary>
    protected override void onRelieveSocialId(JsonObject json)
    {
        if (CurrentTab == TabEnum.MyFriend)
        {
            CurrentTab = CurrentTab;
        }
    }

    /// <summary>
    /// Turns the lookup reply into a single S_Friend row, mapping vip_level to vip; a null result
    /// leaves the list empty from OnSearch.
    /// </summary>
    protected override void onSelectSocialPlayerByUid(JsonObject json)
    {
        Debug.Log(json.ToString());
        List<S_Friend> list = new List<S_Friend>();
        S_SocialInfo data = JsonConvert.DeserializeObject<S_SocialInfo>(json.ToString());
        if(data != null)
        {
            S_Friend friend = new S_Friend();
            friend.socialId = data.socialId;
            friend.uid = data.playerInfo.uid;
            friend.nickname = data.playerInfo.nickname;
            friend.sex = data.playerInfo.sex;
            friend.avatar = data.playerInfo.avatar;
            friend.vip = data.playerInfo.vip_level;

            list.Add(friend);
            RefreshData(list);
        }
    }

    /// <summary>
    /// Every redraw clears the selection, since the scroller binds new data to its rows.
    /// </summary>
    private void RefreshData(List<S_Friend> data)
    {
        _selectedUID = null;
        _selectedFriendItem = null;
        FriendList.Refresh(Utility.ToObjects<S_Friend>(data), FriendItemHeight);
    }

    /// <summary>
    /// Enter runs the same search as the search button.
    /// </summary>
    void Update()
    {
        if (Utility.IsPressedEnterKey)
            OnSearch();
    }
    
}
