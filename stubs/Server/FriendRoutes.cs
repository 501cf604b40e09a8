// Stand-in game server routes of the friends: requests, friends and blacklists, private chat,
// profiles, gifts by mail and following a friend into a table. Two players share one Social
// (the same socialId for both) that keeps their chat; the account service serves its history.
// Rules it cannot know are kept simple: a list is one page, a blacklisted pair can neither ask
// nor chat, a gift costs its price in gold and reaches the friend as a mail with its item.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// Two players: a request (from asks to), friends, or to on from's blacklist.
    public class Social
    {
        public string socialId = Guid.NewGuid().ToString("N");
        public int from;
        public int to;
        /// The client's FriendType: 0 a request, 1 friends, 2 blacklisted.
        public int type;
        /// The chat, oldest first, with the field names of the client's S_ChatHistory.
        public readonly List<JObject> messages = new List<JObject>();
        /// The players who have not read its last messages.
        public readonly List<int> unRead = new List<int>();

        public int Other(int uid)
        {
            return uid == from ? to : from;
        }
    }

    public static class FriendRoutes
    {
        /// The gifts (ids 1-5, their items 215-219) and their prices in gold.
        static readonly string[] Gifts = { "鲜花", "啤酒", "香水", "钻戒", "跑车" };
        static readonly int[] GiftPrices = { 100, 500, 1000, 5000, 20000 };

        public static void Register(GameServer server, GameState state)
        {
            server.Route("social.socialHandler.onGetSocialListByType", (session, body) =>
            {
                int uid = session.Uid, type = (int)body["type"];
                var socials = new JArray(state.Socials
                    .Where(s => s.type == type && (type == 0 ? s.to == uid : type == 2 ? s.from == uid : s.from == uid || s.to == uid))
                    .Select(s => Friend(server, state, s, uid)));
                session.PushWorld("onGetSocialListByType", new JObject { ["pageTotal"] = 1, ["itemTotal"] = socials.Count, ["currPage"] = 0, ["type"] = type, ["socials"] = socials });
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onRequestSocialByUid", (session, body) =>
            {
                int uid = (int)body["uid"];
                if (uid == session.Uid)
                {
                    return GameServer.Error(50004);
                }
                if (!state.Players.ContainsKey(uid))
                {
                    return GameServer.Error(50005);
                }
                Social social = Between(state, session.Uid, uid);
                if (social != null)
                {
                    return GameServer.Error(social.type == 1 ? 50000 : social.type == 2 ? 50006 : 50002);
                }
                state.Socials.Add(new Social { from = session.Uid, to = uid });
                Session other = server.SessionOf(uid);
                if (other != null)
                {
                    other.PushWorld("onRequestSocialByUid", new JObject { ["uid"] = session.Uid });
                    Notify(other, state);
                }
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onAcceptSocialId", (session, body) =>
            {
                List<Social> requests = Requests(state, session.Uid, (string)body["socialId"]);
                if (requests.Count == 0)
                {
                    return GameServer.Error(50001);
                }
                foreach (Social social in requests)
                {
                    social.type = 1;
                    Push(server, social.from, "onRequestSocialId", new JObject { ["socialId"] = social.socialId, ["uid"] = session.Uid });
                }
                session.PushWorld("onAcceptSocialId", new JObject { ["socialId"] = (string)body["socialId"] });
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onRefuseSocialId", (session, body) =>
            {
                List<Social> requests = Requests(state, session.Uid, (string)body["socialId"]);
                if (state.Socials.RemoveAll(requests.Contains) == 0)
                {
                    return GameServer.Error(50001);
                }
                session.PushWorld("onRefuseSocialId", new JObject { ["socialId"] = (string)body["socialId"] });
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onRelieveSocialId", (session, body) =>
            {
                Social social = Mine(state, session, body);
                if (social == null || social.type != 1)
                {
                    return GameServer.Error(social == null ? 50001 : 50002);
                }
                state.Socials.Remove(social);
                Push(server, social.Other(session.Uid), "onRelieveSocialId", new JObject { ["socialId"] = social.socialId });
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onIgnoreSocial", (session, body) =>
            {
                int uid = (int)body["uid"];
                if (uid == session.Uid)
                {
                    return GameServer.Error(50004);
                }
                if (!state.Players.ContainsKey(uid))
                {
                    return GameServer.Error(4008);
                }
                Social social = Between(state, session.Uid, uid);
                if (social == null)
                {
                    state.Socials.Add(social = new Social());
                }
                social.from = session.Uid;
                social.to = uid;
                social.type = 2;
                Push(server, uid, "onIgnoreSocial", new JObject { ["socialId"] = social.socialId });
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onRemoveIgnoreSocial", (session, body) =>
            {
                Social social = Mine(state, session, body);
                if (social == null || social.type != 2 || social.from != session.Uid)
                {
                    return GameServer.Error(social == null ? 50001 : 50002);
                }
                state.Socials.Remove(social);
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onSocialMessage", (session, body) =>
            {
                Social social = Mine(state, session, body);
                if (social == null || social.type != 1)
                {
                    return GameServer.Error(social == null ? 50001 : 50002);
                }
                var message = new JObject { ["socialId"] = social.socialId, ["source"] = session.Uid, ["point"] = PlayerRoutes.Now() / 1000, ["msg"] = (string)body["message"] };
                social.messages.Add(message);
                int to = social.Other(session.Uid);
                if (!social.unRead.Contains(to))
                {
                    social.unRead.Add(to);
                }
                Session other = server.SessionOf(to);
                if (other != null)
                {
                    Notify(other, state);
                    other.PushWorld("onSocialMessage", (JObject)message.DeepClone());
                }
                JObject reply = GameServer.Ok();
                reply["message"] = message.DeepClone();
                return reply;
            });

            server.Route("social.socialHandler.onSocialReadMessage", (session, body) =>
            {
                Social social = Mine(state, session, body);
                if (social == null)
                {
                    return GameServer.Error(50001);
                }
                JObject reply = social.unRead.Remove(session.Uid) ? GameServer.Ok() : GameServer.Error(50007);
                reply["socialId"] = social.socialId;
                return reply;
            });

            server.Route("social.socialHandler.onGetSocialPlayerByUid", (session, body) =>
            {
                Player player;
                if (!state.Players.TryGetValue((int)body["uid"], out player))
                {
                    return GameServer.Error(4008);
                }
                session.PushWorld("onGetSocialPlayerByUid", SocialInfo(server, state, session.Uid, player));
                return GameServer.Ok();
            });

            server.Route("social.socialHandler.onSelectSocialPlayerByUid", (session, body) =>
            {
                int uid;
                int.TryParse((string)body["uid"], out uid);
                Social social = Between(state, session.Uid, uid);
                if (social == null || social.type != 1)
                {
                    return GameServer.Error(50001);
                }
                session.PushWorld("onSelectSocialPlayerByUid", SocialInfo(server, state, session.Uid, state.Players[uid]));
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onSendGiftMailToPlayer", (session, body) =>
            {
                int uid = (int)body["uid"], giftId = (int)body["giftId"], count = (int)body["count"];
                if (giftId < 1 || giftId > Gifts.Length || count <= 0)
                {
                    return GameServer.Error(3006);
                }
                Social social = Between(state, session.Uid, uid);
                if (social == null || social.type != 1)
                {
                    return GameServer.Error(50001);
                }
                Player player = state.Players[session.Uid];
                long price = (long)GiftPrices[giftId - 1] * count;
                if (player.money < price)
                {
                    return GameServer.Error(9004);
                }
                player.money -= price;
                var mail = new Mail { title = "好友礼物", dispatcher = player.nickname, content = string.Format("{0}送给您{1}个{2}", player.nickname, count, Gifts[giftId - 1]) };
                mail.attachment.items.Add(new JObject { ["id"] = 214 + giftId, ["count"] = count });
                MailRoutes.Send(server, state.Players[uid], mail);
                session.PushWorld("onSendGiftMailToPlayer", new JObject { ["money"] = player.money });
                return GameServer.Ok();
            });

            server.Route("object.playerHandler.onSocialCanTrack", (session, body) =>
            {
                int uid = (int)body["uid"];
                if (server.SessionOf(uid) == null)
                {
                    return GameServer.Error(9013);
                }
                return state.Players[uid].table == null ? GameServer.Error(11007) : GameServer.Ok();
            });
        }

        /// Tells the player whether unread messages or requests wait.
        public static void Notify(Session session, GameState state)
        {
            int uid = session.Uid;
            session.PushWorld("onSysSocialNotify", new JObject
            {
                ["hasOfflineMessage"] = state.Socials.Exists(s => s.type == 1 && s.unRead.Contains(uid)),
                ["hasNewSocial"] = state.Socials.Exists(s => s.type == 0 && s.to == uid)
            });
        }

        static void Push(GameServer server, int uid, string command, JObject body)
        {
            Session session = server.SessionOf(uid);
            if (session != null)
            {
                session.PushWorld(command, body);
            }
        }

        public static Social Between(GameState state, int uid, int other)
        {
            return state.Socials.Find(s => s.from == uid && s.to == other || s.from == other && s.to == uid);
        }

        static Social Mine(GameState state, Session session, JObject body)
        {
            return state.Socials.Find(s => s.socialId == (string)body["socialId"] && (s.from == session.Uid || s.to == session.Uid));
        }

        /// The requests to the player: the one of that socialId, or all of them ("*").
        static List<Social> Requests(GameState state, int uid, string socialId)
        {
            return state.Socials.FindAll(s => s.type == 0 && s.to == uid && (socialId == "*" || s.socialId == socialId));
        }

        /// A line of the player's lists: the other player of that social.
        static JObject Friend(GameServer server, GameState state, Social social, int uid)
        {
            Player other = state.Players[social.Other(uid)];
            return new JObject
            {
                ["socialId"] = social.socialId,
                ["uid"] = other.uid,
                ["unRead"] = social.unRead.Contains(uid),
                ["online"] = server.SessionOf(other.uid) != null,
                ["table"] = other.table != null,
                ["nickname"] = other.nickname,
                ["avatar"] = other.avatar,
                ["vip"] = other.vip_level
            };
        }

        /// The client's S_SocialInfo of a player, as the player uid sees it, with the gifts.
        static JObject SocialInfo(GameServer server, GameState state, int uid, Player player)
        {
            Social social = Between(state, uid, player.uid);
            JObject info = JObject.FromObject(player);
            info["isFriendly"] = social != null && social.type == 1;
            info["isOnline"] = server.SessionOf(player.uid) != null;
            return new JObject
            {
                ["playerInfo"] = info,
                ["giftConfig"] = new JArray(Gifts.Select((name, i) => new JObject { ["id"] = i + 1, ["name"] = name, ["itemId"] = 215 + i, ["price"] = GiftPrices[i] })),
                ["socialId"] = social == null ? null : social.socialId
            };
        }
    }
}
