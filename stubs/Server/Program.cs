// The stand-in servers of the game, in one console program: the account web service (HTTP)
// and the game server (the socket the client's ServerProxy talks to), both on 127.0.0.1.
// They are stand-ins: they keep everything in memory and keep rules they cannot know simple.
using System;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        /// Options: --http PORT (5080), --game PORT (5090), --version N (the newest client
        /// version, 1), --min-version N (the oldest one still allowed, 1), --closed TEXT (the
        /// service is closed for maintenance, with this notice), --login-auth 1 (signing up asks
        /// for a phone and its SMS code), --sms-interval MS (how long a phone waits before it may
        /// ask for another SMS code, 60000), --lottery-round MS (a lottery round, 30000), --casino-vip N
        /// (the VIP level the lottery asks for, 0), --dice-bet MS and --dice-balance MS (how long
        /// the dice room's players bet, 15000, and how long its balance and rest take, 20000), --luck N
        /// (a hit fish is caught with the chance N / its multiple, 1), --app-mask N (the version
        /// check's appMask: 1 closes the PVP competition, 0). Each line on standard input is a command
        /// of the game server (GameServer.Command): "drop" closes every game connection, as when
        /// the network goes down.
        public static void Main(string[] args)
        {
            int httpPort = 5080, gamePort = 5090;
            var server = new StandIn();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--http": httpPort = int.Parse(args[i + 1]); break;
                    case "--game": gamePort = int.Parse(args[i + 1]); break;
                    case "--version": server.State.LatestVersion = int.Parse(args[i + 1]); break;
                    case "--min-version": server.State.MinVersion = int.Parse(args[i + 1]); break;
                    case "--closed": server.State.ClosedNotice = args[i + 1]; break;
                    case "--login-auth": server.State.LoginAuth = args[i + 1] == "1"; break;
                    case "--sms-interval": server.State.SmsInterval = int.Parse(args[i + 1]); break;
                    case "--lottery-round": server.State.LotteryRound = int.Parse(args[i + 1]); break;
                    case "--casino-vip": server.State.CasinoVip = int.Parse(args[i + 1]); break;
                    case "--dice-bet": server.State.DiceBetTime = int.Parse(args[i + 1]); break;
                    case "--dice-balance": server.State.DiceBalanceTime = int.Parse(args[i + 1]); break;
                    case "--luck": server.State.Fishing.Luck = double.Parse(args[i + 1]); break;
                    case "--app-mask": server.State.AppMask = int.Parse(args[i + 1]); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            server.Start(httpPort, gamePort);
            Console.WriteLine("account service on http://127.0.0.1:{0}, game server on 127.0.0.1:{1}", server.HttpPort, server.GamePort);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !server.Game.RunCommand(line))
                {
                    Console.WriteLine("no command " + line.Trim());
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
