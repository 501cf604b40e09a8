// Stand-in servers: starts the account web service and the game server over one shared state.
using System;
using System.Net;
using System.Net.Sockets;

namespace StandInServer
{
    public class StandIn : IDisposable
    {
        public readonly GameState State = new GameState();
        AccountService _account;
        GameServer _game;

        public GameServer Game
        {
            get { return _game; }
        }

        public int HttpPort { get; private set; }
        public int GamePort { get; private set; }

        /// Starts both servers; a port of 0 takes a free one.
        public void Start(int httpPort, int gamePort)
        {
            _game = new GameServer(State);
            GamePort = _game.Start(gamePort);
            HttpPort = httpPort == 0 ? FreePort() : httpPort;
            _account = new AccountService(State, GamePort);
            _account.Start(HttpPort);
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _account.Stop();
            _game.Stop();
        }
    }
}
