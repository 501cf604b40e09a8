/*
 * Changes the account password. A coroutine checks that both fields are filled and match, then
 * posts the new password to the change-password URL. The request carries the device id, token and
 * user id as headers and a JSON body holding only the new password. Network failures and server
 * error codes are shown in message boxes. On success, the stored account entry for the current
 * user name is updated with the new password, and the dialog closes once the confirmation box is
 * dismissed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

public class ChangePassword : DialogBase
{
    public InputField NewPswd;
    public InputField ConfirmPswd;

    public void OnOKButtonClicked()
    {
        StartCoroutine(ChangePswd());
    }

    protected override void  OnCreate()
    {   
    }

    protected override void OnDispose()
    {
        NewPswd.text = string.Empty;
        ConfirmPswd.text = string.Empty;
    }

    /// <summary>
    /// Runs as a coroutine so the WWW request can be awaited with yield; each early yield break
    /// ends the attempt without sending anything.
    /// </summary>
    IEnumerator ChangePswd()
    {
        if(string.IsNullOrEmpty(NewPswd.text) || string.IsNullOrEmpty(ConfirmPswd.text))
        {
            MessageBox.ShowDialog(Word.PASSWORD_CANNOT_EMPTY, MessageBox.StyleEnum.OK, null);
            yield break;
        }
        if(NewPswd.text != ConfirmPswd.text)
        {
            MessageBox.ShowDialog(Word.PassWordNotSame, MessageBox.StyleEnum.OK,null);
            yield break;
        }
        Dictionary<string, string > header = new  Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;
        header["x-token"] = Global.Instance.Token;
        header["x-user_id"] = Global.Instance.UID.ToString();
        SimpleJson.JsonObject json = new SimpleJson.JsonObject(); 

        json["newPassword"] = NewPswd.text; 
        byte[] data = Encoding.UTF8.GetBytes(json.ToString());
        WWW www = new WWW(ConfigManager.GameConfig.CHANGE_PSWD_URL, data, header);
        yield return www;
        // A transport error stops here before the body is parsed, so only a generic failure text
        // is shown.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.ChangePswdFailed, MessageBox.StyleEnum.OK, null);
            yield break;
        }
        Debug.Log(www.text);
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(www.text);
        if(result.error)
        {
            // The message starts as the unknown-error text, so codes the switch does not list keep
            // it, with the code number included.
            string message = string.Format(Word.UNKNOWN_ERROR, result.code);
            switch ((ServerErrorCode) result.code)
            {
                case ServerErrorCode.USERNAME_OR_PASSWORDMISSING:
                    message = Word.USERNAME_OR_PASSWORDMISSING;
                    break;
                case ServerErrorCode.PHONEMISSING:
                    message = Word.PHONEMISSING;
                    break;
                case ServerErrorCode.PASSWORD_INVALID_LENGTH:
                    message = Word.PASSWORD_INVALID_LENGTH;
                    break;
                case ServerErrorCode.LOGIN_INVALID:
                    message = Word.LOGIN_INVALID;
                    break;
                case ServerErrorCode.USERNAME_OR_PASSWORD_WRONG:
                    message = Word.USERNAME_OR_PASSWORD_WRONG;
                    break;
                case ServerErrorCode.YOU_ARE_BANED:
                    message = Word.YOU_ARE_BANED;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP:
                    message = Word.PhoneNoError;
                    break;
                case ServerErrorCode.PASSWORD_TOO_SIMPLE:
                    message = Word.PASSWORD_TOO_SIMPLE;
                    break;
            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK,null);
        }
        else
        {
            // Close runs from the message box callback, while the account update below runs at
            // once, before the box is dismissed.
            MessageBox.ShowDialog(Word.ChangePswdSuccess, MessageBox.StyleEnum.OK, (isok) =>
            {
                Close();
            });
            var authen = new Authen();
            authen.AddAccount(authen.CurUserName, NewPswd.text);
            authen.CurPassWord = NewPswd.text;
        }
    }
}
