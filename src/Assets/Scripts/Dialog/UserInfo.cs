/*
 * Shows another player's profile and gifts, fetched one of two ways chosen in SetData: by chair ID
 * through GetRoleInfo when at the table, or by UID through GetPlayerSocial otherwise. Both replies
 * are deserialized into S_SocialInfo and rendered by UpdateInfo. UpdateInfo also builds one gift
 * item per gift config and hands each item this dialog. Gift sending and friend requests likewise
 * branch on _isInTable and report server results in message boxes. OnDispose clears the texts, IDs
 * and gift items so the dialog can be spawned again with new data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserInfo : DialogBase
{
    public Sprite PlaceHolderSprite;
    public Image Avatar;

    public Text NameText;

    public Text UID;

    public Text LevelText;

    public Text GreatText;

    public Text BadText;

    public Text MultiText;

    public Transform GiftItemsContainer;

    public GameObject GiftPrefab;

    public GameObject AddFriendButton;

    private int _ID;

    private int _chairID;

    /// <summary>
    /// Set by SetData and read by the reply and gift handlers to choose the table path or the
    /// social path. OnDispose does not reset it.
    /// </summary>
    private bool _isInTable;

    protected override void OnCreate()
    {
    }

    public void SetData(int uid, int chairID,bool isIntable)
    {
        _ID = uid;
        _chairID = chairID;
        _isInTable = isIntable;
        if (isIntable)
        {
            GetRoleInfo(chairID);
        }
        else
        {
            GetPlayerSocial(_ID);
        }
    }

    protected override void GetRoleInfoCallBack(SimpleJson.JsonObject json)
    {
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<S_SocialInfo>(json.ToString());
        UpdateInfo(result);
    }

    protected override void OnDispose()
    {
        Avatar.sprite = PlaceHolderSprite;
        NameText.text = string.Empty;
        UID.text = string.Empty;
        LevelText.text = string.Empty;
        GreatText.text = string.Empty;
        BadText.text = string.Empty;
        MultiText.text = string.Empty;
        _ID = 0;
        _chairID = 0;
        // Destroy takes effect at the end of the frame, so childCount stays fixed while the loop
        // runs and every gift item is removed.
        for (int i = 0; i < GiftItemsContainer.childCount; i++)
        {
            Destroy(GiftItemsContainer.GetChild(i).gameObject);
        }
        AddFriendButton.SetActive(false);
    }

    protected override void onGetSocialPlayerByUid(SimpleJson.JsonObject json)
    {
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<S_SocialInfo>(json.ToString());
        UpdateInfo(result);
    }

    void UpdateInfo(S_SocialInfo info)
    {
        // Outside the table, a reply for a UID other than the one requested counts as a failure: a
        // message is shown and the dialog closes once it is dismissed.
        if (!_isInTable && _ID != info.playerInfo.uid)
        {
            MessageBox.ShowDialog(Word.GetUserInfoFailed, MessageBox.StyleEnum.OK, (isok) =>
            {
                Close();
            });
            return;
        }
        if (info != null)
        {
            NameText.text = info.playerInfo.nickname;
            UID.text = string.Format(Word.UID, info.playerInfo.uid);
            LevelText.text = string.Format(Word.Level, info.playerInfo.level);
            GreatText.text = info.playerInfo.beerCount.ToString();
            BadText.text = info.playerInfo.bombCount.ToString();
            MultiText.text = ConfigManager.GetCannonMulti(info.playerInfo.energy).ToString();
            AsyncImageDownload.CreateSingleton().SetAsyncImage(info.playerInfo.avatar, Avatar, null, true);
            // The add-friend button shows only when the player is not already a friend; OnDispose
            // hides it again.
            AddFriendButton.SetActive(!info.playerInfo.isFriendly);
        }
        // Gift items are appended, not replaced, so a second reply before disposal adds a second
        // set.
        foreach (var itemData in info.giftConfig)
        {
            var item = Instantiate(GiftPrefab);
            item.GetComponent<GiftItem>().SetData(itemData, this);
            item.transform.SetParent(GiftItemsContainer,false);
        }
    }

    public void SendGift2Friend(S_GiftConfig config)
    {
        // Outside the table, the SendGift dialog picks the amount and calls back into Send. At the
        // table, one unit goes straight to the chair.
        if (!_isInTable)
        {
            var dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.SendGift);
            dialog.GetComponent<SendGift>().SetData(config, Send);
        }
        else
        {
            GiftToPlayer(_chairID, config.id,1);
        }
    }

    /// <summary>
    /// account is the amount chosen in the SendGift dialog and is passed to SendGiftSocial together
    /// with the stored UID.
    /// </summary>
    public void Send(S_GiftConfig config,int account)
    {
        SendGiftSocial(_ID, config.id, account);
    }

    protected override void onSendGiftMailToPlayer(SimpleJson.JsonObject json)
    {
        // The reply carries the new balance, which overwrites local money before listeners are
        // notified through OnPlayerInfoChanged.
        long money = Convert.ToInt64(json["money"].ToString());
        Global.Instance.PlayerInfo.money = money;
        Global.Instance.OnPlayerInfoChanged();

        MessageBox.ShowDialog(Word.SendGiftSuccess, MessageBox.StyleEnum.OK, null);
    }

    protected override void SendGiftSocialCallBack(SimpleJson.JsonObject json)
    {
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (result.error)
        {
            string msg = null;
            // PARAM_MISSING and FA_ERROR_PARAMS share one message. Unlisted codes show the number
            // inside the unknown-error text.
            switch ((ServerErrorCode)result.code)
            {
                case ServerErrorCode.PARAM_MISSING:
                    msg = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.PLAYER_NOT_LOGIN:
                    msg = Word.PLAYER_NOT_LOGIN;
                    break;
                case ServerErrorCode.YOU_VIP_LEVEL_TOO_LOW:
                    msg = Word.YOU_VIP_LEVEL_TOO_LOW;
                    break;
                case ServerErrorCode.FA_ERROR_PARAMS:
                    msg = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.NOT_ENOUGH_MONEY:
                    msg = Word.NOT_ENOUGH_MONEY;
                    break;
                case ServerErrorCode.HAVE_NO_SUCH_SOCIAL:
                    msg = Word.HAVE_NO_SUCH_SOCIAL;
                    break;
                case ServerErrorCode.FA_ERROR_HAVE_NO_ROLE_IN_MANAGER:
                    msg = Word.FA_ERROR_HAVE_NO_ROLE_IN_MANAGER;
                    break;
                default:
                    msg = string.Format(Word.UNKNOWN_ERROR, result.code);
                    break;
            }
            MessageBox.ShowDialog(msg, MessageBox.StyleEnum.OK, null);
        }
        else if (_isInTable)
        {
            // On success the dialog closes only at the table; outside it, it stays open with no
            // message.
            Close();
        } 
    }

    public void OnClickBlackList()
    {
        
    }

    public void OnClickAddFriend()
    {
        Requiredsocial(_ID);
    }

    protected override void RequiredsocialCallBack(SimpleJson.JsonObject json)
    {
        // The error flag and code are parsed from the raw JSON values rather than from a typed
        // header.
        bool error = Convert.ToBoolean(json["error"].ToString());
        if (!error)
        {
            // The dialog closes once the success message is dismissed.
            MessageBox.ShowDialog(Word.AddFriendSuccess, MessageBox.StyleEnum.OK, (isok) =>
            {
                Close();   
            });
        }
        else
        {
            var code = Convert.ToInt32(json["code"].ToString());
            string msg = null;
            switch (code)
            {
                case (int)ServerErrorCode.HAS_SOCIAL_ALREADY:
                    msg = Word.HAS_SOCIAL_ALREADY;
                    break;
                case (int)ServerErrorCode.SOCIAL_STATUS_NO_ALLOW_THIS:
                    msg = Word.SOCIAL_STATUS_NO_ALLOW_THIS;
                    break;
                case (int)ServerErrorCode.YOU_CAN_NOT_OP_SELF:
                    msg = Word.YOU_CAN_NOT_OP_SELF;
                    break;
                case (int)ServerErrorCode.CAN_FIND_SUCH_PLAYER:
                    msg = Word.CAN_FIND_SUCH_PLAYER;
                    break;
                default:
                    msg = string.Format(Word.UNKNOWN_ERROR, code);
                    break;
            }
            MessageBox.ShowDialog(msg, MessageBox.StyleEnum.OK, null);
        }
    }
}
