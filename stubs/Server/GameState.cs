// Stand-in server state, kept in memory: accounts, players and the service's settings.
using System;
using System.Collections.Generic;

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
    }

    public class GameState
    {
        public readonly object Lock = new object();
        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        readonly Random _random = new Random();
        int _nextUid = 10000;

        /// The newest client version, and the oldest one that may still play.
        public int LatestVersion = 1;
        public int MinVersion = 1;

        /// Set when the service is closed for maintenance: the notice shown to players.
        public string ClosedNotice;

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
