// The start: dotnet run --project host -- [--data DIR] [--screen WxH]
// Reads the commands from standard input, one a line; at the end of input it quits as the player would.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data_dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".clawz");
		int width = 480;
		int height = 800;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				data_dir = args[++i];
			}
			else if (args[i] == "--screen" && i + 1 < args.Length && parse_size(args[++i], out width, out height))
			{
			}
			else
			{
				Console.Error.WriteLine("usage: dotnet run --project host -- [--data DIR] [--screen WxH]");
				Console.Error.WriteLine("then commands on standard input, one a line: " + Game.COMMANDS);
				return 2;
			}
		}

		Game game = new Game(data_dir, width, height);
		string line;
		while (!game.has_quit && (line = Console.In.ReadLine()) != null)
		{
			string output = game.command(line);
			if (output.Length > 0)
			{
				Console.WriteLine(output);
			}
		}
		if (!game.has_quit)
		{
			Host.Quit();
		}
		return 0;
	}

	private static bool parse_size(string s, out int width, out int height)
	{
		width = height = 0;
		string[] parts = s.ToLowerInvariant().Split('x');
		return parts.Length == 2 && int.TryParse(parts[0], out width) && int.TryParse(parts[1], out height) && width > 0 && height > 0;
	}
}
