using System.Collections.Generic;
using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

public class MailTests : GameTest
{
    Player Player
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    /// Enters, has the system send these mails ("GOLD DIAMONDS ITEMS TITLE") and opens the mail box.
    void OpenMailBox(params string[] mails)
    {
        EnterAsGuest();
        foreach (string mail in mails)
        {
            Server.Game.RunCommand("mail " + Global.Instance.UID + " " + mail);
        }
        Do("press ShowMail");
        Until(() => Headers().Count == mails.Length && The<Mail>().Title.text.Length > 0);
    }

    static List<MailHeader> Headers()
    {
        Transform list = The<Mail>().Scroller.listItemContainer;
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<MailHeader>()).ToList();
    }

    static void Choose(string title)
    {
        Do("press MailHeader(Clone)#" + (Headers().FindIndex(h => h.Title.text == title) + 1) + " OnClick");
    }

    [Fact]
    public void ListShowsTheMailsAndReadingOneMarksIt()
    {
        OpenMailBox("0 0 - 停服维护", "100 0 - 补偿");
        string first = The<Mail>().Title.text, second = first == "补偿" ? "停服维护" : "补偿";
        Until(() => Player.mails.Single(m => m.title == first).status == 1);
        Assert.Equal(0, Player.mails.Single(m => m.title == second).status);

        Choose(second);
        Until(() => Player.mails.All(m => m.status == 1) && Headers().All(h => h.Icon.sprite.name == "ReadIcon"));
        Assert.Equal(second, The<Mail>().Detail.text);
        Assert.Equal("系统", The<Mail>().From.text);
    }

    [Fact]
    public void LeftTimeCountsFromNowNotFromSending()
    {
        EnterAsGuest();
        Server.Game.RunCommand("mail " + Global.Instance.UID + " 0 0 - 通知");
        lock (Server.State.Lock)
        {
            Player.mails[0].time -= 3 * 24 * 3600 * 1000L;
            Player.mails[0].clearTime -= 3 * 24 * 3600 * 1000L;
        }
        Do("press ShowMail");
        Until(() => Headers().Count == 1);
        Assert.Equal("剩余3天23小时", Headers()[0].LeftTime.text);
    }

    [Fact]
    public void ClaimingGivesTheAttachmentOnlyOnce()
    {
        OpenMailBox("500 10 215:2 礼包");
        Assert.Equal(3, The<Mail>().AttachmentList.childCount);

        Do("press GetOrDeleteSelectedItem");
        Do("press GetOrDeleteSelectedItem");
        Until(() => Message() == Word.YOU_COMPLETE_THIS_ALREADY);
        Until(() => The<Mail>().RightButtonImage.sprite.name == "DeleteSprite");
        Assert.Equal("10500", The<MainPageControler>().GoldText.text);
        Assert.Equal(110, Player.jewel);
        Assert.Equal(2, Player.bag[215]);
        Assert.Equal(2, Player.mails[0].status);
    }

    [Fact]
    public void ReceiveAllClaimsEveryMail()
    {
        OpenMailBox("100 0 - 补偿一", "200 5 - 补偿二", "0 0 - 通知");
        Do("press OnReceiveAllMailClick");
        Until(() => The<MainPageControler>().GoldText.text == "10300");
        Assert.Equal(105, Player.jewel);
        Assert.Equal(2, Player.mails.Count(m => m.status == 2));
        Assert.False(The<Mail>().ReceiveAllButton.activeSelf);
    }

    [Fact]
    public void DeleteTheSelectedMailThenAll()
    {
        OpenMailBox("100 0 - 补偿", "0 0 - 通知");
        Choose("通知");
        Until(() => The<Mail>().Title.text == "通知");
        Do("press GetOrDeleteSelectedItem");
        Until(() => Headers().Count == 1);
        Assert.Equal("补偿", Player.mails.Single().title);

        Do("press OnDeleteAllMailButtonClick");
        Until(() => Message() == Word.DeleteAllMailConfirm);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<Mail>().NoMail.activeSelf);
        Assert.Empty(Player.mails);
    }

    [Fact]
    public void NewMailShowsTheRedDotUntilRead()
    {
        EnterAsGuest();
        MainPageControler page = The<MainPageControler>();
        Assert.False(page.RedDot.activeSelf);

        Server.Game.RunCommand("mail " + Global.Instance.UID + " 0 0 - 通知");
        Until(() => page.RedDot.activeSelf);
        Do("press ShowMail");
        Until(() => The<MailHeader>() != null && The<MailHeader>().Icon.sprite.name == "ReadIcon");
        Assert.Equal(1, Player.mails[0].status);
        Do("key esc");
        Until(() => !page.RedDot.activeSelf);
    }
}
