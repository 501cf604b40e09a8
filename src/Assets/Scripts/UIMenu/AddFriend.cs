/*
 * Lets the player enter another player's UID and reacts to the server's reply. OnClickOK rejects
 * empty, non-numeric or zero input with a message box; otherwise it passes the number to the
 * inherited Requiredsocial call. The JSON reply is handled in the RequiredsocialCallBack override,
 * which either confirms success or maps the error code to a message.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SimpleJson;
using System;

public class AddFriend : DialogBase {
    public InputField UIDInput;
    protected override void OnCreate() {
        // The input is cleared on create and on dispose, so a reopened dialog never shows the
        // previous UID.
        UIDInput.text = string.Empty;
    }

    protected override void OnDispose() {
        UIDInput.text = string.Empty;
    }

    public void OnClickOK() {
        if(string.IsNullOrEmpty(UIDInput.text)) {
            MessageBox.ShowDialog(Word.AddFriendUIDNull, MessageBox.StyleEnum.OK);
            return;
        }
        int uid = 0;
        // TryParse fails on text such as "abc" or on values beyond the int range, and a parsed 0
        // is rejected as well, so "0" also shows InvalideUID.
        if(!int.TryParse(UIDInput.text, out uid) || uid == 0) {
            MessageBox.ShowDialog(Word.InvalideUID, MessageBox.StyleEnum.OK);
            return;
        }
        Requiredsocial(uid);
    }

    protected override void RequiredsocialCallBack(JsonObject json) {
        // The error flag is converted from its string form, so text such as "True" or "False" is
        // accepted.
        bool error = Convert.ToBoolean(json["error"].ToString());
        if (!error) {
            // The dialog closes only after the player dismisses the success box; the isok argument
            // is ignored.
            MessageBox.ShowDialog(Word.AddFriendSuccess, MessageBox.StyleEnum.OK, delegate (bool isok) {
                Close();
            });
        }
        else {
            int code = Convert.ToInt32(json["code"].ToString());
            string msg = null;
            switch (code) {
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
                case (int)ServerErrorCode.HAVE_SOCIAL_IGNORE:
                    msg = Word.HAVE_SOCIAL_IGNORE;
                    break;
                default:
                    // Any unlisted code is formatted into the message, so the player still sees
                    // the raw number.
                    msg = string.Format(Word.UNKNOWN_ERROR, code);
                    break;
            }
            MessageBox.ShowDialog(msg, MessageBox.StyleEnum.OK);
        }
    }
} 
