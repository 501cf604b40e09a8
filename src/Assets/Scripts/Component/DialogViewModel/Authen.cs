/*
 * Keeps login credentials in PlayerPrefs and runs the login request. Saved accounts live in a
 * name-to-password dictionary stored as JSON under one key. That dictionary is loaded on first
 * read and written back whenever the property is assigned, which is why the methods that change it
 * assign it to itself. CurUserName and CurPassWord read and write PlayerPrefs directly on every
 * access. LoginRequest posts the credentials and passes the reply to CheckLoginRegisterResult. On
 * success that method copies session fields into Global and PlayerPrefs; otherwise it shows a
 * message for the server's error code. The credentials are saved and the main page opened only on
 * success.
 */
using Newtonsoft.Json;
using SimpleJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UniRx;


public class Authen
{
    /// <summary>
    /// Cache for AccountPassWordMap; it stays null until the first read.
    /// </summary>
    private Dictionary<string, string> _AccountPassWordMap;

    public Dictionary<string, string> AccountPassWordMap
    {
        get
        {
            if (_AccountPassWordMap == null)
            {
                var json = PlayerPrefs.GetString("AccountPassWordMap", null);
                // Missing or empty stored JSON gives an empty dictionary rather than null.
                if (string.IsNullOrEmpty(json))
                {
                    _AccountPassWordMap = new Dictionary<string, string>();
                }
                else
                {
                    _AccountPassWordMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
            return _AccountPassWordMap;
        }
        // Assigning saves at once. Changing the returned dictionary alone only alters the cache
        // until something assigns the property.
        set
        {
            _AccountPassWordMap = value;
            var json = JsonConvert.SerializeObject(value);
            PlayerPrefs.SetString("AccountPassWordMap", json);
        }
    }

    public void RemoveAccount(string nickName)
    {
        if (AccountPassWordMap.ContainsKey(nickName))
        {
            AccountPassWordMap.Remove(nickName);
            // The self-assignment runs the setter so that the removal is saved.
            AccountPassWordMap = AccountPassWordMap;
        }
    }

    /// <summary>
    /// Unknown nicknames are ignored, and the current account stays as it was.
    /// </summary>
    public void ChangeCurAccount(string nickname)
    {
        if (AccountPassWordMap.ContainsKey(nickname))
        {
            CurUserName = nickname;
            CurPassWord = AccountPassWordMap[nickname].ToString();
        }
    }

    public void AddAccount(string userName, string password)
    {
        // The indexer adds a new name or overwrites the password of an existing one; the next line
        // saves the map.
        AccountPassWordMap[userName] = password;
        AccountPassWordMap = AccountPassWordMap;
    }

    /// <summary>
    /// Read straight from PlayerPrefs each time, so a change made through any Authen instance is
    /// seen by all of them.
    /// </summary>
    public string CurUserName
    {
        get
        {
            return PlayerPrefs.GetString("CurUserName", null);
        }
        set
        {
            PlayerPrefs.SetString("CurUserName", value);
        }
    }

    public string CurPassWord
    {
        get
        {
            return PlayerPrefs.GetString("CurPassWord", null);
        }
        set
        {
            PlayerPrefs.SetString("CurPassWord", value);
        }
    }

    /// <summary>
    /// Returns true when the reply's "error" field is false. needNewPort decides whether the host
    /// and port in the reply replace those in Global; BindAccount passes false.
    /// </summary>
    public bool CheckLoginRegisterResult(string result,bool needNewPort = true)
    {
        var authenResult = false;
        var jsonResult = SimpleJson.SimpleJson.DeserializeObject(result) as SimpleJson.JsonObject;
        var bError = Convert.ToBoolean(jsonResult["error"]);

        if (!bError)
        {
            authenResult = true;

            if (jsonResult.ContainsKey("token"))
            {
                Global.Instance.Token = jsonResult["token"].ToString();
            }
            // isOpen is applied only while Global.IsOpen is still true, so once a reply turns it
            // off, later calls here cannot turn it back on.
            if(jsonResult.ContainsKey("isOpen") && Global.Instance.IsOpen)
            {
                Global.Instance.IsOpen = Convert.ToBoolean(jsonResult["isOpen"].ToString());
            }
            if (jsonResult.ContainsKey("access_token"))
            {
                PlayerPrefs.SetString("access_token", jsonResult["access_token"].ToString());
            }
            if (jsonResult.ContainsKey("refresh_token"))
            {
                PlayerPrefs.SetString("refresh_token", jsonResult["refresh_token"].ToString());
            }
            if (jsonResult.ContainsKey("openid"))
            {
                PlayerPrefs.SetString("openid", jsonResult["openid"].ToString());
            }
            if (jsonResult.ContainsKey("uid"))
            {
                Global.Instance.UID = Convert.ToInt32(jsonResult["uid"].ToString());
            }
            if (jsonResult.ContainsKey("hasOrder"))
            {
                // A hasOrder of 1 sets IsPayProcessClose to false. Any other number, for example
                // 0, sets it to true.
                Global.Instance.IsPayProcessClose = Convert.ToInt32(jsonResult["hasOrder"].ToString()) != 1;
            }
            if(jsonResult.ContainsKey("webPayUrl"))
            {
                Global.Instance.WebPayUrl = jsonResult["webPayUrl"].ToString();
            }
            if(jsonResult.ContainsKey("phone"))
            {
                var phone = jsonResult["phone"].ToString();

                // An empty phone or either of these two fixed numbers counts as no bound phone.
                if(!string.IsNullOrEmpty(phone) && phone != "00000000000" && phone != "18000000000")
                {
                    BindAccount.HaveBindAccount = true;
                }
                else
                {
                    BindAccount.HaveBindAccount = false;
                }
            }
            if(needNewPort)
            {
                if (jsonResult.ContainsKey("host"))
                {
                    Global.Instance.Host = jsonResult["host"].ToString();
                }
                if (jsonResult.ContainsKey("port"))
                {
                    Global.Instance.Port = jsonResult["port"].ToString();
                }
            }
        }
        else
        {
            // Logs the raw reply, then maps the numeric "code" to the matching Word message box.
            // Codes not listed fall to default, which logs again and shows a generic error.
            Debug.LogError(result);
            switch (Convert.ToInt32(jsonResult["code"]))
            {
                case (int)ServerErrorCode.USERNAME_OR_PASSWORDMISSING:
                    MessageBox.ShowDialog(Word.USERNAME_OR_PASSWORDMISSING, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PASSWORD_INVALID_LENGTH:
                    MessageBox.ShowDialog(Word.PASSWORD_INVALID_LENGTH, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.USERNAME_INVALID:
                    MessageBox.ShowDialog(Word.USERNAME_INVALID, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.USERNAME_HASTOKEN:
                    MessageBox.ShowDialog(Word.USERNAME_HASTOKEN, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.LOGIN_INVALID:
                    MessageBox.ShowDialog(Word.LOGIN_INVALID, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.SIMIDMISSING:
                    MessageBox.ShowDialog(Word.SIMIDMISSING, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.SIMWITHMAXUSER:
                    MessageBox.ShowDialog(Word.SIMWITHMAXUSER, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_NOT_EXIST:
                    MessageBox.ShowDialog(Word.PLAYER_NOT_EXIST, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.USERNAME_INVALID_LENGTH:
                    MessageBox.ShowDialog(Word.USERNAME_INVALID_LENGTH, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.ACCOUNT_IS_BANED:
                    MessageBox.ShowDialog(Word.ACCOUNT_IS_BANED, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.UID_INVALID:
                    MessageBox.ShowDialog(Word.UID_INVALID, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_NICKNAME_TOO_LONG:
                    MessageBox.ShowDialog(Word.NICKNAME_TOO_LONG, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_NICKNAME_TOO_SHUT:
                    MessageBox.ShowDialog(Word.NICKNAME_TOO_SHORT, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_NICKNAME_ALREADY_EXIST:
                    MessageBox.ShowDialog(Word.PLAYER_NICKNAME_ALREADY_EXIST, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_SEX_IS_OUT_RANGE:
                    MessageBox.ShowDialog(Word.PLAYER_SEX_IS_OUT_RANGE, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_PROFILE_MISSING:
                    MessageBox.ShowDialog(Word.PLAYER_PROFILE_MISSING, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_SIGNATURE_TOO_LONG:
                    MessageBox.ShowDialog(Word.PLAYER_SIGNATURE_TOO_LONG, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_PROFILE_DB_ERR:
                    MessageBox.ShowDialog(Word.PLAYER_PROFILE_DB_ERR, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP:
                    MessageBox.ShowDialog(Word.YOU_CAN_NOT_DO_THIS_OP, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PLAYER_PHONE_NUM_MISSING:
                    MessageBox.ShowDialog(Word.PLAYER_PHONE_NUM_MISSING, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.WITH_OUT_OP_TARGET:
                    MessageBox.ShowDialog(Word.WITH_OUT_OP_TARGET, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.ACCOUNT_ALREADY_EXIST:
                    MessageBox.ShowDialog(Word.ACCOUNT_ALREADY_EXIST, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.FAIL:
                    MessageBox.ShowDialog(Word.FAIL, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PHONEMISSING:
                    MessageBox.ShowDialog(Word.PHONEMISSING, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.YOU_ARE_BANED:
                    MessageBox.ShowDialog(Word.YOU_ARE_BANED, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.USERNAME_OR_PASSWORD_WRONG:
                    MessageBox.ShowDialog(Word.USERNAME_OR_PASSWORD_WRONG, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PASSWORD_TOO_SIMPLE:
                    MessageBox.ShowDialog(Word.PASSWORD_TOO_SIMPLE, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.PHONE_CODE_AUTH_FAIL:
                    MessageBox.ShowDialog(Word.PHONE_CODE_AUTH_FAIL, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.IP_INVALID: 
                    MessageBox.ShowDialog(Word.IP_INVALID, MessageBox.StyleEnum.OK, null);
                    break;
                case (int)ServerErrorCode.TIMER_COOL_DOWN:
                    MessageBox.ShowDialog(Word.TIMER_COOL_DOWN, MessageBox.StyleEnum.OK, null);
                    break;
                default:
                    Debug.LogError(string.Format("LoginRegister undefine error {0}", result)); 
                    MessageBox.ShowDialog(Word.UNKNOWNERROR, MessageBox.StyleEnum.OK, null);
                    break;
            }
        }
        return authenResult;
    }

    public void LoginRequestEx(string userName,string password)
    {
        // Runs the coroutine on UniRx's MainThreadDispatcher, because Authen is a plain class and
        // cannot start coroutines itself.
        MainThreadDispatcher.StartCoroutine(LoginRequest(userName, password));
    }

    public IEnumerator LoginRequest( string userName, string password)
    {
        // Every exit path below hides this loading indicator again.
        Loading.Show(true);

        if(!Utility.CheckNetWorkReachability())
        {
            Loading.Hidden(); 
            yield break;
        }

        // The body is sent as JSON, and the device id travels in a header.
        var header = new Dictionary<string, string>();
        header["content-type"] = "application/json";
        header["x-device_id"] = Utility.DeviceID;

        var json = new JsonObject();
        json["username"] = userName;
        json["password"] = password;
        json["channel"] = ChannelName.Name;
        json["MAC"] = Global.Instance.MacAdress;

        var data = Encoding.UTF8.GetBytes(json.ToString());

        // Passing a body makes WWW send a POST; the yield waits for the reply.
        var www = new WWW(ConfigManager.GameConfig.LOGIN_URL, data, header);
        yield return www;

        Loading.Hidden(); 

        // Transport failures show a generic login error. Failures reported by the server are
        // handled by CheckLoginRegisterResult instead.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.LogInError, MessageBox.StyleEnum.OK, null);
            yield break;
        }
        if (CheckLoginRegisterResult(www.text))
        {
            // Credentials are stored only after the server accepts them, and the account joins the
            // saved map before the scene changes.
            CurUserName = userName;
            CurPassWord = password;
            AddAccount(CurUserName, CurPassWord);
            SceneControler.Go2MainPage();
        }
    }
}
