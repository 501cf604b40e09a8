// Stand-in server state, kept in memory: accounts, players and the service's settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
        /// Yuan paid so far: the VIP experience.
        public int vip_exp;
        public string avatar;
        public int cannon;
        public long energy;
        public int curr_exp;
        public int next_exp = 100;
        public bool authPhone;
        public bool firstPay = true;
        public bool isAutoFire;
        public int miniMask = 15;
        /// The player's items: item id, count.
        [JsonIgnore] public readonly Dictionary<int, int> bag = new Dictionary<int, int>();
        [JsonIgnore] public readonly List<Mail> mails = new List<Mail>();
        /// The fishing table the player sits at (null: none).
        [JsonIgnore] public Table table;
        /// The private room entries bought, and those used by entering the private table.
        [JsonIgnore] public int privateBought, privateUsed;
    }

    public class GameState
    {
        public readonly object Lock = new object();
        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        public readonly List<Social> Socials = new List<Social>();

        public readonly Fishing Fishing = new Fishing();
        public readonly Pvp Pvp = new Pvp();
        readonly Random _random = new Random();
        int _nextUid = 10000;

        /// The newest client version, and the oldest one that may still play.
        public int LatestVersion = 1;
        public int MinVersion = 1;

        /// Set when the service is closed for maintenance: the notice shown to players.
        public string ClosedNotice;

        /// The version check's appMask: with 1 set, the main page's PVP competition is not open.
        public int AppMask;

        /// Whether a phone number and its SMS code are asked for when signing up.
        public bool LoginAuth;

        /// The SMS codes sent to each phone, and how long (ms) a phone waits to ask again.
        public readonly Dictionary<string, KeyValuePair<string, DateTime>> SmsCodes = new Dictionary<string, KeyValuePair<string, DateTime>>();
        public int SmsInterval = 60000;

        /// Orders that the payment provider reported paid; only tests report any.
        public readonly List<PaidOrder> PaidOrders = new List<PaidOrder>();

        /// The spree codes (printed at start), true once redeemed.
        public readonly Dictionary<string, bool> SpreeCodes = new Dictionary<string, bool>();

        /// The bull-fight room's betting and resting times (ms), and the cards its next deal starts with.
        public int BullBetTime = 15000;
        public int BullRestTime = 15000;
        public readonly List<int> BullCards = new List<int>();

        /// The VIP level the lottery asks for (the version check's miniVip, which the fishing
        /// table's lottery button checks); the casino hub's table (CasinoRoutes) holds the rest.
        public int CasinoVip;

        /// How long (ms) a lottery round runs.
        public int LotteryRound = 30000;

        /// The cards and dice the water-margin slot's next spins and gambles take.
        public readonly List<int> SlotCards = new List<int>();
        public readonly List<int> SlotDice = new List<int>();

        /// The dice room, and how long (ms) its players bet and its balance and rest take.
        public DiceRoom Dice;
        public int DiceBetTime = 15000;
        public int DiceBalanceTime = 20000;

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

        /// The first of the values a test put in the list, else a random one from min to max - 1.
        public int Draw(List<int> preset, int min, int max)
        {
            if (preset.Count == 0)
            {
                return _random.Next(min, max);
            }
            int value = preset[0];
            preset.RemoveAt(0);
            return value;
        }

        /// A clock that calls tick with the owner every 100 ms under Lock, for as long as something
        /// else keeps the owner (the owner keeps the clock).
        public Timer Clock<T>(T owner, Action<T> tick) where T : class
        {
            var weak = new WeakReference<T>(owner);
            return new Timer(_ =>
            {
                T alive;
                if (weak.TryGetTarget(out alive))
                {
                    lock (Lock)
                    {
                        try
                        {
                            tick(alive);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(typeof(T).Name + ": " + e);
                        }
                    }
                }
            }, null, 100, 100);
        }

        /// The client's own configuration (src/Assets/Resources/Config), built into the server.
        public static JArray Config(string name)
        {
            using (var reader = new StreamReader(typeof(GameState).Assembly.GetManifestResourceStream(name + ".json")))
            {
                return JArray.Parse(reader.ReadToEnd());
            }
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
