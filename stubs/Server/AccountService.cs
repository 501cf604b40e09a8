// Stand-in for the game's account web service (HTTP, JSON): version check, guest quick start,
// login, sign-up (by name, by phone with an SMS code), WeChat and channel SDK login, password
// change, the pictures players upload, the configuration and images the client downloads, and
// the friends' chat history. A stand-in: accounts live in memory and rules it cannot know are
// kept simple. Its SMS gateway prints each code it sends on the output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignIn;

namespace StandInServer
{
    public class AccountService
    {
        const int MaxAccountsPerDevice = 5;
        /// A 1x1 transparent PNG: the blank placeholder for every image.
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        readonly GameState _state;
        readonly int _gamePort;
        readonly Dictionary<string, Func<JObject, object>> _posts = new Dictionary<string, Func<JObject, object>>();
        readonly Dictionary<string, Func<object>> _gets = new Dictionary<string, Func<object>>();
        /// The pictures players put to their avatar address, by path.
        readonly Dictionary<string, byte[]> _pictures = new Dictionary<string, byte[]>();
        HttpListener _listener;

        public AccountService(GameState state, int gamePort)
        {
            _state = state;
            _gamePort = gamePort;
            _posts["/version/check"] = CheckVersion;
            _posts["/account/fastcreate"] = FastCreate;
            _posts["/login"] = Login;
            _posts["/login/wechat"] = WeChatLogin;
            _posts["/login/channel"] = ChannelLogin;
            _posts["/account/register"] = input => Register(input, false);
            _posts["/account/phoneregister"] = input => Register(input, true);
            _posts["/account/phonefastcreate"] = PhoneFastCreate;
            _posts["/account/smscode"] = SendSmsCode;
            _posts["/account/password"] = ChangePassword;
            _gets["/config/activity"] = ActivityConfig;
            _gets["/config/fragment"] = FragmentConfig;
            _gets["/rule/bullfight"] = () => BullFightRoutes.Rule;
        }

