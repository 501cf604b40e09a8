/*
 * Runs an in-game dialog that binds a phone number to the logged-in player. OnClickgetPLCButton
 * starts GetPCLCode, which waits on an ImageAuthenCode dialog, requests a verification code and
 * runs a resend countdown on the button caption. OnOKButtonClicked passes the phone number and
 * code to AuthenPhone. The overridden onSetPlayerAuthPhoneCallBack either maps known error codes
 * to messages or, on success, refreshes player info and closes the dialog. OnDispose restores the
 * fields, the caption and the button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using System.Text;
using Newtonsoft.Json;
public class RegisterAccount : DialogBase
{
    #region Interface
    public InputField PhoneNoText;
    public InputField AuthenCodeText;
    public Text GetAuthenCodeText;
    public Button GetAuthenCodeButton;
    #endregion

    #region Private
    private Authen _authon = new Authen();
    #endregion

    #region Mono
    protected override void OnCreate()
    {
        GetAuthenCodeText.text = Word.GetAuthenCode;
    }
    protected override void OnDispose()
    {
        PhoneNoText.text = string.Empty;
        AuthenCodeText.text = string.Empty;
        GetAuthenCodeText.text = Word.GetAuthenCode;
        GetAuthenCodeButton.enabled = true;
    }
    #endregion

    #region UserInteraction
    public void OnOKButtonClicked()
    {
        // Both fields are required only when loginAuth is true. Otherwise empty values go on to
        // AuthenPhone.
        if (string.IsNullOrEmpty(PhoneNoText.text) && Global.Instance.loginAuth == true)
        {
            MessageBox.ShowDialog(Word.PHONE_NO_CANNOT_EMPTY, MessageBox.StyleEnum.OK);
            return;
        }
        if (string.IsNullOrEmpty(AuthenCodeText.text) && Global.Instance.loginAuth == true)
        {
            MessageBox.ShowDialog(Word.PleaseEnterPLC, MessageBox.StyleEnum.OK);
            return;
        }
        // AuthenPhone is not declared in this class, so it comes from the DialogBase chain.
        AuthenPhone(PhoneNoText.text, AuthenCodeText.text);
    }
    protected override void onSetPlayerAuthPhoneCallBack(JsonObject json)
    {
        // Re-serializes the JsonObject so Json.NET can read the shared error and code fields into
        // the header type.
        S_CallBackPacketHeader header = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (header.error)
        {
            // Fallback text for any code that the switch below does not list.
            string message = string.Format(Word.UNKNOWN_ERROR, header.code);

            ServerErrorCode errorCode = (ServerErrorCode)header.code;
            switch (errorCode)
            {
                case ServerErrorCode.PLAYER_PHONE_NUM_MISSING:
                    message = Word.PLAYER_PHONE_NUM_MISSING;
                    break;
                case ServerErrorCode.YOU_COMPLETE_THIS_ALREADY:
                    message = Word.YOU_COMPLETE_THIS_ALREADY;
                    break;
                case ServerErrorCode.PHONE_CODE_AUTH_FAIL:
                    message = Word.PHONE_CODE_AUTH_FAIL;
                    break;
                case ServerErrorCode.PLAYER_NOT_LOGIN:
                    message = Word.PLAYER_NOT_LOGIN;
                    break;
                default:
                    break;
            }

            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK);
        }

        else
        {
            // Player info is refreshed and the dialog closed only after the user dismisses the
            // success message.
            MessageBox.ShowDialog(Word.AuthenCompleted, MessageBox.StyleEnum.OK, (isok) =>
            {
                MainPageControler.Instance.GetPlayerInfo();
                Close();
            });
        }
    }
    public void OnClickgetPLCButton()
    {
        if (string.IsNullOrEmpty(PhoneNoText.text))
        {
            MessageBox.ShowDialog(Word.PHONE_NO_CANNOT_EMPTY, MessageBox.StyleEnum.OK);
            return;
        }
        StartCoroutine(GetPCLCode(PhoneNoText.text));
    }
    private IEnumerator GetPCLCode(string phoneNo)
    {
        string authen = string.Empty;
        string resultCode = string.Empty;
        string resultTimeStamp = string.Empty;
        if (!Utility.CheckNetWorkReachability())
        {
            yield break;
        }
        Transform trans = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.ImageAuthenCode);
        if (trans != null)
        {
            ImageAuthenCode controler = trans.GetComponent<ImageAuthenCode>();
            controler.SetData(phoneNo);
            controler.Handler = (string result, string code, string timeStamp) =>
             {
                 authen = result;
                 resultCode = code;
                 resultTimeStamp = timeStamp;
             };
        }
        // Waits one frame at a time until the picture-code handler sets authen. A null result ends
        // the coroutine without sending a request.
        while (authen == string.Empty)
        {
            yield return null;
        }
        if (authen == null)
        {
            yield break;
        }
        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        input["phone"] = phoneNo;
        input["code"] = resultCode;
        input["timeTmp"] = resultTimeStamp;
        input["sign"] = authen;
        GetAuthenCodeText.text = Word.GetingAuthenCode;
        // Disabled here so repeated taps cannot start a second request during the call and the
        // countdown.
        GetAuthenCodeButton.enabled = false;
        byte[] data = System.Text.Encoding.UTF8.GetBytes(input.ToString());
        WWW www = new WWW(ConfigManager.GameConfig.GetPLCCURL, data, header);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.GetPLCError, MessageBox.StyleEnum.OK);
            GetAuthenCodeText.text = Word.GetAuthenCode;
            GetAuthenCodeButton.enabled = true;
            // Each branch disposes the WWW after reading what it needs. On success this happens
            // before the countdown starts.
            www.Dispose();
            yield break;
        }
        S_AuthenCodeInfo info = JsonConvert.DeserializeObject<S_AuthenCodeInfo>(www.text);
        if (info.error)
        {
            Debug.Log(www.text);
            www.Dispose();
            MessageBox.ShowDialog(Word.GetPLCError, MessageBox.StyleEnum.OK);
            GetAuthenCodeText.text = Word.GetAuthenCode;
            GetAuthenCodeButton.enabled = true;
        }
        else
        {
            www.Dispose();
            // timer is in milliseconds. For example, 30000 gives 30, and with the post-decrement
            // the caption shows 29 down to 0, one second apart.
            int count = info.timer / 1000;
            while (count-- > 0)
            {
                GetAuthenCodeText.text = string.Format(Word.CanSendAuthenCodeAgain, count);
                yield return new WaitForSeconds(1.0f);
            }
            GetAuthenCodeButton.enabled = true;
            // Only the success path restores the caption here, because the error paths reset it
            // themselves.
            GetAuthenCodeText.text = Word.GetAuthenCode;
        }

    }
    #endregion
}
