using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    [Theory]
    [InlineData(1, 1, "停服维护中", "停服维护中", false)]
    [InlineData(2, 1, null, Word.UpdateSuggest, true)]
    [InlineData(2, 2, null, Word.UpdateSuggest, false)]
    public void VersionCheckShowsClosedNoticeOrUpdate(int latest, int min, string closed, string message, bool canGoOn)
    {
        Server.State.LatestVersion = latest;
        Server.State.MinVersion = min;
        Server.State.ClosedNotice = closed;
        UnityEngine.Application.LoadLevel("Login");

        Until(() => Message() == message);
        Assert.Equal(canGoOn, The<MessageBox>().CancelButton.gameObject.activeSelf);
        EngineLoop.RunUntil(() => false, 1);
        Assert.Null(The<Loading>());
    }

    [Theory]
    [InlineData("Login")]
    [InlineData("MobileLogin")]
    [InlineData("ChannelLogin")]
    public void AFailedVersionCheckSaysSoAndTakesTheLoadingAway(string scene)
    {
        ConfigManager.GameConfig.ServerURL += "/down";
        UnityEngine.Application.LoadLevel(scene);

        Until(() => Message() == Word.CHECK_VERSION_ERROR);
        EngineLoop.RunUntil(() => false, 1);
        Assert.Null(The<Loading>());
    }

    [Fact]
    public void QuickStartMakesAGuestThenLogsInWithTheSavedAccount()
    {
        EnterAsGuest();
        Account guest = Server.State.Accounts[0];
        Assert.Equal(guest.username, The<MainPageControler>().NickText.text);
        Assert.Equal("10000", The<MainPageControler>().GoldText.text);
        Assert.Equal("100", The<MainPageControler>().DiamonText.text);

        LeaveToLogin();
        Until(() => The<LoginEx>() != null && The<LoginEx>().AccountText.text == guest.username);

        Do("press OnQuicklyStartButtonClicked");
        Until(() => The<MainPageControler>() != null && The<MainPageControler>().NickText.text == guest.username);
        Assert.Single(Server.State.Accounts);
    }

    [Fact]
    public void LogInWithPasswordRefusesAWrongOne()
    {
        lock (Server.State.Lock)
        {
            Server.State.Players[Server.State.CreateAccount("alice", "secret", "other").uid].money = 12345;
        }
        UnityEngine.Application.LoadLevel("Login");
        Until(() => The<LoginEx>() != null);

        Do("press ShowLoginDialog");
        Do("type NickName alice");
        Do("type Password wrong");
        Do("press LogIn OnOKButtonClicked");
        Until(() => Message() == Word.USERNAME_OR_PASSWORD_WRONG);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("press ShowLoginDialog");
        Do("type NickName alice");
        Do("type Password secret");
        Do("press LogIn OnOKButtonClicked");
        Until(() => The<MainPageControler>() != null && The<MainPageControler>().NickText.text == "alice");
        Assert.Equal("12345", The<MainPageControler>().GoldText.text);
    }

    /// Loads a login page and waits for its version check.
    void Open(string scene)
    {
        Global.Instance.IsOpen = false;
        Application.LoadLevel(scene);
        Until(() => Global.Instance.IsOpen);
    }

    void Entered(string nickname)
    {
        Until(() => The<MainPageControler>() != null && The<MainPageControler>().NickText.text == nickname && Prompted());
    }

    [Fact]
    public void SwitchAccountLogsInAsThePickedAccountAndDeleteForgetsOne()
    {
        var authen = new Authen();
        foreach (string name in new[] { "alice", "bob", "carol" })
        {
            lock (Server.State.Lock)
            {
                Server.State.CreateAccount(name, name + "pw", "other");
            }
            authen.AddAccount(name, name + "pw");
        }
        authen.CurUserName = "alice";
        Open("Login");

        Do("press ShowSwitchPage");
        Until(() => The<SwitchItem>() != null);
        Do("press SwitchAccount OnOKButtonClicked");
        Assert.NotNull(The<SwitchAccount>());
        Do("press SwitchItem(Clone)#3 OnDeleteButtonClicked");
        Assert.Equal(new[] { "alice", "bob" }, new Authen().AccountPassWordMap.Keys);
        Do("press SwitchItem(Clone)#2 OnClick");
        Do("press SwitchAccount OnOKButtonClicked");
        Entered("bob");
        Assert.Equal("bob", new Authen().CurUserName);
    }

    [Fact]
    public void RegisterChecksItsFieldsRefusesATakenNameAndKeepsTheNewAccount()
    {
        lock (Server.State.Lock)
        {
            Server.State.CreateAccount("taken", "pw", "other");
        }
        Open("Login");
        Do("press OnRegisterButtonClicked");
        Do("type NickNameText taken");
        Do("type PasswordText pw1");
        Do("type ConfirmText pw2");
        Do("press Register OnOKButtonClicked");
        Assert.Equal(Word.PASSWORD_NOT_EQUAL, Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("type ConfirmText pw1");
        Do("press Register OnOKButtonClicked");
        Until(() => Message() == Word.ACCOUNT_ALREADY_EXIST);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("type NickNameText erin");
        Do("press Register OnOKButtonClicked");
        Entered("erin");
        Assert.Equal("pw1", Server.State.FindAccount("erin").password);
        Assert.Equal("erin", new Authen().CurUserName);
    }

    [Fact]
    public void MobileRegisterAsksForThePhonesSmsCodeWhenTheServiceSaysSo()
    {
        Server.State.LoginAuth = true;
        Open("MobileLogin");
        Do("press OnRegisterButtonClicked");
        Assert.NotNull(The<MobileRegister>());
        Do("type NickNameText frank");
        Do("type PasswordText pw");
        Do("type ConfirmText pw");
        Do("type PhoneNoText 13800000001");
        string code = SmsCode("MobileRegister", "13800000001");

        Do("type PLCText 000000" + code);
        Do("press MobileRegister OnOKButtonClicked");
        Until(() => Message() == Word.PHONE_CODE_AUTH_FAIL);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("type PLCText " + code);
        Do("press MobileRegister OnOKButtonClicked");
        Entered("frank");
        Assert.Equal("13800000001", Server.State.FindAccount("frank").phone);
    }

    [Fact]
    public void MobileRegisterWithoutPhoneAuthenticationTakesANameAndPassword()
    {
        Open("MobileLogin");
        Do("press OnRegisterButtonClicked");
        Until(() => Program.ScreenText().Contains("MobileRegisterAccount"));
        Do("type NickNameText gina");
        Do("type PasswordText pw");
        Do("type ConfirmText pw");
        Do("press MobileRegisterAccount OnOKButtonClicked");
        Entered("gina");
    }

    [Fact]
    public void PhoneFastCreateMakesTheAccountOfThePhoneOnItsSmsCode()
    {
        Open("MobileLogin");
        Do("press OnPhoneCreateFast");
        Do("type PhoneNoText 13800000002");
        string code = SmsCode("MobileFastCreate", "13800000002");

        Do("type AuthenCodeText 000000" + code);
        Do("press MobileFastCreate OnOKButtonClicked");
        Until(() => Message() == Word.PHONE_CODE_AUTH_FAIL);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("type AuthenCodeText " + code);
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            Do("press MobileFastCreate OnOKButtonClicked");
            Entered("13800000002");
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Equal("13800000002", Server.State.Accounts.Single().phone);
        Assert.DoesNotContain(Server.State.Accounts.Single().token, log.ToString());
    }

    [Fact]
    public void SmsCodeWaitsForThePictureCodeAndForTheCountdown()
    {
        Server.State.SmsInterval = 2000;
        Open("MobileLogin");
        Do("press OnPhoneCreateFast");
        Do("press MobileFastCreate OnClickgetPLCButton");
        Assert.Equal(Word.PHONE_NO_CANNOT_EMPTY, Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("type PhoneNoText 13800000003");
        Do("press MobileFastCreate OnClickgetPLCButton");
        Do("type InputText x");
        Do("press ImageAuthenCode OnOKButtonClciked");
        Until(() => Message() == Word.ConfirmCodeError);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("press ImageAuthenCode OnCloseButtonClicked");
        Assert.Empty(Server.State.SmsCodes);

        SmsCode("MobileFastCreate", "13800000003");
        Until(() => The<MobileFastCreate>().GetAuthenCodeText.text == string.Format(Word.CanSendAuthenCodeAgain, 1));
        AnswerPictureCode("MobileFastCreate");
        Until(() => Message() == Word.GetPLCNoMore);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<MobileFastCreate>().GetAuthenCodeButton.enabled);
        SmsCode("MobileFastCreate", "13800000003");
    }

    [Fact]
    public void WeChatLoginMakesTheAccountThenLogsInWithTheSavedTokens()
    {
        Open("MobileLogin");
        Do("press MobileLogin WeChatLoginCallBack IsNotWeChat");
        Assert.Equal("微信登陆需要先安装微信哦～", Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("press OnWeChatLoginButtonClicked");
        Account account = null;
        Until(() => (account = Server.State.Accounts.FirstOrDefault()) != null);
        Entered(account.username);
        Assert.Equal(account.access_token, PlayerPrefs.GetString("access_token"));

        LeaveToLogin();
        Until(() => The<MobileLogin>() != null);
        Global.Instance.m_code = null;
        Do("press OnWeChatLoginButtonClicked");
        Entered(account.username);
        Assert.Single(Server.State.Accounts);
    }

    [Fact]
    public void ChannelLoginChecksTheSdksToken()
    {
        Open("ChannelLogin");
        Do("press OnLoginCallBack {\"Token\":\"forged\",\"UserID\":5}");
        Until(() => Message() == Word.LOGIN_INVALID);
        Assert.Empty(Server.State.Accounts);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("press OnQuicklyStartClicked");
        Until(() => Server.State.Accounts.Count == 1);
        Entered(Server.State.Accounts[0].username);
    }

    [Fact]
    public void TheAgreementGatesTheLoginButtonsAndOpensItsText()
    {
        Open("Login");
        Do("press OnClickCheckBox");
        Assert.Equal(Word.UserServiceAgreement, Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("press OnQuicklyStartButtonClicked");
        EngineLoop.RunUntil(() => false, 0.5f);
        Assert.Equal(Word.UserServiceAgreement, Message());
        Assert.Empty(Server.State.Accounts);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("press ShowUserServiceAgreement");
        Assert.Contains("UserServiceAgreement", Program.ScreenText());
        Do("press UserServiceAgreement Close");
        Assert.DoesNotContain("UserServiceAgreement", Program.ScreenText());
    }

    [Theory]
    [InlineData("Login", "OnQuiteButtonClicked", true)]
    [InlineData("MobileLogin", "OnQuiteButtonClicked", true)]
    [InlineData("ChannelLogin", "OnQuitButtonClick", false)]
    public void QuitEndsThePlayer(string scene, string method, bool asks)
    {
        bool quit = false;
        System.Action quitting = () => quit = true;
        Application.quitting += quitting;
        try
        {
            Open(scene);
            Do("press " + method);
            if (asks)
            {
                Assert.Equal(Word.QueryQuite, Message());
                Do("press MessageBox(Clone) OnOKButtonClicked");
            }
            Assert.True(quit);
        }
        finally
        {
            Application.quitting -= quitting;
        }
    }
}