        public void Start(int port)
        {
            _state.HttpBase = "http://127.0.0.1:" + port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(_state.HttpBase + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "account" }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            byte[] answer;
            string type = "application/json";
            int status = 200;
            try
            {
                if (context.Request.HttpMethod == "PUT" && path.StartsWith("/avatar/"))
                {
                    answer = KeepPicture(path, context.Request.InputStream, context.Response);
                }
                else if (path.StartsWith("/avatar/") || path.StartsWith("/images/"))
                {
                    lock (_state.Lock)
                    {
                        answer = _pictures.ContainsKey(path) ? _pictures[path] : BlankPng;
                    }
                    type = "image/png";
                }
                else if (context.Request.HttpMethod == "POST" && _posts.ContainsKey(path))
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JObject input = JObject.Parse(body);
                    foreach (string header in context.Request.Headers.AllKeys.Where(h => h.StartsWith("x-")))
                    {
                        input[header] = context.Request.Headers[header];
                    }
                    object result;
                    lock (_state.Lock)
                    {
                        result = _posts[path](input);
                    }
                    answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                }
                else if (context.Request.HttpMethod == "GET" && path.StartsWith("/social/history/"))
                {
                    lock (_state.Lock)
                    {
                        answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ChatHistory(path.Substring("/social/history/".Length))));
                    }
                }
                else if (context.Request.HttpMethod == "GET" && _gets.ContainsKey(path))
                {
                    lock (_state.Lock)
                    {
                        object result = _gets[path]();
                        answer = Encoding.UTF8.GetBytes(result as string ?? JsonConvert.SerializeObject(result));
                    }
                }
                else
                {
                    Console.WriteLine("account service: no route " + context.Request.HttpMethod + " " + path);
                    status = 404;
                    answer = new byte[0];
                }
            }
            catch (Exception e)
            {
                if (!_listener.IsListening)
                {
                    return;
                }
                Console.WriteLine("account service: " + path + ": " + e);
                status = 500;
                answer = new byte[0];
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
            {
            }
        }

        static object Error(int code)
        {
            return new { error = true, code };
        }

        /// A player's picture put to /avatar/UID, kept and served at that address from then on.
        byte[] KeepPicture(string path, Stream input, HttpListenerResponse response)
        {
            var picture = new MemoryStream();
            input.CopyTo(picture);
            int uid;
            lock (_state.Lock)
            {
                if (!int.TryParse(path.Substring("/avatar/".Length), out uid) || !_state.Players.ContainsKey(uid) || picture.Length == 0)
                {
                    response.StatusCode = 400;
                }
                else
                {
                    _pictures[path] = picture.ToArray();
                }
            }
            return new byte[0];
        }

        /// A new password for the account of the x-user_id header, whose last login gave the x-token.
        object ChangePassword(JObject input)
        {
            int uid;
            int.TryParse((string)input["x-user_id"], out uid);
            Account account = _state.Accounts.Find(a => a.uid == uid);
            if (account == null || account.token == null || account.token != (string)input["x-token"])
            {
                return Error(4005);
            }
            string password = (string)input["newPassword"];
            if (string.IsNullOrEmpty(password))
            {
                return Error(4001);
            }
            account.password = password;
            return new { error = false, code = 0 };
        }

        object CheckVersion(JObject input)
        {
            int version = (int)input["versionCode"];
            bool closed = _state.ClosedNotice != null;
            return new
            {
                error = !closed && version < _state.LatestVersion,
                change = version < _state.MinVersion,
                url = _state.HttpBase + "/download",
                status = closed ? 1 : 0,
                comment = _state.ClosedNotice ?? "",
                isOpen = true,
                payFlag = false,
                miniVip = _state.CasinoVip,
                miniMoney = 0,
                appMask = _state.AppMask,
                miniMask = 15,
                loginAuth = _state.LoginAuth
            };
        }

        object FastCreate(JObject input)
        {
            string simId = (string)input["sim_id"];
            if (string.IsNullOrEmpty(simId))
            {
                return Error(4006);
            }
            if (_state.Accounts.Count(a => a.simId == simId) >= MaxAccountsPerDevice)
            {
                return Error(4007);
            }
            return QuickStart(NewAccount(null, simId, ""));
        }

        /// An account with a password of the service's making, printed for its player.
        Account NewAccount(string username, string simId, string phone)
        {
            Account account = _state.CreateAccount(username, _state.NewPassword(), simId);
            account.phone = phone;
            Console.WriteLine("account service: guest {0} {1}, password {2}", account.uid, account.username, account.password);
            return account;
        }

        object QuickStart(Account account)
        {
            account.token = _state.NewToken();
            return new
            {
                error = false,
                code = 0,
                nickname = account.username,
                password = account.password,
                token = account.token,
                uid = account.uid,
                host = "127.0.0.1",
                port = _gamePort,
                isOpen = true
            };
        }

        /// The account of that phone, made on its first time; the phone's SMS code is asked for.
        object PhoneFastCreate(JObject input)
        {
            string phone = (string)input["phone"] ?? "";
            int error = _state.CheckSmsCode(phone, (string)input["code"]);
            if (error != 0)
            {
                return Error(error);
            }
            return QuickStart(_state.Accounts.Find(a => a.phone == phone) ?? NewAccount(phone, (string)input["sim_id"], phone));
        }

        object SendSmsCode(JObject input)
        {
            string phone = (string)input["phone"] ?? "";
            if (phone.Length == 0)
            {
                return Error(4014);
            }
            if ((string)input["sign"] != Md5(phone + (string)input["code"] + (string)input["timeTmp"]))
            {
                return Error(4018);
            }
            KeyValuePair<string, DateTime> sent;
            if (_state.SmsCodes.TryGetValue(phone, out sent))
            {
                int left = _state.SmsInterval - (int)(DateTime.UtcNow - sent.Value).TotalMilliseconds;
                if (left > 0)
                {
                    return new { error = false, code = 4021, timer = left };
                }
            }
            string code = _state.NewPassword();
            _state.SmsCodes[phone] = new KeyValuePair<string, DateTime>(code, DateTime.UtcNow);
            Console.WriteLine("account service: SMS to {0}: code {1}", phone, code);
            return new { error = false, code = 0, timer = _state.SmsInterval };
        }

        static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        object Register(JObject input, bool byPhone)
        {
            string username = (string)input["username"], password = (string)input["password"], phone = (string)input["phone"] ?? "";
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return Error(4001);
            }
            if (_state.FindAccount(username) != null)
            {
                return Error(4012);
            }
            int error = byPhone ? _state.CheckSmsCode(phone, (string)input["code"]) : 0;
            if (error != 0)
            {
                return Error(error);
            }
            Account account = _state.CreateAccount(username, password, (string)input["sim_id"]);
            account.phone = phone;
            return LoginReply(account);
        }

        object Login(JObject input)
        {
            string username = (string)input["username"], password = (string)input["password"];
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return Error(4001);
            }
            Account account = _state.FindAccount(username);
            if (account == null || account.password != password)
            {
                return Error(4015);
            }
            if (account.banned)
            {
                return Error(10001);
            }
            return LoginReply(account);
        }

        object LoginReply(Account account)
        {
            account.token = _state.NewToken();
            return new
            {
                error = false,
                token = account.token,
                uid = account.uid,
                isOpen = true,
                host = "127.0.0.1",
                port = _gamePort,
                hasOrder = 0,
                webPayUrl = _state.HttpBase + "/pay",
                phone = account.phone
            };
        }

        /// A WeChat code, or the tokens of the last WeChat login, turned into the account of
        /// that openid (made on its first time) and new tokens. The client keeps the account
        /// when its password says it is one, so these passwords start with "password".
        object WeChatLogin(JObject input)
        {
            string code = (string)input["code"];
            bool byToken = code == "0";
            string openid = byToken ? (string)input["openid"] : SignInStandIn.OpenIdOf(code);
            Account account = _state.Accounts.Find(a => a.openid != null && a.openid == openid);
            if (openid == null || byToken && (account == null || account.access_token != (string)input["access_token"] || account.refresh_token != (string)input["refresh_token"]))
            {
                return Error(4005);
            }
            if (account == null)
            {
                account = _state.CreateAccount("微信" + openid.Substring(2, 6), "password" + _state.NewPassword(), null);
                account.openid = openid;
            }
            account.access_token = _state.NewToken();
            account.refresh_token = _state.NewToken();
            JObject reply = JObject.FromObject(LoginReply(account));
            reply["access_token"] = account.access_token;
            reply["refresh_token"] = account.refresh_token;
            reply["openid"] = openid;
            reply["nickname"] = account.username;
            reply["password"] = account.password;
            return reply;
        }

        /// The channel SDK's token for its user, checked; the user's account is made on its first time.
        object ChannelLogin(JObject input)
        {
            int userId = (int?)input["uid"] ?? 0;
            if (!SignInStandIn.IsChannelToken(userId, (string)input["vkey"]))
            {
                return Error(4005);
            }
            return LoginReply(_state.FindAccount("hg" + userId) ?? _state.CreateAccount("hg" + userId, _state.NewPassword(), null));
        }

        /// The chat of two friends that the game server kept, newest first.
        object ChatHistory(string socialId)
        {
            Social social = _state.Socials.Find(s => s.socialId == socialId);
            return social == null ? new List<JObject>() : Enumerable.Reverse(social.messages).ToList();
        }

        object ActivityConfig()
        {
            return HallRoutes.ActivityConfig(_state.HttpBase);
        }

        object FragmentConfig()
        {
            return new
            {
                type = 1,
                name = "捕鱼牌",
                generalUrl = _state.HttpBase + "/images/fragment",
                compose = Enumerable.Range(300, 3).Select(id => new
                {
                    id,
                    bigUrl = _state.HttpBase + "/images/fragment_big_" + id,
                    smallUrl = _state.HttpBase + "/images/fragment_small_" + id
                }).ToList()
            };
        }
    }
}
