// Stand-in game server routes of the casino hub: the mini-games with the VIP level and the money a
// player needs to enter each (a plain table of the stand-in's own, which the games' routes ask too;
// the lottery's VIP level is the version check's miniVip). A game whose bit is off in the
// player's miniMask is closed.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// A mini-game of the hub, with the field names of the client's S_CasionEntranceItem.
    public class MiniGame
    {
        public int id;
        public string name;
        public long money;
        public int vip;
    }

    public static class CasinoRoutes
    {
        /// The games' client ids (S_EntranceEnum).
        public const int Lottery = 1, BullFight = 2, Dice = 3, WaterSlot = 4;

        /// The games and what a player needs to enter and play them.
        public static MiniGame[] Games(GameState state)
        {
            return new[]
            {
                new MiniGame { id = Lottery, name = "彩金", vip = state.CasinoVip },
                new MiniGame { id = BullFight, name = "百人牛牛", money = 1000 },
                new MiniGame { id = Dice, name = "骰宝", money = 1000 },
                new MiniGame { id = WaterSlot, name = "水浒传", vip = 1 }
            };
        }

        /// The game of that client id, or null.
        public static MiniGame Game(GameState state, int id)
        {
            return Games(state).FirstOrDefault(g => g.id == id);
        }

        public static void Register(GameServer server, GameState state)
        {
            server.Route("object.playerHandler.onPlayerOpenMiniPager", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                var games = Games(state).Select(g =>
                {
                    JObject item = JObject.FromObject(g);
                    item["locked"] = Refusal(player, g) != 0;
                    item["msg"] = g.vip > player.vip_level ? "VIP" + g.vip + "开放" : player.money < g.money ? g.money + "金币开放" : "";
                    return item;
                });
                session.PushWorld("onPlayerOpenMiniPager", new JObject { ["miniArray"] = new JArray(games) });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerCheckMiniEnter", (session, body) =>
            {
                MiniGame game = Game(state, (int?)body["id"] ?? 0);
                if (game == null)
                {
                    return GameServer.Error(3006);
                }
                int refusal = Refusal(state.Players[session.Uid], game);
                if (refusal != 0)
                {
                    return GameServer.Error(refusal);
                }
                var reply = GameServer.Ok();
                reply["id"] = game.id;
                return reply;
            });
        }

        /// 0 when the player may enter the game, else the client's code: closed, VIP or money too low.
        public static int Refusal(Player player, MiniGame game)
        {
            if ((player.miniMask & (1 << (game.id - 1))) == 0)
            {
                return 9024;
            }
            if (player.vip_level < game.vip)
            {
                return 9015;
            }
            return player.money < game.money ? 9004 : 0;
        }
    }
}
