// Stand-in game server routes of the lottery (幸运五彩): one lottery for every player, in rounds
// of GameState.LotteryRound ms. A bet is on one of six colours (type 1-6) with a multiple (x1, x5
// or x10), each unit costing 20000 gold, at most 99 units on a colour. At the end of a round one
// of six cards (0-5, card c being colour c + 1; 4 the gold dragon, 5 the gold turtle) is drawn at
// random, and the bets on its colour are paid the stake times the colour's multiple. The trend
// keeps the last twenty cards, the winners' list what each player has won. A bet asks the
// lottery's VIP level of the casino hub (CasinoRoutes). These rules are the stand-in's own; the
// fishing table's variant of the bet is the same bet. The operators' command "draw [CARD]" ends
// the round now, drawing that card.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class LotteryRoutes
    {
        const long Stake = 20000;
        const int MaxUnits = 99;
        static readonly int[] Multiples = { 2, 3, 4, 5, 10, 20 };

        readonly GameServer _server;
        readonly GameState _state;
        /// Each player's units on the colours of this round (index = type; 0 unused).
        readonly Dictionary<int, int[]> _bets = new Dictionary<int, int[]>();
        /// When each player last looked at the lottery.
        readonly Dictionary<int, DateTime> _seen = new Dictionary<int, DateTime>();
        readonly Dictionary<int, long> _winnings = new Dictionary<int, long>();
        readonly List<int> _outCome = new List<int>();
        DateTime _roundStart = DateTime.UtcNow;
        DateTime? _lastGoldDragon, _lastGoldTurtle;
        long _lastCoin;
        int _lastCard;
        readonly Random _random = new Random();
        Timer _timer;

        LotteryRoutes(GameServer server, GameState state)
        {
            _server = server;
            _state = state;
        }

        public static void Register(GameServer server, GameState state)
        {
            var lottery = new LotteryRoutes(server, state);
            lottery._timer = state.Clock(lottery, l => l.Tick());
            server.Route("miniColor.colorHandler.onGetEveryColorInfo", (session, body) => lottery.Info(session));
            server.Route("miniColor.colorHandler.onGetEveryColorOutCome", (session, body) => lottery.Trend(session));
            server.Route("miniColor.colorHandler.onGetEveryColorRank", (session, body) => lottery.Rank(session));
            server.Command("draw", arg =>
            {
                int card;
                lottery.Draw(int.TryParse(arg, out card) && card >= 0 && card < 6 ? card : lottery._random.Next(6));
                Console.WriteLine("lottery: card {0} drawn, {1} paid", lottery._lastCard, lottery._lastCoin);
            });
            foreach (string handler in new[] { "object.playerHandler.", "table.tableHandler." })
            {
                server.Route(handler + "onPlayerColorMulti", (session, body) =>
                {
                    var units = new int[7];
                    int type = (int?)body["type"] ?? 0, multi = (int?)body["multi"] ?? 0;
                    if (type < 1 || type > 6 || (multi != 1 && multi != 5 && multi != 10))
                    {
                        return GameServer.Error(3006);
                    }
                    units[type] = multi;
                    return lottery.Bet(session, units, "onPlayerColorMulti", (bets, push) =>
                    {
                        push["type"] = type;
                        push["multi"] = bets[type];
                    });
                });
                server.Route(handler + "onPlayerColorMultiContinue", (session, body) =>
                {
                    List<int> last = JsonConvert.DeserializeObject<List<int>>((string)body["multiArray"] ?? "[]");
                    if (last.Count != 6 || last.Any(u => u < 0) || last.Sum() == 0)
                    {
                        return GameServer.Error(3006);
                    }
                    last.Insert(0, 0);
                    return lottery.Bet(session, last.ToArray(), "onPlayerColorMultiContinue", (bets, push) => push["multiArray"] = new JArray(bets));
                });
            }
        }

        /// Puts the units on the colours: the stake comes off the player's money.
        JObject Bet(Session session, int[] units, string push, Action<int[], JObject> fill)
        {
            Player player = _state.Players[session.Uid];
            int[] bets;
            if (!_bets.TryGetValue(player.uid, out bets))
            {
                bets = new int[7];
            }
            if (player.vip_level < CasinoRoutes.Game(_state, CasinoRoutes.Lottery).vip)
            {
                return GameServer.Error(1013);
            }
            if (units.Where((u, type) => bets[type] + u > MaxUnits).Any())
            {
                return GameServer.Error(3008);
            }
            long stake = units.Sum() * Stake;
            if (player.money < stake)
            {
                return GameServer.Error(1006);
            }
            player.money -= stake;
            for (int type = 1; type < 7; type++)
            {
                bets[type] += units[type];
            }
            _bets[player.uid] = bets;
            var body = new JObject { ["uid"] = player.uid, ["modify"] = stake, ["money"] = player.money };
            fill(bets, body);
            session.PushWorld(push, body);
            return GameServer.Ok();
        }

        JObject Info(Session session)
        {
            DateTime now = DateTime.UtcNow;
            _seen[session.Uid] = now;
            int[] bets;
            _bets.TryGetValue(session.Uid, out bets);
            session.PushWorld("onGetEveryColorInfo", new JObject
            {
                ["everyCache"] = new JObject
                {
                    ["lastCoin"] = _lastCoin,
                    ["lastCard"] = _lastCard,
                    ["colorMulti"] = new JArray(bets ?? new int[7]),
                    ["colorCoin"] = _bets.Values.Sum(b => b.Sum()) * Stake,
                    ["userCount"] = _seen.Values.Count(t => (now - t).TotalSeconds < 3),
                    ["timer"] = Math.Max(0, (int)(_roundStart.AddMilliseconds(_state.LotteryRound) - now).TotalMilliseconds)
                }
            });
            return GameServer.Ok();
        }

        void Tick()
        {
            if (DateTime.UtcNow >= _roundStart.AddMilliseconds(_state.LotteryRound))
            {
                Draw(_random.Next(6));
            }
        }

        /// Ends the round: the card's colour is paid, and a new round starts.
        void Draw(int card)
        {
            _outCome.Add(card);
            if (_outCome.Count > 20)
            {
                _outCome.RemoveAt(0);
            }
            if (card == 4)
            {
                _lastGoldDragon = ChinaTime();
            }
            else if (card == 5)
            {
                _lastGoldTurtle = ChinaTime();
            }
            var winners = new Dictionary<int, long>();
            foreach (var bet in _bets)
            {
                long win = bet.Value[card + 1] * Stake * Multiples[card];
                if (win > 0 && _state.Players.ContainsKey(bet.Key))
                {
                    _state.Players[bet.Key].money += win;
                    _winnings[bet.Key] = (_winnings.ContainsKey(bet.Key) ? _winnings[bet.Key] : 0) + win;
                    winners[bet.Key] = win;
                }
            }
            _bets.Clear();
            _lastCoin = winners.Values.Sum();
            _lastCard = card;
            _roundStart = DateTime.UtcNow;
            _server.PushWorldToAll("onColorBalance", new JObject { ["lastCard"] = card, ["timer"] = _state.LotteryRound });
            foreach (var winner in winners)
            {
                Session session = _server.SessionOf(winner.Key);
                if (session != null)
                {
                    session.PushWorld("onPlayerColorReward", new JObject { ["uid"] = winner.Key, ["total"] = winner.Value, ["money"] = _state.Players[winner.Key].money });
                }
            }
        }

        JObject Trend(Session session)
        {
            session.PushWorld("onGetEveryColorOutCome", new JObject
            {
                ["outCome"] = new JArray(_outCome),
                ["lastGoldDragon"] = TimeText(_lastGoldDragon),
                ["lastGoldTurtle"] = TimeText(_lastGoldTurtle)
            });
            return GameServer.Ok();
        }

        /// The winners' list of the dice room when the player is in it (dice opens the same list), else the lottery's.
        JObject Rank(Session session)
        {
            Dictionary<int, long> winnings = _state.Dice != null && _state.Dice.Players.Contains(session.Uid) ? _state.Dice.Winnings : _winnings;
            var rank = winnings.OrderByDescending(w => w.Value).Take(10).Select((w, i) => new JObject
            {
                ["nickname"] = _state.Players[w.Key].nickname,
                ["total"] = w.Value,
                ["rank"] = i + 1
            });
            session.PushWorld("onGetEveryColorRank", new JObject { ["rank"] = new JArray(rank) });
            return GameServer.Ok();
        }

        static DateTime ChinaTime()
        {
            return DateTime.UtcNow.AddHours(8);
        }

        /// The time as the client shows it; never is the start of 1970 (China time).
        static string TimeText(DateTime? time)
        {
            return (time ?? new DateTime(1970, 1, 1, 8, 0, 0)).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
