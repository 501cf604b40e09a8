/*
 * Dialog that turns the current account into a named one with a nickname, password and phone
 * number. OnOKButtonClicked checks the inputs in order and sends them, together with the stored
 * current password, through SetPlayerBand. onSetPlayerBand handles the reply. On success it
 * replaces the saved account with the new name and password; on error it passes the reply to
 * Authen, which shows the message.
 */
using SimpleJson;
using System;
using UnityEngine;
using UnityEngine.UI;


public class BindAccount : DialogBase
{
    public InputField NickNameText;
    public InputField PasswordText;
    public InputField ConfirmText;
    public InputField PhoneNoText;

    Authen _authon = new Authen();

    /// <summary>
    /// Reads always return true; writes only store the flag in PlayerPrefs as 1 or 0.
    /// </summary>
    public static bool HaveBindAccount
    {
        get
        {
            return true;
        }
        set
        {
            PlayerPrefs.SetInt("HaveBindAccount", value ? 1 : 0);
        }
    }

    protected override void OnCreate()
    {

    }

    protected override void OnDispose()
    {
        NickNameText.text = string.Empty;
        PasswordText.text = string.Empty;
        ConfirmText.text = string.Empty;
        PhoneNoText.text = string.Empty;
    }

    public void OnOKButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Close);

        if (!Utility.CheckNetWorkReachability())
        {
            return;
        }

        string newNickName = NickNameText.text;
        string newPassword = PasswordText.text;
        string confirmPassword = ConfirmText.text;
        string phoneNo = PhoneNoText.text;

        // Checks run in field order and stop at the first failure, so the user sees one message at
        // a time.
        if (string.IsNullOrEmpty(newNickName))
        {
            MessageBox.ShowDialog(Word.USERNAME_CANNOT_EMPTY, MessageBox.StyleEnum.OK, null);
            return;
        }

        if (string.IsNullOrEmpty(newPassword))
        {
            MessageBox.ShowDialog(Word.PASSWORD_CANNOT_EMPTY, MessageBox.StyleEnum.OK, null);
            return;
        }

        // Compared exactly as entered; a mismatch is reported before the phone check.
        if (confirmPassword != newPassword)
        {
            MessageBox.ShowDialog(Word.PASSWORD_NOT_EQUAL, MessageBox.StyleEnum.OK, null);
            return;
        }

        if (string.IsNullOrEmpty(phoneNo))
        {
            MessageBox.ShowDialog(Word.PHONE_NO_CANNOT_EMPTY, MessageBox.StyleEnum.OK, null);
            return;
        }

        // Sends the stored current password together with the new nickname, phone and password.
        SetPlayerBand(_authon.CurPassWord, newNickName, phoneNo, newPassword);
    }

    protected override void onSetPlayerBand(SimpleJson.JsonObject json)
    {
        bool bEror = Convert.ToBoolean(json["error"].ToString());
        if (!bEror)
        {
            string nick = json["nickname"].ToString();
            string token = json["token"].ToString();
            string pwd = json["password"].ToString();

            Global.Instance.PlayerInfo.nickname = nick;

            // The old saved entry is dropped and a new one is added under the nickname and
            // password the server returned. Both are then made current.
            _authon.RemoveAccount(_authon.CurUserName);
            _authon.AddAccount(nick,pwd);

            _authon.CurUserName = nick;
            _authon.CurPassWord = pwd;

            Global.Instance.OnPlayerInfoChanged();

            DialogFactory.Instance.DeSpwan(transform);

            HaveBindAccount = true;
            Camera.main.GetComponent<MainPageControler>().BindAccountButton.SetActive(false);

            MessageBox.ShowDialog(Word.SuccessBindAccount,MessageBox.StyleEnum.OK,null);
        }
        else
        {
            // needNewPort false leaves Global's host and port alone; the call is used here to show
            // the message for the error code.
            _authon.CheckLoginRegisterResult(json.ToString(), false);
        }
    }
}
