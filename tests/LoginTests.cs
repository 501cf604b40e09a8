using StandInServer;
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
    }

    [Fact]
    public void QuickStartMakesAGuestThenLogsInWithTheSavedAccount()
    {
        EnterAsGuest();
        Account guest = Server.State.Accounts[0];
        Assert.Equal(guest.username, The<MainPageControler>().NickText.text);
        Assert.Equal("10000", The<MainPageControler>().GoldText.text);
        Assert.Equal("100", The<MainPageControler>().DiamonText.text);

        Do("key esc");
        Until(() => DialogFactory.Instance.DialogStack.Count == 0);
        Do("key esc");
        Until(() => Message() == Word.QuiteConfirm);
        Do("press MessageBox(Clone) OnOKButtonClicked");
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
}
