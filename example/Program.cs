// The start: starts the game servers' stand-in, loads LoadingScene and takes typed commands, one a line (see the README).
using System;
using GameServer;

public static class Program
{
	public static void Main(string[] args)
	{
		// a story link the app is opened by: the device hands over its mode (user or master) and id
		if (args.Length == 2) { Singleton.storyModeString = args[0]; Singleton.urlSchemeString = args[1]; }
		var server = Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		// GAME_DEBUG=1: the developers' build of the game (its debug flag set)
		if (Environment.GetEnvironmentVariable("GAME_DEBUG") == "1") Singleton.debugBool = true;
		var player = new Player(Console.Out);
		player.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!player.Run(line)) break;
		server.Stop();
	}
}
