/*
 * Drives the account login screen. Start reads the MAC address from the Android activity and shows
 * the saved account if Authen holds both a name and a password. It then runs a version check that
 * fills Global and may set a forced-update flag. Register, login and quick start re-run that check
 * while an update is forced. These actions and the account switch also require the agreement box
 * to be ticked. Quick start logs in with the saved credentials. If none are saved, it posts device
 * data to create an account, saves the returned credentials, copies the session fields to Global
 * and opens the main page.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJson;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;
public class LoginEx : DialogBase
{
    public  Text AccountText;
    public  GameObject Account;
    public Image Check;

    /// <summary>
    /// Set in Start to the newest instance; it stays null until a LoginEx has started.
    /// </summary>
    public static LoginEx Instance;

    /// <summary>
    /// Set from the version reply's change flag; while true, register, login and quick start re-run
    /// the version check instead of going on.
    /// </summary>
    private bool IsForceUpdate = false;

    #region create

    protected override void OnCreate()
    {
    }

    protected override void OnDispose()
    {
    }
    #endregion

    Authen _authon = new Authen();


    void Start()
    {
        // The MAC address comes from the activity's GetMacAdress method and is kept in Global for
        // the account-creation requests.
        AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        Global.Instance.MacAdress = androidJavaObject.Call<string>("GetMacAdress");


        ServerProxy.Dispose();
        Application.runInBackground = true;
        Application.targetFrameRate = ConfigManager.GameConfig.targetFrameRate;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The saved account row appears only when both name and password are stored, the same test
        // quick start uses to choose saved login over account creation.
        if (!string.IsNullOrEmpty(_authon.CurUserName)
           && !string.IsNullOrEmpty(_authon.CurPassWord)
            )
        {
            Account.SetActive(true);
            AccountText.text = _authon.CurUserName;
        }
        else
        {
            Account.SetActive(false);
        }

        Instance = this;

        SoundControler.Instance.PlaySound(SoundTypeEnum.Main);

        StartCoroutine(CheckVersion());
    }

    void Update()
    {
       
        if (Utility.IsPressedEscKey)
        {
            OnQuiteButtonClicked();
        }
    }

    /// <summary>
    /// Opening the account switcher needs the agreement but is not blocked by a forced update.
    /// </summary>
    public void ShowSwitchPage()
    {
        if (!IsAgree)
        {
            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
            return;
        }

        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);

        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.SwitchAccount);
    }

    public void OnQuiteButtonClicked()
    {
        MessageBox.ShowDialog(Word.QueryQuite, MessageBox.StyleEnum.OKCancel, (isOK) =>
        {
            if (isOK)
            {
                Application.Quit();
            }

        });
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

        // Returns with no message of its own when the reachability check fails.
        if (!Utility.CheckNetWorkReachability())
            return;

        if (string.IsNullOrEmpty(_authon.CurUserName)
           || string.IsNullOrEmpty(_authon.CurPassWord)
            )
        {
            StartCoroutine(QuicklyStart());
            return;
        }

        // Saved credentials go straight to Authen.LoginRequest, which carries out the login from
        // here.
        StartCoroutine(_authon.LoginRequest(_authon.CurUserName, _authon.CurPassWord));

    }

    IEnumerator QuicklyStart()
    {


        Loading.Show(true);


        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        // The request carries only device data: sim id, channel and MAC, with no name or password.
        input["sim_id"] = SystemInfo.deviceUniqueIdentifier;      //sim_id
        input["channel"] = ChannelName.Name;
        input["MAC"] = Global.Instance.MacAdress;

        byte[] data = Encoding.UTF8.GetBytes(input.ToString());

        WWW www = new WWW(
            ConfigManager.GameConfig.FastCreate_URL,
            data,
            header);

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
            // Any code not matched below keeps the generic message with the code number filled in;
            // SIMWITHMAXUSER gets its own text.
            string message = string.Format(Word.UNKNOWN_ERROR, info.code);

            ServerErrorCode error = (ServerErrorCode)info.code;
            switch (error)
            {
                case ServerErrorCode.SIMWITHMAXUSER:
                    message = Word.SIMWITHMAXUSER;
                    break;
            }

            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK);
        }
        else
        {
            // The pair is stored only when the map is missing, lacks this nickname or holds
            // another password, so an unchanged pair is not added again.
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


            // IsOpen can only go from true to false here: a false set by the version check stays
            // false, otherwise the reply decides. For example, version true and reply false gives
            // false.
            if (Global.Instance.IsOpen)
            {
                Global.Instance.IsOpen = info.isOpen;
            }

            // Go2MainPage runs before IsComFomLoginPage is set, the same order as the other login
            // paths.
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

        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Register);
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

    /// <summary>
    /// Sends only the version code, name and channel, then copies the reply fields to Global before
    /// reading status.
    /// </summary>
    IEnumerator CheckVersion()
    {
        Loading.Show(true);
        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        input["versionCode"] = 1;
        input["versionName"] = CurrentBundleVersion.version;
        input["versionChannel"] = ChannelName.Name;

        byte[] data = Encoding.UTF8.GetBytes(input.ToString());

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
        Global.Instance.IsOpen = version.isOpen;
        Global.Instance.IsSwitch2AiPay = version.payFlag;
        Global.Instance.CasinoVIPLimit = version.miniVip;
        Global.Instance.CasinoGoldLimit = version.miniMoney;
        Global.Instance.AppMask = version.appMask;
        Global.Instance.MiniMask = version.miniMask;

        if (version.status == 1)
        {
            MessageBox.ShowDialog(version.comment, MessageBox.StyleEnum.OK);
            yield break;
        }
        // change picks a forced update (Update style, flag set) or an optional one
        // (UpdateOrGoOnGame); confirming either opens version.url.
        if (version.error)
        {
            IsForceUpdate = version.change;
            MessageBox.StyleEnum stype = version.change ? MessageBox.StyleEnum.Update : MessageBox.StyleEnum.UpdateOrGoOnGame;
            MessageBox.ShowDialog(Word.UpdateSuggest, stype, isok =>
            {

                if (isok)
                {
                    Application.OpenURL(version.url);

                }
            });
        }
    }

    // 同意相关
    #region 用户使用协议 

    private bool _isAgree = true;
    /// <summary>
    /// The setter also shows or hides the tick image; the field starts true without the setter
    /// running, so the image keeps its scene state until the first click.
    /// </summary>
    private bool IsAgree
    {
        get
        {
            return _isAgree;
        }

        set
        {
            _isAgree = value;
            Check.gameObject.SetActive(value);
        }
    }

    public void OnClickCheckBox()
    {
        // Unticking shows the agreement reminder at once, while ticking again is silent.
        IsAgree = !IsAgree;

        if (!IsAgree)
        {
            MessageBox.ShowDialog(Word.UserServiceAgreement, MessageBox.StyleEnum.OK);
        }
        
    }

    public void ShowUserServiceAgreement()
    {
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UserServiceAgreement);
    }
    #endregion
}
