// Stand-in game server routes of the hall (the main page): the world ranking, the loudspeaker,
// world red packets, the weekly and the lucky-wheel sign-ins, the noble's daily reward, notices
// and activities, the prompts sent on entering the world (onSignInNotify, from what each player
// has seen, signed and claimed) and the server's warnings, which its input sends.
// Rules it cannot know are kept simple: the ranking is by gold; a horn costs 10 diamonds; a red
// packet is split in equal shares, one a player; the weekly sign-in pays 1000 gold times the
// weekday's number (Sunday 10 diamonds more), 10% more a VIP level, and 3, 5 and 7 days signed
// in a week pay extra; the lucky wheel pays one of its ten prizes at random; a noble (who has
// the auto fire that the noble pack unlocks) gets 20000 gold and 20 diamonds a day. The server's
// date can be set (`date`).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class HallRoutes
    {
        const int RankSize = 20;
        const int HornPrice = 10;
        const int HornMaxLength = 50;

        /// The activities: where the Go button leads (NewActivity's jumps: 1 a fishing room, 2 the
        /// shop, 3 bull fight, 4 lottery, 6 water slot, 37-40 a discount recharge, 0 none), its flag
        /// (1 surprise, 2 panic buying, 3 recommended), whether it has a page of its own, its last day.
        static readonly (int id, string title, int jump, int flags, bool page, string endTime)[] Activities =
        {
            (1, "捕鱼大赛", 1, 1, false, "2099-12-31"),
            (2, "商城特惠", 2, 3, false, "2099-12-31"),
            (3, "百人牛牛", 3, 0, false, "2099-12-31"),
            (4, "彩金大奖", 4, 2, false, "2099-12-31"),
            (5, "水浒传", 6, 0, false, "2099-12-31"),
            (6, "优惠充值", 37, 2, false, "2099-12-31"),
            (7, "官网活动", 0, 0, true, "2099-12-31"),
            (8, "春节活动", 0, 1, false, "2020-02-01")
        };

        /// The lucky wheel's prizes, as its dialog lays them out.
        static readonly int[] WheelPrizes = { 20000, 2000, 12000, 6000, 14000, 16000, 8000, 18000, 10000, 4000 };

        /// The rewards for days signed in a week: days, gold, diamonds.
        static readonly int[][] ContinueRewards = { new[] { 3, 5000, 0 }, new[] { 5, 0, 20 }, new[] { 7, 20000, 0 } };

        /// What the hall keeps of a player.
        class Record
        {
            public int NoticesSeen;
            public int ActivitiesSeen;
            /// The Monday of the week that the sign-ins below belong to.
            public DateTime Week;
            /// The weekdays signed that week (bit 0 Monday ... bit 6 Sunday).
            public int Signed;
            /// The rewards for days signed claimed that week (bit n: ContinueRewards[n]).
            public int Claimed;
            public DateTime Spun;
            public DateTime NobleRewarded;
        }

        class Packet
        {
            public long Gold;
            public int Shares;
            public readonly HashSet<int> Grabbed = new HashSet<int>();
        }

        /// The activities for the account service's configuration (GetActivityConfigURL).
        public static object ActivityConfig(string httpBase)
        {
            return Activities.Select(a => new
            {
                a.id,
                activated = 1,
                bigUrl = httpBase + "/images/activity_big_" + a.id,
                smallUrl = httpBase + "/images/activity_small_" + a.id,
                a.endTime,
                jumpUrl = a.page ? httpBase + "/activity/" + a.id : ""
            }).ToList();
        }

        public static void Register(GameServer server, GameState state)
        {
            var records = new Dictionary<int, Record>();
            var notices = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("欢迎", "欢迎来到捕鱼世界！每天签到都有金币领取。"),
                new KeyValuePair<string, string>("新版本", "/images/notice_2")
            };
            var packets = new Dictionary<int, Packet>();
            var random = new Random();
            DateTime? date = null;

            DateTime Today() => date ?? DateTime.Today;
            int WeekDay() => ((int)Today().DayOfWeek + 6) % 7;

            // The player's record, its sign-ins moved on to this week.
            Record Of(int uid)
            {
                Record record;
                if (!records.TryGetValue(uid, out record))
                {
                    records[uid] = record = new Record();
                }
                if (record.Week != Today().AddDays(-WeekDay()))
                {
                    record.Week = Today().AddDays(-WeekDay());
                    record.Signed = 0;
                    record.Claimed = 0;
                }
                return record;
            }

            List<(int id, string title, int jump, int flags, bool page, string endTime)> Current()
            {
                return Activities.Where(a => DateTime.Parse(a.endTime) >= Today()).ToList();
            }

            // Pays a reward and tells the sign-in dialog where the player's week stands.
            JObject Pay(Player player, Record record, long gold, long jewel)
            {
                player.money += gold;
                player.jewel += jewel;
                return new JObject
                {
                    ["rewardInfo"] = Drop(gold, jewel),
                    ["signDay"] = WeekDay() + 1,
                    ["money"] = player.money,
                    ["jewel"] = player.jewel,
                    ["rewardCount"] = record.Signed,
                    ["nextRewardCount"] = record.Claimed,
                    ["dateCount"] = Days(record)
                };
            }

            server.Entered += session =>
            {
                Record record = Of(session.Uid);
                bool noble = state.Players[session.Uid].isAutoFire;
                session.PushWorld("onSignInNotify", new JObject
                {
                    ["request"] = false,
                    ["isNoble"] = noble,
                    ["needNobleReward"] = noble && record.NobleRewarded != Today(),
                    ["isDiscount"] = Current().Any(a => a.jump >= 37 && a.jump <= 40),
                    ["isNewQuest"] = Current().Count > record.ActivitiesSeen,
                    ["isNewNotice"] = notices.Count > record.NoticesSeen,
                    ["isNeed"] = (record.Signed & 1 << WeekDay()) == 0
                });
            };

            server.Route("world.rankHandler.onGetRankList", (session, body) =>
            {
                List<Player> ranked = state.Players.Values.OrderByDescending(p => p.money).Take(RankSize).ToList();
                session.PushWorld("onGetRankList", new JObject
                {
                    ["rank"] = ranked.FindIndex(p => p.uid == session.Uid) + 1,
                    ["process"] = RankSize,
                    ["rankList"] = new JArray(ranked.Select(p => new JObject { ["nickName"] = p.nickname, ["level"] = p.level, ["score"] = p.money, ["avatar"] = p.avatar }))
                });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerChatHorn", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                string content = (string)body["content"] ?? "";
                if (content.Length == 0)
                {
                    return GameServer.Error(3006);
                }
                if (content.Length > HornMaxLength)
                {
                    return GameServer.Error(5001);
                }
                if (player.jewel < HornPrice)
                {
                    return GameServer.Error(9004);
                }
                player.jewel -= HornPrice;
                server.PushWorldToAll("onWorldHornChat", new JObject { ["message"] = player.nickname + "：" + content });
                return GameServer.Ok();
            });

            server.Command("redpacket", arg =>
            {
                string[] words = Words(arg);
                var packet = new Packet { Gold = Number(words, 0, 10000), Shares = (int)Number(words, 1, 5) };
                packets[packets.Count + 1] = packet;
                server.PushWorldToAll("onRedPacketsTime", new JObject { ["redPacketId"] = packets.Count });
                Console.WriteLine("red packet {0}: {1} gold in {2} shares", packets.Count, packet.Gold, packet.Shares);
            });

            server.Route("redPackets.redPacketsHandler.onOpenRedPacket", (session, body) =>
            {
                Packet packet;
                if (!packets.TryGetValue((int?)body["id"] ?? 0, out packet) || packet.Shares == 0 || !packet.Grabbed.Add(session.Uid))
                {
                    return GameServer.Error(9016);
                }
                long share = packet.Gold / packet.Shares;
                packet.Gold -= share;
                packet.Shares--;
                Player player = state.Players[session.Uid];
                player.money += share;
                session.PushWorld("onOpenRedPacket", new JObject { ["uid"] = player.uid, ["modify"] = share, ["money"] = player.money });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGetSignPage", (session, body) =>
            {
                Record record = Of(session.Uid);
                session.PushWorld("onGetSignPage", new JObject
                {
                    ["weekDate"] = WeekDay(),
                    ["isSigned"] = (record.Signed & 1 << WeekDay()) != 0,
                    ["rewardCount"] = record.Signed,
                    ["nextRewardCount"] = record.Claimed,
                    ["dateCount"] = Days(record),
                    ["vipMulti"] = VipMulti(state.Players[session.Uid]),
                    ["signDayReward"] = new JArray(ContinueRewards.Select((c, i) => new JObject { ["id"] = i + 1, ["day"] = c[0], ["type"] = 0, ["itemId"] = c[1] > 0 ? 1 : 2, ["itemCount"] = c[1] + c[2] })),
                    ["signWeekReward"] = new JArray(Enumerable.Range(0, 7).Select(d => new JObject { ["id"] = d + 1, ["day"] = d + 1, ["reward"] = Drop(1000 * (d + 1), d == 6 ? 10 : 0) }))
                });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerSignInNew", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                Record record = Of(session.Uid);
                if ((record.Signed & 1 << WeekDay()) != 0)
                {
                    return GameServer.Error(9021);
                }
                record.Signed |= 1 << WeekDay();
                double multi = 1 + VipMulti(player);
                session.PushWorld("onPlayerSignInNew", Pay(player, record, (long)(1000 * (WeekDay() + 1) * multi), WeekDay() == 6 ? (long)(10 * multi) : 0));
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerSignInRewardNew", (session, body) =>
            {
                Record record = Of(session.Uid);
                int index = Array.FindIndex(ContinueRewards, c => c[0] == ((int?)body["day"] ?? 0));
                if (index < 0)
                {
                    return GameServer.Error(3006);
                }
                if ((record.Claimed & 1 << index) != 0)
                {
                    return GameServer.Error(9022);
                }
                if (Days(record) < ContinueRewards[index][0])
                {
                    return GameServer.Error(9009);
                }
                record.Claimed |= 1 << index;
                session.PushWorld("onPlayerSignInRewardNew", Pay(state.Players[session.Uid], record, ContinueRewards[index][1], ContinueRewards[index][2]));
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerSignIn", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                Record record = Of(session.Uid);
                if (record.Spun == Today())
                {
                    return GameServer.Error(9021);
                }
                record.Spun = Today();
                int prize = WheelPrizes[random.Next(WheelPrizes.Length)];
                long reward = (long)(prize * (1 + VipMulti(player)));
                player.money += reward;
                session.PushWorld("onPlayerSignIn", new JObject { ["rewardCount"] = prize, ["reward"] = reward, ["vipMulti"] = VipMulti(player), ["money"] = player.money });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerNobleReward", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                Record record = Of(session.Uid);
                if (!player.isAutoFire)
                {
                    return GameServer.Error(9009);
                }
                if (record.NobleRewarded == Today())
                {
                    return GameServer.Error(9016);
                }
                record.NobleRewarded = Today();
                player.money += 20000;
                player.jewel += 20;
                session.PushWorld("onPlayerNobleReward", new JObject { ["reward"] = Drop(20000, 20), ["money"] = player.money, ["jewel"] = player.jewel });
                return GameServer.Ok();
            });

            server.Route("manager.noticeHandler.onGetNotice", (session, body) =>
            {
                Of(session.Uid).NoticesSeen = notices.Count;
                var list = notices.Select(n => new JObject { ["title"] = n.Key, ["content"] = n.Value.StartsWith("/") ? state.HttpBase + n.Value : n.Value });
                session.PushWorld("onGetNotice", new JObject { ["notice"] = new JArray(list) });
                return GameServer.Ok();
            });

            server.Route("quest.questHandler.onGetPlayerQuests", (session, body) =>
            {
                Of(session.Uid).ActivitiesSeen = Current().Count;
                var quests = Current().Select(a => new JObject { ["id"] = a.id, ["title"] = a.title, ["jump"] = a.jump, ["flags"] = a.flags });
                session.PushWorld("onGetPlayerQuests", new JObject { ["questList"] = new JArray(quests) });
                return GameServer.Ok();
            });

            server.Command("notice", arg =>
            {
                string[] words = arg.Split(new[] { ' ' }, 2);
                notices.Add(new KeyValuePair<string, string>(words[0], words.Length > 1 ? words[1] : words[0]));
                Console.WriteLine("notice {0}: {1}", notices.Count, arg);
            });

            server.Command("date", arg =>
            {
                DateTime day;
                date = DateTime.TryParse(arg, out day) ? day.Date : (DateTime?)null;
                Console.WriteLine("the server's date is {0:yyyy-MM-dd}", Today());
            });

            server.Command("warn", arg =>
            {
                server.PushWorldToAll("onWorldWarningNotify", new JObject { ["massage"] = arg });
            });
        }

        static JObject Drop(long gold, long jewel)
        {
            return new JObject { ["items"] = new JArray(), ["gold"] = gold, ["jewel"] = jewel };
        }

        static int Days(Record record)
        {
            return Enumerable.Range(0, 7).Count(d => (record.Signed & 1 << d) != 0);
        }

        static double VipMulti(Player player)
        {
            return player.vip_level / 10.0;
        }

        static string[] Words(string arg)
        {
            return arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// The command's word at that place as a number; missing or wrong, the default.
        static long Number(string[] words, int index, long orElse)
        {
            long number;
            return index < words.Length && long.TryParse(words[index], out number) ? number : orElse;
        }
    }
}
