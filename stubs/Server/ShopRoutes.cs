// Stand-in game server routes of the shop: the trade list, paid orders, VIP, the discount
// recharge and the private room. Rules it cannot know are kept simple: an order is credited when
// the client reports it paid (onPlayerAuthOrder) or the payment provider did (PaidOrders, read on
// onPlayerLostOrder), once per order id; each yuan paid is one VIP experience point; the first
// pay adds a trade's "first" bonus; the noble pack makes the player noble (auto fire) and is not
// offered to a noble player. The private room gives 1 + VIP level entries and as many buys of
// one more entry, 20 diamonds each, with no daily reset; entering the private table uses one.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// An order that the payment provider reported paid.
    public class PaidOrder
    {
        public string id;
        public int uid;
        public int trade_id;
    }

    /// A trade of the shop, with the field names of the client's S_TradeItem.
    public class Trade
    {
        public int id;
        /// 1 gold, 0 diamonds, 2 the noble pack, 3 the discount recharge (gold and diamonds).
        public int type;
        public int count;
        public float pay;
        public int first;
        public int free;
        public int jewel;
    }

    public static class ShopRoutes
    {
        const int NobleTrade = 2, DiscountTrade = 3, PrivateRoomPrice = 20, MaxVip = 10;

        static readonly List<Trade> Trades = new List<Trade>
        {
            new Trade { id = 1, type = 1, count = 60000, pay = 6, first = 60000 },
            new Trade { id = 2, type = 1, count = 300000, pay = 30, free = 30000 },
            new Trade { id = 3, type = 1, count = 680000, pay = 68, free = 100000 },
            new Trade { id = 4, type = 1, count = 1280000, pay = 128, free = 250000 },
            new Trade { id = 11, type = 0, count = 60, pay = 6, first = 60 },
            new Trade { id = 12, type = 0, count = 300, pay = 30, free = 30 },
            new Trade { id = 13, type = 0, count = 680, pay = 68, free = 100 },
            new Trade { id = 14, type = 0, count = 1280, pay = 128, free = 250 },
            new Trade { id = 21, type = NobleTrade, count = 100000, pay = 30 },
            new Trade { id = 37, type = DiscountTrade, count = 200000, pay = 6, jewel = 100 }
        };

        /// The VIP experience each level needs.
        static readonly int[] VipExp = { 0, 6, 30, 100, 300, 600, 1000, 2000, 5000, 10000, 20000 };

        public static void Register(GameServer server, GameState state)
        {
            var credited = new HashSet<string>();

            server.Route("object.playerHandler.onGetTradeConf", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                int type = (int)body["type"];
                var list = new JArray();
                foreach (Trade trade in Trades.Where(t => t.type == type && !(type == NobleTrade && player.isAutoFire)))
                {
                    JObject item = JObject.FromObject(trade);
                    item["first"] = player.firstPay ? trade.first : 0;
                    list.Add(item);
                }
                JObject config = Vip(player);
                config["tradeList"] = list;
                config["tradeStoreText"] = "额外赠送";
                session.PushWorld("onGetTradeConf", config);
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerAuthOrder", (session, body) =>
            {
                Trade trade = Trades.Find(t => t.id == (int)body["trade_id"]);
                if (trade == null)
                {
                    return GameServer.Error(6002);
                }
                if ((float)body["cash"] != trade.pay)
                {
                    return GameServer.Error(6003);
                }
                return Credit(server, state, credited, session.Uid, (string)body["id"], trade) ? GameServer.Ok() : GameServer.Error(6007);
            });

            server.Route("object.playerHandler.onPlayerLostOrder", (session, body) =>
            {
                foreach (PaidOrder order in state.PaidOrders.Where(o => o.uid == session.Uid).ToList())
                {
                    Credit(server, state, credited, order.uid, order.id, Trades.Find(t => t.id == order.trade_id));
                }
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGetVipConfig", (session, body) =>
            {
                JObject config = Vip(state.Players[session.Uid]);
                config["vipConfig"] = new JArray(Enumerable.Range(1, MaxVip).Select(level => new JObject
                {
                    ["reward"] = new JObject { ["gold"] = level * 10000, ["jewel"] = level * 10, ["items"] = new JArray(new JObject { ["id"] = 1, ["count"] = level }) }
                }));
                session.PushWorld("onGetVipConfig", config);
                return GameServer.Ok();
            });

            server.Route("object.payHandler.onGetDiscountPay", (session, body) =>
            {
                Trade trade = Trades.Find(t => t.type == DiscountTrade);
                session.PushWorld("onGetDiscountPay", new JObject { ["tradeId"] = trade.id, ["payType"] = trade.type, ["payAmount"] = trade.pay, ["jewelAmount"] = trade.jewel, ["goldAmount"] = trade.count });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGetPrivateInfo", (session, body) =>
            {
                session.PushWorld("onGetPrivateInfo", PrivateInfo(state.Players[session.Uid]));
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onBuyPrivateCount", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                if (player.privateBought >= 1 + player.vip_level)
                {
                    return GameServer.Error(9009);
                }
                if (player.jewel < PrivateRoomPrice)
                {
                    return GameServer.Error(9004);
                }
                player.jewel -= PrivateRoomPrice;
                player.privateBought++;
                session.PushWorld("onBuyPrivateCount", PrivateInfo(player));
                return GameServer.Ok();
            });
        }

        /// Credits a paid order to its player, once per order id; false when it was credited before.
        static bool Credit(GameServer server, GameState state, HashSet<string> credited, int uid, string orderId, Trade trade)
        {
            if (trade == null || !credited.Add(orderId))
            {
                return false;
            }
            Player player = state.Players[uid];
            int count = trade.count + trade.free + (player.firstPay ? trade.first : 0);
            if (trade.type == 0)
            {
                player.jewel += count;
            }
            else
            {
                player.money += count;
                player.jewel += trade.jewel;
            }
            player.isAutoFire |= trade.type == NobleTrade;
            player.firstPay = false;
            player.vip_exp += (int)trade.pay;
            while (player.vip_level < MaxVip && player.vip_exp >= VipExp[player.vip_level + 1])
            {
                player.vip_level++;
            }
            Session session = server.SessionOf(uid);
            if (session != null)
            {
                session.PushWorld("onPlayerAuthOrder", new JObject { ["id"] = orderId, ["trade_id"] = trade.id });
                session.PushWorld("onGetPlayerInfo", new JObject { ["player"] = JObject.FromObject(player) });
            }
            return true;
        }

        /// The player's VIP progress, with the field names of the client's S_VIPConfigs.
        static JObject Vip(Player player)
        {
            int next = VipExp[System.Math.Min(player.vip_level + 1, MaxVip)];
            return new JObject { ["vipLevel"] = player.vip_level, ["currVipExp"] = player.vip_exp, ["nextVipExp"] = next, ["needExp"] = System.Math.Max(0, next - player.vip_exp) };
        }

        public static JObject PrivateInfo(Player player)
        {
            int total = 1 + player.vip_level + player.privateBought;
            return new JObject
            {
                ["currCount"] = total - player.privateUsed,
                ["totalCount"] = total,
                ["buyCount"] = 1 + player.vip_level - player.privateBought,
                ["needJewel"] = PrivateRoomPrice,
                ["jewel"] = player.jewel
            };
        }
    }
}
