/*
 * Lets the player change their nickname: the OK button sends the typed text through the inherited
 * ChangeNickName request, and the overridden callback handles the server's reply. On an error
 * reply the numeric code is mapped to a display string and shown in an OK message box. On success
 * the nickname read from the reply is written to the global player info and to a new Authen
 * object, listeners are notified, and the dialog closes. Disposing clears the input so the next
 * opening starts empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeNickName :DialogBase
{
    public InputField NickNameInput;
    protected override void OnCreate()
    {
    }

    protected override void OnDispose()
    {
       NickNameInput.text = string.Empty;
    }

    public void OnOKButtonClicked()
    {
        // The raw text is sent without a local check, so length and validity are judged only by
        // the server's error codes handled in the callback.
        ChangeNickName(NickNameInput.text);
    }

    protected override void ChangeNickNameCallBack(SimpleJson.JsonObject json)
    {
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (result.error)
        {
            
            string msg = null;
            switch ((ServerErrorCode)result.code)
            {
                case ServerErrorCode.PLAYER_PROFILE_MISSING:
                    msg = Word.PLAYER_PROFILE_MISSING;
                    break;
                case ServerErrorCode.USERNAME_INVALID:
                    msg = Word.USERNAME_INVALID;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP:
                    msg = Word.USERNAME_INVALID;
                    break;
                case ServerErrorCode.PLAYER_NICKNAME_TOO_LONG:
                    msg = Word.USERNAME_INVALID;
                    break;
                case ServerErrorCode.PLAYER_NICKNAME_TOO_SHUT:
                    msg = Word.USERNAME_INVALID;
                    break;
                case ServerErrorCode.PLAYER_NICKNAME_ALREADY_EXIST:
                    msg = Word.PLAYER_NICKNAME_ALREADY_EXIST;
                    break;
                case ServerErrorCode.WITH_OUT_OP_TARGET:
                    msg = Word.WITH_OUT_OP_TARGET;
                    break;
                case ServerErrorCode.PLAYER_IS_NOT_BAND:
                    msg = Word.PLAYER_IS_NOT_BAND;
                    break;
                default:
                    // Codes not listed above land here and are formatted into the unknown-error
                    // text, so the player still sees the number.
                    msg = string.Format(Word.UNKNOWN_ERROR, result.code);
                    break;
            }
            MessageBox.ShowDialog(msg, MessageBox.StyleEnum.OK, null);
        }
        else
        {
            var auth = new Authen();
            Global.Instance.PlayerInfo.nickname = json["nickname"].ToString();
            auth.CurUserName = Global.Instance.PlayerInfo.nickname;
            Global.Instance.OnPlayerInfoChanged();
            Close();
        }
    }
}
