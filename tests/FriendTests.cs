using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJson;
using StandInServer;
using UnityEngine;
using Xunit;

public class FriendTests : GameTest
{
    static int Me
    {
        get { return Global.Instance.UID; }
    }

    /// Two players: type 1 friends, 0 a asks b, 2 b on a's blacklist.
    Social Relate(int a, int b, int type)
    {
        var social = new Social { from = a, to = b, type = type };
        lock (Server.State.Lock)
        {
            Server.State.Socials.Add(social);
        }
        return social;
    }

    /// Opens the friends dialog and waits for that many lines.
    static void OpenFriends(int count)
    {
        Do("press ShowFriend");
        Until(() => Friends().Count == count);
    }

    static List<FriendItem> Friends()
    {
        return Items<FriendItem>(The<FriendChat>().FriendList);
    }

    static List<T> Items<T>(EnhancedUI.EnhancedScroller list) where T : Component
    {
        Transform content = list.listItemContainer;
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<T>()).ToList();
    }

    static List<string> Names()
    {
        return Friends().Select(f => f.NameText.text).ToList();
    }

    /// Enters with bob as a friend, and picks an action of the friend menu on him.
    Other OnFriend(string action, bool online = true, bool atTable = false)
    {
        EnterAsGuest();
        var bob = new Other(Server, "bob", online);
        if (atTable)
        {
            lock (Server.State.Lock)
            {
                TableRoutes.Enter(Server.Game, Server.State, bob.Uid, 1, null);
            }
        }
        Relate(Me, bob.Uid, 1);
        OpenFriends(1);
        Do("press FriendItem(Clone) OnAddButtonClick");
        Do("press FriendAction " + action);
        return bob;
    }

    static void AskFriend(int uid)
    {
        Do("press Friend OnTabItemClicked 2");
        Do("type UIDInput " + uid);
        Do("press AddFriend OnClickOK");
    }

    [Fact]
    public void FriendListShowsOnlineStateAndUnreadAndFilters()
    {
        EnterAsGuest();
        int bob = new Other(Server, "bob").Uid, carl = new Other(Server, "carl", false).Uid;
        Relate(Me, bob, 1).unRead.Add(Me);
        Relate(carl, Me, 1);
        Relate(Me, new Other(Server, "dan", false).Uid, 2);
        OpenFriends(2);
        FriendItem b = Friends().Single(f => f.NameText.text == "bob"), c = Friends().Single(f => f.NameText.text == "carl");
        Assert.Equal("OnLineSprite", b.OnLineTag.sprite.name);
        Assert.True(b.UnReadFlag.activeSelf);
        Assert.Equal("OffLineSprite", c.OnLineTag.sprite.name);
        Assert.False(c.UnReadFlag.activeSelf);

        Do("type SearchInput car");
        Do("press Friend OnSearchValueChanged car");
        Assert.Equal(new[] { "carl" }, Names());
    }

    [Fact]
    public void AddFriendByUidSendsTheRequest()
    {
        EnterAsGuest();
        var bob = new Other(Server, "bob");
        OpenFriends(0);
        AskFriend(bob.Uid);
        Until(() => Message() == Word.AddFriendSuccess);
        Assert.Equal(0, Server.State.Socials.Single(s => s.from == Me && s.to == bob.Uid).type);
        Until(() => bob.Got("onRequestSocialByUid") && bob.Got("onSysSocialNotify"));
    }

    [Theory]
    [InlineData("self", -1, Word.YOU_CAN_NOT_OP_SELF)]
    [InlineData("unknown", -1, Word.CAN_FIND_SUCH_PLAYER)]
    [InlineData("bob", 1, Word.HAS_SOCIAL_ALREADY)]
    [InlineData("bob", 0, Word.SOCIAL_STATUS_NO_ALLOW_THIS)]
    [InlineData("bob", 2, Word.HAVE_SOCIAL_IGNORE)]
    public void AddFriendRefusesWhatCannotBeAsked(string who, int type, string message)
    {
        EnterAsGuest();
        int bob = new Other(Server, "bob", false).Uid;
        if (type >= 0)
        {
            Relate(Me, bob, type);
        }
        OpenFriends(type == 1 ? 1 : 0);
        AskFriend(who == "self" ? Me : who == "unknown" ? 99999 : bob);
        Until(() => Message() == message);
        Assert.Equal(type >= 0 ? 1 : 0, Server.State.Socials.Count);
    }

    [Fact]
    public void AcceptOneRequestAndRefuseTheRest()
    {
        EnterAsGuest();
        var bob = new Other(Server, "bob");
        Relate(bob.Uid, Me, 0);
        Relate(new Other(Server, "carl", false).Uid, Me, 0);
        OpenFriends(0);
        Do("press Friend OnTabItemClicked 3");
        Func<List<string>> applicants = () => Items<ApplyItem>(The<FriendChat>().ApplyList)
            .SelectMany(item => item.Renders.Where(r => r.gameObject.activeSelf).Select(r => r.Name.text)).ToList();
        Until(() => applicants().Count == 2);

        Do("press Renders" + applicants().IndexOf("bob") + " OnAgreeButtonClicked");
        Until(() => applicants().SequenceEqual(new[] { "carl" }));
        Assert.Equal(1, Server.State.Socials.Single(s => s.from == bob.Uid).type);
        Until(() => bob.Got("onRequestSocialId"));

        Do("press Friend RefusesAll");
        Until(() => The<FriendChat>().HaveNoApplyList.activeSelf);
        Assert.Single(Server.State.Socials);
        Do("press Friend OnTabItemClicked 0");
        Until(() => Names().SequenceEqual(new[] { "bob" }));
    }

    [Fact]
    public void ChatWithAFriend()
    {
        EnterAsGuest();
        var bob = new Other(Server, "bob");
        Social social = Relate(Me, bob.Uid, 1);
        Func<string, int> bobSays = text => bob.Ask("social.socialHandler.onSocialMessage", new JsonObject { ["socialId"] = social.socialId, ["message"] = text });
        Func<List<string>> talk = () => Items<TalkItem>(The<FriendChat>().TalkingControler.Scroller)
            .Select(t => t.Left.gameObject.activeSelf ? "< " + t.Left.ContentText.text : "> " + t.Right.ContentText.text).ToList();
        Assert.Equal(0, bobSays("在吗"));
        OpenFriends(1);
        Assert.True(Friends()[0].UnReadFlag.activeSelf);

        Do("press FriendItem(Clone) OnClick");
        Until(() => talk().SequenceEqual(new[] { "< 在吗" }) && !Friends()[0].UnReadFlag.activeSelf);
        Assert.DoesNotContain(Me, social.unRead);
        Do("type MessageInput 来了");
        Do("press Friend SendMsg");
        Until(() => talk().Count == 2 && bob.Got("onSocialMessage"));
        bobSays("好");
        Until(() => talk().SequenceEqual(new[] { "< 在吗", "> 来了", "< 好" }));
        Assert.Equal(new[] { "在吗", "来了", "好" }, social.messages.Select(m => (string)m["msg"]));
    }

    [Theory]
    [InlineData(2, Word.SendGiftSuccess, 9800)]
    [InlineData(200, Word.NOT_ENOUGH_MONEY, 10000)]
    [InlineData(0, Word.FA_ERROR_PARAMSL, 10000)]
    public void SendAFriendAGiftByMail(int count, string message, long money)
    {
        Other bob = OnFriend("ShowFriendDetail");
        UserInfo profile = The<UserInfo>();
        Until(() => profile.GiftItemsContainer.childCount == 5);
        Assert.Equal("bob", profile.NameText.text);

        Do("press GiftItem(Clone)#1 OnClick");
        Do("type GiftAccount " + count);
        Do("press SendGift OnOK");
        Until(() => Message() == message);
        Assert.Equal(money, Server.State.Players[Me].money);
        Assert.Equal(money.ToString(), The<MainPageControler>().GoldText.text);
        var mails = Server.State.Players[bob.Uid].mails;
        Assert.Equal(count == 2 ? 1 : 0, mails.Count);
        if (mails.Count > 0)
        {
            Assert.Equal(215, (int)mails[0].attachment.items[0]["id"]);
            Assert.Equal(2, (int)mails[0].attachment.items[0]["count"]);
            Until(() => bob.Got("onSysMailReceived"));
        }
    }

    [Fact]
    public void DeleteAFriend()
    {
        Other bob = OnFriend("DeleteFriend");
        Until(() => Message() == Word.DeleteFriendConfirm);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => Friends().Count == 0 && The<FriendChat>().HaveNoFirend.activeSelf);
        Assert.Empty(Server.State.Socials);
        Until(() => bob.Got("onRelieveSocialId"));
    }

    [Fact]
    public void DeleteAFriendWhileTheListIsRefreshed()
    {
        Other bob = OnFriend("DeleteFriend");
        var carl = new Other(Server, "carl");
        var dan = new Other(Server, "dan");
        Social asked = Relate(Me, carl.Uid, 0);
        Until(() => Message() == Word.DeleteFriendConfirm);
        carl.Ask("social.socialHandler.onAcceptSocialId", new JsonObject { ["socialId"] = asked.socialId });
        Until(() => Friends().Count == 2);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => Names().SequenceEqual(new[] { "carl" }) && bob.Got("onRelieveSocialId"));

        asked = Relate(Me, dan.Uid, 0);
        Do("press FriendItem(Clone) OnAddButtonClick");
        dan.Ask("social.socialHandler.onAcceptSocialId", new JsonObject { ["socialId"] = asked.socialId });
        Until(() => Friends().Count == 2);
        Do("press FriendAction DeleteFriend");
        Assert.Null(Message());
        Assert.Equal(2, Server.State.Socials.Count);
    }

    [Fact]
    public void BlacklistAFriendOrAUidAndTakeOneOff()
    {
        Other bob = OnFriend("Add2BlackList");
        int carl = new Other(Server, "carl", false).Uid;
        Until(() => Friends().Count == 0 && bob.Got("onIgnoreSocial"));

        Do("press Friend OnTabItemClicked 1");
        Do("type BlackListUID " + carl);
        Do("press Friend MoveUID2BlackList");
        Until(() => Names().Count == 2);
        Do("press FriendItem(Clone)#" + (Names().IndexOf("bob") + 1) + " OnAddButtonClick");
        Until(() => Names().SequenceEqual(new[] { "carl" }));
        Social left = Server.State.Socials.Single();
        Assert.Equal(new[] { Me, carl, 2 }, new[] { left.from, left.to, left.type });
    }

    [Theory]
    [InlineData(true, Word.BLACK_YOU_CAN_NOT_OP_SELF)]
    [InlineData(false, Word.PLAYER_NOT_EXIST)]
    public void BlacklistRefusesOneselfAndAnUnknownUid(bool self, string message)
    {
        EnterAsGuest();
        OpenFriends(0);
        Do("press Friend OnTabItemClicked 1");
        Do("type BlackListUID " + (self ? Me : 99999));
        Do("press Friend MoveUID2BlackList");
        Until(() => Message() == message);
        Assert.Empty(Server.State.Socials);
    }

    [Theory]
    [InlineData(true, true, null)]
    [InlineData(true, false, Word.TRACK_FA_HAVE_NO_TC_ID_IN_SESSION)]
    [InlineData(false, true, Word.TRACK_PLAYER_NOT_LOGIN)]
    public void FollowAFriendIntoTheirTable(bool online, bool atTable, string message)
    {
        Other bob = OnFriend("Track", online, atTable);
        if (message != null)
        {
            Until(() => Message() == message);
            return;
        }
        Until(() => Application.loadedLevelName == "GameLoading");
        Assert.Equal(bob.Uid, ((GameContext)Global.Instance.Context).TrackUID);
        Until(() => Seated() && The<GameControler>().GetCannonByUID(bob.Uid) != null);
        Assert.Same(Server.State.Players[bob.Uid].table, Server.State.Players[Me].table);
    }

    [Fact]
    public void RequestsAndOfflineMessagesShowTheRedDots()
    {
        EnterAsGuest();
        var bob = new Other(Server, "bob");
        var carl = new Other(Server, "carl");
        Social social = Relate(Me, bob.Uid, 1);
        Assert.False(The<MainPageControler>().FriendRedDot.activeSelf);
        LeaveToLogin();
        Until(() => The<LoginEx>() != null);

        bob.Ask("social.socialHandler.onSocialMessage", new JsonObject { ["socialId"] = social.socialId, ["message"] = "在吗" });
        Do("press OnQuicklyStartButtonClicked");
        Until(() => The<MainPageControler>() != null && The<MainPageControler>().FriendRedDot.activeSelf);
        carl.Ask("social.socialHandler.onRequestSocialByUid", new JsonObject { ["uid"] = Me });
        Until(() => Global.Instance.hasNewSocial);
        OpenFriends(1);
        Assert.True(The<FriendChat>().ApplyRedDot.activeSelf);
        Assert.True(The<FriendChat>().FriendRedDot.activeSelf);

        Do("press FriendItem(Clone) OnClick");
        Until(() => !The<FriendChat>().FriendRedDot.activeSelf);
        Assert.True(The<MainPageControler>().FriendRedDot.activeSelf);
    }
}
