// Stand-in game server routes of the bull-fight room (百人牛牛): one room for everyone, whose rounds
// run on a timer while someone is in it: betting (GameState.BullBetTime), then five cards to the
// banker and to each of the four doors and the settling, then a rest (BullRestTime). The usual
// bull rule: three cards summing to a multiple of ten make a bull and the other two give its
// points (J, Q, K count ten; a multiple of ten is 牛牛); a door beats the banker with more points,
// or as many and the higher top card. The winner's hand sets the multiple (牛牛 3, 7 to 9 points
// 2, else 1): a door's bets win or lose by it, paid to the betters and from the banker; a losing
// better pays at most the money he has. The rest are the stand-in's own simple rules: the seats'
// conditions, a player banker's least money and five rounds at most, the banker's money covering
// three times the bets, the followers' stake sharing the banker's result, the heroes of the last
// twenty rounds, a tenth of the system banker's winnings into the reward pool, which pays a tenth
// of itself to the betters of a door winning with 牛牛, red packets split in five at random.
// Other players' doings are the server command "bull UID ROUTE [JSON]": the route as that player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class BullFightRoutes
    {
        const int DoorCount = 4;
        const int NoSeat = 9;
        const int HitChair = 1;
        const int ScoreChair = 5;
        const long SystemBankerMoney = 100000000;
        const long BankerLeastMoney = 5000;
        const int BankerMaxRounds = 5;
        const long FollowMoney = 5000;
        const int MaxFollowers = 5;
        const long VipChip = 1000000;
        const long SeatMoney = 5000;
        const long SeatMulti = 1000;
        const int ChatLevel = 2;
        const int ChatInterval = 3000;
        const int RedPacketShares = 5;
        static readonly long[] Chips = { 1000, 10000, 100000, 500000, 1000000, 10000000 };
        static readonly long[] RedPacketAmounts = { 10000, 50000, 100000 };
        /// Seats 6 and 7 want VIP 1, seat 8 a bet in the round; every seat wants SeatMoney.
        static readonly int[] VipSeats = { 6, 7 };
        const int BetterSeat = 8;

        class RedPacket
        {
            public long Left;
            public int Shares = RedPacketShares;
            public readonly List<int> Grabbers = new List<int>();
        }

        readonly GameServer _server;
        readonly GameState _state;
        readonly Random _random = new Random();
        readonly Dictionary<string, Func<int, JObject, JObject>> _handlers = new Dictionary<string, Func<int, JObject, JObject>>();
        /// The room's clock, kept as long as the room is.
        Timer _timer;

        string _status = "rest";
        DateTime _end;
        readonly List<int> _members = new List<int>();
        /// The uid on each chair (0: none); chair 0 is the banker's, none there is the system banker.
        readonly int[] _chairs = new int[NoSeat];
        long _bankerMoney = SystemBankerMoney;
        int _bankerRounds;
        bool _bankerLeaving;
        readonly List<KeyValuePair<int, long>> _queue = new List<KeyValuePair<int, long>>();
        readonly Dictionary<int, long[]> _bets = new Dictionary<int, long[]>();
        readonly Dictionary<int, long> _followers = new Dictionary<int, long>();
        readonly List<bool[]> _outcomes = new List<bool[]>();
        /// Each player's last twenty rounds {bet, result}, and today's {winnings, rounds won}.
        readonly Dictionary<int, List<long[]>> _records = new Dictionary<int, List<long[]>>();
        readonly Dictionary<int, long[]> _today = new Dictionary<int, long[]>();
        int _hit;
        int _score;
        long _pool;
        readonly Dictionary<int, RedPacket> _packets = new Dictionary<int, RedPacket>();
        readonly Dictionary<int, DateTime> _chats = new Dictionary<int, DateTime>();

        public static readonly string Rule = string.Join("\n",
            "百人牛牛：庄家和四门各发五张牌，J、Q、K算十点。",
            "三张牌之和是十的倍数为有牛，另两张之和的个位是牛几，个位为零是牛牛；没有这样的三张是没牛。",
            "点数大的赢，点数相同比最大的一张牌。赢家的牌定倍数：牛牛3倍，牛七到牛九2倍，其余1倍。",
            "上庄至少" + BankerLeastMoney + "金币，最多连庄" + BankerMaxRounds + "局；跟庄" + FollowMoney + "金币，与庄家同输赢。",
            "系统坐庄赢的十分之一进入奖池；以牛牛赢庄的一门，下注者分得奖池的十分之一。");

        BullFightRoutes(GameServer server, GameState state)
        {
            _server = server;
            _state = state;
        }

        public static void Register(GameServer server, GameState state)
        {
            var room = new BullFightRoutes(server, state);
            room._timer = state.Clock(room, r => r.Tick());
            server.Route("connector.entryBullTableHandler.enter", (session, body) => room.Enter(session.Uid, body));
            room._handlers["enter"] = room.Enter;
            room.Handle("onPlayerBullMulti", room.Bet);
            room.Handle("onPlayerSeatRole", room.TakeSeat);
            room.Handle("onPlayerOffRole", room.LeaveSeat);
            room.Handle("onGetPlayerInfo", room.PlayerInfo);
            room.Handle("onGetStandUsers", room.StandUsers);
            room.Handle("onGetBankerQueue", room.BankerQueue);
            room.Handle("onPlayerQueueBanker", room.QueueBanker);
            room.Handle("onPlayerOffBanker", (uid, body) => room.OffBanker(uid));
            room.Handle("onPlayerFollowBanker", room.Follow);
            room.Handle("onGetHeroInfo", room.HeroInfo);
            room.Handle("onGetBullOutCome", room.Trend);
            room.Handle("onGetBullRankList", room.Rank);
            room.Handle("onTableMsgChat", room.Chat);
            room.Handle("onTableCreateRedPacket", room.CreateRedPacket);
            room.Handle("onOpenRedPacket", room.OpenRedPacket);
            room.Handle("onLeaveTable", room.Leave);
            server.Command("bull", line =>
            {
                string[] words = line.Split(new[] { ' ' }, 3);
                int uid;
                Func<int, JObject, JObject> handler;
                if (words.Length < 2 || !int.TryParse(words[0], out uid) || !state.Players.ContainsKey(uid) || !room._handlers.TryGetValue(words[1], out handler))
                {
                    Console.WriteLine("bull UID ROUTE [JSON]: one of " + string.Join(", ", room._handlers.Keys));
                    return;
                }
                Console.WriteLine(handler(uid, words.Length > 2 ? JObject.Parse(words[2]) : new JObject { ["uid"] = uid }).ToString(Formatting.None));
            });
        }

        /// A route of a player in the room.
        void Handle(string name, Func<int, JObject, JObject> handler)
        {
            _handlers[name] = (uid, body) => _members.Contains(uid) ? handler(uid, body) : GameServer.Error(11008);
            _server.Route("miniBull.bullHandler." + name, (session, body) => _handlers[name](session.Uid, body));
        }

        void Push(int uid, string command, JObject body)
        {
            _server.PushRoom("onBullChat", new[] { uid }, command, body);
        }

        void PushAll(string command, JObject body)
        {
            _server.PushRoom("onBullChat", _members, command, body);
        }

        Player PlayerOf(int uid)
        {
            return _state.Players[uid];
        }

        JObject Role(int uid, int chair)
        {
            Player p = PlayerOf(uid);
            return new JObject
            {
                ["uid"] = uid,
                ["chairId"] = chair,
                ["money"] = chair == 0 ? _bankerMoney : p.money,
                ["nickName"] = p.nickname,
                ["avatar"] = p.avatar,
                ["level"] = p.level,
                ["vip"] = p.vip_level
            };
        }

        /// The player's chair: 0 as banker, his seat, else NoSeat.
        int ChairOf(int uid)
        {
            int chair = Array.IndexOf(_chairs, uid);
            return chair < 0 ? NoSeat : chair;
        }

        long[] BetsOf(int uid)
        {
            long[] bets;
            return _bets.TryGetValue(uid, out bets) ? bets : new long[DoorCount];
        }

        long[] DoorTotals()
        {
            return Enumerable.Range(0, DoorCount).Select(d => _bets.Values.Sum(b => b[d])).ToArray();
        }

        static JObject Ok(string name, object value)
        {
            JObject reply = GameServer.Ok();
            reply[name] = JToken.FromObject(value);
            return reply;
        }

        void Tick()
        {
            DateTime now = DateTime.UtcNow;
            if (_status == "rest" && _members.Count == 0)
            {
                _end = now.AddMilliseconds(_state.BullRestTime);
            }
            if (now < _end)
            {
                return;
            }
            if (_status == "gameStart")
            {
                Settle();
                return;
            }
            ChangeBanker();
            _status = "gameStart";
            _end = now.AddMilliseconds(_state.BullBetTime);
            _bets.Clear();
            _followers.Clear();
            PushAll("onGameStart", new JObject { ["timer"] = _state.BullBetTime, ["status"] = _status, ["pool"] = _pool });
        }

        /// A player banker who is done steps down; the first in the queue still holding his money takes chair 0.
        void ChangeBanker()
        {
            int banker = _chairs[0];
            if (banker != 0 && (_bankerLeaving || _bankerRounds >= BankerMaxRounds || PlayerOf(banker).money < BankerLeastMoney))
            {
                StepDown();
            }
            while (_chairs[0] == 0 && _queue.Count > 0)
            {
                KeyValuePair<int, long> next = _queue[0];
                _queue.RemoveAt(0);
                if (PlayerOf(next.Key).money >= next.Value)
                {
                    _chairs[0] = next.Key;
                    _bankerMoney = next.Value;
                    _bankerRounds = 0;
                    _bankerLeaving = false;
                    PushAll("onSitDownChair", new JObject { ["role"] = Role(next.Key, 0) });
                }
            }
        }

        void StepDown()
        {
            _chairs[0] = 0;
            _bankerMoney = SystemBankerMoney;
            PushAll("onLeaveUpChair", new JObject { ["chairId"] = 0 });
        }

        static int Points(List<int> hand)
        {
            int[] p = hand.Select(c => Math.Min((c - 1) % 13 + 1, 10)).ToArray();
            for (int i = 0; i < 5; i++)
            {
                for (int j = i + 1; j < 5; j++)
                {
                    for (int k = j + 1; k < 5; k++)
                    {
                        if ((p[i] + p[j] + p[k]) % 10 == 0)
                        {
                            return p.Sum() % 10 == 0 ? 10 : p.Sum() % 10;
                        }
                    }
                }
            }
            return 0;
        }

        static bool Beats(List<int> a, List<int> b)
        {
            Func<List<int>, int> top = hand => hand.Max(c => (c - 1) % 13 * 4 + (c - 1) / 13);
            return Points(a) != Points(b) ? Points(a) > Points(b) : top(a) > top(b);
        }

        static int Multiple(List<int> hand)
        {
            int points = Points(hand);
            return points == 10 ? 3 : points >= 7 ? 2 : 1;
        }

        /// Five hands, the banker's first; the deck starts with the cards GameState.BullCards holds.
        List<List<int>> Deal()
        {
            var deck = new List<int>(_state.BullCards);
            _state.BullCards.Clear();
            deck.AddRange(Enumerable.Range(1, 52).Except(deck).OrderBy(c => _random.Next()));
            return Enumerable.Range(0, DoorCount + 1).Select(i => deck.GetRange(i * 5, 5)).ToList();
        }

        void Settle()
        {
            List<List<int>> hands = Deal();
            int[] multi = new int[DoorCount];
            var faces = new JArray();
            for (int i = 0; i <= DoorCount; i++)
            {
                int m = i == 0 ? Multiple(hands[0]) : Beats(hands[i], hands[0]) ? Multiple(hands[i]) : -Multiple(hands[0]);
                if (i > 0)
                {
                    multi[i - 1] = m;
                }
                faces.Add(new JObject { ["face"] = "Niu_" + Points(hands[i]), ["card"] = new JArray(hands[i]), ["type"] = Points(hands[i]), ["multi"] = m });
            }
            _outcomes.Add(multi.Select(m => m > 0).ToArray());
            if (_outcomes.Count > 10)
            {
                _outcomes.RemoveAt(0);
            }

            long[] totals = DoorTotals();
            long[] prizes = Enumerable.Range(0, DoorCount).Select(d => multi[d] > 0 && Points(hands[d + 1]) == 10 && totals[d] > 0 ? _pool / 10 : 0).ToArray();
            _pool -= prizes.Sum();
            long[][] scene = Enumerable.Range(0, NoSeat + 1).Select(i => new long[DoorCount]).ToArray();
            var balances = new Dictionary<int, JObject>();
            var specials = new Dictionary<int, long>();
            long bankerResult = 0;
            foreach (KeyValuePair<int, long[]> bet in _bets)
            {
                long result = 0, special = 0;
                for (int d = 0; d < DoorCount; d++)
                {
                    result += bet.Value[d] * multi[d];
                    scene[ChairOf(bet.Key)][d] += bet.Value[d] * multi[d];
                    scene[0][d] -= bet.Value[d] * multi[d];
                    special += totals[d] == 0 ? 0 : prizes[d] * bet.Value[d] / totals[d];
                }
                specials[bet.Key] = special;
                result = Pay(balances, bet.Key, bet.Value.Sum(), result, special);
                bankerResult -= result;
                Record(bet.Key, bet.Value.Sum(), result + special);
            }
            int banker = _chairs[0];
            if (banker != 0)
            {
                Pay(balances, banker, 0, bankerResult, 0);
                foreach (KeyValuePair<int, long> follower in _followers)
                {
                    Pay(balances, follower.Key, follower.Value, follower.Value * bankerResult / _bankerMoney, 0);
                }
                _bankerRounds++;
            }
            else if (bankerResult > 0)
            {
                _pool += bankerResult / 10;
            }

            _status = "rest";
            _end = DateTime.UtcNow.AddMilliseconds(_state.BullRestTime);
            foreach (int uid in _members)
            {
                long special;
                specials.TryGetValue(uid, out special);
                Push(uid, "onGameBalance", new JObject
                {
                    ["timer"] = _state.BullRestTime,
                    ["status"] = _status,
                    ["scene"] = JArray.FromObject(scene),
                    ["cardFace"] = faces,
                    ["pool"] = _pool,
                    ["special"] = special
                });
            }
            foreach (JObject balance in balances.Values)
            {
                PushAll("onBullBalancePlayer", balance);
                Session away = _members.Contains((int)balance["uid"]) ? null : _server.SessionOf((int)balance["uid"]);
                if (away != null)
                {
                    away.PushWorld("onBullBalancePlayer", (JObject)balance.DeepClone());
                }
            }
            UpdateHeroes();
        }

        /// Gives a player back his stake with its result (he loses at most his money) and the special
        /// reward, added to his balance of the round; returns what he won or lost by the result.
        long Pay(Dictionary<int, JObject> balances, int uid, long stake, long result, long special)
        {
            Player p = PlayerOf(uid);
            long change = Math.Max(stake + result, -p.money);
            p.money += change + special;
            JObject balance;
            if (!balances.TryGetValue(uid, out balance))
            {
                balances[uid] = balance = new JObject { ["uid"] = uid, ["coin"] = 0L, ["multi"] = 0L, ["reward"] = 0L, ["bankerMoney"] = _bankerMoney };
            }
            balance["coin"] = (long)balance["coin"] + change - stake + special;
            balance["modify"] = balance["coin"];
            balance["multi"] = (long)balance["multi"] + stake;
            balance["reward"] = (long)balance["reward"] + Math.Max(change, 0) + special;
            balance["money"] = p.money;
            return change - stake;
        }

        void Record(int uid, long bet, long result)
        {
            if (!_records.ContainsKey(uid))
            {
                _records[uid] = new List<long[]>();
                _today[uid] = new long[2];
            }
            _records[uid].Add(new[] { bet, result });
            if (_records[uid].Count > 20)
            {
                _records[uid].RemoveAt(0);
            }
            if (result > 0)
            {
                _today[uid][0] += result;
                _today[uid][1]++;
            }
        }

        /// The hit hero won the most of his last twenty rounds, the score hero won the most money in them.
        void UpdateHeroes()
        {
            Func<Func<List<long[]>, long>, int> best = value => _members.Where(_records.ContainsKey)
                .Select(uid => new { uid, v = value(_records[uid]) }).Where(x => x.v > 0)
                .OrderByDescending(x => x.v).Select(x => x.uid).FirstOrDefault();
            int hit = best(r => r.Count(x => x[1] > 0));
            int score = best(r => r.Sum(x => x[1]));
            if (hit != _hit)
            {
                _hit = hit;
                RefreshHero(hit, "hit", 2);
            }
            if (score != _score)
            {
                _score = score;
                RefreshHero(score, "sco", 1);
            }
        }

        void RefreshHero(int uid, string flag, int clearFlag)
        {
            if (uid == 0)
            {
                PushAll("onBullClearHero", new JObject { ["flag"] = clearFlag });
                return;
            }
            Player p = PlayerOf(uid);
            PushAll("onBullRefreshHero", new JObject { ["flag"] = flag, ["nickname"] = p.nickname, ["vip"] = p.vip_level, ["avatar"] = p.avatar, ["money"] = p.money, ["uid"] = uid });
        }

        JObject Enter(int uid, JObject body)
        {
            if ((int?)body["uid"] != uid)
            {
                return GameServer.Error(1003);
            }
            if (!_members.Contains(uid))
            {
                if (PlayerOf(uid).money < CasinoRoutes.Game(_state, CasinoRoutes.BullFight).money)
                {
                    return GameServer.Error(1008);
                }
                _members.Add(uid);
            }
            var pointRole = new JObject { ["hasHitWinner"] = _hit != 0, ["hasScoWinner"] = _score != 0 };
            if (_hit != 0)
            {
                pointRole["hitWinner"] = Role(_hit, HitChair);
            }
            if (_score != 0)
            {
                pointRole["scoWinner"] = Role(_score, ScoreChair);
            }
            return Ok("table", new JObject
            {
                ["status"] = _status,
                ["timer"] = (long)Math.Max((_end - DateTime.UtcNow).TotalMilliseconds, 0),
                ["role"] = new JArray(Enumerable.Range(0, NoSeat).Where(c => _chairs[c] != 0).Select(c => Role(_chairs[c], c))),
                ["selfMulti"] = new JArray(BetsOf(uid)),
                ["tableMulti"] = new JArray(DoorTotals()),
                ["pool"] = _pool,
                ["follow"] = new JArray(_followers.Keys.Select(f => PlayerOf(f).avatar)),
                ["redPacket"] = new JArray(RedPacketAmounts),
                ["pointRole"] = pointRole
            });
        }

        JObject Leave(int uid, JObject body)
        {
            int chair = ChairOf(uid);
            if (chair > 0 && chair < NoSeat)
            {
                LeaveSeat(uid, new JObject { ["chairId"] = chair });
            }
            _queue.RemoveAll(q => q.Key == uid);
            _bankerLeaving |= chair == 0;
            _members.Remove(uid);
            UpdateHeroes();
            return GameServer.Ok();
        }

        JObject Bet(int uid, JObject body)
        {
            int type = (int?)body["type"] ?? -1;
            long multi = (long?)body["multi"] ?? 0;
            Player p = PlayerOf(uid);
            if (type < 0 || type >= DoorCount || !Chips.Contains(multi))
            {
                return GameServer.Error(3006);
            }
            if (_status != "gameStart" || _chairs[0] == uid)
            {
                return GameServer.Error(9009);
            }
            if (multi >= VipChip && p.vip_level < 1)
            {
                return GameServer.Error(1013);
            }
            if (p.money < multi)
            {
                return GameServer.Error(1006);
            }
            if ((DoorTotals().Sum() + multi) * 3 > _bankerMoney)
            {
                return GameServer.Error(11009);
            }
            p.money -= multi;
            _bets[uid] = BetsOf(uid);
            _bets[uid][type] += multi;
            var bet = new JObject { ["uid"] = uid, ["modify"] = multi, ["money"] = p.money, ["type"] = type, ["coin"] = multi };
            Push(uid, "onPlayerBullMulti", bet);
            int chair = ChairOf(uid);
            var cache = new JArray();
            if (chair > 0 && chair < NoSeat)
            {
                cache.Add(new JObject { ["chairId"] = chair, ["modify"] = multi, ["money"] = p.money, ["type"] = type });
            }
            int heroFlag = (_score == uid ? 1 : 0) | (_hit == uid ? 2 : 0);
            foreach (int other in _members.Where(m => m != uid))
            {
                if (heroFlag != 0)
                {
                    bet["flag"] = heroFlag;
                    Push(other, "onHeroBullMulti", bet);
                }
                Push(other, "onPushMultiCache", new JObject { ["multiCache"] = cache });
            }
            return GameServer.Ok();
        }

        JObject TakeSeat(int uid, JObject body)
        {
            int chair = (int?)body["chairId"] ?? -1;
            Player p = PlayerOf(uid);
            if (chair <= HitChair || chair >= NoSeat || chair == ScoreChair)
            {
                return GameServer.Error(3006);
            }
            if (_chairs[chair] != 0 || ChairOf(uid) != NoSeat)
            {
                return GameServer.Error(9008);
            }
            JObject refusal = null;
            if (p.money < SeatMoney)
            {
                refusal = GameServer.Error(9004);
                refusal["rule"] = SeatMoney;
            }
            else if (VipSeats.Contains(chair) && p.vip_level < 1)
            {
                refusal = GameServer.Error(9015);
                refusal["rule"] = 1;
            }
            else if (chair == BetterSeat && BetsOf(uid).Sum() < SeatMulti)
            {
                refusal = GameServer.Error(9023);
                refusal["roleMulti"] = SeatMulti;
            }
            if (refusal != null)
            {
                refusal["chairId"] = chair;
                return refusal;
            }
            _chairs[chair] = uid;
            PushAll("onSitDownChair", new JObject { ["role"] = Role(uid, chair) });
            return Ok("chairId", chair);
        }

        JObject LeaveSeat(int uid, JObject body)
        {
            int chair = (int?)body["chairId"] ?? -1;
            if (chair == 0)
            {
                return OffBanker(uid);
            }
            if (chair < 0 || chair >= NoSeat || _chairs[chair] != uid)
            {
                return GameServer.Error(9002);
            }
            _chairs[chair] = 0;
            PushAll("onLeaveUpChair", new JObject { ["chairId"] = chair });
            return GameServer.Ok();
        }

        JObject PlayerInfo(int uid, JObject body)
        {
            Player player;
            if (!_state.Players.TryGetValue((int?)body["uid"] ?? 0, out player))
            {
                return GameServer.Error(1003);
            }
            Push(uid, "onGetPlayerInfo", new JObject { ["player"] = JObject.FromObject(player) });
            return GameServer.Ok();
        }

        JObject StandUsers(int uid, JObject body)
        {
            var users = _members.Where(m => ChairOf(m) == NoSeat).Select(m => Role(m, NoSeat)).ToList();
            Push(uid, "onGetStandUsers", new JObject { ["userCount"] = users.Count, ["userArray"] = new JArray(users) });
            return GameServer.Ok();
        }

        JObject BankerQueue(int uid, JObject body)
        {
            var queue = _queue.Select(q =>
            {
                JObject role = Role(q.Key, NoSeat);
                role["money"] = q.Value;
                return role;
            });
            Push(uid, "onGetBankerQueue", new JObject { ["bankerQueue"] = new JArray(queue) });
            return GameServer.Ok();
        }

        JObject QueueBanker(int uid, JObject body)
        {
            long money = (long?)body["money"] ?? 0;
            if (_chairs[0] == uid || _queue.Any(q => q.Key == uid))
            {
                return GameServer.Error(9011);
            }
            if (money < BankerLeastMoney || money > PlayerOf(uid).money)
            {
                return GameServer.Error(9004);
            }
            _queue.Add(new KeyValuePair<int, long>(uid, money));
            return GameServer.Ok();
        }

        /// The banker steps down between rounds; a player in the queue leaves it.
        JObject OffBanker(int uid)
        {
            if (_chairs[0] == uid)
            {
                if (_status == "gameStart")
                {
                    return GameServer.Error(9009);
                }
                StepDown();
                return GameServer.Ok();
            }
            return _queue.RemoveAll(q => q.Key == uid) > 0 ? GameServer.Ok() : GameServer.Error(9002);
        }

        JObject Follow(int uid, JObject body)
        {
            Player p = PlayerOf(uid);
            if (_status != "gameStart" || _chairs[0] == 0)
            {
                return GameServer.Error(9009);
            }
            if (_chairs[0] == uid)
            {
                return GameServer.Error(11013);
            }
            if (_followers.ContainsKey(uid))
            {
                return GameServer.Error(11015);
            }
            if (_followers.Count >= MaxFollowers)
            {
                return GameServer.Error(11014);
            }
            if (p.money < FollowMoney)
            {
                return GameServer.Error(1006);
            }
            p.money -= FollowMoney;
            _followers[uid] = FollowMoney;
            PushAll("onPlayerFollowBanker", new JObject { ["uid"] = uid, ["modify"] = -FollowMoney, ["money"] = p.money, ["avatar"] = p.avatar });
            return GameServer.Ok();
        }

        JObject HeroInfo(int uid, JObject body)
        {
            string flag = (string)body["flag"];
            int hero = flag == "hit" ? _hit : flag == "sco" ? _score : 0;
            if (hero == 0)
            {
                return GameServer.Error(9002);
            }
            Player p = PlayerOf(hero);
            List<long[]> records = _records[hero];
            Push(uid, "onGetHeroInfo", new JObject
            {
                ["flag"] = flag,
                ["uid"] = hero,
                ["TwentyMCount"] = records.Count,
                ["TwentyCount"] = records.Count(r => r[1] > 0),
                ["TwentyMulti"] = records.Sum(r => r[0]),
                ["TwentyScore"] = records.Sum(r => r[1]),
                ["totalReward"] = _today[hero][0],
                ["totalCount"] = _today[hero][1],
                ["money"] = p.money,
                ["avatar"] = p.avatar,
                ["nickname"] = p.nickname
            });
            return GameServer.Ok();
        }

        JObject Trend(int uid, JObject body)
        {
            Push(uid, "onGetBullOutCome", new JObject { ["outCome"] = JArray.FromObject(_outcomes) });
            return GameServer.Ok();
        }

        /// Tab 0: the richest players; tab 1: today's biggest winners of the room.
        JObject Rank(int uid, JObject body)
        {
            int type = (int?)body["type"] ?? -1;
            if (type != 0 && type != 1)
            {
                return GameServer.Error(3006);
            }
            var ranked = _state.Players.Values
                .Select(p => new { p, score = type == 0 ? p.money : _today.ContainsKey(p.uid) ? _today[p.uid][0] : 0 })
                .Where(x => x.score > 0).OrderByDescending(x => x.score).Take(10).ToList();
            int mine = ranked.FindIndex(x => x.p.uid == uid) + 1;
            var first = ranked.FirstOrDefault();
            Push(uid, "onGetBullRankList", new JObject
            {
                ["rankList"] = new JArray(ranked.Select(x => new JObject { ["uid"] = x.p.uid, ["score"] = x.score, ["nickname"] = x.p.nickname })),
                ["uid"] = first == null ? 0 : first.p.uid,
                ["money"] = first == null ? 0 : first.score,
                ["avatar"] = first == null ? "" : first.p.avatar,
                ["nickname"] = first == null ? "" : first.p.nickname,
                ["msg"] = mine > 0 ? "您排名第" + mine : "您未上榜"
            });
            return GameServer.Ok();
        }

        JObject Chat(int uid, JObject body)
        {
            DateTime last;
            if (PlayerOf(uid).level < ChatLevel)
            {
                return GameServer.Error(11009);
            }
            if (_chats.TryGetValue(uid, out last) && (DateTime.UtcNow - last).TotalMilliseconds < ChatInterval)
            {
                return GameServer.Error(9008);
            }
            _chats[uid] = DateTime.UtcNow;
            PushAll("onTableMsgChat", new JObject { ["massage"] = (string)body["Massage"], ["player"] = Role(uid, ChairOf(uid)), ["newChairId"] = ChairOf(uid) });
            return GameServer.Ok();
        }

        JObject CreateRedPacket(int uid, JObject body)
        {
            long amount = (long?)body["amount"] ?? 0;
            Player p = PlayerOf(uid);
            if (!RedPacketAmounts.Contains(amount))
            {
                return GameServer.Error(11000);
            }
            if (p.money < amount)
            {
                return GameServer.Error(1006);
            }
            p.money -= amount;
            int id = _packets.Count + 1;
            _packets[id] = new RedPacket { Left = amount };
            PushAll("onTableCreateRedPacket", new JObject { ["player"] = JObject.FromObject(p) });
            PushAll("onRedPacketsTimeBull", new JObject { ["redPacketId"] = id });
            return GameServer.Ok();
        }

        /// Each share is at random up to twice the average of what is left; the last takes the rest.
        JObject OpenRedPacket(int uid, JObject body)
        {
            RedPacket packet;
            if (!_packets.TryGetValue((int?)body["id"] ?? 0, out packet))
            {
                return GameServer.Error(9017);
            }
            if (packet.Shares == 0 || packet.Grabbers.Contains(uid))
            {
                return GameServer.Error(9005);
            }
            long share = packet.Shares == 1 ? packet.Left : Math.Min(1 + (long)(_random.NextDouble() * (2 * packet.Left / packet.Shares - 1)), packet.Left - packet.Shares + 1);
            Player p = PlayerOf(uid);
            p.money += share;
            packet.Left -= share;
            packet.Shares--;
            packet.Grabbers.Add(uid);
            PushAll("onOpenRedPacket", new JObject { ["uid"] = uid, ["modify"] = share, ["money"] = p.money });
            return GameServer.Ok();
        }
    }
}
