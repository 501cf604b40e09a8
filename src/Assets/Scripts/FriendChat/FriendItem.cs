/*
 * Draws one friend row: name, online tag, uid, avatar, unread flag and a tab-dependent action
 * icon. Setting IsSelected to true swaps the background and calls ListItemBase's ItemSelected,
 * which FriendChat listens to through FriendList.itemSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


public class FriendItem : EnhancedUI.ListItemBase
{
    public Image Avatar;
    public Image OnLineTag;
    public Text NameText;
    public Image Background;
    public Sprite OnLineSprite;
    public Sprite OffLineSprite;
    public Sprite NormalBackSprite;
    public Sprite SelectedBackSprite;
    public GameObject UnReadFlag;
    public S_Friend FriendData;
    public Image ActionImage;
    public Sprite InCreaseSprite;
    public Sprite DecreaseSrpite;
    public Text UIDText;
    public Sprite DefaultHeaderSprite;

    private bool _isSelected;
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            // Only true calls ItemSelected; setting false just restores the normal background.
            Background.sprite = value ? SelectedBackSprite : NormalBackSprite;
            if(value)
            {
                ItemSelected();
            }
        }
    }

    public string SocialID
    {
        get
        {
            return FriendData != null ? FriendData.socialId : null;
        }
    }

    /// <summary>
    /// Reads and writes FriendData directly, so the unread state stays on the data when the row is
    /// bound again.
    /// </summary>
    public bool UnRead
    {
        get
        {
            return FriendData.unRead;
        }
        set
        {
            FriendData.unRead = value;
            UnReadFlag.SetActive(value);
        }
    }

    /// <summary>
    /// Binds a friend to this row; the name and online tag are guarded against a null FriendData,
    /// the later lines are not.
    /// </summary>
    public override void SetData(object objectData)
    {
        FriendData = objectData as S_Friend;
        if(FriendData != null)
        {
            NameText.text = FriendData.nickname;
            OnLineTag.sprite = FriendData.online ? OnLineSprite : OffLineSprite;
        }
        // Restores the selection stored on the data; when it is true this also calls ItemSelected
        // during binding.
        IsSelected = FriendData.IsSelected;
        UnRead = FriendData.unRead;
        // The friend tab shows the increase icon and any other tab the decrease icon, matching
        // what FriendAction does on each.
        ActionImage.sprite = FriendChat.Instance.CurrentTab == FriendChat.TabEnum.MyFriend ? InCreaseSprite : DecreaseSrpite;
        Avatar.sprite = DefaultHeaderSprite;
        // The default avatar shows until the download ends; the check reads FriendData when it
        // runs, so if the row is bound to another friend meanwhile the url no longer matches.
        AsyncImageDownload.CreateSingleton().SetAsyncImage(FriendData.avatar, Avatar, (url) =>
        {
            return url == FriendData.avatar;
        }, true);
        UIDText.text = string.Format("UID:{0}", FriendData.uid);
        
    }

    public void OnClick()
    {
        IsSelected = true;
    }

    /// <summary>
    /// Marks the row selected before FriendAction runs, so the action applies to this row's friend.
    /// </summary>
    public void OnAddButtonClick()
    {
        IsSelected = true;
        FriendChat.Instance.FriendAction();
    }

}
