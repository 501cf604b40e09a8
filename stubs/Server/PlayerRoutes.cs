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
                session.PushWorld("onSignInNotify", new JObject
                {
                    ["request"] = false,
                    ["isNoble"] = state.Players[uid].isAutoFire,
                    ["needNobleReward"] = false,
                    ["isDiscount"] = false,
                    ["isNewQuest"] = false,
                    ["isNewNotice"] = false,
                    ["isNeed"] = false
                });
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

            server.Route("quest.questHandler.onGetPlayerQuests", (session, body) =>
            {
                var quests = new JArray(
                    new JObject { ["id"] = 1, ["title"] = "捕鱼大赛", ["content"] = "", ["jump"] = 1, ["flags"] = 1 },
                    new JObject { ["id"] = 2, ["title"] = "充值优惠", ["content"] = "", ["jump"] = 2, ["flags"] = 3 });
                session.PushWorld("onGetPlayerQuests", new JObject { ["questList"] = quests });
                return GameServer.Ok();
            });
        }

        public static long Now()
        {
            return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
