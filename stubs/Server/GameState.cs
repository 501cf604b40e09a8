// Stand-in server state, kept in memory: accounts, players and the service's settings.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace StandInServer
{
    public class Account
    {
        public int uid;
        public string username;
        public string password;
        public string token;
        public string simId;
        public string phone = "";
        public bool banned;
        /// A WeChat account's openid and the tokens its next login may use instead of a code.
        public string openid;
        public string access_token;
        public string refresh_token;
    }

    /// The player's data, with the field names of the client's S_Player.
    public class Player
    {
        public int uid;
        public string nickname;
        public long money;
        public long jewel;
        public int level = 1;
        public int vip_level;
        public string avatar;
        public int cannon;
        public long energy;
        public int curr_exp;
        public int next_exp = 100;
        public bool authPhone;
        public bool firstPay = true;
        public bool isAutoFire;
        public int miniMask = 15;
        /// The fishing table the player sits at, the items the player holds and the gifts the
        /// player was given (id: count).
        [JsonIgnore]
        public Table table;
        [JsonIgnore]
        public Dictionary<int, int> bag = new Dictionary<int, int>();
        [JsonIgnore]
        public Dictionary<int, int> gifts = new Dictionary<int, int>();
    }

    public class GameState
    {
        public readonly object Lock = new object();
        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        public readonly Fishing Fishing = new Fishing();
        readonly Random _random = new Random();
        int _nextUid = 10000;

        /// The newest client version, and the oldest one that may still play.
        public int LatestVersion = 1;
        public int MinVersion = 1;

        /// Set when the service is closed for maintenance: the notice shown to players.
        public string ClosedNotice;

        /// Whether a phone number and its SMS code are asked for when signing up.
        public bool LoginAuth;

        /// The SMS codes sent to each phone, and how long (ms) a phone waits to ask again.
        public readonly Dictionary<string, KeyValuePair<string, DateTime>> SmsCodes = new Dictionary<string, KeyValuePair<string, DateTime>>();
        public int SmsInterval = 60000;

        /// The account service's own address, for the links it hands out.
        public string HttpBase;

        public Account FindAccount(string username)
        {
            return Accounts.Find(a => a.username == username);
        }

        /// Makes an account and its player (call under Lock).
        public Account CreateAccount(string username, string password, string simId)
        {
            int uid = _nextUid++;
            var account = new Account { uid = uid, username = username ?? "游客" + uid, password = password, simId = simId };
            Accounts.Add(account);
            Players[uid] = new Player
            {
                uid = uid,
                nickname = account.username,
                money = 10000,
                jewel = 100,
                avatar = HttpBase + "/avatar/default/1"
            };
            return account;
        }

        /// 0 when the code is the one last sent to the phone by SMS, else the client's error code.
        public int CheckSmsCode(string phone, string code)
        {
            KeyValuePair<string, DateTime> sent;
            if (string.IsNullOrEmpty(phone))
            {
                return 4014;
            }
            return SmsCodes.TryGetValue(phone, out sent) && sent.Key == code ? 0 : 4018;
        }

        public string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        public string NewPassword()
        {
            return _random.Next(100000, 1000000).ToString();
        }
    }
}
