/*
 * Shows one player's profile in a dialog and lets the viewer send that player a friend request.
 * Show fills the avatar asynchronously and fills the text fields, and it keeps the player's uid.
 * OnAddFriendButtonClicked passes that uid to Requiredsocial, and the server's answer comes back
 * through RequiredsocialCallBack. Show must run before the add-friend button is used, since _uid
 * stays 0 until then.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;

public class BullFightPlayerDetail : DialogBase
{
    #region Serialized Fields
    public Image Header;
    public Text NickNameText;
    public Text UIDText;
    public Text LevelText;
    public Text VIPText;
    public Text GoldText;
    public Text GunMultiText;
    #endregion

    #region Private Variabls
    /// <summary>
    /// Set only by Show; this is the uid the add-friend request targets.
    /// </summary>
    private int _uid;
    #endregion

    protected override void OnCreate()
    {
    }

    protected override void OnDispose()
    {
    }


    public void Show(S_Player info)
    {
        AsyncImageDownload.CreateSingleton().SetAsyncImage(info.avatar, Header, null, true);
        NickNameText.text = info.nickname;
        UIDText.text = string.Format("UID:{0}", info.uid);
        LevelText.text = info.level.ToString();
        VIPText.text = info.vip_level.ToString();
        GoldText.text = info.money.ToString();
        // info.cannon is a key into the cannon config, and the shown value is that config's
        // cannonMulti, not the key itself.
        GunMultiText.text = ConfigManager.GetCannonMultiConfig(info.cannon).cannonMulti.ToString();
        _uid = info.uid;
    }

    public void OnCloseButtonClicked()
    {
        // Hands this object back to BullFightFactory through DeSpwan rather than calling Close.
        BullFightFactory.Instance.DeSpwan(transform);
    }

    public void OnAddFriendButtonClicked()
    {
        Requiredsocial(_uid);
    }

    protected override void RequiredsocialCallBack(JsonObject json)
    {
        // The flag is parsed from its string form, and Convert.ToBoolean throws FormatException on
        // anything other than "true" or "false", in any case.
        bool error = Convert.ToBoolean(json["error"].ToString());

        if (!error)
        {
            // On success this dialog closes only once the OK button of the message box is pressed.
            MessageBox.ShowDialog(Word.AddFriendSuccess, MessageBox.StyleEnum.OK, isok => Close());
        }
        else
        {
            int code = Convert.ToInt32(json["code"].ToString());

            string errorMessage = null;
            switch (code)
            {
                case (int)ServerErrorCode.HAS_SOCIAL_ALREADY:
                    errorMessage = Word.HAS_SOCIAL_ALREADY;
                    break;
                case (int)ServerErrorCode.SOCIAL_STATUS_NO_ALLOW_THIS:
                    errorMessage = Word.SOCIAL_STATUS_NO_ALLOW_THIS;
                    break;
                case (int)ServerErrorCode.YOU_CAN_NOT_OP_SELF:
                    errorMessage = Word.YOU_CAN_NOT_OP_SELF;
                    break;
                case (int)ServerErrorCode.CAN_FIND_SUCH_PLAYER:
                    errorMessage = Word.CAN_FIND_SUCH_PLAYER;
                    break;
                default:
                    // Any unmapped code is formatted into the generic text, and an error message
                    // box leaves this dialog open.
                    errorMessage = string.Format(Word.UNKNOWN_ERROR, code);
                    break;
            }

            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK, null);
        }

    }

}
