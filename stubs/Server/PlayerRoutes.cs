// Stand-in game server routes: entering the world and the player's own data.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class PlayerRoutes
    {
        /// The fishing rooms' cannon levels (index = room type; 0 is unused).
        static readonly int[][] TableConfig = { new[] { 0, 0 }, new[] { 0, 5 }, new[] { 3, 12 }, new[] { 8, 19 } };

        public static void Register(GameServer server, GameState state)
        {
            server.Route("connector.entryHandler.enter", (session, body) =>
            {
                int uid = (int)body["uid"];
                Account account = state.Accounts.Find(a => a.uid == uid);
                if (account == null || account.token == null || account.token != (string)body["token"])
                {
                    return GameServer.Error(1002);
                }
                if (account.banned)
                {
                    return GameServer.Error(10001);
                }
                server.Enter(session, uid);
                var reply = GameServer.Ok();
                reply["serverTime"] = Now();
                reply["player"] = JObject.FromObject(state.Players[uid]);
                MailRoutes.Notify(session, state.Players[uid]);
                FriendRoutes.Notify(session, state);
                return reply;
            });

            server.Route("object.playerHandler.onGetPlayerInfo", (session, body) =>
            {
                session.PushWorld("onGetPlayerInfo", new JObject { ["player"] = JObject.FromObject(state.Players[session.Uid]) });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onGetTableConfig", (session, body) =>
            {
                var config = new JArray(TableConfig.Select(c => new JObject { ["minMulti"] = c[0], ["maxMulti"] = c[1] }));
                session.PushWorld("onGetTableConfig", new JObject { ["tableConfig"] = config });
                return GameServer.Ok();
            });

        }

        public static long Now()
        {
            return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
