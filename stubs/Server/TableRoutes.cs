// Stand-in for the game server's fishing tables: rooms of tables with four seats, fish waves on
// a timer (kinds from Fish.json, tracks from Track.json), firing (the cannon's multiple comes off
// the money), hits, the cannon, skills, bankruptcy relief, chat, gifts, the golden pool and the
// lucky draw, the energy bar, levels and the finger guess. Rules it cannot know are kept simple
// and told where they are kept: a fish hit by a bullet is caught with the chance Luck / its
// multiple and pays its multiple times the bullet's cannon multiple; a fish of multiple 20 or
// more drops a skill item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// The fishing tables in play and the settings of their rules.
    public class Fishing
    {
        public readonly List<Table> Tables = new List<Table>();
        /// How often (ms) a wave of fish comes to a table, and how many fish a wave brings.
        public int WaveInterval = 4000;
        public int WaveSize = 4;
        /// Every so many waves the table changes its scene instead, clearing the sea.
        public int SceneWaves = 15;
        /// A hit fish is caught with the chance Luck / its multiple.
        public double Luck = 1;
        /// How many tables a room may have.
        public int TablesPerRoom = 20;
        /// How long (ms) a lock, freeze or crazy skill lasts.
        public long SkillTime = 10000;
        /// The gold a bankrupt player is given, how many times, and how many times each has been.
        public long Relief = 1000;
        public int ReliefsPerPlayer = 3;
        public readonly Dictionary<int, int> Reliefs = new Dictionary<int, int>();
        /// What each player's catches put by for the lucky draw.
        public readonly Dictionary<int, GoldenPool> Pools = new Dictionary<int, GoldenPool>();
        /// How full the energy bar is when full, and how long (ms) its reward lasts.
        public int EnergyTotal = 200;
        public int BuffTime = 10000;
        /// A fish of a wave is a PSR fish with this chance; catching one opens a finger-guess box
        /// for PsrTime (ms).
        public double PsrChance = 0.05;
        public long PsrTime = 90000;
        public readonly Dictionary<int, PsrBox> Boxes = new Dictionary<int, PsrBox>();
        /// How long (ms) a seat waits before it may speak at the table again.
        public long ChatInterval = 2000;
        public readonly Random Random = new Random();
    }

    /// What a player's catches put by for the lucky draw: a tenth of their pay, and how many
    /// fish worth a drop were caught.
    public class GoldenPool
    {
        public long pool;
        public int count;
    }

    /// A finger-guess game won by catching a PSR fish: its gold (the catch's pay again), the
    /// awards won by guessing, the next award, the rounds played, and until when it may be played.
    public class PsrBox
    {
        public long gold;
        public long award;
        public long next;
        public int rounds;
        public long until;
    }

    public class Seat
    {
        public int chairId;
        public Player player;
        /// The cannon's multiple level in use (the player's energy is the highest unlocked).
        public int energy;
        /// Until when the crazy skill doubles the chance of the seat's bullets.
        public long crazyUntil;
        /// When the seat last spoke at the table.
        public long lastChat;
        /// The energy bar: catches fill it; full, it offers a reward of the given type (0 gold,
        /// 1 diamonds) that, claimed, pays extra on every catch until buffUntil.
        public int hitExp;
        public bool suddenReady;
        public int buffType;
        public long buffUntil;

        /// Takes a shot of that multiple off the money and tells what is left, or -1 when it is
        /// not enough (a seat of a PVP match takes one of its bullets).
        public virtual long Shoot(long multi)
        {
            if (player.money < multi)
            {
                return -1;
            }
            return player.money -= multi;
        }

        /// Pays a catch to the money (a seat of a PVP match scores it).
        public virtual void Win(long price)
        {
            player.money += price;
        }

        /// What the seat's board shows after a catch: the money (at a PVP match, the score).
        public virtual long Purse
        {
            get { return player.money; }
        }

        /// Whether the seat is kept for its player, who may not sit elsewhere nor be made to
        /// leave: a seat of a PVP match, until the match ends.
        public virtual bool Kept
        {
            get { return false; }
        }
    }

    /// A fish on a table, with the field names of the client's S_Fish.
    public class TableFish
    {
        public int id;
        public int fishType;
        public int pathId;
        public float speed;
        public long createTime;
        public long pathDelay;
        public bool isPSR;
        public bool isSummon;

        /// When the fish has swum its whole track.
        [JsonIgnore]
        public long EndTime;
    }

    public class TableBullet
    {
        public int chairId;
        public long multi;
        public bool crazy;
        public string clientId;
    }

    public class Table
    {
        public string id;
        public int roomType;
        public int scene;
        public readonly Seat[] seats = new Seat[4];
        public readonly List<TableFish> fishes = new List<TableFish>();
        public readonly Dictionary<ulong, TableBullet> bullets = new Dictionary<ulong, TableBullet>();
        public int nextFish;
        public ulong nextBullet;
        public int waveCount;
        /// Until when the fish stand frozen.
        public long unFrozen;
        public Timer waves;
    }

    public static class TableRoutes
    {
        /// A fish worth this multiple or more drops one of the six skill items.
        const int DropPrice = 20;
        /// The skills, by their item ids; a bomb catches the fish within its radius, a lamp
        /// summons a golden dragon that swims after a delay, a gold finger multiplies a fish.
        const int Locking = 1, Frozen = 2, Lamp = 3, Bomb = 4, Crazy = 5, GoldFinger = 6;
        const int SummonedFish = 6, SummonDelay = 2000, BombRadius = 150, BombHit = 2;
        const int LuckDrawCount = 5;
        const int PsrRounds = 2;
        static readonly JArray ItemConfig = GameState.Config("ItemTemplate");
        /// The gifts one player gives another at the table, for gold; the receiver keeps them for
        /// the pawn shop, and the counts of beers and bombs received show on the player's card.
        const int Beer = 1, BombGift = 2;
        static readonly JArray GiftConfig = new JArray(
            new JObject { ["id"] = Beer, ["name"] = "啤酒", ["price"] = 1000, ["type"] = 0 },
            new JObject { ["id"] = BombGift, ["name"] = "炸弹", ["price"] = 1000, ["type"] = 0 },
            new JObject { ["id"] = 3, ["name"] = "鲜花", ["price"] = 5000, ["type"] = 1 },
            new JObject { ["id"] = 4, ["name"] = "跑车", ["price"] = 100000, ["type"] = 1 });
        static readonly JArray FishConfig = GameState.Config("Fish");
        static readonly JArray TrackConfig = GameState.Config("Track");
        static readonly JArray CannonMultiConfig = GameState.Config("CannonMulti");

        static long Multi(int energy)
        {
            return (long)CannonMultiConfig[Math.Max(0, Math.Min(energy, CannonMultiConfig.Count - 1))]["cannonMulti"];
        }

        static int Price(int fishType)
        {
            return (int)FishConfig.First(f => (int)f["Type"] == fishType)["Price"];
        }

        public static void Register(GameServer server, GameState state)
        {
            Fishing fishing = state.Fishing;
            server.Closed += session => Leave(server, state, session.Uid);

            server.Route("connector.entryTableHandler.enter", (session, body) => Enter(server, state, session.Uid, (int)body["enterType"], null));
            server.Route("connector.entryPrivateHandler.enter", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                if ((int)ShopRoutes.PrivateInfo(player)["currCount"] == 0)
                {
                    return GameServer.Error(1010);
                }
                player.privateUsed++;
                return Enter(server, state, session.Uid, 0, null);
            });
            server.Route("connector.entryTrackTableHandler.enter", (session, body) =>
            {
                Player friend;
                if (!state.Players.TryGetValue((int)body["uid"], out friend) || friend.table == null)
                {
                    return GameServer.Error(1003);
                }
                return Enter(server, state, session.Uid, friend.table.roomType, friend.table);
            });

            server.Route("table.tableHandler.checkTime", (session, body) =>
            {
                var reply = GameServer.Ok();
                reply["serverTime"] = PlayerRoutes.Now();
                return reply;
            });

            server.Route("table.tableHandler.onTableChairFire", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                if (seat == null)
                {
                    return GameServer.Error(11001);
                }
                Table table = seat.player.table;
                long multi = Multi(seat.energy);
                long left = seat.Shoot(multi);
                if (left < 0)
                {
                    var error = GameServer.Error(11003);
                    error["chairId"] = seat.chairId;
                    error["bulletId"] = body["bulletId"];
                    return error;
                }
                ulong id = ++table.nextBullet;
                bool crazy = seat.crazyUntil > PlayerRoutes.Now();
                table.bullets[id] = new TableBullet { chairId = seat.chairId, multi = multi, crazy = crazy, clientId = (string)body["bulletId"] };
                var bullet = new JObject
                {
                    ["Id"] = id,
                    ["bulletId"] = body["bulletId"],
                    ["chairId"] = seat.chairId,
                    ["cannonType"] = seat.player.cannon,
                    ["energyCannon"] = seat.energy,
                    ["rotation"] = body["Angle"],
                    ["targetId"] = body["targetId"],
                    ["type"] = crazy ? 1 : 0,
                    ["hitRewardType"] = seat.buffUntil > PlayerRoutes.Now() ? seat.buffType + 1 : 0,
                    ["createTime"] = PlayerRoutes.Now()
                };
                PushTable(server, table, "onChairFire", new JObject { ["sendBullet"] = bullet, ["money"] = left });
                var reply = GameServer.Ok();
                reply["chairId"] = seat.chairId;
                return reply;
            });

            server.Route("table.tableHandler.onBulletHitOnFish", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                TableBullet bullet;
                if (seat == null || !seat.player.table.bullets.TryGetValue((ulong)body["BulletId"], out bullet) || bullet.chairId != seat.chairId)
                {
                    return GameServer.Error(11005);
                }
                Table table = seat.player.table;
                table.bullets.Remove((ulong)body["BulletId"]);
                GainExp(server, seat, bullet.multi);
                var caught = new JArray();
                foreach (int fishId in JArray.Parse((string)body["TargetIds"]).Select(t => (int)t))
                {
                    TableFish fish = table.fishes.Find(f => f.id == fishId);
                    if (fish != null && fishing.Random.NextDouble() < fishing.Luck * (bullet.crazy ? 2 : 1) / Price(fish.fishType))
                    {
                        caught.Add(Catch(fishing, seat, fish, bullet.multi, 0));
                    }
                }
                foreach (JObject item in caught)
                {
                    item["bulletID"] = (ulong)body["BulletId"];
                }
                PushCatch(server, fishing, seat, caught);
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.onTableChairUseItem", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                int type = (int)body["Type"];
                if (seat == null)
                {
                    return GameServer.Error(11001);
                }
                Table table = seat.player.table;
                TableFish target = table.fishes.Find(f => body["targetId"] != null && f.id == (int)body["targetId"]);
                if (type == GoldFinger && target == null)
                {
                    return GameServer.Error(11005);
                }
                if (!UseItem(seat.player, type))
                {
                    return GameServer.Error(9004);
                }
                long now = PlayerRoutes.Now(), end = now + fishing.SkillTime;
                var used = new JObject { ["chairId"] = seat.chairId, ["jewel"] = seat.player.jewel };
                long multi = Multi(seat.energy);
                switch (type)
                {
                    case Locking:
                        used["LockTime"] = now;
                        used["endTime"] = end;
                        PushTable(server, table, "onTableLockFish", used);
                        break;
                    case Frozen:
                        foreach (TableFish fish in table.fishes)
                        {
                            fish.pathDelay += end - Math.Max(now, table.unFrozen);
                            fish.EndTime += end - Math.Max(now, table.unFrozen);
                        }
                        table.unFrozen = end;
                        used["FrozenTime"] = now;
                        used["endTime"] = end;
                        PushTable(server, table, "onTableFrozen", used);
                        break;
                    case Lamp:
                        TableFish summoned = NewFish(fishing, table, SummonedFish, now, SummonDelay);
                        summoned.isSummon = true;
                        used["SummonTime"] = now;
                        used["fishType"] = summoned.fishType;
                        used["fishPathId"] = summoned.pathId;
                        used["speedMulti"] = summoned.speed;
                        used["fishCreateTime"] = now;
                        PushTable(server, table, "onTableChairSummon", used);
                        PushTable(server, table, "onTableSendFish", new JObject { ["tableId"] = table.id, ["fishes"] = new JArray(JObject.FromObject(summoned)) });
                        break;
                    case Bomb:
                        float x = (float)body["x"], y = (float)body["y"];
                        var bombed = new JArray(table.fishes.Where(f => Distance(f, x, y, Math.Max(now, table.unFrozen)) < BombRadius).ToList().Select(f => Catch(fishing, seat, f, multi, BombHit)));
                        used["position"] = new JObject { ["x"] = x, ["y"] = y };
                        used["multi"] = bombed.Sum(f => (long)f["fishPrice"]) / multi;
                        PushTable(server, table, "onTableChairBomb", used);
                        PushCatch(server, fishing, seat, bombed);
                        break;
                    case Crazy:
                        seat.crazyUntil = end;
                        used["CrazyTime"] = now;
                        used["endTime"] = end;
                        PushTable(server, table, "onTableCrazy", used);
                        break;
                    case GoldFinger:
                        used["targetId"] = target.id;
                        used["multi"] = FingerMulti(target);
                        PushTable(server, table, "onTableChairFinger", used);
                        PushCatch(server, fishing, seat, new JArray(Catch(fishing, seat, target, multi * FingerMulti(target), 0)));
                        break;
                }
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.onTableMsgChat", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                long now = PlayerRoutes.Now();
                if (seat == null)
                {
                    return GameServer.Error(11001);
                }
                if (now - seat.lastChat < fishing.ChatInterval)
                {
                    return GameServer.Error(9008);
                }
                seat.lastChat = now;
                PushTable(server, seat.player.table, "onTableMsgChat", new JObject { ["chairId"] = seat.chairId, ["massage"] = body["Massage"] });
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.onGetRoleInfo", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                Seat other = seat == null ? null : seat.player.table.seats[(int)body["chairId"]];
                if (other == null)
                {
                    return GameServer.Error(11006);
                }
                Player p = other.player;
                var reply = GameServer.Ok();
                reply["chairId"] = other.chairId;
                reply["playerInfo"] = new JObject
                {
                    ["uid"] = p.uid,
                    ["nickname"] = p.nickname,
                    ["level"] = p.level,
                    ["avatar"] = p.avatar,
                    ["vip_level"] = p.vip_level,
                    ["cannon"] = p.cannon,
                    ["energy"] = p.energy,
                    ["beerCount"] = Held(p.bag, BagRoutes.GiftOffset + Beer),
                    ["bombCount"] = Held(p.bag, BagRoutes.GiftOffset + BombGift),
                    ["isFriendly"] = FriendRoutes.Between(state, seat.player.uid, p.uid)?.type == 1
                };
                reply["giftConfig"] = GiftConfig;
                return reply;
            });

            server.Route("table.tableHandler.onGiftToPlayer", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                Seat other = seat == null ? null : seat.player.table.seats[(int)body["chairId"]];
                JToken gift = GiftConfig.FirstOrDefault(g => (int)g["id"] == (int)body["giftId"]);
                int count = (int)body["count"];
                if (other == null || other == seat || gift == null || count < 1)
                {
                    return GameServer.Error(11006);
                }
                long price = (long)gift["price"] * count;
                if (seat.player.money < price)
                {
                    return GameServer.Error(9004);
                }
                seat.player.money -= price;
                other.player.bag[BagRoutes.GiftOffset + (int)gift["id"]] = Held(other.player.bag, BagRoutes.GiftOffset + (int)gift["id"]) + count;
                PushTable(server, seat.player.table, "onGiftToPlayer", new JObject
                {
                    ["chairId"] = seat.chairId,
                    ["toChairId"] = other.chairId,
                    ["giftId"] = gift["id"],
                    ["count"] = count,
                    ["giverMoney"] = seat.player.money,
                    ["giverJewel"] = seat.player.jewel,
                    ["targetMoney"] = other.player.money,
                    ["targetJewel"] = other.player.jewel
                });
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.onGetGoldenInfo", (session, body) =>
            {
                GoldenPool golden = Golden(fishing, session.Uid);
                session.PushWorld("onGetGoldenInfo", new JObject { ["pool"] = golden.pool, ["count"] = golden.count });
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.onGetLuckDraw", (session, body) =>
            {
                GoldenPool golden = Golden(fishing, session.Uid);
                session.PushWorld("onGetLuckDraw", new JObject { ["pool"] = golden.pool, ["count"] = golden.count, ["list"] = LuckDrawTiers() });
                return GameServer.Ok();
            });

            // A draw of the tier the pool has reached pays one of its rewards at random and empties the pool.
            server.Route("table.tableHandler.onUseLuckDraw", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                GoldenPool golden = Golden(fishing, session.Uid);
                JArray tiers = LuckDrawTiers();
                int tier = (int)body["Type"] - 1;
                if (seat == null || tier < 0 || tier >= tiers.Count || golden.count < LuckDrawCount || golden.pool < (long)tiers[tier]["minGold"])
                {
                    return GameServer.Error(9009);
                }
                int index = fishing.Random.Next(((JArray)tiers[tier]["rewardInfo"]).Count);
                JToken reward = tiers[tier]["rewardInfo"][index];
                Player player = seat.player;
                if ((int)reward["type"] == 1)
                {
                    AddItem(player, (int)reward["id"], (int)reward["count"]);
                }
                else if ((int)reward["id"] == 1)
                {
                    player.money += (long)reward["count"];
                }
                else
                {
                    player.jewel += (long)reward["count"];
                }
                golden.pool = 0;
                golden.count = 0;
                var drawn = new JObject { ["uid"] = player.uid, ["index"] = index, ["money"] = player.money, ["jewel"] = player.jewel };
                foreach (Seat each in player.table.seats.Where(s => s != null && server.SessionOf(s.player.uid) != null))
                {
                    server.SessionOf(each.player.uid).PushWorld("onUseLuckDraw", (JObject)drawn.DeepClone());
                }
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.onCheckSuddenReward", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                if (seat == null || !seat.suddenReady)
                {
                    return GameServer.Error(9009);
                }
                seat.suddenReady = false;
                seat.hitExp = 0;
                seat.buffUntil = PlayerRoutes.Now() + fishing.BuffTime;
                PushTable(server, seat.player.table, "onCheckSuddenReward", Sudden(fishing, seat));
                return GameServer.Ok();
            });

            // A bullet the client fired and still waits for: known while it flies, else 11005.
            server.Route("table.tableHandler.checkBullet", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                bool flying = seat != null && seat.player.table.bullets.Values.Any(b => b.clientId == (string)body["clientId"]);
                var reply = flying ? GameServer.Ok() : GameServer.Error(11005);
                reply["clientId"] = body["clientId"];
                return reply;
            });

            server.Route("table.tableHandler.onGetPSRBoxInfo", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                PsrBox box = Box(fishing, session.Uid);
                if (seat == null || box == null)
                {
                    return GameServer.Error(9009);
                }
                PushTable(server, seat.player.table, "onGetPSRBoxInfo", BoxInfo(box));
                return GameServer.Ok();
            });

            // A round of rock (1), scissors (2), paper (3): the server draws its hand; a win adds
            // the next award (which then doubles), a loss loses the awards won and ends the game.
            server.Route("table.tableHandler.onCheckPSRBoxResult", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                PsrBox box = Box(fishing, session.Uid);
                int hand = (int)body["type"], drawn = 1 + fishing.Random.Next(3);
                if (seat == null || box == null || box.rounds >= PsrRounds)
                {
                    return GameServer.Error(9009);
                }
                if (hand < 1 || hand > 3)
                {
                    return GameServer.Error(3006);
                }
                int status = new[] { 0, 1, -1 }[(hand - drawn + 3) % 3];
                box.rounds = status == 1 ? PsrRounds : box.rounds + 1;
                box.award = status == 1 ? 0 : status == -1 ? box.award + box.next : box.award;
                box.next = status == -1 ? box.next * 2 : box.next;
                JObject result = BoxInfo(box);
                result["PSRResult"] = drawn;
                result["winLostStatus"] = status;
                PushTable(server, seat.player.table, "onCheckPSRBoxResult", result);
                return GameServer.Ok();
            });

            // Cashing out pays the box's gold and the awards won.
            server.Route("table.tableHandler.onCheckPSRBoxFinished", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                PsrBox box = Box(fishing, session.Uid);
                if (seat == null || box == null)
                {
                    return GameServer.Error(9009);
                }
                fishing.Boxes.Remove(session.Uid);
                seat.player.money += box.gold + box.award;
                PushTable(server, seat.player.table, "onCheckPSRBoxFinished", new JObject { ["uid"] = session.Uid, ["AwardTotal"] = box.gold + box.award, ["money"] = seat.player.money });
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.checkMoney", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                var reply = GameServer.Ok();
                reply["money"] = player.money;
                reply["brokenSafe"] = player.money == 0 && Held(fishing.Reliefs, player.uid) < fishing.ReliefsPerPlayer;
                return reply;
            });

            server.Route("table.tableHandler.onBrokenSafe", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                if (seat == null || seat.player.money > 0 || Held(fishing.Reliefs, seat.player.uid) >= fishing.ReliefsPerPlayer)
                {
                    return GameServer.Error(9009);
                }
                fishing.Reliefs[seat.player.uid] = Held(fishing.Reliefs, seat.player.uid) + 1;
                seat.player.money += fishing.Relief;
                PushTable(server, seat.player.table, "onBrokenSafe", new JObject { ["reward"] = fishing.Relief, ["chairId"] = seat.chairId });
                return GameServer.Ok();
            });

            // The quick-pay offer when gold (type 1) or diamonds (type 0) run out: the small,
            // middle or big pack by the VIP level (no VIP, 1-3, 4 and up).
            server.Route("object.payHandler.onGetBrokenSafePay", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                bool gold = (int)body["type"] == 1;
                int size = player.vip_level == 0 ? 0 : player.vip_level < 4 ? 1 : 2;
                int[] pay = { 6, 30, 98 };
                session.PushWorld("onGetBrokenSafePay", new JObject
                {
                    ["tradeId"] = (gold ? new[] { 38, 32, 40 } : new[] { 37, 31, 39 })[size],
                    ["payAmount"] = pay[size],
                    ["goodAmount"] = pay[size] * (gold ? 10000 : 10),
                    ["payType"] = gold ? 1 : 0
                });
                return GameServer.Ok();
            });

            server.Route("table.tableHandler.onChairChangeCannon", (session, body) =>
            {
                Seat seat = SeatOf(state, session.Uid);
                int type = (int)body["Type"], energy = (int)body["Energy"];
                if (seat == null)
                {
                    return GameServer.Error(11001);
                }
                if (energy < 0 || energy > seat.player.energy || type < 0 || type > seat.player.vip_level)
                {
                    return GameServer.Error(11009);
                }
                seat.energy = energy;
                seat.player.cannon = type;
                PushTable(server, seat.player.table, "onChairChangeCannon", new JObject { ["cannonType"] = type, ["energyCannon"] = energy, ["chairId"] = seat.chairId });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onUnlockEnergy", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                int next = (int)player.energy + 1;
                if (next >= CannonMultiConfig.Count)
                {
                    return GameServer.Error(3006);
                }
                long need = (long)CannonMultiConfig[next]["needJew"], reward = (long)CannonMultiConfig[next]["gold"];
                if (player.jewel < need)
                {
                    return GameServer.Error(9004);
                }
                player.jewel -= need;
                player.energy = next;
                player.money += reward;
                Seat seat = SeatOf(state, session.Uid);
                var unlocked = new JObject { ["chairId"] = seat == null ? -1 : seat.chairId, ["energy"] = next, ["money"] = player.money, ["jewel"] = player.jewel, ["reward"] = reward };
                if (seat != null)
                {
                    PushTable(server, player.table, "onUnlockEnergy", unlocked);
                }
                return GameServer.Ok();
            });

            server.Command("set", line =>
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Player player;
                int uid;
                var field = typeof(Player).GetField(words.Length == 3 ? words[1] : "");
                if (field == null || !int.TryParse(words[0], out uid) || !state.Players.TryGetValue(uid, out player))
                {
                    Console.WriteLine("set UID FIELD VALUE: a field of a player");
                    return;
                }
                long money = player.money, jewel = player.jewel;
                field.SetValue(player, Convert.ChangeType(words[2], field.FieldType));
                Console.WriteLine("{0} {1} = {2}", player.uid, words[1], field.GetValue(player));
                Seat seat = SeatOf(state, player.uid);
                if (seat != null)
                {
                    PushTable(server, player.table, "onRefreshRole", new JObject { ["chairId"] = seat.chairId, ["role"] = Role(seat), ["modifyMoney"] = player.money - money, ["modifyJewel"] = player.jewel - jewel });
                }
            });

            server.Command("fish", line =>
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (Table table in fishing.Tables)
                {
                    SendFish(server, state, table, words.Where(w => w != "psr").Select(int.Parse).ToList(), words.Contains("psr"));
                }
            });
        }

        /// Seats the player at a table of the room: the given one, or one with a free seat, or a new one.
        public static JObject Enter(GameServer server, GameState state, int uid, int roomType, Table table)
        {
            Player player = state.Players[uid];
            Seat kept = SeatOf(state, uid);
            if (kept != null && kept.Kept)
            {
                return GameServer.Error(1011);
            }
            if (table != null && table.seats.Any(s => s != null && s.Kept))
            {
                return GameServer.Error(1008);
            }
            Leave(server, state, uid);
            if (table == null)
            {
                table = state.Fishing.Tables.Find(t => t.roomType == roomType && roomType != 0 && t.seats.Contains(null));
            }
            if (table == null)
            {
                if (state.Fishing.Tables.Count(t => t.roomType == roomType) >= state.Fishing.TablesPerRoom)
                {
                    return GameServer.Error(1009);
                }
                table = new Table { id = Guid.NewGuid().ToString("N"), roomType = roomType };
                state.Fishing.Tables.Add(table);
                Table waving = table;
                table.waves = new Timer(_ =>
                {
                    lock (state.Lock)
                    {
                        if (++waving.waveCount % state.Fishing.SceneWaves == 0)
                        {
                            waving.scene = (waving.scene + 1) % 3;
                            waving.fishes.Clear();
                            PushTable(server, waving, "onTableChangeScene", new JObject { ["scene"] = waving.scene });
                        }
                        else
                        {
                            SendFish(server, state, waving, null, null);
                        }
                    }
                }, null, state.Fishing.WaveInterval, state.Fishing.WaveInterval);
            }
            int chair = Array.IndexOf(table.seats, null);
            if (chair < 0)
            {
                return GameServer.Error(1009);
            }
            var seat = new Seat { chairId = chair, player = player, energy = (int)player.energy };
            PushTable(server, table, "onSitDownChair", new JObject { ["role"] = Role(seat) });
            table.seats[chair] = seat;
            player.table = table;
            long now = PlayerRoutes.Now();
            table.fishes.RemoveAll(f => f.EndTime < now);
            var reply = GameServer.Ok();
            reply["chairId"] = chair;
            reply["table"] = new JObject
            {
                ["id"] = table.id,
                ["scene"] = table.scene,
                ["serverTime"] = now,
                ["fishes"] = JArray.FromObject(table.fishes),
                ["unFrozen"] = table.unFrozen,
                ["role"] = new JArray(table.seats.Where(s => s != null).Select(Role))
            };
            return reply;
        }

        public static void Leave(GameServer server, GameState state, int uid)
        {
            Seat seat = SeatOf(state, uid);
            if (seat == null || seat.Kept)
            {
                return;
            }
            Table table = seat.player.table;
            table.seats[seat.chairId] = null;
            seat.player.table = null;
            PushTable(server, table, "onLeaveUpChair", new JObject { ["chairId"] = seat.chairId });
            if (table.seats.All(s => s == null))
            {
                table.waves.Dispose();
                state.Fishing.Tables.Remove(table);
            }
        }

        /// The fish is caught by the seat and pays; a tenth of the pay goes to the player's golden
        /// pool, and a fish worth DropPrice or more drops an item and counts for the lucky draw.
        static JObject Catch(Fishing fishing, Seat seat, TableFish fish, long multi, int hitType)
        {
            seat.player.table.fishes.Remove(fish);
            long price = Price(fish.fishType) * multi;
            seat.Win(price);
            GoldenPool golden = Golden(fishing, seat.player.uid);
            golden.pool += price / 10;
            if (!seat.suddenReady)
            {
                seat.hitExp = Math.Min(fishing.EnergyTotal, seat.hitExp + Price(fish.fishType));
            }
            var item = new JObject
            {
                ["id"] = fish.id,
                ["chairId"] = seat.chairId,
                ["hitType"] = hitType,
                ["fishPrice"] = price,
                ["isPSR"] = fish.isPSR,
                ["hitExp"] = seat.hitExp,
                ["hitExpTotal"] = fishing.EnergyTotal
            };
            if (seat.buffUntil > PlayerRoutes.Now())
            {
                long reward = seat.buffType == 0 ? price : 1;
                seat.player.money += seat.buffType == 0 ? reward : 0;
                seat.player.jewel += seat.buffType == 0 ? 0 : reward;
                item["hitReward"] = reward;
            }
            if (fish.isPSR)
            {
                fishing.Boxes[seat.player.uid] = new PsrBox { gold = price, next = price, until = PlayerRoutes.Now() + fishing.PsrTime };
            }
            if (Price(fish.fishType) >= DropPrice)
            {
                int drop = 1 + fish.id % 6;
                AddItem(seat.player, drop, 1);
                golden.count++;
                item["isdrop"] = true;
                item["dropInfo"] = new JObject { ["items"] = new JArray(new JObject { ["id"] = drop, ["count"] = 1 }) };
            }
            return item;
        }

        /// The catches go to the table; a full energy bar offers its reward, and a catch that counts
        /// for the lucky draw shows the catcher the golden pool.
        static void PushCatch(GameServer server, Fishing fishing, Seat seat, JArray caught)
        {
            if (caught.Count == 0)
            {
                return;
            }
            PushTable(server, seat.player.table, "onChairCatchFish", new JObject { ["catchFish"] = caught, ["money"] = seat.Purse });
            if (seat.hitExp >= fishing.EnergyTotal && !seat.suddenReady)
            {
                seat.suddenReady = true;
                seat.buffType = fishing.Random.Next(2);
                PushTable(server, seat.player.table, "onRandomSuddenReward", Sudden(fishing, seat));
            }
            Session session = server.SessionOf(seat.player.uid);
            if (session != null && caught.Any(c => (bool?)c["isdrop"] == true))
            {
                GoldenPool golden = Golden(fishing, seat.player.uid);
                session.Push("onTableChat", new JObject { ["command"] = "onUpdatePool", ["pool"] = golden.pool, ["count"] = golden.count });
            }
        }

        /// Each hit gives the player the cannon's multiple in experience; a full level moves up
        /// a level (each needs 100 more than the last) and rewards diamonds and a freeze.
        static void GainExp(GameServer server, Seat seat, long exp)
        {
            Player player = seat.player;
            player.curr_exp += (int)exp;
            if (player.curr_exp < player.next_exp)
            {
                return;
            }
            player.curr_exp -= player.next_exp;
            player.level++;
            player.next_exp = player.level * 100;
            player.jewel += player.level;
            AddItem(player, Frozen, 1);
            var reward = new JObject { ["items"] = new JArray(new JObject { ["id"] = Frozen, ["count"] = 1 }), ["jewel"] = player.level };
            PushTable(server, player.table, "onChairLevelUp", new JObject { ["cid"] = seat.chairId, ["level"] = player.level, ["reward"] = reward });
        }

        static JObject Sudden(Fishing fishing, Seat seat)
        {
            return new JObject { ["chairId"] = seat.chairId, ["uid"] = seat.player.uid, ["rewardTime"] = fishing.BuffTime, ["rewardType"] = seat.buffType };
        }

        /// The player's finger-guess box while it is open.
        static PsrBox Box(Fishing fishing, int uid)
        {
            PsrBox box;
            return fishing.Boxes.TryGetValue(uid, out box) && box.until > PlayerRoutes.Now() ? box : null;
        }

        static JObject BoxInfo(PsrBox box)
        {
            return new JObject
            {
                ["psrGold"] = box.gold,
                ["psrAward"] = box.award,
                ["waitTimer"] = box.until - PlayerRoutes.Now(),
                ["psrCounter"] = box.rounds,
                ["nextAward"] = box.next
            };
        }

        static GoldenPool Golden(Fishing fishing, int uid)
        {
            GoldenPool golden;
            if (!fishing.Pools.TryGetValue(uid, out golden))
            {
                golden = fishing.Pools[uid] = new GoldenPool();
            }
            return golden;
        }

        /// How many of that the counts hold (none when not counted).
        static int Held(Dictionary<int, int> counts, int id)
        {
            int held;
            counts.TryGetValue(id, out held);
            return held;
        }

        /// The lucky draw's tiers, by how much gold the pool holds; a draw needs LuckDrawCount
        /// catches worth a drop. Each tier offers gold, diamonds and skills (lock, freeze, bomb).
        static JArray LuckDrawTiers()
        {
            long[] minGold = { 0, 1000, 5000, 20000, 50000, 100000 };
            int[] scale = { 1, 5, 20, 50, 100, 200 };
            return new JArray(minGold.Select((min, t) => new JObject
            {
                ["minGold"] = min,
                ["maxGold"] = t + 1 < minGold.Length ? minGold[t + 1] - 1 : long.MaxValue,
                ["minCount"] = LuckDrawCount,
                ["rewardInfo"] = new JArray(
                    new JObject { ["type"] = 0, ["id"] = 1, ["count"] = 500 * scale[t] },
                    new JObject { ["type"] = 0, ["id"] = 1, ["count"] = 1000 * scale[t] },
                    new JObject { ["type"] = 0, ["id"] = 0, ["count"] = 5 * scale[t] },
                    new JObject { ["type"] = 1, ["id"] = Locking, ["count"] = scale[t] },
                    new JObject { ["type"] = 1, ["id"] = Frozen, ["count"] = scale[t] },
                    new JObject { ["type"] = 1, ["id"] = Bomb, ["count"] = scale[t] })
            }));
        }

        static int FingerMulti(TableFish fish)
        {
            return 2 + fish.id % 4;
        }

        /// A skill takes its item from the bag, else its price in diamonds.
        static bool UseItem(Player player, int id)
        {
            long price = (long)ItemConfig.First(i => (int)i["id"] == id)["jewel"];
            if (Held(player.bag, id) > 0)
            {
                player.bag[id]--;
                return true;
            }
            if (player.jewel < price)
            {
                return false;
            }
            player.jewel -= price;
            return true;
        }

        /// How far the fish is from a point of the table at that time (off its track: far); while
        /// the table is frozen, the time is the end of the freeze (the delay of the fish counts it).
        static double Distance(TableFish fish, float x, float y, long now)
        {
            JArray points = (JArray)TrackConfig.First(t => (int)t["ID"] == fish.pathId)["MovePoints"];
            double along = (now - fish.createTime - fish.pathDelay) / 1000.0 * fish.speed;
            if (along < 0 || along >= points.Count - 1)
            {
                return double.MaxValue;
            }
            JToken a = points[(int)along], b = points[(int)along + 1];
            double t = along - (int)along;
            double fx = (double)a["x"] + ((double)b["x"] - (double)a["x"]) * t, fy = (double)a["y"] + ((double)b["y"] - (double)a["y"]) * t;
            return Math.Sqrt((fx - x) * (fx - x) + (fy - y) * (fy - y));
        }

        static void AddItem(Player player, int id, int count)
        {
            player.bag[id] = Held(player.bag, id) + count;
        }

        public static Seat SeatOf(GameState state, int uid)
        {
            Player player;
            if (!state.Players.TryGetValue(uid, out player) || player.table == null)
            {
                return null;
            }
            return player.table.seats.FirstOrDefault(s => s != null && s.player == player);
        }

        public static JObject Role(Seat seat)
        {
            Player p = seat.player;
            return new JObject
            {
                ["chairId"] = seat.chairId,
                ["uid"] = p.uid,
                ["nickName"] = p.nickname,
                ["avatar"] = p.avatar,
                ["level"] = p.level,
                ["vip"] = p.vip_level,
                ["gold"] = p.money,
                ["jewel"] = p.jewel,
                ["cannonType"] = p.cannon,
                ["energyCannon"] = p.energy
            };
        }

        /// A push on the table channel to everyone seated there.
        public static void PushTable(GameServer server, Table table, string command, JObject body)
        {
            body["command"] = command;
            foreach (Seat seat in table.seats.Where(s => s != null))
            {
                Session session = server.SessionOf(seat.player.uid);
                if (session != null)
                {
                    session.Push("onTableChat", (JObject)body.DeepClone());
                }
            }
        }

        /// A fish of that kind put on the table, on a random track at 1.5-3 track points a second.
        static TableFish NewFish(Fishing fishing, Table table, int kind, long now, long delay)
        {
            JToken track = TrackConfig[fishing.Random.Next(TrackConfig.Count)];
            var fish = new TableFish
            {
                id = ++table.nextFish,
                fishType = kind,
                pathId = (int)track["ID"],
                speed = 1.5f + (float)fishing.Random.NextDouble() * 1.5f,
                createTime = now,
                pathDelay = delay
            };
            fish.EndTime = now + delay + (long)(((JArray)track["MovePoints"]).Count / fish.speed * 1000);
            table.fishes.Add(fish);
            return fish;
        }

        /// Sends fish of the given kinds to the table, or a wave of kinds picked at random (the
        /// cheaper, the likelier), one after another; PSR fish or not, or by PsrChance.
        public static void SendFish(GameServer server, GameState state, Table table, List<int> kinds, bool? psr)
        {
            Fishing fishing = state.Fishing;
            long now = PlayerRoutes.Now();
            table.fishes.RemoveAll(f => f.EndTime < now);
            if (kinds == null)
            {
                double total = FishConfig.Sum(f => 1.0 / (int)f["Price"]);
                kinds = new List<int>();
                for (int i = 0; i < fishing.WaveSize; i++)
                {
                    double pick = fishing.Random.NextDouble() * total;
                    JToken kind = FishConfig.First(f => (pick -= 1.0 / (int)f["Price"]) < 0 || f == FishConfig.Last);
                    kinds.Add((int)kind["Type"]);
                }
            }
            var sent = kinds.Select((kind, i) => NewFish(fishing, table, kind, now, i * 500)).ToList();
            foreach (TableFish fish in sent)
            {
                fish.isPSR = psr ?? fishing.Random.NextDouble() < fishing.PsrChance;
            }
            PushTable(server, table, "onTableSendFish", new JObject { ["tableId"] = table.id, ["fishes"] = JArray.FromObject(sent) });
        }
    }
}
