// Stand-in game server routes of the water-margin slot (水浒传): a spin draws a card for each of
// the fifteen slots (three rows of five, numbered by rows from the top left): 1-3 the weapons,
// 4 鲁智深, 5 林冲, 6 宋江, 7 替天行道, 8 忠义堂 and 9 水浒传, which stands for any card. Each of
// the nine lines is read from the left: three, four or five of a kind pay the spin's multiple
// times the paytable; the wager (nine times the multiple) is taken and the win paid. A win may
// then be gambled once on two dice: half of it, all of it or double (multi 1, 2 or 4 halves),
// on big (8-12), seven or small (2-6), paid two, six and two times the stake. The cards and dice
// are the next of GameState.SlotCards / SlotDice, or else random. These rules are the
// stand-in's own; a spin asks the casino hub (CasinoRoutes) that the slot is open and its VIP level.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class SlotRoutes
    {
        /// The row of each line in each column.
        static readonly int[][] Lines =
        {
            new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 },
            new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 }, new[] { 0, 0, 1, 2, 2 },
            new[] { 2, 2, 1, 0, 0 }, new[] { 1, 0, 0, 0, 1 }, new[] { 1, 2, 2, 2, 1 }
        };

        /// What three, four and five of each card pay (index = card - 1).
        static readonly int[][] Pays =
        {
            new[] { 2, 5, 20 }, new[] { 3, 10, 40 }, new[] { 5, 15, 60 },
            new[] { 7, 20, 100 }, new[] { 10, 30, 160 }, new[] { 15, 40, 200 },
            new[] { 20, 80, 400 }, new[] { 50, 200, 1000 }, new[] { 100, 400, 2000 }
        };

        const int Wild = 9;

        public static void Register(GameServer server, GameState state)
        {
            var gambles = new Dictionary<int, long>();
            var diceOutCome = new List<int>();

            server.Route("object.playerHandler.onCheckWaterMarginBox", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                int multi = (int?)body["multi"] ?? 0;
                long wager = 9L * multi;
                if (multi <= 0)
                {
                    return GameServer.Error(3006);
                }
                if (CasinoRoutes.Refusal(player, CasinoRoutes.Game(state, CasinoRoutes.WaterSlot)) == 9024)
                {
                    return GameServer.Error(9024);
                }
                if (player.vip_level < CasinoRoutes.Game(state, CasinoRoutes.WaterSlot).vip)
                {
                    return GameServer.Error(1013);
                }
                if (player.money < wager)
                {
                    return GameServer.Error(9004);
                }
                var cards = Enumerable.Range(0, 15).Select(_ => state.Draw(state.SlotCards, 1, 10)).ToList();
                var lines = new JArray();
                long coin = 0;
                for (int id = 1; id <= Lines.Length; id++)
                {
                    List<int> indexes = Lines[id - 1].Select((row, column) => row * 5 + column).ToList();
                    int card = indexes.Select(i => cards[i]).FirstOrDefault(c => c != Wild);
                    int count = indexes.TakeWhile(i => cards[i] == Wild || cards[i] == card).Count();
                    if (count >= 3)
                    {
                        coin += multi * Pays[(card == 0 ? Wild : card) - 1][count - 3];
                        lines.Add(new JObject { ["lineId"] = id, ["indexArray"] = new JArray(indexes.Take(count)) });
                    }
                }
                player.money += coin - wager;
                gambles[player.uid] = coin;
                session.PushWorld("onCheckWaterMarginBox", new JObject
                {
                    ["wager"] = wager,
                    ["money"] = player.money,
                    ["result"] = new JObject
                    {
                        ["lines"] = lines,
                        ["cards"] = new JArray(cards),
                        ["multi"] = multi,
                        ["coin"] = coin,
                        ["allIn"] = cards.All(c => c == Wild || c == cards.FirstOrDefault(f => f != Wild))
                    }
                });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerOpenDicePage", (session, body) =>
            {
                long win;
                if (!gambles.TryGetValue(session.Uid, out win) || win == 0)
                {
                    return GameServer.Error(9009);
                }
                session.PushWorld("onPlayerOpenDicePage", new JObject
                {
                    ["diceOutCome"] = new JArray(diceOutCome),
                    ["money"] = state.Players[session.Uid].money,
                    ["winScore"] = win
                });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerHuDiceCheck", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                int type = (int?)body["type"] ?? -1, multi = (int?)body["multi"] ?? 0;
                long win;
                if (!gambles.TryGetValue(player.uid, out win) || win == 0)
                {
                    return GameServer.Error(9009);
                }
                if (type < 0 || type > 2 || (multi != 1 && multi != 2 && multi != 4))
                {
                    return GameServer.Error(3006);
                }
                long stake = win * multi / 2;
                if (player.money < stake)
                {
                    return GameServer.Error(9004);
                }
                var dice = new[] { state.Draw(state.SlotDice, 1, 7), state.Draw(state.SlotDice, 1, 7) };
                int sum = dice.Sum(), face = sum > 7 ? 0 : sum == 7 ? 1 : 2;
                int rewardMulti = type != face ? 0 : face == 1 ? 6 : 2;
                diceOutCome.Add(sum);
                if (diceOutCome.Count > 10)
                {
                    diceOutCome.RemoveAt(0);
                }
                gambles[player.uid] = 0;
                player.money += stake * rewardMulti - stake;
                session.PushWorld("onPlayerHuDiceCheck", new JObject
                {
                    ["money"] = player.money,
                    ["rewardMulti"] = rewardMulti,
                    ["diceArray"] = new JArray(dice),
                    ["diceFace"] = face,
                    ["rewardScore"] = stake * rewardMulti
                });
                return GameServer.Ok();
            });
        }
    }
}
