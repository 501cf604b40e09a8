// Stand-in game server routes of the mail box: each player's mails, read, claimed (the gold,
// diamonds and items attached go to the player) and deleted. A mail comes from the system (the
// "mail" command on the server's input) or with a friend's gift (FriendRoutes). Rules it cannot
// know are kept simple: the list is one page, and a mail stays until it is deleted.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// A mail, with the field names of the client's S_MailItem.
    public class Mail
    {
        public string id = Guid.NewGuid().ToString("N");
        public string title;
        public string dispatcher;
        public string content;
        /// 0 unread, 1 read, 2 its attachment claimed.
        public int status;
        public long time = PlayerRoutes.Now();
        public long clearTime = PlayerRoutes.Now() + 7 * 24 * 3600 * 1000L;
        public MailAttachment attachment = new MailAttachment();
    }

    /// The client's DropInfo.
    public class MailAttachment
    {
        public long gold;
        public long jewel;
        public List<JObject> items = new List<JObject>();
    }

    public static class MailRoutes
    {
        public static void Register(GameServer server, GameState state)
        {
            server.Command("mail", arg =>
            {
                string[] words = arg.Split(new[] { ' ' }, 5, StringSplitOptions.RemoveEmptyEntries);
                int uid;
                if (words.Length < 5 || !int.TryParse(words[0], out uid) || !state.Players.ContainsKey(uid))
                {
                    Console.WriteLine("mail UID GOLD DIAMONDS ITEM:COUNT,...|- TITLE");
                    return;
                }
                var mail = new Mail { title = words[4], dispatcher = "系统", content = words[4] };
                mail.attachment.gold = long.Parse(words[1]);
                mail.attachment.jewel = long.Parse(words[2]);
                foreach (string item in words[3].Split(',').Where(w => w != "-"))
                {
                    string[] idCount = item.Split(':');
                    mail.attachment.items.Add(new JObject { ["id"] = int.Parse(idCount[0]), ["count"] = int.Parse(idCount[1]) });
                }
                Send(server, state.Players[uid], mail);
                Console.WriteLine("mail {0} to {1}", mail.id, uid);
            });

            server.Route("mail.mailHandler.onGetMailList", (session, body) =>
            {
                session.PushWorld("onGetMailList", new JObject
                {
                    ["mailList"] = new JObject
                    {
                        ["pageTotal"] = 1,
                        ["currPage"] = (int?)body["page"] ?? 0,
                        ["mails"] = JArray.FromObject(state.Players[session.Uid].mails)
                    }
                });
                return GameServer.Ok();
            });

            server.Route("mail.mailHandler.onReadMailItem", (session, body) =>
            {
                Mail mail = Find(state, session, body);
                if (mail == null)
                {
                    return GameServer.Error(9002);
                }
                mail.status = Math.Max(mail.status, 1);
                JObject reply = GameServer.Ok();
                reply["Id"] = mail.id;
                return reply;
            });

            server.Route("mail.mailHandler.onGetMailItem", (session, body) =>
            {
                Mail mail = Find(state, session, body);
                return mail == null ? GameServer.Error(9002) : Claim(session, state.Players[session.Uid], new[] { mail });
            });

            server.Route("mail.mailHandler.onGetAllMailItem", (session, body) => Claim(session, state.Players[session.Uid], state.Players[session.Uid].mails));

            server.Route("mail.mailHandler.onDelMail", (session, body) =>
            {
                Mail mail = Find(state, session, body);
                if (mail == null)
                {
                    return GameServer.Error(9002);
                }
                state.Players[session.Uid].mails.Remove(mail);
                session.PushWorld("onDelMail", new JObject { ["Id"] = mail.id });
                return GameServer.Ok();
            });

            server.Route("mail.mailHandler.onDelAllMails", (session, body) =>
            {
                state.Players[session.Uid].mails.Clear();
                return GameServer.Ok();
            });
        }

        static Mail Find(GameState state, Session session, JObject body)
        {
            return state.Players[session.Uid].mails.Find(m => m.id == (string)body["Id"]);
        }

        /// Hands the player what those mails hold; refused when none holds anything unclaimed.
        static JObject Claim(Session session, Player player, IEnumerable<Mail> mails)
        {
            List<Mail> claimed = mails.Where(m => m.status != 2 && (m.attachment.gold != 0 || m.attachment.jewel != 0 || m.attachment.items.Count != 0)).ToList();
            if (claimed.Count == 0)
            {
                return GameServer.Error(9016);
            }
            var items = new JArray();
            foreach (Mail mail in claimed)
            {
                mail.status = 2;
                player.money += mail.attachment.gold;
                player.jewel += mail.attachment.jewel;
                foreach (JObject item in mail.attachment.items)
                {
                    int id = (int)item["id"], count;
                    player.bag.TryGetValue(id, out count);
                    player.bag[id] = count + (int)item["count"];
                    items.Add(item.DeepClone());
                }
            }
            session.PushWorld("onGetMailItem", new JObject
            {
                ["Ids"] = new JArray(claimed.Select(m => m.id)),
                ["modifyMoney"] = claimed.Sum(m => m.attachment.gold),
                ["modifyJewel"] = claimed.Sum(m => m.attachment.jewel),
                ["modifyItems"] = items,
                ["money"] = player.money,
                ["jewel"] = player.jewel
            });
            return GameServer.Ok();
        }

        /// Puts a mail in the player's box, and tells the player when in the world.
        public static void Send(GameServer server, Player player, Mail mail)
        {
            player.mails.Add(mail);
            Notify(server.SessionOf(player.uid), player);
        }

        /// Tells the player that unread mails wait (when the player is in the world).
        public static void Notify(Session session, Player player)
        {
            if (session != null && player.mails.Exists(m => m.status == 0))
            {
                session.PushWorld("onSysMailReceived", new JObject());
            }
        }
    }
}
