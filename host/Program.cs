// The start: `dotnet run --project host -- [--prefs FILE] [--screen WxH] [FILE]`.
// Reads commands from FILE, or typed on standard input, and prints what the game does, stamped with game time.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = "PlayerPrefs.txt";
		int width = 800, height = 480;
		string file = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length)
			{
				prefs = args[++i];
			}
			else if (args[i] == "--screen" && i + 1 < args.Length)
			{
				string[] size = args[++i].Split('x');
				width = int.Parse(size[0]);
				height = int.Parse(size[1]);
			}
			else
			{
				file = args[i];
			}
		}
		TextReader input = file == null ? Console.In : new StreamReader(file);
		Session session = new Session(prefs, width, height, 0);
		session.Echo = Console.WriteLine;
		foreach (string line in session.Output)
			Console.WriteLine(line);
		string command;
		while (!session.HasQuit && (command = input.ReadLine()) != null)
		{
			if (!session.Execute(command))
				Console.WriteLine("unknown command: " + command.Trim() + " (wait, tap, drag, key, axis, tilt, pause, resume, show, prefs)");
		}
		return 0;
	}
}
