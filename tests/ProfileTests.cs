using System;
using System.IO;
using StandInServer;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    void OpenOwnProfile()
    {
        EnterAsGuest();
        Do("press ShowUserInfo");
        Until(() => The<UserDetailInfo>() != null && The<UserDetailInfo>().UID.text.Length > 0);
    }

    [Fact]
    public void OwnProfileShowsThePlayerTheServerKeeps()
    {
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Me.level = 7;
            Me.curr_exp = 30;
            Me.next_exp = 120;
            Me.vip_level = 2;
            Me.money = 4321;
            Me.jewel = 55;
        }
        Do("press ShowUserInfo");
        UserDetailInfo info = The<UserDetailInfo>();
        Until(() => info.Gold.text == "4321");
        Assert.Equal(new[] { Global.Instance.UID.ToString(), "7", "2", "55", "30/120" }, new[] { info.UID.text, info.Level.text, info.VIP.text, info.Diamond.text, info.ProgressText.text });
        Assert.Equal(0.25f, info.ExpSlider.value);
        Assert.Equal("4321", The<MainPageControler>().GoldText.text);
    }

    [Fact]
    public void ChangeNickNameRenamesThePlayerAndTheSavedAccount()
    {
        OpenOwnProfile();
        Do("press UserDetailInfo OnChangeNickNameButtonClicked");
        Do("type NickNameInput 海王");
        Do("press ChangeNickName OnOKButtonClicked");
        Until(() => The<MainPageControler>().NickText.text == "海王");
        Assert.Equal("海王", Me.nickname);
        Assert.Equal("海王", Server.State.Accounts[0].username);
        Assert.Equal("海王", new Authen().CurUserName);
    }

    [Theory]
    [InlineData("", Word.USERNAME_INVALID)]
    [InlineData("bob", Word.PLAYER_NICKNAME_ALREADY_EXIST)]
    public void ChangeNickNameRefusesAnEmptyOrTakenName(string name, string message)
    {
        lock (Server.State.Lock)
        {
            Server.State.CreateAccount("bob", "pw", "other");
        }
        OpenOwnProfile();
        Do("press UserDetailInfo OnChangeNickNameButtonClicked");
        Do("type NickNameInput " + name);
        Do("press ChangeNickName OnOKButtonClicked");
        Until(() => Message() == message);
        Assert.StartsWith("游客", Me.nickname);
    }

    [Fact]
    public void APresetAvatarIsSetOnTheServerAndTheHeader()
    {
        OpenOwnProfile();
        Do("press UserDetailInfo OnChangeHeaderButtonClicked");
        Do("press HeaderPickWay OnButtonClick 0");
        Do("press HeaderItem(Clone)#3 OnClick");
        string url = ConfigManager.GameConfig.HeaderURLs[2];
        Until(() => The<MainPageControler>().AvatarImage.sprite.name == url);
        Assert.Equal(url, Me.avatar);
        Do("press SelectHeader Close");
        Assert.NotNull(The<UserDetailInfo>());
    }

    [Fact]
    public void APhotoIsPutToTheAccountServiceAndServedBackAsTheAvatar()
    {
        byte[] photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, photo);
        OpenOwnProfile();
        Do("press UserDetailInfo OnChangeHeaderButtonClicked");
        Do("press HeaderPickWay OnButtonClick 1");
        Until(() => Message() == Word.PickImageFail);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Environment.SetEnvironmentVariable("HEAD_PICTURE", file);
        try
        {
            Do("press UserDetailInfo OnChangeHeaderButtonClicked");
            Do("press HeaderPickWay OnButtonClick 2");
            Until(() => Message() == Word.UpLoadSuccess);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HEAD_PICTURE", null);
            File.Delete(file);
        }
        string url = string.Format(ConfigManager.GameConfig.PutImageURL, Global.Instance.UID);
        Assert.Equal(url, Me.avatar);
        Until(() => The<UserDetailInfo>().HeaderImage.sprite?.name == url);
        Assert.Equal(photo, new System.Net.Http.HttpClient().GetByteArrayAsync(url).Result);
    }

    [Fact]
    public void ChangedPasswordIsTheOneTheNextLoginTakes()
    {
        OpenOwnProfile();
        Account account = Server.State.Accounts[0];
        string old = account.password, token = Global.Instance.Token;
        Do("press UserDetailInfo OnChangePassWordButtonClicked");
        Do("type NewPswd abc123");
        Do("type ConfirmPswd abc124");
        Do("press ChangePassword OnOKButtonClicked");
        Until(() => Message() == Word.PassWordNotSame);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("type ConfirmPswd abc123");
        Global.Instance.Token = "stale";
        Do("press ChangePassword OnOKButtonClicked");
        Until(() => Message() == Word.LOGIN_INVALID);
        Assert.Equal(old, account.password);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Global.Instance.Token = token;
        Do("press ChangePassword OnOKButtonClicked");
        Until(() => Message() == Word.ChangePswdSuccess);
        Application.LoadLevel("Login");
        Until(() => The<LoginEx>() != null);
        Do("press ShowLoginDialog");
        Do("type NickName " + account.username);
        Do("type Password " + old);
        Do("press LogIn OnOKButtonClicked");
        Until(() => Message() == Word.USERNAME_OR_PASSWORD_WRONG);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("press OnQuicklyStartButtonClicked");
        Until(() => The<MainPageControler>() != null && The<MainPageControler>().NickText.text == account.username);
    }

    [Fact]
    public void BindingTheGuestKeepsItsNamePasswordAndPhone()
    {
        lock (Server.State.Lock)
        {
            Server.State.CreateAccount("bob", "pw", "other");
        }
        EnterAsGuest();
        Account account = Server.State.Accounts[1];
        Do("press ShowBindAccount");
        Do("type NickNameText bob");
        Do("type PasswordText pw777");
        Do("type ConfirmText pw777");
        Do("type PhoneNoText 13800001111");
        Do("press BindAccount OnOKButtonClicked");
        Until(() => Message() == Word.ACCOUNT_ALREADY_EXIST);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("type NickNameText 渔夫");
        Do("press BindAccount OnOKButtonClicked");
        Until(() => Message() == Word.SuccessBindAccount);
        Assert.Equal(new[] { "渔夫", "pw777", "13800001111" }, new[] { account.username, account.password, account.phone });
        Assert.Equal("渔夫", The<MainPageControler>().NickText.text);
        Assert.Equal(new[] { "渔夫", "pw777" }, new[] { new Authen().CurUserName, new Authen().CurPassWord });
    }

    [Fact]
    public void VerifyingThePhoneTakesItsSmsCodeAndThenTheProfileOpens()
    {
        Server.State.LoginAuth = true;
        EnterAsGuest("MobileLogin");
        MainPageControler page = The<MainPageControler>();
        Assert.True(page.RealNameButton.activeSelf);
        Do("press ShowUserInfo");
        Assert.NotNull(The<RegisterAccount>());
        Do("type PhoneNoText 13900002222");
        string code = SmsCode("RegisterAccount", "13900002222");

        Do("type AuthenCodeText 000000" + code);
        Do("press RegisterAccount OnOKButtonClicked");
        Until(() => Message() == Word.PHONE_CODE_AUTH_FAIL);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("type AuthenCodeText " + code);
        Do("press RegisterAccount OnOKButtonClicked");
        Until(() => Message() == Word.AuthenCompleted);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => !page.RealNameButton.activeSelf);
        Assert.True(Me.authPhone);
        Do("press ShowUserInfo");
        Assert.NotNull(The<UserDetailInfo>());
    }

    [Theory]
    [InlineData("Zhang", "11010519491231002X", Word.RealNameNameErrro)]
    [InlineData("张三", "1101051949123", Word.RealNameNumberError)]
    [InlineData("张三", "11010519491231002X", Word.RealNameOK)]
    public void RealNameChecksTheChineseNameAndTheIdNumber(string name, string number, string message)
    {
        Global.Instance.IsAuthenRealNumber = false;
        EnterAsGuest();
        Do("press DialogFactory Spwan RealName");
        Do("type NameInput " + name);
        Do("type NumberInput " + number);
        Do("press RealName OnOKButtonClicked");
        Assert.Equal(message, Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Assert.Equal(message == Word.RealNameOK, Global.Instance.IsAuthenRealNumber);
        Assert.Equal(message != Word.RealNameOK, The<RealName>() != null);
    }

    [Fact]
    public void SettingsAreKeptAndTheSoundFollowsThem()
    {
        EnterAsGuest();
        Do("press ShowSetting");
        Do("press Setting OnBGMSliderChanged 0.3");
        Do("press Setting OnBGSoundSliderChanged 0.6");
        Do("press Setting OnSwitchButtonClicked");
        Assert.Equal(0.3f, SoundControler.Instance.MusicVolumn);
        Do("press Setting Close");

        Do("press ShowSetting");
        Setting setting = The<Setting>();
        Assert.Equal(new[] { 0.3f, 0.6f }, new[] { setting.BGMSlider.value, setting.BGSoundSlider.value });
        Assert.False(Setting.IsFXOpen);
        Assert.Contains("\"IsFXOpen\": \"false\"", File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")));
        Do("press Setting OnSwitchButtonClicked");
    }
}
