// Replacement for the pomelo .NET client, which the game's ServerProxy wraps. It speaks a small
// format of its own with the server stand-in (stubs/Server): one JSON message per line,
// {"id":n,"route":"...","body":{...}}. A request carries an id and its answer comes back with
// the same id; a notify has none; a push from the server has a route and no id; a message
// {"kick":"..."} tells the client it is put off the server. Callbacks run on the network thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SimpleJson;

namespace Pomelo.DotNetClient
{
    /// The state changes the client raises: DISCONNECTED when the connection is lost, KICK when
    /// another login put this one off, KICK_BY_SERVER when the server put the player off. The game
    /// also listens for CLOSED, TIMEOUT and ERROR, which this client does not raise.
    public enum NetWorkState
    {
        CLOSED,
        DISCONNECTED,
        TIMEOUT,
        ERROR,
        KICK,
        KICK_BY_SERVER
    }

    public class PomeloClient : IDisposable
    {
        class Message
        {
            public int id;
            public string route;
            public JsonObject body;
        }

        readonly object _lock = new object();
        readonly Dictionary<int, Action<JsonObject>> _callbacks = new Dictionary<int, Action<JsonObject>>();
        readonly Dictionary<string, List<Action<JsonObject>>> _events = new Dictionary<string, List<Action<JsonObject>>>();
        TcpClient _tcp;
        StreamWriter _writer;
        int _nextId;
        bool _closed;

        public event Action<NetWorkState> NetWorkStateChangedEvent;

        /// Connects in the background and calls back whether it worked.
        public void Connect(string host, int port, Action<bool> callback)
        {
            TcpClient tcp = new TcpClient();
            _tcp = tcp;
            tcp.ConnectAsync(host, port).ContinueWith(task =>
            {
                if (task.IsFaulted || _closed)
                {
                    callback(false);
                    return;
                }
                NetworkStream stream = tcp.GetStream();
                _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                new Thread(() => Read(reader)) { IsBackground = true, Name = "pomelo" }.Start();
                callback(true);
            });
        }

        public void request(string route, JsonObject msg, Action<JsonObject> action)
        {
            int id;
            lock (_lock)
            {
                id = ++_nextId;
                _callbacks[id] = action;
            }
            Send(new Message { id = id, route = route, body = msg ?? new JsonObject() });
        }

        public void notify(string route, JsonObject msg)
        {
            Send(new Message { route = route, body = msg ?? new JsonObject() });
        }

        public void on(string eventName, Action<JsonObject> action)
        {
            lock (_lock)
            {
                if (!_events.ContainsKey(eventName))
                {
                    _events[eventName] = new List<Action<JsonObject>>();
                }
                _events[eventName].Add(action);
            }
        }

        public void RemoveOn(string eventName)
        {
            lock (_lock)
            {
                _events.Remove(eventName);
            }
        }

        public void disconnect()
        {
            _closed = true;
            if (_tcp != null)
            {
                _tcp.Close();
            }
        }

        public void Dispose()
        {
            disconnect();
        }

        void Send(Message message)
        {
            string line = JsonConvert.SerializeObject(message, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            try
            {
                lock (_lock)
                {
                    _writer.WriteLine(line);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("pomelo send " + message.route + ": " + e.Message);
                Lost(NetWorkState.DISCONNECTED);
            }
        }

        void Read(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Dispatch(line);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Lost(NetWorkState.DISCONNECTED);
        }

        void Dispatch(string line)
        {
            JsonObject raw = (JsonObject)global::SimpleJson.SimpleJson.DeserializeObject(line);
            if (raw.ContainsKey("kick"))
            {
                Lost(raw["kick"].ToString() == "server" ? NetWorkState.KICK_BY_SERVER : NetWorkState.KICK);
                return;
            }
            JsonObject body = raw.ContainsKey("body") ? raw["body"] as JsonObject ?? new JsonObject() : new JsonObject();
            int id = raw.ContainsKey("id") ? Convert.ToInt32(raw["id"]) : 0;
            if (id > 0)
            {
                Action<JsonObject> callback;
                lock (_lock)
                {
                    if (_callbacks.TryGetValue(id, out callback))
                    {
                        _callbacks.Remove(id);
                    }
                }
                if (callback != null)
                {
                    Run(callback, body);
                }
                return;
            }
            List<Action<JsonObject>> handlers;
            lock (_lock)
            {
                handlers = _events.ContainsKey(raw["route"].ToString()) ? new List<Action<JsonObject>>(_events[raw["route"].ToString()]) : null;
            }
            if (handlers != null)
            {
                foreach (Action<JsonObject> handler in handlers)
                {
                    Run(handler, body);
                }
            }
        }

        static void Run(Action<JsonObject> handler, JsonObject body)
        {
            try
            {
                handler(body);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        void Lost(NetWorkState state)
        {
            lock (_lock)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
            }
            if (_tcp != null)
            {
                _tcp.Close();
            }
            if (NetWorkStateChangedEvent != null)
            {
                NetWorkStateChangedEvent(state);
            }
        }
    }
}
