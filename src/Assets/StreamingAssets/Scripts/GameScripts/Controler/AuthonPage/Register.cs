/*
 * Runs a plain account registration dialog. OnOKButtonClicked checks that a name was typed and
 * that both passwords match, then the Regist coroutine posts them as JSON to REGISTER_URL with
 * device details. An accepted reply makes the account current in the private Authen instance,
 * stores it and loads the main page, while OnDispose clears the three fields.
 */
using SimpleJson;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
public class Register : DialogBase
{
    #region Interface
    public InputField NickNameText;
    public InputField PasswordText;
    public InputField ConfirmText;
    #endregion

    #region Private
    private Authen _authon = new Authen();
    #endregion

    #region Mono
    protected override void OnCreate()
    {

    }
    protected override void OnDispose()
    {
        NickNameText.text = string.Empty;
        PasswordText.text = string.Empty;
        ConfirmText.text = string.Empty;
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
        // The checks stop at the first failure, so each click shows at most one message.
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

        // The typed name serves as both user name and nickname, and the fixed phone number is
        // always sent.
        StartCoroutine(Regist(NickNameText.text, PasswordText.text, NickNameText.text, "18000000000"));

    }
    private IEnumerator Regist(string userName, string password, string nickName, string phoneNo)
    {
        if (!Utility.CheckNetWorkReachability())
        {
            yield break;
        }
        Loading.Show(true);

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
        // Unlike MobileRegister, there is no loginAuth test here. The phoneNo argument is always
        // sent, and no verification code field is added.
        input["phone"] = phoneNo;
        // MacAdress is filled by MobileLogin.Start through a call on the Android activity.
        input["MAC"] = Global.Instance.MacAdress;

        byte[] data = System.Text.Encoding.UTF8.GetBytes(input.ToString());
        WWW www = new WWW(ConfigManager.GameConfig.REGISTER_URL, data, header);
        yield return www;

        Loading.Hidden();

        // A transport error ends the coroutine here. Rejections carried in the reply body are
        // handled by CheckLoginRegisterResult.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            MessageBox.ShowDialog(Word.RegisterError, MessageBox.StyleEnum.OK);
            yield break;
        }
        if (_authon.CheckLoginRegisterResult(www.text, true))
        {
            _authon.CurUserName = userName;
            _authon.CurPassWord = password;
            _authon.AddAccount(userName, password);
            SceneControler.Go2MainPage();
        }
    }
    #endregion
}
