using Xunit;

public class MainPageTests : GameTest
{
    [Fact]
    public void BackClosesTheTopDialog()
    {
        EnterAsGuest();

        Do("key esc");
        Until(() => DialogFactory.Instance.DialogStack.Count == 0);
        Assert.Null(The<NewActivity>());
        Assert.NotNull(The<MainPageControler>());
        Assert.Null(Message());
    }

    [Fact]
    public void PlayerInfoIsHandedToTheDeviceOnceItArrives()
    {
        Global.Instance.SetGamePlayerInfo = true;
        try
        {
            EnterAsGuest();
            Assert.False(Global.Instance.SetGamePlayerInfo);
        }
        finally
        {
            Global.Instance.SetGamePlayerInfo = false;
        }
    }

    [Fact]
    public void LostConnectionOffersReconnectOrReturn()
    {
        EnterAsGuest();

        Server.Game.DropAll();
        Until(() => Message() == Word.RequestTimeOut);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => ServerProxy.IsServerAvailiable && The<MainPageControler>() != null && Prompted());

        Server.Game.DropAll();
        Until(() => Message() == Word.RequestTimeOut);
        Do("press MessageBox(Clone) OnCalcelButtonClicked");
        Until(() => The<LoginEx>() != null);
        Assert.False(ServerProxy.IsServerAvailiable);
    }
}
