// Stand-in game server routes of the player's own profile: nickname, avatar, binding a guest
// account to a name, password and phone, and verifying the phone. A stand-in: a name is taken
// when another account or player has it, and a phone is verified by the SMS code the account
// service last sent it.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class ProfileRoutes
    {
        public static void Register(GameServer server, GameState state)
        {
            server.Route("object.playerHandler.onSetPlayerNickname", (session, body) =>
            {
                string nickname = ((string)body["nickname"] ?? "").Trim();
                if (nickname.Length == 0)
                {
                    return GameServer.Error(5002);
                }
                if (NameTaken(state, session.Uid, nickname))
                {
                    return GameServer.Error(5003);
                }
                Rename(state, session.Uid, nickname);
                var reply = GameServer.Ok();
                reply["nickname"] = nickname;
                return reply;
            });

            server.Route("object.playerHandler.onSetPlayerAvatar", (session, body) =>
            {
                string avatar = (string)body["avatar"];
                if (string.IsNullOrEmpty(avatar))
                {
                    return GameServer.Error(9003);
                }
                state.Players[session.Uid].avatar = avatar;
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onSetPlayerBand", (session, body) =>
            {
                Account account = state.Accounts.Find(a => a.uid == session.Uid);
                string nickname = (string)body["nickname"], password = (string)body["password"], phone = (string)body["phone"];
                if (account.password != (string)body["oldPassWord"])
                {
                    return GameServer.Error(4015);
                }
                if (string.IsNullOrEmpty(nickname) || string.IsNullOrEmpty(password))
                {
                    return GameServer.Error(4001);
                }
                if (string.IsNullOrEmpty(phone))
                {
                    return GameServer.Error(4014);
                }
                if (NameTaken(state, session.Uid, nickname))
                {
                    return GameServer.Error(4012);
                }
                Rename(state, session.Uid, nickname);
                account.password = password;
                account.phone = phone;
                var reply = GameServer.Ok();
                reply["nickname"] = nickname;
                reply["token"] = account.token;
                reply["password"] = password;
                return reply;
            });

            server.Route("object.playerHandler.onSetPlayerAuthPhone", (session, body) =>
            {
                string phone = (string)body["phone"];
                Player player = state.Players[session.Uid];
                if (string.IsNullOrEmpty(phone))
                {
                    return GameServer.Error(5008);
                }
                if (player.authPhone)
                {
                    return GameServer.Error(9016);
                }
                int error = state.CheckSmsCode(phone, (string)body["code"]);
                if (error != 0)
                {
                    return GameServer.Error(error);
                }
                player.authPhone = true;
                state.Accounts.Find(a => a.uid == session.Uid).phone = phone;
                return GameServer.Ok();
            });
        }

        static bool NameTaken(GameState state, int uid, string name)
        {
            return state.Accounts.Exists(a => a.uid != uid && a.username == name)
                || state.Players.Values.Any(p => p.uid != uid && p.nickname == name);
        }

        /// The player's new name, which is also the name its account logs in with.
        static void Rename(GameState state, int uid, string name)
        {
            state.Accounts.Find(a => a.uid == uid).username = name;
            state.Players[uid].nickname = name;
        }
    }
}
