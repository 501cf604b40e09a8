// Stand-in game server routes of the dice room: one room that runs rounds while players are in
// it: betting for DiceBetTime ms, then three dice are rolled, each area's bets are settled and
// the room rests for DiceBalanceTime ms. A stand-in, with simple rules: the areas are the
// client's (0 small 4-10, 1 big 11-17, 2 odd, 3 even, 4 a triple), a winning area pays its
// stake times its multiple (2; a triple 30) and a triple loses the other areas; a chip of
// 100000 or more needs VIP 1; a player bets at most MaxMulti in a round; the winners' list
// ranks what each player has won in the room.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class DiceRoom
    {
        public const long MaxMulti = 5000000;
        const long VipChip = 100000;
        const int HistoryCount = 10;
        static readonly int[] Multiples = { 2, 2, 2, 2, 30 };

        readonly GameServer _server;
        readonly GameState _state;
        readonly Random _random = new Random();
        Timer _timer;
        DateTime _phaseEnd;
        int _round;

        public bool Betting;
        public readonly HashSet<int> Players = new HashSet<int>();
        /// Each player's stake on each area in this round.
        public readonly Dictionary<int, long[]> Bets = new Dictionary<int, long[]>();
        public int BetCount;
        /// The last rounds' dice, the newest first.
        public readonly List<int[]> History = new List<int[]>();
        /// What each player has won in the room.
        public readonly Dictionary<int, long> Winnings = new Dictionary<int, long>();

        public DiceRoom(GameServer server, GameState state)
        {
            _server = server;
            _state = state;
        }

        /// Puts the player in the room; the rounds start with its first player, and a player whose
        /// connection is gone leaves at the end of a round (call under Lock).
        public void Enter(int uid)
        {
            Players.Add(uid);
            if (_timer == null)
            {
                StartBetting();
            }
        }

        /// A player's bet: 0, or the client's error code (call under Lock).
        public int Bet(int uid, int type, long multi)
        {
            Player player = _state.Players[uid];
            long[] stakes;
            Bets.TryGetValue(uid, out stakes);
            if (!Betting)
            {
                return 9009;
            }
            if (type < 0 || type >= Multiples.Length || multi <= 0)
            {
                return 500;
            }
            if (multi >= VipChip && player.vip_level < 1)
            {
                return 1013;
            }
            if (player.money < multi)
            {
                return 1006;
            }
            if ((stakes == null ? 0 : stakes.Sum()) + multi > MaxMulti)
            {
                return 11009;
            }
            if (stakes == null)
            {
                Bets[uid] = stakes = new long[Multiples.Length];
            }
            player.money -= multi;
            stakes[type] += multi;
            BetCount++;
            PushAll("onPlayerDiceMulti", new JObject { ["type"] = type, ["multi"] = multi });
            return 0;
        }

        public long AreaTotal(int type)
        {
            return Bets.Values.Sum(s => s[type]);
        }

        public JObject Table()
        {
            var multi = new JArray();
            for (int type = 0; type < Multiples.Length; type++)
            {
                long coin = AreaTotal(type);
                if (coin > 0)
                {
                    multi.Add(new JObject { ["type"] = type, ["coin"] = coin });
                }
            }
            return new JObject { ["gameStatus"] = Status(), ["timer"] = LeftTime(), ["diceMulti"] = multi, ["maxMulti"] = MaxMulti };
        }

        public JObject Info()
        {
            return new JObject
            {
                ["userMulti"] = Bets.Values.Sum(s => s.Sum()),
                ["multiCount"] = BetCount,
                ["userCount"] = Players.Count,
                ["timer"] = LeftTime(),
                ["gameStatus"] = Status()
            };
        }

        public JArray OutCome()
        {
            return new JArray(History.Select((dice, i) => new JObject { ["id"] = _round - i, ["dice"] = new JArray(dice) }));
        }

        string Status()
        {
            return Betting ? "gameStart" : "gameBalance";
        }

        int LeftTime()
        {
            return Math.Max(0, (int)(_phaseEnd - DateTime.UtcNow).TotalMilliseconds);
        }

        void Next(int time, Action phase)
        {
            _phaseEnd = DateTime.UtcNow.AddMilliseconds(time);
            _timer = new Timer(_ =>
            {
                lock (_state.Lock)
                {
                    phase();
                }
            }, null, time, Timeout.Infinite);
        }

        void StartBetting()
        {
            if (Players.Count == 0)
            {
                _timer = null;
                return;
            }
            Betting = true;
            Bets.Clear();
            BetCount = 0;
            Next(_state.DiceBetTime, Balance);
            PushAll("onGameStart", new JObject());
        }

        void Balance()
        {
            Betting = false;
            int[] dice = { _random.Next(1, 7), _random.Next(1, 7), _random.Next(1, 7) };
            int sum = dice.Sum();
            bool triple = dice.Distinct().Count() == 1;
            bool[] won = { !triple && sum <= 10, !triple && sum >= 11, !triple && sum % 2 == 1, !triple && sum % 2 == 0, triple };
            var face = new JArray();
            for (int type = 0; type < Multiples.Length; type++)
            {
                if (won[type])
                {
                    face.Add(new JObject { ["type"] = type, ["multi"] = Multiples[type] });
                }
            }
            var balances = new List<JObject>();
            foreach (var bet in Bets)
            {
                Player player = _state.Players[bet.Key];
                var rewards = new JArray();
                long total = 0;
                for (int type = 0; type < Multiples.Length; type++)
                {
                    if (bet.Value[type] > 0)
                    {
                        long reward = won[type] ? bet.Value[type] * Multiples[type] : 0;
                        total += reward;
                        rewards.Add(new JObject { ["type"] = type, ["multi"] = Multiples[type], ["coin"] = bet.Value[type], ["reward"] = reward });
                    }
                }
                player.money += total;
                if (total > 0)
                {
                    Winnings[player.uid] = (Winnings.ContainsKey(player.uid) ? Winnings[player.uid] : 0) + total;
                }
                balances.Add(new JObject { ["uid"] = player.uid, ["total"] = total, ["money"] = player.money, ["rewardArray"] = rewards });
            }
            var global = new JArray(balances.Where(b => (long)b["total"] > 0).OrderByDescending(b => (long)b["total"]).Take(5)
                .Select(b => new JObject { ["uid"] = b["uid"], ["total"] = b["total"], ["nickname"] = _state.Players[(int)b["uid"]].nickname }));
            History.Insert(0, dice);
            if (History.Count > HistoryCount)
            {
                History.RemoveAt(HistoryCount);
            }
            _round++;
            Players.RemoveWhere(uid => _server.SessionOf(uid) == null);
            Next(_state.DiceBalanceTime, StartBetting);
            PushAll("onGameBalance", new JObject { ["timer"] = _state.DiceBalanceTime, ["dice"] = new JArray(dice), ["face"] = face, ["global"] = global });
            foreach (JObject balance in balances)
            {
                Session session = _server.SessionOf((int)balance["uid"]);
                if (session != null)
                {
                    session.PushWorld("onDiceBalancePlayer", balance);
                }
            }
        }

        void PushAll(string command, JObject body)
        {
            _server.PushRoom("onDiceChat", Players, command, body);
        }
    }

    public static class DiceRoutes
    {
        public static void Register(GameServer server, GameState state)
        {
            DiceRoom room = state.Dice = new DiceRoom(server, state);

            server.Route("miniDice.diceHandler.onEnterDiceTable", (session, body) =>
            {
                room.Enter(session.Uid);
                var reply = GameServer.Ok();
                reply["table"] = room.Table();
                return reply;
            });

            server.Route("miniDice.diceHandler.onLevelDiceTable", (session, body) =>
            {
                room.Players.Remove(session.Uid);
                return GameServer.Ok();
            });

            server.Route("miniDice.diceHandler.onGetDiceTableStatus", (session, body) =>
            {
                server.PushRoom("onDiceChat", new[] { session.Uid }, "onGetDiceTableStatus", new JObject { ["info"] = room.Info() });
                return GameServer.Ok();
            });

            server.Route("miniDice.diceHandler.onGetDiceOutCome", (session, body) =>
            {
                server.PushRoom("onDiceChat", new[] { session.Uid }, "onGetDiceOutCome", new JObject { ["outCome"] = room.OutCome() });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onPlayerDiceMulti", (session, body) =>
            {
                long multi = (long)body["multi"];
                int error = room.Bet(session.Uid, (int)body["type"], multi);
                if (error != 0)
                {
                    return GameServer.Error(error);
                }
                var reply = GameServer.Ok();
                reply["money"] = state.Players[session.Uid].money;
                reply["modifyMoney"] = multi;
                return reply;
            });
        }
    }
}
