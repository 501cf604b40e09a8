// Stand-in for the game's account web service (HTTP, JSON): version check, guest quick start,
// login, and the configuration and images the client downloads. A stand-in: accounts live in
// memory and rules it cannot know are kept simple.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
        HttpListener _listener;

        public AccountService(GameState state, int gamePort)
        {
            _state = state;
            _gamePort = gamePort;
            _posts["/version/check"] = CheckVersion;
            _posts["/account/fastcreate"] = FastCreate;
            _posts["/login"] = Login;
            _gets["/config/activity"] = ActivityConfig;
            _gets["/config/fragment"] = FragmentConfig;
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
            try
            {
                if (path.StartsWith("/avatar/") || path.StartsWith("/images/"))
                {
                    answer = BlankPng;
                    type = "image/png";
                }
                else if (context.Request.HttpMethod == "POST" && _posts.ContainsKey(path))
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    object result;
                    lock (_state.Lock)
                    {
                        result = _posts[path](JObject.Parse(body));
                    }
                    answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                }
                else if (context.Request.HttpMethod == "GET" && _gets.ContainsKey(path))
                {
                    lock (_state.Lock)
                    {
                        answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_gets[path]()));
                    }
                }
                else
                {
                    Console.WriteLine("account service: no route " + context.Request.HttpMethod + " " + path);
                    context.Response.StatusCode = 404;
                    answer = new byte[0];
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("account service: " + path + ": " + e);
                context.Response.StatusCode = 500;
                answer = new byte[0];
            }
            try
            {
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
                miniVip = 0,
                miniMoney = 0,
                appMask = 0,
                miniMask = 15,
                loginAuth = false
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
            Account account = _state.CreateAccount(null, _state.NewPassword(), simId);
            account.token = _state.NewToken();
            Console.WriteLine("account service: guest {0} {1}, password {2}", account.uid, account.username, account.password);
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

        object ActivityConfig()
        {
            return Enumerable.Range(1, 2).Select(id => new
            {
                id,
                activated = 1,
                bigUrl = _state.HttpBase + "/images/activity_big_" + id,
                smallUrl = _state.HttpBase + "/images/activity_small_" + id,
                endTime = "2099-12-31",
                jumpUrl = ""
            }).ToList();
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
