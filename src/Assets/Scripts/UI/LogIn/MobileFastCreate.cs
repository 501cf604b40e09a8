/*
 * Signs a player in with a phone number and a verification code from the server. The get-code
 * button first opens the picture-code dialog and waits for its Handler. A signed result is then
 * posted to the code URL, and a success reply disables the button for the server's timer while a
 * countdown runs on its label. The OK button posts device data, phone and code to the phone
 * fast-create URL. A success reply saves the credentials with Authen, copies the session fields to
 * Global and opens the main page.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJson;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;

public class MobileFastCreate : DialogBase
{
    #region create

    public InputField PhoneNoText;
    public InputField AuthenCodeText;

    public Text GetAuthenCodeText;
    public Button GetAuthenCodeButton;

    Authen _authon = new Authen();

    protected override void OnCreate()
    {
        GetAuthenCodeText.text = Word.GetAuthenCode;
    }

    /// <summary>
    /// Resets the inputs and the get-code button so a reused dialog starts blank and clickable.
    /// </summary>
    protected override void OnDispose()
    {
        PhoneNoText.text = string.Empty;
        AuthenCodeText.text = string.Empty;

        GetAuthenCodeText.text = Word.GetAuthenCode;
        GetAuthenCodeButton.enabled = true;
    }

    #endregion

    public void OnOKButtonClicked()
    {
        // The empty-field checks apply only when loginAuth is true, and when it is false empty
        // fields are posted as they are; loginAuth is nullable, so reading Value needs it to have
        // been set, as ChannelLogin's version check does.
        if (string.IsNullOrEmpty(PhoneNoText.text)&&Global.Instance.loginAuth.Value==true)
        {
            MessageBox.ShowDialog(Word.PHONE_NO_CANNOT_EMPTY, MessageBox.StyleEnum.OK);
            return;
        }

        if (string.IsNullOrEmpty(AuthenCodeText.text) &&Global.Instance.loginAuth.Value == true)
        {
            MessageBox.ShowDialog(Word.PleaseEnterPLC, MessageBox.StyleEnum.OK);
            return;
        }

        StartCoroutine(QuicklyStart());
    }

    IEnumerator QuicklyStart()
    {
        Loading.Show(true);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        input["sim_id"] = SystemInfo.deviceUniqueIdentifier;      //sim_id
        input["channel"] = ChannelName.Name;
        input["phone"] = PhoneNoText.text;
        input["code"] = AuthenCodeText.text;
        input["MAC"] = Global.Instance.MacAdress; 

        byte[] data = Encoding.UTF8.GetBytes(input.ToString());

        WWW www = new WWW(
            ConfigManager.GameConfig.PLCFastCreate_URL,
            data,
            header);

        yield return www;
        Loading.Hidden();

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.RegisterError, MessageBox.StyleEnum.OK);
            // The request is disposed on both paths, after its text has been read.
            www.Dispose();
            yield break;
        }

        S_QuickStartInfo info = JsonConvert.DeserializeObject<S_QuickStartInfo>(www.text);
        www.Dispose();

        if (info.error)
        {
           
            string message = string.Format(Word.UNKNOWN_ERROR, info.code);

            // Three codes have their own messages; any other keeps the generic text with the code
            // number.
            ServerErrorCode error = (ServerErrorCode)info.code;
            switch (error)
            {
                case ServerErrorCode.SIMWITHMAXUSER:
                    message = Word.SIMWITHMAXUSER;
                    break;
                case ServerErrorCode.PHONE_CODE_AUTH_FAIL:
                    message = Word.PHONE_CODE_AUTH_FAIL;
                    break;
                case ServerErrorCode.PHONEMISSING:
                    message = Word.PHONEMISSING;
                    break;
                default:
                    break;

            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK);
        }
        else
        {
            // The pair is stored only when it is missing or the saved password differs.
            if (_authon.AccountPassWordMap == null
                || !_authon.AccountPassWordMap.ContainsKey(info.nickname)
                || _authon.AccountPassWordMap[info.nickname] != info.password)
            {
                _authon.AddAccount(info.nickname, info.password);
            }

            _authon.CurUserName = info.nickname;
            _authon.CurPassWord = info.password;

            Global.Instance.Token = info.token;
            Global.Instance.UID = info.uid;
            Global.Instance.Host = info.host;
            Global.Instance.Port = info.port;


            // IsOpen only moves from true to false here, and a false from the version check is
            // kept.
            if (Global.Instance.IsOpen)
            {
                Global.Instance.IsOpen = info.isOpen;
            }
            SceneControler.Go2MainPage();
            Global.Instance.IsComFomLoginPage = true;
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

    IEnumerator GetPCLCode(string phoneNo)
    {

        // authen starts as an empty string meaning no answer yet; the Handler sets it to the
        // signed result, or to null when the picture dialog is cancelled.
        string authen = string.Empty;
        string resultCode = string.Empty;
        string resultTimeStamp = string.Empty;

        if (!Utility.CheckNetWorkReachability())
            yield break;

        Transform trans = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.ImageAuthenCode);
        if (trans != null)
        {
            var controler = trans.GetComponent<ImageAuthenCode>();
            controler.SetData(phoneNo);
            controler.Handler = new GenericDelegate<string, string, string>((result, code, timeStamp) =>
            {
                authen = result;
                resultCode = code;
                resultTimeStamp = timeStamp;
            });
        }

        // Polls once per frame until the picture dialog answers.
        while (authen == string.Empty)
            yield return null;

        // null means the dialog closed without a matching code, so nothing is sent.
        if (authen == null)
            yield break;

        Debug.Log(authen);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        input["phone"] = phoneNo;
        input["code"] = resultCode;
        input["timeTmp"] = resultTimeStamp;
        input["sign"] = authen;
        Debug.Log(input.ToString());
        GetAuthenCodeText.text = Word.GetingAuthenCode;

        byte[] data = Encoding.UTF8.GetBytes(input.ToString());

        WWW www = new WWW(ConfigManager.GameConfig.GetPLCCURL, data, header);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.GetPLCError, MessageBox.StyleEnum.OK);
            GetAuthenCodeText.text = Word.GetAuthenCode;
            www.Dispose();
            yield break;
        }
        Debug.Log(www.text + ":::::::::");
        S_AuthenCodeInfo info = JsonConvert.DeserializeObject<S_AuthenCodeInfo>(www.text);
        www.Dispose();

        // An error reply restores the label; the button has not been disabled on this path.
        if (info.error)
        {
            MessageBox.ShowDialog(Word.GetPLCError, MessageBox.StyleEnum.OK);
            GetAuthenCodeText.text = Word.GetAuthenCode;
        }
        else
        {
            // Code 4021 in a reply without the error flag gets its own message and no countdown.
            if (info.code == 4021)
            {
                MessageBox.ShowDialog(Word.GetPLCNoMore, MessageBox.StyleEnum.OK);
                GetAuthenCodeText.text = Word.GetAuthenCode;
                yield break;
            }

            // Disabling the Button component makes it ignore clicks until the countdown ends.
            GetAuthenCodeButton.enabled = false;
            // timer is in milliseconds and integer division cuts it to whole seconds: 60000 gives
            // 60 passes showing 59 down to 0, one second apart, and a timer under 1000 gives no
            // countdown.
            int count = info.timer / 1000;

            while (count-- > 0)
            {
                GetAuthenCodeText.text = string.Format(Word.CanSendAuthenCodeAgain, count);
                yield return new WaitForSeconds(1f);

            }
            GetAuthenCodeButton.enabled = true;
            GetAuthenCodeText.text = Word.GetAuthenCode;
        }
    }
}
