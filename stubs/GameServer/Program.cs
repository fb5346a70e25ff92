// Stand-in for the game's server: starts GameServer.Server on 127.0.0.1:GAME_SERVER_PORT (default 8086) and runs until killed.
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static void Main()
		{
			var port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var p) ? p : 8086;
			var dataDir = Server.FindDataDir();
			var server = new Server();
			server.Start(port, dataDir);
			Console.WriteLine("Game server stand-in listening on " + server.Url + "/ (data: " + dataDir + ")");
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			server.Stop();
		}
	}
}
