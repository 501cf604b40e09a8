// Stand-in game server routes of the bag: the player's items (Player.bag; the client's
// Config/ItemTemplate.json gives their names, prices and what may be done with them; the bag
// also lists the items on sale, at 0 when none is held), selling,
// buying, giving, the pawn shop (gifts are the items 215-219, gift id = item id - 214), the
// ticket exchange (tickets are item 16, counted in jiao), forging the cannon (materials 11-14,
// lucky stone 15; the client's Config/CannonMulti.json gives the multipliers) and spree codes.
// Rules it cannot know are kept simple: forging at energy level E (E >= 10) takes E - 9 of each
// material and the next level's diamonds, and succeeds with the lucky stone, else one time in
// two; a spree code pays 20000 gold and 20 diamonds once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// An item of the item template, with the field names of the client's S_BagItem.
    public class Item
    {
        public int id;
        public string name;
        public string des;
        public int gold;
        public int jewel;
        public int typeMask;
    }

    public static class BagRoutes
    {
        /// A gift's item id is its gift id and this.
        public const int GiftOffset = 214;
        const int CanBuy = 1, CanSell = 2, CanGive = 4, Ticket = 16, LuckyStone = 15, ForgingMinEnergy = 10;

        static readonly Dictionary<int, Item> Items = GameState.Config("ItemTemplate").ToObject<List<Item>>().ToDictionary(i => i.id);
        static readonly List<JObject> CannonMulti = GameState.Config("CannonMulti").ToObject<List<JObject>>();
        static readonly int[] Materials = { 11, 12, 13, 14 };

        /// What tickets exchange for, with the field names of the client's S_ExchangeConfigItem
        /// (type 0: gold, or diamonds when Id is 0; 1: the item Id; 2: phone credit).
        static readonly JArray Exchanges = JArray.Parse(@"[
            { id: 1, name: '话费', type: 2, Id: 0, count: 10, need: 100 },
            { id: 2, name: '金币', type: 0, Id: 1, count: 10000, need: 10 },
            { id: 3, name: '钻石', type: 0, Id: 0, count: 10, need: 20 },
            { id: 4, name: '幸运石', type: 1, Id: 15, count: 1, need: 30 } ]");

        public static void Register(GameServer server, GameState state)
        {
            var random = new Random();
            for (int i = 0; i < 3; i++)
            {
                string code = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
                state.SpreeCodes[code] = false;
                Console.WriteLine("spree code " + code);
            }

            server.Route("object.playerHandler.onGetPlayerBag", (session, body) =>
            {
                session.PushWorld("onGetPlayerBag", new JObject { ["bag"] = Bag(state.Players[session.Uid]) });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onSellItems", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                int id = (int)body["itemId"], count = (int)body["itemCount"];
                int code = Check(player, id, count, CanSell);
                if (code != 0)
                {
                    return GameServer.Error(code);
                }
                Take(player, id, count);
                player.money += Items[id].gold * count;
                session.PushWorld("onSellItems", new JObject { ["money"] = player.money, ["bag"] = Bag(player), ["modify"] = Items[id].gold * count });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onBuyItems", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                int id = (int)body["itemId"], count = (int)body["itemCount"];
                int code = Check(player, id, count, CanBuy);
                if (code == 0 && player.jewel < (long)Items[id].jewel * count)
                {
                    code = 9004;
                }
                if (code != 0)
                {
                    return GameServer.Error(code);
                }
                player.jewel -= Items[id].jewel * count;
                Add(player, id, count);
                session.PushWorld("onBuyItems", new JObject { ["jewel"] = player.jewel, ["bag"] = Bag(player) });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGiveItems", (session, body) =>
            {
                Player player = state.Players[session.Uid], receiver;
                int id = (int)body["itemId"], count = (int)body["itemCount"];
                int code = Check(player, id, count, CanGive);
                if (code != 0)
                {
                    return GameServer.Error(code);
                }
                if (!state.Players.TryGetValue((int)body["recvId"], out receiver) || receiver == player)
                {
                    return GameServer.Error(receiver == player ? 9001 : 9002);
                }
                Take(player, id, count);
                Add(receiver, id, count);
                session.PushWorld("onGiveItems", new JObject { ["bag"] = Bag(player) });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGetPlayerGift", (session, body) =>
            {
                var gifts = new JArray(state.Players[session.Uid].bag.Where(i => i.Key > GiftOffset && i.Value > 0).OrderBy(i => i.Key)
                    .Select(i => new JObject { ["id"] = i.Key - GiftOffset, ["count"] = i.Value, ["name"] = Items[i.Key].name, ["price"] = Items[i.Key].gold }));
                session.PushWorld("onGetPlayerGift", new JObject { ["gifts"] = gifts });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onSellGifts", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                int id = (int)body["giftId"] + GiftOffset, count = (int)body["giftCount"];
                int code = id > GiftOffset && Items.ContainsKey(id) ? Check(player, id, count, 0) : 9003;
                if (code != 0)
                {
                    return GameServer.Error(code);
                }
                Take(player, id, count);
                player.money += Items[id].gold * count;
                session.PushWorld("onSellGifts", new JObject { ["modify"] = Items[id].gold * count, ["money"] = player.money });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGetExchangeConfig", (session, body) =>
            {
                session.PushWorld("onGetExchangeConfig", new JObject { ["ticketCount"] = Count(state.Players[session.Uid], Ticket), ["exchange"] = Exchanges });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onExchangeItem", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                var exchange = (JObject)Exchanges.FirstOrDefault(e => (int)e["id"] == (int)body["Type"]);
                string phone = (string)body["phoneNum"] ?? "";
                if (exchange == null || (int)exchange["type"] == 2 && !(phone.Length == 11 && phone[0] == '1' && phone.All(char.IsDigit)))
                {
                    return GameServer.Error(9003);
                }
                int count = (int)exchange["count"], got = (int)exchange["Id"];
                if (Count(player, Ticket) < (int)exchange["need"])
                {
                    return GameServer.Error(9005);
                }
                Take(player, Ticket, (int)exchange["need"]);
                switch ((int)exchange["type"])
                {
                    case 0:
                        if (got == 0)
                        {
                            player.jewel += count;
                        }
                        else
                        {
                            player.money += count;
                        }
                        break;
                    case 1:
                        Add(player, got, count);
                        break;
                    default:
                        Console.WriteLine("phone credit: {0} yuan to {1} for player {2}", count, phone, player.uid);
                        break;
                }
                session.PushWorld("onExchangeItem", new JObject { ["money"] = player.money, ["jewel"] = player.jewel, ["bag"] = Bag(player), ["itemCount"] = Count(player, Ticket) });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGetUnlockEnergyInfo", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                if (player.energy + 1 >= CannonMulti.Count)
                {
                    return GameServer.Error(9012);
                }
                int need = Math.Max(1, (int)player.energy - ForgingMinEnergy + 1);
                session.PushWorld("onGetUnlockEnergyInfo", new JObject
                {
                    ["cannonMulti"] = CannonMulti[(int)player.energy + 1]["cannonMulti"],
                    ["needItem"] = new JArray(Materials.Select(m => new JObject { ["need"] = need, ["hold"] = Count(player, m) })),
                    ["stone"] = Count(player, LuckyStone),
                    ["needJewel"] = CannonMulti[(int)player.energy + 1]["needJew"]
                });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onForgeCannonEnergy", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                if (player.energy + 1 >= CannonMulti.Count)
                {
                    return GameServer.Error(9012);
                }
                int need = (int)player.energy - ForgingMinEnergy + 1, stones = (int)body["stoneCount"];
                long needJewel = (long)CannonMulti[(int)player.energy + 1]["needJew"];
                if (need < 1)
                {
                    return GameServer.Error(9008);
                }
                if (Materials.Any(m => Count(player, m) < need) || Count(player, LuckyStone) < stones)
                {
                    return GameServer.Error(9005);
                }
                if (player.jewel < needJewel)
                {
                    return GameServer.Error(9004);
                }
                foreach (int m in Materials)
                {
                    Take(player, m, need);
                }
                Take(player, LuckyStone, stones);
                player.jewel -= needJewel;
                bool success = stones > 0 || random.Next(2) == 0;
                if (success)
                {
                    player.energy++;
                }
                session.PushWorld("onForgeCannonEnergy", new JObject { ["Success"] = success, ["money"] = player.money, ["jewel"] = player.jewel, ["energy"] = player.energy, ["bag"] = Bag(player) });
                return GameServer.Ok();
            });

            server.Route("object.spreeHandler.onGetSpreeReward", (session, body) =>
            {
                bool used;
                string key = (string)body["key"] ?? "";
                if (!state.SpreeCodes.TryGetValue(key, out used))
                {
                    return GameServer.Error(13004);
                }
                if (used)
                {
                    return GameServer.Error(13000);
                }
                state.SpreeCodes[key] = true;
                Player player = state.Players[session.Uid];
                player.money += 20000;
                player.jewel += 20;
                session.PushWorld("onGetSpreeReward", new JObject { ["money"] = player.money, ["jewel"] = player.jewel });
                return GameServer.Ok();
            });

            server.Command("give", arg =>
            {
                // give UID ITEM COUNT: the operators hand a player items
                int[] n = arg.Split(' ').Select(int.Parse).ToArray();
                Player player;
                if (n.Length != 3 || !state.Players.TryGetValue(n[0], out player) || !Items.ContainsKey(n[1]))
                {
                    Console.WriteLine("give UID ITEM COUNT: no such player or item");
                    return;
                }
                Add(player, n[1], n[2]);
                Console.WriteLine("player {0} holds {1} {2}", player.uid, Count(player, n[1]), Items[n[1]].name);
            });

            server.Command("energy", arg =>
            {
                // energy UID LEVEL: the player's cannon reached that level at the fishing table
                int[] n = arg.Split(' ').Select(int.Parse).ToArray();
                Player player;
                if (n.Length != 2 || !state.Players.TryGetValue(n[0], out player) || n[1] < 0 || n[1] >= CannonMulti.Count)
                {
                    Console.WriteLine("energy UID LEVEL: no such player or level");
                    return;
                }
                player.energy = n[1];
                Session session = server.SessionOf(player.uid);
                if (session != null)
                {
                    session.PushWorld("onGetPlayerInfo", new JObject { ["player"] = JObject.FromObject(player) });
                }
                Console.WriteLine("player {0} has a {1} times cannon", player.uid, CannonMulti[n[1]]["cannonMulti"]);
            });
        }

        /// 0 when the player may do what the mask says with that many of the item, else the error code.
        static int Check(Player player, int id, int count, int mask)
        {
            if (!Items.ContainsKey(id) || count <= 0)
            {
                return 9003;
            }
            if ((Items[id].typeMask & mask) != mask)
            {
                return 9008;
            }
            return mask == CanBuy || Count(player, id) >= count ? 0 : 9005;
        }

        static int Count(Player player, int id)
        {
            int count;
            return player.bag.TryGetValue(id, out count) ? count : 0;
        }

        static void Add(Player player, int id, int count)
        {
            player.bag[id] = Count(player, id) + count;
        }

        static void Take(Player player, int id, int count)
        {
            player.bag[id] = Count(player, id) - count;
            if (player.bag[id] == 0)
            {
                player.bag.Remove(id);
            }
        }

        /// The player's items and the items on sale, as the client's S_BagItem list.
        static JArray Bag(Player player)
        {
            var bag = new JArray();
            foreach (Item item in Items.Values.Where(i => Count(player, i.id) > 0 || (i.typeMask & CanBuy) != 0).OrderBy(i => i.id))
            {
                JObject held = JObject.FromObject(item);
                held["count"] = Count(player, item.id);
                bag.Add(held);
            }
            return bag;
        }
    }
}
