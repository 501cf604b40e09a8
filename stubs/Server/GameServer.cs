// Stand-in for the game server: the socket that the client's pomelo replacement talks to, one
// JSON message per line ({"id":n,"route":"...","body":{...}}). A request gets its answer with
// the same id; the server's pushes carry a route and no id. The routes are in *Routes.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class Session
    {
        readonly TcpClient _tcp;
        readonly StreamWriter _writer;
        readonly object _writeLock = new object();
        readonly List<JObject> _pending = new List<JObject>();
        Thread _handling;

        /// The player of this connection, once entered (0 before).
        public int Uid;

        public Session(TcpClient tcp)
        {
            _tcp = tcp;
            _writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        void Send(JObject message)
        {
            lock (_writeLock)
            {
                try
                {
                    _writer.WriteLine(message.ToString(Formatting.None));
                }
                catch (Exception)
                {
                }
            }
        }

        /// A push to the client; pushes made while answering a request follow the answer.
        public void Push(string route, JObject body)
        {
            var message = new JObject { ["route"] = route, ["body"] = body };
            lock (_pending)
            {
                if (_handling == Thread.CurrentThread)
                {
                    _pending.Add(message);
                    return;
                }
            }
            Send(message);
        }

        /// A push on the world channel, told apart by its command.
        public void PushWorld(string command, JObject body)
        {
            body["command"] = command;
            Push("onWorldChat", body);
        }

        /// Puts the client off the server: "server", or another login of the same player.
        public void Kick(string reason)
        {
            Send(new JObject { ["kick"] = reason });
            Close();
        }

        public void Close()
        {
            _tcp.Close();
        }

        internal void Answer(int id, Func<JObject> handle)
        {
            lock (_pending)
            {
                _handling = Thread.CurrentThread;
            }
            JObject reply = handle();
            List<JObject> pushes;
            lock (_pending)
            {
                _handling = null;
                pushes = new List<JObject>(_pending);
                _pending.Clear();
            }
            if (id > 0)
            {
                Send(new JObject { ["id"] = id, ["body"] = reply });
            }
            foreach (JObject push in pushes)
            {
                Send(push);
            }
        }
    }

    public class GameServer
    {
        readonly GameState _state;
        readonly Dictionary<string, Func<Session, JObject, JObject>> _routes = new Dictionary<string, Func<Session, JObject, JObject>>();
        readonly Dictionary<int, Session> _sessions = new Dictionary<int, Session>();
        readonly Dictionary<string, Action<string>> _commands = new Dictionary<string, Action<string>>();
        TcpListener _listener;

        /// A player has entered the world (under the state's lock, while answering the entry).
        public event Action<Session> Entered;

        /// Called (under the state's lock) when an entered player's connection ends.
        public event Action<Session> Closed;

        /// How long (ms) each answer waits, as over a weak network.
        public int Lag;

        public GameServer(GameState state)
        {
            _state = state;
            Command("drop", _ =>
            {
                DropAll();
                Console.WriteLine("dropped every game connection");
            });
            Command("lag", ms =>
            {
                Lag = int.Parse(ms);
                Console.WriteLine("answers wait {0} ms", Lag);
            });
            PlayerRoutes.Register(this, state);
            ProfileRoutes.Register(this, state);
            ShopRoutes.Register(this, state);
            BagRoutes.Register(this, state);
            MailRoutes.Register(this, state);
            FriendRoutes.Register(this, state);
            CasinoRoutes.Register(this, state);
            BullFightRoutes.Register(this, state);
            LotteryRoutes.Register(this, state);
            SlotRoutes.Register(this, state);
            DiceRoutes.Register(this, state);
            HallRoutes.Register(this, state);
            TableRoutes.Register(this, state);
            PvpRoutes.Register(this, state);
        }

        /// A command typed on the server's input, for what other players or the operators do:
        /// its first word names it, the rest of the line is its argument.
        public void Command(string name, Action<string> run)
        {
            _commands[name] = run;
        }

        /// Runs a line of the server's input; false when no command has its first word.
        public bool RunCommand(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            Action<string> run;
            if (!_commands.TryGetValue(words[0], out run))
            {
                return false;
            }
            lock (_state.Lock)
            {
                run(words.Length > 1 ? words[1] : "");
            }
            return true;
        }

        /// A push on the world channel to every player in the world.
        public void PushWorldToAll(string command, JObject body)
        {
            PushRoom("onWorldChat", new List<int>(_sessions.Keys), command, body);
        }

        /// A push on a channel (a room's chat) to each of those players who is in the world, told apart by its command.
        public void PushRoom(string channel, IEnumerable<int> uids, string command, JObject body)
        {
            foreach (int uid in uids)
            {
                Session session = SessionOf(uid);
                if (session != null)
                {
                    JObject copy = (JObject)body.DeepClone();
                    copy["command"] = command;
                    session.Push(channel, copy);
                }
            }
        }

        public void Route(string route, Func<Session, JObject, JObject> handler)
        {
            _routes[route] = handler;
        }

        /// The session of an entered player, or null.
        public Session SessionOf(int uid)
        {
            Session session;
            return _sessions.TryGetValue(uid, out session) ? session : null;
        }

        /// Binds a session to its player; an older connection of that player is put off.
        public void Enter(Session session, int uid)
        {
            Session old = SessionOf(uid);
            session.Uid = uid;
            _sessions[uid] = session;
            if (old != null && old != session)
            {
                old.Kick("elsewhere");
            }
            if (Entered != null)
            {
                Entered(session);
            }
        }

        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "game" }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_state.Lock)
            {
                foreach (Session session in new List<Session>(_sessions.Values))
                {
                    session.Close();
                }
            }
        }

        /// Closes every connection, as when the server goes down.
        public void DropAll()
        {
            lock (_state.Lock)
            {
                foreach (Session session in new List<Session>(_sessions.Values))
                {
                    session.Close();
                    if (Closed != null)
                    {
                        Closed(session);
                    }
                }
                _sessions.Clear();
            }
        }

        void Listen()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(tcp)) { IsBackground = true, Name = "session" }.Start();
            }
        }

        void Serve(TcpClient tcp)
        {
            var session = new Session(tcp);
            var reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    JObject message = JObject.Parse(line);
                    int id = (int?)message["id"] ?? 0;
                    string route = (string)message["route"];
                    JObject body = message["body"] as JObject ?? new JObject();
                    Thread.Sleep(Lag);
                    session.Answer(id, () => Handle(session, route, body));
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            lock (_state.Lock)
            {
                if (session.Uid != 0 && SessionOf(session.Uid) == session)
                {
                    _sessions.Remove(session.Uid);
                    if (Closed != null)
                    {
                        Closed(session);
                    }
                }
            }
        }

        JObject Handle(Session session, string route, JObject body)
        {
            Func<Session, JObject, JObject> handler;
            if (!_routes.TryGetValue(route, out handler))
            {
                Console.WriteLine("game server: no route " + route);
                return Error(500);
            }
            if (session.Uid == 0 && route != "connector.entryHandler.enter")
            {
                return Error(4005);
            }
            try
            {
                lock (_state.Lock)
                {
                    return handler(session, body);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("game server: " + route + ": " + e);
                return Error(500);
            }
        }

        public static JObject Error(int code)
        {
            return new JObject { ["error"] = true, ["code"] = code };
        }

        public static JObject Ok()
        {
            return new JObject { ["error"] = false, ["code"] = 0 };
        }
    }
}
