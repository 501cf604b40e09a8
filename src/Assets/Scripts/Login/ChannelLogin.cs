/*
 * Runs the login screen for builds that sign in through an Android SDK. Awake starts a version
 * check whose reply fills shared settings on Global.Instance and may set a forced-update flag. The
 * quick-start button then either repeats that check or asks the Android activity to run SDKLogin.
 * The activity answers by calling OnLoginCallBack on the object named ChannelLogin. That result is
 * parsed and posted to the HG_Login endpoint, and a reply that Authen accepts moves to the main
 * page. The Esc key exits through the activity's GameExit method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using Newtonsoft.Json;
using System.Text;
using System.Security.Cryptography;
/// <summary>
/// 不同渠道登入
/// </summary>
public class ChannelLogin : MonoBehaviour
{
    /// <summary>
    /// Set from the version reply's change flag when an update is reported; while true, the
    /// quick-start button re-runs the version check instead of logging in.
    /// </summary>
    private bool IsForceUpdate = false;
    private Authen _authen = new Authen();
    void Awake()
    {
        // Started in Awake, so the version request is already under way when Start runs.
        StartCoroutine(CheckVersion());
    }

    /// <summary>
    /// Stored in PlayerPrefs as the text of a bool, and the default "true" makes a device with no
    /// saved value count as new; Convert.ToBoolean accepts only true or false text, so any other
    /// stored value throws.
    /// </summary>
    private bool IsNewUser
    {
        get
        {
            string value = PlayerPrefs.GetString("IsNewUser", "true");
            return Convert.ToBoolean(value);
        }
        set
        {
            PlayerPrefs.SetString("IsNewUser", value.ToString());

        }
    }
    // Use this for initialization
    void Start()
    {
        ServerProxy.Dispose();
        Application.runInBackground = true;
        Application.targetFrameRate = ConfigManager.GameConfig.targetFrameRate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Renamed so the object matches the name "ChannelLogin" that Login hands to SDKLogin,
        // which lets the Android side find OnLoginCallBack on it.
        this.gameObject.name = "ChannelLogin";

        SoundControler.Instance.PlaySound(SoundTypeEnum.Main);

    }

    void Update()
    {
       
        if (Utility.IsPressedEscKey)
        {
            OnQuitButtonClick();
        }
    }

    /// <summary>
    /// Receives the SDK login reply: the exact text "Failed" shows an invalid-login dialog, and
    /// anything else is treated as JSON carrying Token and UserID and passed to AuthenToken.
    /// </summary>
    public void OnLoginCallBack(string result)
    {
        if (result == "Failed")
        {
            MessageBox.ShowDialog(Word.LOGIN_INVALID, MessageBox.StyleEnum.OK);
        }
        else
        {
            StartCoroutine(AuthenToken(result));
        }
    }

    IEnumerator CheckVersion()
    {
        Loading.Show(false);
        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        input["versionCode"] = 1;
        input["versionName"] = CurrentBundleVersion.version;
        input["versionChannel"] = ChannelName.Name;
        input["simId"] = SystemInfo.deviceUniqueIdentifier;
        // The stored value is sent and then cleared before the request goes out, so only the first
        // check on a device reports isNew as true, even if that request fails.
        input["isNew"] = IsNewUser;

        IsNewUser = false;
        
        byte[] data = Encoding.UTF8.GetBytes(input.ToString());

        WWW www = new WWW(ConfigManager.GameConfig.VERSIONCHECK_URL, data, header);

        yield return www;
        Loading.Hidden();
        print(www.error);
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.CHECK_VERSION_ERROR, MessageBox.StyleEnum.OK);
            yield break;
        }

        print(www.text);
        // Every reply field is copied to Global before status is read, so these settings apply
        // even when the check then stops with a message.
        S_VersionCheck version = JsonConvert.DeserializeObject<S_VersionCheck>(www.text);
        Global.Instance.IsOpen = version.isOpen;
        Global.Instance.IsSwitch2AiPay = version.payFlag;
        Global.Instance.CasinoVIPLimit = version.miniVip;
        Global.Instance.CasinoGoldLimit = version.miniMoney;
        Global.Instance.AppMask = version.appMask;
        Global.Instance.MiniMask = version.miniMask;
        Global.Instance.loginAuth = version.loginAuth;
        
        

        // Status 1 shows the server's comment and stops here; no update prompt follows.
        if (version.status == 1)
        {
            MessageBox.ShowDialog(version.comment, MessageBox.StyleEnum.OK);
            yield break;
        }
        if (version.error)
        {
            // change picks a forced update (Update style, flag set) or an optional one
            // (UpdateOrGoOnGame); confirming either opens version.url.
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

    /// <summary>
    /// Posts the device id and a value built from isSuccess (true gives 1, false gives 0) to the
    /// record URL; the reply is not read.
    /// </summary>
    IEnumerator RecordLoginResult(bool isSuccess)
    {
        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        JsonObject input = new JsonObject();
        input["simId"] = SystemInfo.deviceUniqueIdentifier;
        input["error"] = isSuccess ? 1 : 0;

        byte[] data = Encoding.UTF8.GetBytes(input.ToString());

        WWW www = new WWW(ConfigManager.GameConfig.RECORD_LOIGIN_URL, data, header);

        yield return www;   
    }

    /// <summary>
    /// Waits for the record request to finish before Authen checks msg, so the page change comes
    /// after the record is sent.
    /// </summary>
    IEnumerator HandleLoginSuccess(string msg)
    {
        yield return this.StartCoroutine(RecordLoginResult(true));

        if (_authen.CheckLoginRegisterResult(msg, true))
        {
            SceneControler.Go2MainPage();
            Global.Instance.IsComFomLoginPage = true;
        }
    }

    void HandleLoginFailed()
    {
        StartCoroutine(RecordLoginResult(false));
    }

    public void OnQuicklyStartClicked()
    {
        if (IsForceUpdate)
        {
            StartCoroutine(CheckVersion());
            return;
        }

        Login();
    }


    public void OnQuitButtonClick()
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        androidJavaObject.Call("GameExit");

    }

    public static string ServerID
    {
        get
        {
            return string.Empty;
        }
    }

    void Login()
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        // Passes the SDK the object and method names to call back; the reply arrives later in
        // OnLoginCallBack.
        androidJavaObject.Call("SDKLogin", "ChannelLogin", "OnLoginCallBack");
    }

    #region quickstart


    IEnumerator AuthenToken(string loginResult)
    {
        // loginResult must be JSON that Message can hold; its Token goes out as vkey and its
        // UserID as uid.
        Message mes = JsonConvert.DeserializeObject<Message>(loginResult);

        Debug.Log("playerid" + mes.UserID);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        // This request identifies the device by deviceUniqueIdentifier, while the other requests
        // here use Utility.DeviceID.
        header["x-device_id"] = SystemInfo.deviceUniqueIdentifier;

        JsonObject input = new JsonObject();
        input["vkey"] = mes.Token;
        input["uid"] = mes.UserID;

        byte[] data = Encoding.UTF8.GetBytes(input.ToString());

        WWW www = new WWW(
            ConfigManager.GameConfig.HG_Login,
            data,
            header);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            // On a transport error the raw error text is shown rather than a Word message.
            MessageBox.ShowDialog(www.error, MessageBox.StyleEnum.OK);
            yield break;

        }
        // Authen decides whether the reply is a valid login; only then does the scene change and
        // the main page learn it came from login.
        if (_authen.CheckLoginRegisterResult(www.text, true))
        {
            SceneControler.Go2MainPage();
            Global.Instance.IsComFomLoginPage = true;
        }
    }

    #endregion
}
