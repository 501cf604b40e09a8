using System;
using System.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FishingTests : GameTest
{
    public FishingTests()
    {
        Server.State.Fishing.WaveInterval = 60000;
    }

    /// The player of the client, on the server.
    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    GameControler Table
    {
        get { return The<GameControler>(); }
    }

    /// Logs in to the main page as an account that the server holds as set up.
    void EnterWith(Action<Player> setup)
    {
        lock (Server.State.Lock)
        {
            setup(Server.State.Players[Server.State.CreateAccount("erin", "pw", "erin").uid]);
        }
        Application.LoadLevel("Login");
        Until(() => The<LoginEx>() != null);
        Do("press ShowLoginDialog");
        Do("type NickName erin");
        Do("type Password pw");
        Do("press LogIn OnOKButtonClicked");
        Until(() => Global.Instance.PlayerInfo != null && Global.Instance.PlayerInfo.nickname == "erin" && Global.Instance.TableConfig != null);
    }

    /// From the main page, quick start: the table is shown with the player seated.
    void EnterTable(Action<Player> setup = null)
    {
        EnterWith(setup ?? (player => { }));
        Do("press QuicklyStart");
        Until(() => Table != null && Table.Me != null && Global.Instance.BagInfo != null);
    }

    /// Whether that dialog is open on top of the dialog factory's stack.
    static bool Showing(string dialog)
    {
        var stack = DialogFactory.Instance.DialogStack;
        return stack.Count > 0 && stack.Peek().name == dialog && stack.Peek().gameObject.activeInHierarchy;
    }

    /// A press that opens a dialog.
    static void Opens(string command, string dialog)
    {
        Do(command);
        Assert.True(Showing(dialog), dialog + " is not open");
    }

    long Bullets
    {
        get { return (long)Me.table.nextBullet; }
    }

    /// An account of the server's sitting down at a table of the room, as another player would.
    int OtherPlayer(string name, int roomType)
    {
        lock (Server.State.Lock)
        {
            int uid = Server.State.CreateAccount(name, "pw", name).uid;
            TableRoutes.Enter(Server.Game, Server.State, uid, roomType, null);
            return uid;
        }
    }

    /// Bob, online, sits down at the player's table, on chair 1.
    Other BobAtTheTable()
    {
        var bob = new Other(Server, "bob");
        Assert.Equal(0, bob.Ask("connector.entryTableHandler.enter", new SimpleJson.JsonObject { ["enterType"] = 1 }));
        Until(() => Table.GetCannonByChairID(1) != null);
        return bob;
    }

    /// Sends fish (the server's "fish" command) and waits for one in the cannon's reach (or
    /// caught already, by a bullet still flying).
    Fish SendFish(string fish)
    {
        var before = new System.Collections.Generic.List<Fish>(FishFactory.Instance.FishPool.Values);
        Server.Game.RunCommand("fish " + fish);
        int type = int.Parse(fish.Split(' ')[0]);
        Fish sent = null;
        Until(() => (sent = FishFactory.Instance.FishPool.Values.FirstOrDefault(f => !before.Contains(f) && f.ActionConfig.ClientFishType == type
            && (f.IsDying || Mathf.Abs(f.transform.position.x) < 560 && f.transform.position.y > -250 && f.transform.position.y < 330))) != null);
        return sent;
    }

    /// Holds the pointer on the sea where the fish will be when a bullet gets there, until it is
    /// caught (true) or swims away.
    bool Shoot(Fish fish)
    {
        Vector3 last = fish.transform.position;
        EngineLoop.RunUntil(() =>
        {
            float flight = Vector3.Distance(Table.Me.transform.position, fish.transform.position) / ConfigManager.GameConfig.BulletSpeed;
            Vector3 ahead = fish.transform.position + (fish.transform.position - last) / Time.deltaTime * flight;
            last = fish.transform.position;
            Do("down " + At(ahead) + " EventListener");
            return fish.IsDying || FishFactory.Instance.GetFish(fish.FishID) != fish;
        }, 15);
        Do("up");
        return fish.IsDying;
    }

    /// Sends fish and shoots them until one is caught.
    Fish Catch(string fish)
    {
        for (int tries = 0; tries < 3; tries++)
        {
            Fish sent = SendFish(fish);
            if (Shoot(sent))
            {
                return sent;
            }
        }
        throw new Xunit.Sdk.XunitException("no " + fish + " fish was caught");
    }

    /// The screen point of a place on the sea: the table's camera shows the world in screen pixels.
    static string At(Vector3 world)
    {
        return (world.x + 640) + " " + (world.y + 360);
    }

    static Text Gold(int board)
    {
        return GameObject.Find("InfoBoard" + board).GetComponent<InfoBoard>().GoldText;
    }

    [Fact]
    public void PickARoomOnTheCoverFlowEntersItsTable()
    {
        EnterAsGuest();
        Do("key esc");
        Do("press OnClickFishing");
        Until(() => The<CoverFlow>() != null && The<CoverFlow>().Items[1].name == "1");
        Do("down 640 360 CoverFlow");
        Do("up");
        Until(() => Table != null && Table.Me != null);
        Assert.Equal(1, Me.table.roomType);
        Assert.Equal("10000", Gold(0).text);
    }

    [Theory]
    [InlineData(0, 10000, 2, "炮台倍数达到4倍才能进入该场次")]
    [InlineData(6, 10000, 1, Word.CAN_NOT_ENTER_FRESHROOM)]
    [InlineData(10, 10000, 3, Word.CanNotEnterHeighRoom)]
    [InlineData(10, 100000, 3, null)]
    public void ARoomAsksForItsCannonLevelAndTheHighRoomForMoney(int energy, long money, int room, string refused)
    {
        EnterWith(player =>
        {
            player.energy = energy;
            player.money = money;
        });
        Do("press EnterRoom " + room);
        if (refused != null)
        {
            Assert.Equal(refused, Message());
            Assert.Null(Me.table);
            return;
        }
        Until(() => Table != null && Table.Me != null);
        Assert.Equal(room, Me.table.roomType);
    }

    [Fact]
    public void AtTheTableFishComeOthersSitAndLeaveAndTheSceneChanges()
    {
        Server.State.Fishing.WaveInterval = 300;
        Server.State.Fishing.SceneWaves = 3;
        OtherPlayer("alice", 1);
        EnterTable();
        Assert.Equal(1, Table.Me.ChairID);
        Assert.Equal("10000", Gold(1).text);

        int bob = OtherPlayer("bob", 1);
        Until(() => GameObject.Find("InfoBoard2") != null);
        lock (Server.State.Lock)
        {
            TableRoutes.Leave(Server.Game, Server.State, bob);
        }
        Until(() => GameObject.Find("InfoBoard2") == null && GameObject.Find("WaitingForJoin2") != null);

        Until(() => FishFactory.Instance.FishPool.Count > 0);
        Until(() => Table.IsChangingScene);
        Server.State.Fishing.SceneWaves = 1000;
        Until(() => Table.SceneManager.Back.sprite != null && Table.SceneManager.Back.sprite.name == "SceneSprites" + Me.table.scene);
    }

    [Fact]
    public void AFullRoomTurnsThePlayerBack()
    {
        Server.State.Fishing.TablesPerRoom = 1;
        foreach (string name in new[] { "a", "b", "c", "d" })
        {
            OtherPlayer(name, 1);
        }
        EnterAsGuest();
        Do("key esc");
        Until(() => Global.Instance.TableConfig != null);
        Do("press QuicklyStart");
        Until(() => Message() == Word.ROOM_IS_FULL);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<MainPageControler>() != null);
        Assert.Null(Me.table);
    }

    [Fact]
    public void FiringTakesTheMultipleAndACatchPaysTheFishWithItsDropAndWheel()
    {
        Server.State.Fishing.Luck = 1000;
        EnterTable();
        Catch("6");
        Until(() => The<FlyCoin>() != null);
        Until(() => The<RotaryTable>() != null);
        Assert.Equal(1, Me.bag.Values.Sum());
        Assert.Equal(1, Table.PropButtons.Sum(p => p.Count));
        Until(() => Gold(0).text == (10000 - Bullets + 100).ToString());
        Assert.Equal(Me.money.ToString(), Gold(0).text);
    }

    [Fact]
    public void ABossComingIsWarned()
    {
        EnterTable();
        Server.Game.RunCommand("fish 7");
        Until(() => The<DialogFactory>().DialogStack.Any(d => d != null && d.name == "BossCommingWarning"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AutoFireKeepsFiringForANobleAndOffersTheNoblePackToOthers(bool noble)
    {
        EnterTable(player => player.isAutoFire = noble);
        if (!noble)
        {
            Opens("press OnAutoFireButtonClicked", "NobleGift");
            return;
        }
        Do("press OnAutoFireButtonClicked");
        Until(() => Bullets >= 3 && Table.AutoFireImage.sprite == Table.StopAutoFireSprite);
        Do("press OnAutoFireButtonClicked");
        EngineLoop.RunUntil(() => false, 0.5f);
        long fired = Bullets;
        EngineLoop.RunUntil(() => false, 0.5f);
        Assert.Equal(fired, Bullets);
    }

    [Fact]
    public void TheMultipleGoesUpAndDownWithinWhatIsUnlocked()
    {
        EnterTable(player => player.energy = 2);
        Do("press OnClickDecreaseButton");
        Until(() => Me.table.seats[0].energy == 1 && Table.Me.LevelText.text == "2");
        Do("press OnClickIncreaseButton");
        Until(() => Table.Me.LevelText.text == "3");
        Do("press OnClickIncreaseButton");
        Assert.True(Table.Me.IsLockingGuaid);
        Assert.Equal("4", Table.Me.LevelText.text);
        Do("press OnClickIncreaseButton");
        Assert.Equal("3", Table.Me.LevelText.text);

        Table.ChangeChairCannon(0, 3);
        Until(() => Message() == Word.FA_OUT_RANGE_ROOM_RULE);
        Assert.Equal(2, Me.table.seats[0].energy);
    }

    [Fact]
    public void UnlockingTheNextMultipleTakesDiamondsAndPaysItsReward()
    {
        EnterTable();
        Do("press UnLockCannonMulti");
        Until(() => Table.Me.MaxEnergyCannon == 1);
        Assert.Equal(1, Me.energy);
        Assert.Equal(99, Me.jewel);
        Assert.Equal("10200", Gold(0).text);
        Assert.Equal("2", Table.Me.LevelText.text);

        Server.Game.RunCommand("set " + Me.uid + " jewel 0");
        Until(() => Table.Me.Diamond == 0);
        Do("press UnLockCannonMulti");
        Assert.Equal("X1", The<UnlockCannonMulti>().NeedDiamonText.text);
        Opens("press UnlockCannonMulti OnClickUnlockButton", "Shop");
        Until(() => The<Shop>().TitleImage.sprite == The<Shop>().DiamonSprite);
        Assert.Equal(1, Me.energy);
    }

    [Fact]
    public void TheCannonSkinsOfTheVipLevelAreWornTheOthersOpenVip()
    {
        EnterTable(player => player.vip_level = 2);
        Do("press OnClickChangeButton");
        Do("press EquipmentItem(Clone)#3 OnButtonClick");
        Until(() => Table.Me.GunRender.sprite.name == "CannonSprtes2");
        Assert.Equal(2, Me.cannon);
        Assert.Equal(EquipmentItem.EquipmentStateEnum.OwnUse, The<Equipment>().Items[2].EquipmentState);
        Opens("press EquipmentItem(Clone)#4 OnButtonClick", "VIP");
    }

    [Theory]
    [InlineData(1, 100, 0, 100)]
    [InlineData(0, 100, 0, 90)]
    [InlineData(0, 5, 0, 5)]
    public void ASkillTakesItsItemElseDiamondsElseOffersTheQuickPay(int items, long jewel, int itemsLeft, long jewelLeft)
    {
        EnterTable(player =>
        {
            player.bag[2] = items;
            player.jewel = jewel;
        });
        Do("press Frozen OnClicked");
        if (jewelLeft == jewel && items == 0)
        {
            Until(() => Showing("LowDiamonQuickPay"));
        }
        else
        {
            Until(() => Table.PropButtons[1].IsInProgress);
        }
        Assert.Equal(itemsLeft, Me.bag[2]);
        Assert.Equal(jewelLeft, Me.jewel);
        Assert.Equal(jewelLeft.ToString(), Table.Me.Diamond.ToString());
    }

    [Theory]
    [InlineData("Locking")]
    [InlineData("Bomb")]
    [InlineData("GoldFinger")]
    public void ASkillAimedAtAFrozenFishCatchesIt(string skill)
    {
        Server.State.Fishing.Luck = 1000;
        EnterTable(player =>
        {
            player.energy = 3;
            player.bag[6] = 1;
        });
        Fish fish = SendFish("3");
        Do("press Frozen OnClicked");
        Until(() => (fish.FishStatus & Fish.FishStatusEnum.Forzen) != 0);
        Do("press " + skill + " OnClicked");
        Do("down " + At(fish.transform.position) + " EventListener");
        Until(() => fish.IsDying);
        Do("up");
        Until(() => Gold(0).text == Me.money.ToString());
        Assert.Empty(Me.table.fishes);
    }

    [Fact]
    public void AnotherPlayersBombSoonAfterMineLetsBothBlastsClearAway()
    {
        EnterTable();
        Other bob = BobAtTheTable();
        var shown = FXFactory.Instance.FXPool.Spwaned;
        Do("press Bomb OnClicked");
        Until(() => Table.PropButtons[3].IsInProgress);
        Do("down 640 360 EventListener");
        EngineLoop.Step();
        Do("up");
        Until(() => shown.Any(t => t.name == "Bomb"));
        Assert.Equal(0, bob.Ask("table.tableHandler.onTableChairUseItem", new SimpleJson.JsonObject { ["Type"] = 4, ["x"] = 100, ["y"] = 100 }));
        Until(() => shown.Count(t => t.name == "Bomb") == 2);
        Until(() => !shown.Any(t => t.name == "Bomb" || t.name == "GoldFingerMulti"));
    }

    [Fact]
    public void AnotherPlayersGoldFingerOnAFishThatLeftTheScreenShowsTheDiamondsItCost()
    {
        EnterTable();
        Other bob = BobAtTheTable();
        Server.Game.RunCommand("fish 1");
        int id = Me.table.fishes.Last().id;
        Until(() => FishFactory.Instance.GetFish(id) != null);
        Until(() => FishFactory.Instance.GetFish(id) == null);
        Assert.Equal(0, bob.Ask("table.tableHandler.onTableChairUseItem", new SimpleJson.JsonObject { ["Type"] = 6, ["x"] = 0, ["y"] = 0, ["targetId"] = id }));
        Until(() => Table.GetCannonByChairID(1).Diamond == 50);
    }

    [Fact]
    public void TheLampSummonsAGoldenDragonAndCrazyFiresCrazyBullets()
    {
        EnterTable();
        Do("press Lamp OnClicked");
        Until(() => The<Lamp>() != null);
        Until(() => FishFactory.Instance.FishPool.Values.Any(f => f.ActionConfig.ClientFishType == 6));
        Assert.Equal(80, Me.jewel);

        Do("press Crazy OnClicked");
        Until(() => Table.Me.IsCrazy);
        Do("down 640 500 EventListener");
        Until(() => GameObject.Find("Bullet_10") != null);
        Do("up");
    }

    [Fact]
    public void AtZeroGoldTheReliefIsGivenAsOftenAsAllowedAndTheGoldQuickPayOffered()
    {
        Server.State.Fishing.ReliefsPerPlayer = 1;
        EnterTable(player => player.money = 3);
        Do("down 640 600 EventListener");
        Until(() => Table.Me.BankWaiting.gameObject.activeSelf && Showing("LowGoldQuickPay"));
        Do("up");
        Assert.Equal(0, Me.money);
        Do("press ApplyBankSafe");
        Until(() => Gold(0).text == "1000");
        Assert.False(Table.Me.BankWaiting.gameObject.activeSelf);
        Do("press ApplyBankSafe");
        Until(() => Message() == Word.YOU_CAN_NOT_DO_THIS_YET);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        int asked = DialogFactory.Instance.DialogStack.Count;
        Server.Game.RunCommand("set " + Me.uid + " money 0");
        Until(() => DialogFactory.Instance.DialogStack.Count > asked && Showing("LowGoldQuickPay"));
        Assert.False(Table.Me.BankWaiting.gameObject.activeSelf);
    }

    [Fact]
    public void AnotherPlayersCardTakesATableGiftForItsPrice()
    {
        int bob = OtherPlayer("bob", 1);
        EnterTable();
        Do("press Cannon(Clone)#1 OnClickCannon");
        Until(() => The<UserInfo>() != null && The<UserInfo>().NameText.text == "bob");
        Do("press GiftItem(Clone)#1 OnClick");
        Until(() => Gold(1).text == "9000" && The<Gift>() != null);
        Assert.Equal(1, Server.State.Players[bob].bag[BagRoutes.GiftOffset + 1]);
        Do("press Cannon(Clone)#1 OnClickCannon");
        Until(() => The<UserInfo>() != null && The<UserInfo>().GreatText.text == "1");

        Do("press GiftItem(Clone)#4 OnClick");
        Until(() => Message() == Word.NOT_ENOUGH_MONEY);
        Assert.Equal(9000, Me.money);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("press UserInfo OnClickAddFriend");
        Until(() => Message() == Word.AddFriendSuccess);
        Social asked = Server.State.Socials.Single(s => s.from == Me.uid && s.to == bob);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        asked.type = 1;
        Do("press Cannon(Clone)#1 OnClickCannon");
        Until(() => The<UserInfo>() != null && The<UserInfo>().NameText.text == "bob");
        Assert.False(The<UserInfo>().AddFriendButton.activeSelf);
    }

    [Fact]
    public void TableChatShowsAtTheCannonAndInTheHistoryButNotTooFast()
    {
        EnterTable();
        Do("press OnClickChatButton");
        Do("type InputText 大家好");
        Do("press Chat OnSendButtonClicked");
        Until(() => The<ChatContent>() != null && The<ChatContent>().Message.text == "大家好");
        Do("press OnClickChatButton");
        Assert.Equal("大家好", The<ChatItem>().ContentText.text);
        Do("type InputText again");
        Do("press Chat OnSendButtonClicked");
        Until(() => Message() == Word.PleaseTalkLater);
    }

    [Fact]
    public void TheGoldenPoolDrawerShowsWhatCatchesPutBy()
    {
        Server.State.Fishing.Luck = 1000;
        EnterTable();
        Catch("4");
        Until(() => Table.LuckyDrawer.IsOpen && Table.LuckyDrawer.CountText.text == "1/5");
        Assert.Equal("2", Table.LuckyDrawer.PoolText.text);
        Do("press OnClickTicketsDrawer");
        Assert.False(Table.LuckyDrawer.IsOpen);
        Do("press OnClickTicketsDrawer");
        Until(() => Table.LuckyDrawer.IsOpen);
    }

    [Fact]
    public void ALuckyDrawPaysARewardOfThePoolsTierThenAsksForMoreCatches()
    {
        EnterTable();
        Server.State.Fishing.Pools[Me.uid] = new GoldenPool { pool = 1500, count = 5 };
        long money = Me.money, jewel = Me.jewel;
        Do("press ShowLuckyDraw");
        Until(() => The<LuckyDraw>() != null && The<LuckyDraw>().EnoughProgressText.text == "1500/5000");
        Do("press ShowBounsFishDetail");
        Until(() => The<LuckyDrawAnimation>() != null);
        Assert.Equal(0, Server.State.Fishing.Pools[Me.uid].count);
        Assert.True(Me.money > money || Me.jewel > jewel || Me.bag.Values.Sum() > 0);
        Do("press LuckyDrawAnimation(Clone) OnGoButtonClicked");
        Do("press LuckyDrawAnimation(Clone) OnGoButtonClicked");
        Until(() => Gold(0).text == Me.money.ToString() && Table.Me.Diamond == Me.jewel);

        Do("press ShowLuckyDraw");
        Until(() => The<LuckyDraw>() != null && The<LuckyDraw>().NotEnoughProgressText.text == "0/5");
        Do("press ShowBounsFishDetail");
        Until(() => Showing("Low"));
    }

    [Theory]
    [InlineData(0, 10000, "Low")]
    [InlineData(3, 10000, "Middle")]
    [InlineData(8, 100000, "Heigh")]
    public void TheSpeciesInstructionsAreTheRooms(int energy, long money, string dialog)
    {
        EnterTable(player =>
        {
            player.energy = energy;
            player.money = money;
        });
        Do("press ShowSpeciesInstructions");
        Assert.True(Showing(dialog));
        Do("press " + dialog + " Close");
        Assert.Empty(DialogFactory.Instance.DialogStack);
    }

    [Fact]
    public void AFullEnergyBarGivesAWhileOfExtraPayAndShowsItsSum()
    {
        Server.State.Fishing.Luck = 1000;
        Server.State.Fishing.EnergyTotal = 10;
        Server.State.Fishing.BuffTime = 4000;
        EnterTable();
        Do("press EnergyBarControl OnClick");
        Until(() => Message() == Word.YOU_CAN_NOT_DO_THIS_YET);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Catch("3");
        Until(() => Table.EnergyBarControl.CurrentState == EnergyBar.EnergyBarStateEnum.Enable);
        Do("press EnergyBarControl OnClick");
        Until(() => Table.EnergyBarControl.CurrentState == EnergyBar.EnergyBarStateEnum.Release);
        Server.Game.RunCommand("fish 1");
        Fish fish = null;
        Until(() => Table.EnergyBarControl.HitReward > 0 || (fish = FishFactory.Instance.FishPool.Values.FirstOrDefault(f => f.ActionConfig.ClientFishType == 1 && Mathf.Abs(f.transform.position.x) < 600 && Mathf.Abs(f.transform.position.y) < 340)) != null);
        if (Table.EnergyBarControl.HitReward == 0)
        {
            Do("press Bomb OnClicked");
            Do("down " + At(fish.transform.position) + " EventListener");
            EngineLoop.Step();
            Do("up");
        }
        Until(() => Showing("EnergyBarBalance"));
        Assert.Matches("^[1-9][0-9]*(金币|钻石)$", VisualTreeHelper.FindChild<Text>(DialogFactory.Instance.DialogStack.Peek()).text);
    }

    [Fact]
    public void AFullLevelOfHitsRewardsDiamondsAndAFreeze()
    {
        Server.State.Fishing.Luck = 1000;
        EnterTable(player => player.curr_exp = 99);
        Catch("1");
        Until(() => The<LevelUpReward>() != null);
        Assert.Equal(string.Format(Word.LevelUpReward, 2), The<LevelUpReward>().TitleText.text);
        Do("press LevelUpReward OnGetButtonClicked");
        Until(() => Table.Me.Diamond == 102 && Table.PropButtons[1].Count == 1);
        Assert.Equal(2, Me.level);
    }

    [Theory]
    [InlineData("OnReChangeButtonClicked", "Shop")]
    [InlineData("OnPreferentialRechargeButtonClicked", "PreferentialRecharge")]
    [InlineData("OnSettingButtonClicked", "Setting")]
    public void TheTableOpensTheShopTheDiscountRechargeAndTheSettings(string button, string dialog)
    {
        EnterTable();
        Opens("press GameControler " + button, dialog);
    }

    [Fact]
    public void LeavingTheTableShowsWhatItLeftOnTheMainPage()
    {
        EnterTable();
        Do("down 640 500 EventListener");
        Until(() => Bullets >= 3);
        Do("up");
        Until(() => Gold(0).text == Me.money.ToString());
        LeaveTable();
        Until(() => The<MainPageControler>().GoldText.text == Me.money.ToString() && Me.table == null);
        Assert.Empty(Server.State.Fishing.Tables);
    }

    [Fact]
    public void UnlockingPastTheBeginnersLimitMovesThePlayerToTheMiddleRoom()
    {
        EnterWith(player => player.energy = 5);
        Do("press EnterRoom 1");
        Until(() => Table != null && Table.Me != null);
        for (int energy = 6; energy <= 10; energy++)
        {
            Do("press UnLockCannonMulti");
            Until(() => Table.Me.MaxEnergyCannon == energy);
        }
        Until(() => Message() == Word.KickFreshMan);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => Me.table != null && Me.table.roomType == 2 && Table != null && Table.Me != null);
    }

    [Fact]
    public void ASlowServerIsWaitedForWithAWarningAndALostOneSendsThePlayerBack()
    {
        float checkTime = ConfigManager.GameConfig.BulletCheckTime;
        ConfigManager.GameConfig.BulletCheckTime = 0.3f;
        try
        {
            EnterTable();
            Server.Game.Lag = 1500;
            Do("down 640 500 EventListener");
            EngineLoop.Step();
            Do("up");
            string waiting = string.Format(Word.NetWorkWarningText, 1);
            Until(() => The<MessageText>() != null && The<MessageText>().ContentText.text == waiting);
            Until(() => The<MessageText>() == null);
            Assert.Equal(0, BulletFactory.Instance.ClientBulletCount);
            Server.Game.Lag = 0;

            Server.Game.DropAll();
            Assert.Empty(Server.State.Fishing.Tables);
            Until(() => Message() == Word.DisConnectWithServer);
            Do("press MessageBox(Clone) OnOKButtonClicked");
            Until(() => The<MainPageControler>() != null);
        }
        finally
        {
            ConfigManager.GameConfig.BulletCheckTime = checkTime;
        }
    }

    [Fact]
    public void CatchingAPsrFishOpensTheFingerGuessForAWhile()
    {
        Server.State.Fishing.Luck = 1000;
        EnterTable();
        Do("press OnFingerGuessButtonClicked");
        Until(() => Message() == Word.FINGER_GUESS_YOU_CAN_NOT_DO_THIS_YET);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Catch("3 psr");
        Until(() => Table.FingerGuessButton.activeSelf && Table.FingerGuessButton.GetComponent<FingerGuessEntrance>().Tips.text.Length > 0);
        Do("press OnFingerGuessButtonClicked");
        Until(() => The<FingerGuess>() != null);
        Assert.Equal("10+0", The<FingerGuess>().GoldPoolText.text);
        Assert.False(Table.FingerGuessButton.activeSelf);
    }

    [Fact]
    public void FingerGuessRoundsAreJudgedAndTheBoxIsCashedOut()
    {
        EnterTable();
        Server.State.Fishing.Boxes[Me.uid] = new PsrBox { gold = 100, next = 100, until = PlayerRoutes.Now() + 60000 };
        Do("press OnFingerGuessButtonClicked");
        Until(() => The<FingerGuess>() != null);
        FingerGuess game = The<FingerGuess>();
        for (int round = 0; !game.CenterBalanceButton.activeSelf; round++)
        {
            if (round > 0)
            {
                EngineLoop.RunUntil(() => false, 0.6f);
                Do("press FingerGuess(Clone) OnGoOnButtonClicked");
                EngineLoop.RunUntil(() => false, 0.6f);
            }
            Do("press FingerGuess(Clone) OnActionButtonClicked 1");
            Until(() => game.LeftBalanceButton.activeSelf || game.CenterBalanceButton.activeSelf);
            int drawn = game.SystemLoopAnimation.CurrentSelected;
            GameObject shown = drawn == 1 ? game.DrawAnimation : drawn == 2 ? game.WinAnimation : game.LoseAnimation;
            Assert.True(shown.activeSelf);
        }
        long total = 100 + Server.State.Fishing.Boxes[Me.uid].award;
        long money = Me.money;
        EngineLoop.RunUntil(() => false, 0.6f);
        Do("press FingerGuess(Clone) OnBalanceButtonClicked");
        Until(() => Showing("FingerGuessBalanceAnimation"));
        Assert.Equal(total.ToString(), VisualTreeHelper.FindChild<Text>(DialogFactory.Instance.DialogStack.Peek()).text);
        Assert.Equal(money + total, Me.money);
        Assert.Equal(Me.money.ToString(), Gold(0).text);
    }

    [Theory]
    [InlineData("friend")]
    [InlineData("private")]
    [InlineData("away")]
    public void AFriendsTableOrAPrivateRoomIsEnteredAsTheHallOrFriendsListWouldAsk(string where)
    {
        int bob = OtherPlayer("bob", 2);
        if (where == "away")
        {
            lock (Server.State.Lock)
            {
                TableRoutes.Leave(Server.Game, Server.State, bob);
            }
        }
        EnterWith(player => { });
        Global.Instance.Context = where == "private" ? new GameContext { RoomType = 0 } : new GameContext { TrackUID = bob };
        SceneControler.Go2GameLoading();
        if (where == "away")
        {
            Until(() => Message() == Word.FA_USER_NOT_EXIST);
            Do("press MessageBox(Clone) OnOKButtonClicked");
            Until(() => The<MainPageControler>() != null);
            return;
        }
        Until(() => Table != null && Table.Me != null);
        Assert.Equal(where == "friend", Me.table == Server.State.Players[bob].table);
        Assert.Equal(where == "friend" ? 2 : 0, Me.table.roomType);
    }
}
