/*
 * Drives the login screen. Start reads a device value through the Android activity, restores the
 * last account label and runs CheckVersion. CheckVersion's reply fills Global.Instance flags,
 * including loginAuth, which later decides which registration dialog opens. While a forced update
 * is pending, each login button only re-runs the version check; otherwise it requires the
 * agreement box and network access. Quick start either replays saved credentials or asks the
 * server to create an account. WeChat login either sends tokens kept in PlayerPrefs or calls the
 * Android activity, whose result comes back through WeChatLoginCallBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using System;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;

public class MobileLogin : DialogBase
{
    #region Interface
    public Text AccountText;
    public GameObject Account;
    public Image Check;
    private Authen _authon = new Authen();
    /// <summary>
    /// Set by CheckVersion from the reply's change flag. While it is true, every login button only
    /// repeats the version check.
    /// </summary>
    private bool IsForceUpdate = false;
    /// <summary>
    /// Agreement starts as accepted, and the IsAgree property keeps it in step with the check mark
    /// image.
    /// </summary>
    private bool _isAgree = true;
    private string m_token;
    private string m_refershtoken;
    private string m_openid;
    /// <summary>
    /// This field is static, so the one-second Escape debounce in Update is shared by all
    /// instances.
    /// </summary>
    private static float time = 0;
    //单例
    public static MobileLogin Instance = null;
    #endregion

    #region Mono
    protected override void OnCreate()
    {

    }
    protected override void OnDispose()
    {

    }
    void Start()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Calls a Java method on the current Android activity and keeps its string in Global for
        // the MAC field of later requests, so this needs an Android runtime.
        Global.Instance.MacAdress = currentActivity.Call<string>("GetMacAdress");
        ServerProxy.Dispose();
        Application.runInBackground = true;
        Application.targetFrameRate = ConfigManager.GameConfig.targetFrameRate;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The saved-account label appears only when both a user name and a password are stored.
        if (!string.IsNullOrEmpty(_authon.CurUserName) && !string.IsNullOrEmpty(_authon.CurPassWord))
        {
            Account.SetActive(true);
            AccountText.text = _authon.CurUserName;
        }
        else
        {
            Account.SetActive(false);
        }

        //初始化单例
        Instance = this;
        SoundControler.Instance.PlaySound(SoundTypeEnum.Main);
        StartCoroutine(CheckVersion());


    }
    void Update()
    {
        // realtimeSinceStartup ignores time scale. The one-second gap keeps a held or repeated
        // Escape from stacking quit dialogs.
        if (Utility.IsPressedEscKey && Time.realtimeSinceStartup - time > 1.0f)
        {
            
            time = Time.realtimeSinceStartup;
            OnQuiteButtonClicked();
        }

    }
    #endregion
    #region UserInteraction
    public void ShowSwitchPage()
    {
        if (!IsAgree)
        {

            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK, null);
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.SwitchAccount);
    }

    public void OnQuiteButtonClicked()
    {
        MessageBox.ShowDialog(Word.QueryQuite, MessageBox.StyleEnum.OKCancel, (bool isOK) => 
        {
            if (isOK) 
            {
                Application.Quit();
            }
        });

    }
    public void OnWeChatLoginButtonClicked()
    {
        if (IsForceUpdate)
        {
            StartCoroutine(CheckVersion());
            return;


        }
        if (!IsAgree)
        {

            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (!Utility.CheckNetWorkReachability())
        {
            return;
        }

        // A missing key yields the null default, which the emptiness test below treats the same as
        // an unset token.
        m_token = PlayerPrefs.GetString("access_token", null);
        m_refershtoken = PlayerPrefs.GetString("refresh_token", null);
        m_openid = PlayerPrefs.GetString("openid", null);

        // If any of the three stored values is missing, the Android activity starts authorization
        // and reports through WeChatLoginCallBack. Otherwise the saved tokens are sent directly.
        if (string.IsNullOrEmpty(m_token) || string.IsNullOrEmpty(m_refershtoken) || string.IsNullOrEmpty(m_openid))
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            currentActivity.Call("WeChatLogin");
        }
        else
        {
            StartCoroutine(WeChatLogin());
        }


    }
    private IEnumerator WeChatLogin()
    {
        Loading.Show(false);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();

        // A code set by WeChatLoginCallBack takes priority. Without one, code is sent as "0"
        // together with the three stored token values.
        if (!string.IsNullOrEmpty(Global.Instance.m_code))
        {
            Debug.Log("code is not null");
            input["code"] = Global.Instance.m_code;
        }
        else
        {
            input["code"] = "0";
            input["access_token"] = m_token;
            input["refresh_token"] = m_refershtoken;
            input["openid"] = m_openid;

        }
        input["channel"] = ChannelName.Name;
        input["MAC"] = Global.Instance.MacAdress;

        byte[] data = System.Text.Encoding.UTF8.GetBytes(input.ToString());
        WWW www = new WWW(ConfigManager.GameConfig.WeChatLogin_URL, data, header);
        yield return www;

        Loading.Hidden();

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            MessageBox.ShowDialog(Word.RegisterError, MessageBox.StyleEnum.OK);
            yield break;
        }

        Debug.Log("is true");
        // The reply is parsed before CheckLoginRegisterResult runs, but info is used only once
        // that check passes.
        S_WeChatStartInfo info = JsonConvert.DeserializeObject<S_WeChatStartInfo>(www.text);
        if (_authon.CheckLoginRegisterResult(www.text, true))
        {
            // When the returned password contains the text "password", the account is added as
            // new. Otherwise only the current account is switched by nickname.
            if(info.password.Contains("password"))
            {
                _authon.CurUserName = info.nickname.ToString();
                _authon.CurPassWord = info.password.ToString();
                _authon.AddAccount(info.nickname.ToString(), info.password.ToString());
            }
            else
            {
                _authon.ChangeCurAccount(info.nickname.ToString());
            }
            SceneControler.Go2MainPage();

        }
    }
    /// <summary>
    /// Receives the result string from the Android side. IsNotWeChat, CANCLE and DENIED end without
    /// a request; any other value is kept in Global.Instance.m_code and starts WeChatLogin.
    /// </summary>
    public void WeChatLoginCallBack(string code)
    {
        if ("IsNotWeChat" == code)
        {
            MessageBox.ShowDialog("微信登陆需要先安装微信哦～", MessageBox.StyleEnum.OK);
        }
        else if ("CANCLE" == code)
        {
            Debug.Log("login is cancle");
        }
        else if ("DENIED" == code)
        {
            Debug.Log("login is denied");
        }
        else
        {
            Debug.Log("login is ok");
            Global.Instance.m_code = code;
            StartCoroutine(WeChatLogin());
        }

    }
    public void OnQuicklyStartButtonClicked()
    {
        if (IsForceUpdate)
        {
            StartCoroutine(CheckVersion());
            return;


        }
        if (!IsAgree)
        {

            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (!Utility.CheckNetWorkReachability())
        {
            return;
        }
        // Without a saved user name and password, the server creates an account. Otherwise the
        // saved pair goes through a normal login request.
        if(string.IsNullOrEmpty(_authon.CurUserName) || string.IsNullOrEmpty(_authon.CurPassWord))
        {
            StartCoroutine(QuicklyStart());
        }
        else
        {
            StartCoroutine(_authon.LoginRequest(_authon.CurUserName, _authon.CurPassWord));
        }


    }
    public void OnPhoneCreateFast()
    {
        if (IsForceUpdate)
        {
            StartCoroutine(CheckVersion());
            return;
        }
        if (!IsAgree)
        {

            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (!Utility.CheckNetWorkReachability())
        {
            return;
        }
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.MobileFastCreate);

    }
    private IEnumerator QuicklyStart()
    {
        Loading.Show(true);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        // Only device identifiers and the channel are sent, and the server returns the nickname
        // and password to use.
        input["sim_id"] = SystemInfo.deviceUniqueIdentifier;
        input["channel"] = ChannelName.Name;
        input["MAC"] = Global.Instance.MacAdress;
        byte[] data = System.Text.Encoding.UTF8.GetBytes(input.ToString());
        WWW www = new WWW(ConfigManager.GameConfig.FastCreate_URL, data, header);
        yield return www;

        Loading.Hidden();

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.RegisterError, MessageBox.StyleEnum.OK);
            yield break;
        }
        S_QuickStartInfo info = JsonConvert.DeserializeObject<S_QuickStartInfo>(www.text);

        if (info.error)
        {
            // The formatted UNKNOWN_ERROR text is the fallback, and only SIMWITHMAXUSER gets its
            // own message.
            string message = string.Format(Word.UNKNOWN_ERROR, info.code);

            ServerErrorCode errorCode = (ServerErrorCode)info.code;
            switch (errorCode)
            {
                case ServerErrorCode.SIMWITHMAXUSER:
                    message = Word.SIMWITHMAXUSER;
                    break;
                default:
                    break;
            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK);
        }
        else
        {
            // Adds the account when no map exists, the nickname is absent, or the stored password
            // differs from the returned one.
            if (_authon.AccountPassWordMap == null || !_authon.AccountPassWordMap.ContainsKey(info.nickname) || _authon.AccountPassWordMap[info.nickname] != info.password)
            {
                _authon.AddAccount(info.nickname, info.password);
 
            }
            _authon.CurUserName = info.nickname;
            _authon.CurPassWord = info.password;
            // Token, uid, host and port from the reply are kept in Global for use after the scene
            // change.
            Global.Instance.Token = info.token;
            Global.Instance.UID = info.uid;
            Global.Instance.Host = info.host;
            Global.Instance.Port = info.port;

            // IsOpen can only be narrowed here. A false value set by CheckVersion is never turned
            // back to true.
            if (Global.Instance.IsOpen)
            {
                Global.Instance.IsOpen = info.isOpen;
            }
            SceneControler.Go2MainPage();
            Global.Instance.IsComFomLoginPage = true;
        }
    }

    public void OnRegisterButtonClicked()
    {
        if (IsForceUpdate)
        {
            StartCoroutine(CheckVersion());
            return;


        }
        if (!IsAgree)
        {

            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        // .Value requires loginAuth to be set by a finished version check. True opens
        // MobileRegister, and false opens the MobileRegisterAccount prefab.
        var type = Global.Instance.loginAuth.Value ? DialogFactory.PrefabTypeEnum.MobileRegister : DialogFactory.PrefabTypeEnum.MobileRegisterAccount;
        DialogFactory.Instance.Spwan(type);
    }
    public void ShowLoginDialog()
    {
        if (IsForceUpdate)
        {
            StartCoroutine(CheckVersion());
            return;


        }
        if (!IsAgree)
        {

            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.LogIn);
    }
    IEnumerator CheckVersion()
    {
        Loading.Show(true);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        // versionCode is always sent as 1, and the version name comes from CurrentBundleVersion.
        input["versionCode"] = 1;
        input["versionName"] = CurrentBundleVersion.version;
        input["versionChannel"] = ChannelName.Name;
        byte[] data = System.Text.Encoding.UTF8.GetBytes(input.ToString());
        WWW www = new WWW(ConfigManager.GameConfig.VERSIONCHECK_URL, data, header);
        yield return www;
        Loading.Hidden();

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.CHECK_VERSION_ERROR, MessageBox.StyleEnum.OK);
            yield break;
        }

        Debug.Log(www.text);
        S_VersionCheck version = JsonConvert.DeserializeObject<S_VersionCheck>(www.text);

        // These globals are written before the status and error checks, so they take effect even
        // when the reply shows a notice or asks for an update.
        Global.Instance.IsOpen = version.isOpen;
        Global.Instance.IsSwitch2AiPay = version.payFlag;
        Global.Instance.CasinoVIPLimit = version.miniVip;
        Global.Instance.CasinoGoldLimit = version.miniMoney;

        Global.Instance.AppMask = version.appMask;
        Global.Instance.MiniMask = version.miniMask;
        Global.Instance.loginAuth = version.loginAuth;

        // Status 1 shows the server comment and stops, leaving IsForceUpdate as it was.
        if (version.status == 1)
        {
            MessageBox.ShowDialog(version.comment, MessageBox.StyleEnum.OK);
            yield break;
        }
        if (version.error)
        {
            // change decides between a forced and an optional update. A forced update gets only an
            // OK button and sets IsForceUpdate; an optional one offers OK/Cancel. Either way,
            // confirming opens version.url.
            IsForceUpdate = version.change;
            MessageBox.StyleEnum stype = version.change ? MessageBox.StyleEnum.OK : MessageBox.StyleEnum.OKCancel;
            MessageBox.ShowDialog(Word.UpdateSuggest, stype, (bool isok) =>
            {

                if (isok)
                {
                    Application.OpenURL(version.url);
                }
            });
        }
    }

    /// <summary>
    /// The setter also toggles the check mark, so assigning through this property keeps the image
    /// and the flag in step.
    /// </summary>
    private bool IsAgree 
    {
        get { return _isAgree; }
        set 
        {
            _isAgree = value;
            Check.gameObject.SetActive(value);
        } 
    }
    public void OnClickCheckBox()
    {
        // Turning agreement off shows the reminder at once, while turning it on shows nothing.
        IsAgree = !IsAgree;
        if(!IsAgree)
            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
    }

    public void ShowUserServiceAgreement()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UserServiceAgreement);
    }

    #endregion
}
