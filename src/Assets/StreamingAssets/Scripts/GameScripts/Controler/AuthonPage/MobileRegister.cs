/*
 * Runs a registration dialog that checks the typed account fields, can fetch a phone verification
 * code, and posts a JSON sign-up request. Global.Instance.loginAuth decides both the target URL
 * and which phone value is sent. OnOKButtonClicked validates the input and starts the Regist
 * coroutine. When Authen.CheckLoginRegisterResult accepts the reply, the credentials are stored
 * through the private Authen instance and the main page loads. OnClickgetPLCButton starts
 * GetPCLCode, which opens an ImageAuthenCode dialog, waits for its handler, requests the code and
 * counts down before re-enabling the button, while OnDispose resets every field and the button.
 */
using SimpleJson;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
public class MobileRegister : DialogBase
{
    #region Interface
    public InputField NickNameText;
    public InputField PasswordText;
    public InputField ConfirmText;
    public InputField PhoneNoText;
    public InputField PLCText;
    public Text CountDownText;
    public Button GetPLCButton;
    public GameObject InfoText;
    #endregion

    #region Private
    private Authen _authon = new Authen();
    #endregion

    #region Mono
    protected override void OnCreate()
    {
        // InfoText shows only when loginAuth is false. The cast needs loginAuth to hold a value,
        // and MobileLogin.CheckVersion sets that value from the server reply.
        InfoText.gameObject.SetActive(!(bool)Global.Instance.loginAuth);
    }
    protected override void OnDispose()
    {
        NickNameText.text = string.Empty;
        PasswordText.text = string.Empty;
        PhoneNoText.text = string.Empty;
        ConfirmText.text = string.Empty;
        PLCText.text = string.Empty;
        GetPLCButton.enabled = true;
        // Restores the caption that GetPCLCode replaces with "getting" text and then a countdown.
        CountDownText.text = Word.GetAuthenCode;
    }
    #endregion

    #region UserInteraction
    public void OnOKButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Close);
        if (!Utility.CheckNetWorkReachability())
        {
            return;
        }
        string nickName = NickNameText.text;
        string password = PasswordText.text;
        string confirmPassword = ConfirmText.text;
        string phoneNo = PhoneNoText.text;
        string plc = PLCText.text;

        // The checks run in this order and stop at the first failure, so each click shows at most
        // one message.
        if (string.IsNullOrEmpty(nickName))
        {
            MessageBox.ShowDialog(Word.USERNAME_CANNOT_EMPTY, MessageBox.StyleEnum.OK);
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            MessageBox.ShowDialog(Word.PASSWORD_CANNOT_EMPTY, MessageBox.StyleEnum.OK);
            return;
        }
        if (confirmPassword != password)
        {
            MessageBox.ShowDialog(Word.PASSWORD_NOT_EQUAL, MessageBox.StyleEnum.OK);
            return;
        }
        // The phone number and code are required only when loginAuth is true. A null or false
        // loginAuth skips both checks.
        if (string.IsNullOrEmpty(phoneNo) && Global.Instance.loginAuth == true)
        {
            MessageBox.ShowDialog(Word.PHONE_NO_CANNOT_EMPTY, MessageBox.StyleEnum.OK);
            return;
        }
        if (string.IsNullOrEmpty(plc) && Global.Instance.loginAuth == true)
        {
            MessageBox.ShowDialog(Word.PleaseEnterPLC, MessageBox.StyleEnum.OK);
            return;
        }
        // The nickname field is passed as both user name and nickname. Regist uses the fixed phone
        // number only when loginAuth is not true.
        StartCoroutine(Regist(NickNameText.text, PasswordText.text, NickNameText.text, "18000000000"));

    }
    private IEnumerator Regist(string userName, string password, string nickName, string phoneNo)
    {
        if (!Utility.CheckNetWorkReachability())
        {
            yield break;
        }
        Loading.Show(false);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        input["username"] = userName;
        input["password"] = password;
        input["nickname"] = nickName;
        input["channel"] = ChannelName.Name;
        input["sim_id"] = SystemInfo.deviceUniqueIdentifier;
        input["sex"] = 1;
        input["avatar"] = ConfigManager.GameConfig.DefaultHeaderID;
        // With loginAuth true, the phone number typed in the field goes to the server. Otherwise
        // the phoneNo argument is sent.
        if (Global.Instance.loginAuth == true)
        {
            input["phone"] = PhoneNoText.text;
        }
        else
        {
          
            input["phone"] = phoneNo;
        }
      
        // The code is always sent, even when the user left it empty on the non-loginAuth path.
        input["code"] = PLCText.text;

        byte[] data = System.Text.Encoding.UTF8.GetBytes(input.ToString());
        // loginAuth also picks the endpoint: PLCREGISTER_URL when it is true, REGISTER_URL when it
        // is false or null.
        string url = Global.Instance.loginAuth == true ? ConfigManager.GameConfig.PLCREGISTER_URL : ConfigManager.GameConfig.REGISTER_URL;
        WWW www = new WWW(url, data, header);
        // The coroutine resumes once the request finishes, whether it succeeded or failed.
        yield return www;

        Loading.Hidden();

        // A transport error shows a generic message. Rejections carried in the reply body are
        // judged by CheckLoginRegisterResult instead.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.RegisterError, MessageBox.StyleEnum.OK);
            yield break;
        }
        // Only an accepted reply makes the credentials current and adds them to the stored
        // accounts before the scene changes.
        if (_authon.CheckLoginRegisterResult(www.text, true))
        {
            _authon.CurUserName = userName;
            _authon.CurPassWord = password;
            _authon.AddAccount(userName, password);
            SceneControler.Go2MainPage();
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
        // An empty string means the picture-code dialog has not answered yet. A null result from
        // its handler cancels the request further down.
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
        // Polls once per frame until the handler replaces the empty string.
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
        // Sends the picture code, its timestamp and the signature returned by ImageAuthenCode
        // along with the phone number.
        input["timeTmp"] = resultTimeStamp;
        input["sign"] = authen;
        CountDownText.text = Word.GetingAuthenCode;
        // The button stays disabled from here until an error occurs or the countdown ends, so a
        // second request cannot start meanwhile.
        GetPLCButton.enabled = false;
        byte[] data = System.Text.Encoding.UTF8.GetBytes(input.ToString());
        WWW www = new WWW(ConfigManager.GameConfig.GetPLCCURL, data, header);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.GetPLCError, MessageBox.StyleEnum.OK);
            CountDownText.text = Word.GetAuthenCode;
            GetPLCButton.enabled = true;
            yield break;
        }
        S_AuthenCodeInfo info = JsonConvert.DeserializeObject<S_AuthenCodeInfo>(www.text);
        if (info.error)
        {
            Debug.Log(www.text);
            MessageBox.ShowDialog(Word.GetPLCError, MessageBox.StyleEnum.OK);
            CountDownText.text = Word.GetAuthenCode;
            GetPLCButton.enabled = true;
        }
        else
        {
            // timer is in milliseconds. For example, 60000 gives 60, and the post-decrement makes
            // the caption show 59 down to 0, one step per second.
            int count = info.timer / 1000;
            while (count-- > 0)
            {
                CountDownText.text = string.Format(Word.CanSendAuthenCodeAgain, count);
                yield return new WaitForSeconds(1.0f);
            }
            GetPLCButton.enabled = true;
        }
        // Reached on both the error and the success path, so the default caption always comes back
        // at the end.
        CountDownText.text = Word.GetAuthenCode;
    }
    #endregion
}
