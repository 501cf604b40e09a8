// Stand-in for the game server's PVP competition: the rooms (fee, rewards, opening hours, player
// count, bullets and time), each room's sign-up queue, and the matches, played at a fishing table
// (TableRoutes) whose seats fire a number of bullets and score their catches. Rules it cannot know
// are kept simple: a room starts a match when its count of players is queued; a match lasts the
// room's timer; a seat's cannon goes up a level when its score reaches UpgradeScore times the next
// level's multiple; at the end the scores rank the seats and each of the first ranks gets the
// room's gold reward of that rank. Leaving the queue gives the fee back; a player who leaves a
// match keeps the seat and may come back to it until the match ends.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// The PVP rooms, their queues, and the settings of their rules.
    public class Pvp
    {
        /// The rooms, with the field names of the client's S_PVPTabConfigItem: how many players a
        /// match takes, the cannon level a player needs (and starts the match with), the fee, the
        /// bullets of each seat, how long (ms) a match lasts, the gold rewards of the first ranks
        /// and the opening hours.
        public readonly JArray Rooms = new JArray(
            Room(1, "新手赛", 2, 0, 1000, new long[] { 1500, 400, 100 }, Hours(0, 0, 23, 59)),
            Room(2, "精英赛", 3, 3, 5000, new long[] { 10000, 4000, 1000 }, Hours(0, 0, 23, 59)),
            Room(3, "大师赛", 4, 6, 20000, new long[] { 50000, 20000, 10000 }, Hours(20, 0, 22, 0)));
        /// The players queued in each room (by its id), in the order they signed up.
        public readonly Dictionary<int, List<Player>> Queues = new Dictionary<int, List<Player>>();
        /// A seat's cannon goes up to the next level when its score reaches this many times the
        /// next level's multiple.
        public long UpgradeScore = 100;

        static JObject Room(int id, string name, int count, int level, long fee, long[] rewards, JArray hours)
        {
            return new JObject
            {
                ["id"] = id,
                ["name"] = name,
                ["count"] = count,
                ["minMulti"] = level,
                ["startMulti"] = level,
                ["gold"] = fee,
                ["bulletCount"] = 100,
                ["timer"] = 120000,
                ["reward"] = new JArray(rewards.Select(gold => new JObject { ["id"] = 1, ["count"] = gold })),
                ["openTime"] = hours
            };
        }

        /// Opening hours from one time of the day to another.
        public static JArray Hours(int startHour, int startMin, int endHour, int endMin)
        {
            return new JArray(new JObject
            {
                ["start"] = new JObject { ["hour"] = startHour, ["min"] = startMin },
                ["end"] = new JObject { ["hour"] = endHour, ["min"] = endMin }
            });
        }
    }

    /// A match of a room, played at a table of its own.
    public class Match
    {
        public JObject room;
        public Table table;
        public readonly List<PvpSeat> seats = new List<PvpSeat>();
        /// When the match ends, and when its next wave of fish comes.
        public long end;
        public long nextWave;
        public bool over;
    }

    /// A seat of a PVP match: a shot takes one of its bullets, a catch scores.
    public class PvpSeat : Seat
    {
        public Match match;
        public long bullets;
        public long score;

        public override long Shoot(long multi)
        {
            return bullets > 0 ? --bullets : -1;
        }

        public override void Win(long price)
        {
            score += price;
        }

        public override long Purse
        {
            get { return score; }
        }

        public override bool Kept
        {
            get { return !match.over; }
        }
    }

    public static class PvpRoutes
    {
        static readonly JArray CannonMulti = GameState.Config("CannonMulti");

        public static void Register(GameServer server, GameState state)
        {
            Pvp pvp = state.Pvp;
            server.Closed += session => Unqueue(server, state, session.Uid);

            // The rooms; the one the player is queued or playing in says isPvP, which takes the
            // client straight back to it.
            server.Route("object.playerHandler.onGetPvPRoomConfig", (session, body) =>
            {
                JToken mine = RoomOf(state, session.Uid);
                var rooms = new JArray(pvp.Rooms.Select(room =>
                {
                    JToken copy = room.DeepClone();
                    copy["isPvP"] = room == mine;
                    return copy;
                }));
                session.PushWorld("onGetPvPRoomConfig", new JObject { ["tableConfig"] = rooms });
                return GameServer.Ok();
            });

            // Signing up takes the fee and queues the player; a player of a match goes back to it.
            server.Route("connector.entryPvPTableHandler.enter", (session, body) =>
            {
                Player player = state.Players[session.Uid];
                var seat = TableRoutes.SeatOf(state, player.uid) as PvpSeat;
                if (seat != null && seat.Kept)
                {
                    var back = GameServer.Ok();
                    back["hasBeen"] = true;
                    back["table"] = TableInfo(seat.match);
                    back["timer"] = seat.match.end - PlayerRoutes.Now();
                    return back;
                }
                JObject room = (JObject)pvp.Rooms.FirstOrDefault(r => (int)r["id"] == (int)body["level"]);
                List<Player> queue = room == null ? null : Queue(pvp, (int)room["id"]);
                if (room == null || !queue.Contains(player) && (!Open(room) || player.energy < (int)room["minMulti"] || player.money < (long)room["gold"]))
                {
                    return GameServer.Error(1008);
                }
                if (!queue.Contains(player))
                {
                    Unqueue(server, state, player.uid);
                    TableRoutes.Leave(server, state, player.uid);
                    player.money -= (long)room["gold"];
                    queue.Add(player);
                    server.PushRoom("onTableChat", queue.Select(p => p.uid), "onPvPPlayerEnterQueue", new JObject { ["count"] = queue.Count });
                }
                var reply = GameServer.Ok();
                reply["hasBeen"] = false;
                reply["playerCount"] = queue.Count;
                if (queue.Count >= (int)room["count"])
                {
                    Start(server, state, room, queue);
                }
                return reply;
            });

            // Leaving a fishing table, a match or a queue.
            server.Route("table.tableHandler.onLeaveTable", (session, body) =>
            {
                Unqueue(server, state, session.Uid);
                TableRoutes.Leave(server, state, session.Uid);
                return GameServer.Ok();
            });

            // The live rank: the seats by score, with their bullets left, and the time left.
            server.Route("table.tableHandler.onGetPlayerCheckRank", (session, body) =>
            {
                var seat = TableRoutes.SeatOf(state, session.Uid) as PvpSeat;
                if (seat == null)
                {
                    return GameServer.Error(11001);
                }
                var rank = new JArray(Ranked(seat.match).Select(s => new JObject
                {
                    ["uid"] = s.player.uid,
                    ["chairId"] = s.chairId,
                    ["nickname"] = s.player.nickname,
                    ["score"] = s.score,
                    ["bullet"] = s.bullets
                }));
                session.Push("onTableChat", new JObject { ["command"] = "onGetPlayerCheckRank", ["rankList"] = rank, ["timer"] = Math.Max(0, seat.match.end - PlayerRoutes.Now()) });
                return GameServer.Ok();
            });
        }

        static List<Player> Queue(Pvp pvp, int room)
        {
            List<Player> queue;
            if (!pvp.Queues.TryGetValue(room, out queue))
            {
                queue = pvp.Queues[room] = new List<Player>();
            }
            return queue;
        }

        /// The room the player is queued in or plays a match of (null: none).
        static JToken RoomOf(GameState state, int uid)
        {
            var seat = TableRoutes.SeatOf(state, uid) as PvpSeat;
            if (seat != null && seat.Kept)
            {
                return seat.match.room;
            }
            int queued = state.Pvp.Queues.FirstOrDefault(q => q.Value.Any(p => p.uid == uid)).Key;
            return state.Pvp.Rooms.FirstOrDefault(r => (int)r["id"] == queued);
        }

        static bool Open(JObject room)
        {
            DateTime now = DateTime.Now;
            return room["openTime"].Any(t => now > At(t["start"]) && now < At(t["end"]));
        }

        static DateTime At(JToken time)
        {
            return DateTime.Today.AddHours((int)time["hour"]).AddMinutes((int)time["min"]);
        }

        /// The player leaves the queue the player is in, and gets the fee back.
        static void Unqueue(GameServer server, GameState state, int uid)
        {
            foreach (var queue in state.Pvp.Queues)
            {
                Player player = queue.Value.Find(p => p.uid == uid);
                if (player != null)
                {
                    queue.Value.Remove(player);
                    player.money += (long)state.Pvp.Rooms.First(r => (int)r["id"] == queue.Key)["gold"];
                    server.PushRoom("onTableChat", queue.Value.Select(p => p.uid), "onPvPPlayerLeaveQueue", new JObject { ["count"] = queue.Value.Count });
                }
            }
        }

        /// The queued players sit down at a table of their own, which sends its first fish, and
        /// the match starts; its clock sends the waves, raises the cannons and ends it.
        static void Start(GameServer server, GameState state, JObject room, List<Player> queue)
        {
            long now = PlayerRoutes.Now();
            var match = new Match { room = room, table = new Table { id = Guid.NewGuid().ToString("N"), roomType = -1 }, end = now + (long)room["timer"] };
            foreach (Player player in queue)
            {
                var seat = new PvpSeat { chairId = match.seats.Count, player = player, energy = (int)room["startMulti"], match = match, bullets = (long)room["bulletCount"] };
                match.seats.Add(seat);
                match.table.seats[seat.chairId] = seat;
                player.table = match.table;
            }
            queue.Clear();
            state.Fishing.Tables.Add(match.table);
            match.table.waves = state.Clock(match, m => Tick(server, state, m));
            Tick(server, state, match);
            TableRoutes.PushTable(server, match.table, "onPvPTableStartFight", new JObject { ["table"] = TableInfo(match), ["timer"] = room["timer"] });
        }

        static void Tick(GameServer server, GameState state, Match match)
        {
            long now = PlayerRoutes.Now();
            if (match.over)
            {
                return;
            }
            if (now >= match.nextWave)
            {
                TableRoutes.SendFish(server, state, match.table, null, false);
                match.nextWave = now + state.Fishing.WaveInterval;
            }
            foreach (PvpSeat seat in match.seats)
            {
                int level = seat.energy;
                while (level + 1 < CannonMulti.Count && seat.score >= state.Pvp.UpgradeScore * (long)CannonMulti[level + 1]["cannonMulti"])
                {
                    level++;
                }
                if (level > seat.energy)
                {
                    seat.energy = level;
                    TableRoutes.PushTable(server, match.table, "onChairChangeCannon", new JObject { ["cannonType"] = seat.player.cannon, ["energyCannon"] = level, ["chairId"] = seat.chairId });
                }
            }
            if (now >= match.end)
            {
                Balance(server, state, match);
            }
        }

        /// The match ends: the scores rank the seats, the first ranks get the room's rewards, and
        /// the players who are gone leave their seats.
        static void Balance(GameServer server, GameState state, Match match)
        {
            match.over = true;
            JArray rewards = (JArray)match.room["reward"];
            var list = new JArray();
            foreach (PvpSeat seat in Ranked(match))
            {
                long gold = list.Count < rewards.Count ? (long)rewards[list.Count]["count"] : 0;
                seat.player.money += gold;
                list.Add(new JObject { ["uid"] = seat.player.uid, ["nickname"] = seat.player.nickname, ["score"] = seat.score, ["reward"] = new JObject { ["gold"] = gold } });
            }
            TableRoutes.PushTable(server, match.table, "onPvPBalanceReward", new JObject { ["rewardList"] = list });
            foreach (PvpSeat seat in match.seats.Where(s => server.SessionOf(s.player.uid) == null))
            {
                TableRoutes.Leave(server, state, seat.player.uid);
            }
        }

        static List<PvpSeat> Ranked(Match match)
        {
            return match.seats.OrderByDescending(s => s.score).ToList();
        }

        /// The match's table as the client's S_Table, each role with its score and bullets.
        static JObject TableInfo(Match match)
        {
            Table table = match.table;
            return new JObject
            {
                ["id"] = table.id,
                ["scene"] = table.scene,
                ["serverTime"] = PlayerRoutes.Now(),
                ["fishes"] = JArray.FromObject(table.fishes),
                ["unFrozen"] = table.unFrozen,
                ["role"] = new JArray(match.seats.Select(seat =>
                {
                    JObject role = TableRoutes.Role(seat);
                    role["energyCannon"] = seat.energy;
                    role["score"] = seat.score;
                    role["bulletCount"] = seat.bullets;
                    return role;
                }))
            };
        }
    }
}
