// The start: loads LoadingScene and takes typed commands, one a line (see the README).
using System;

public static class Program
{
	public static void Main()
	{
		var player = new Player(Console.Out);
		player.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!player.Run(line)) break;
	}
}
