// Drives the game through the host's session as a player does: commands in, printed lines out.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	// Starts at `scene` with the saved prefs given as "Key=value" words (a number is saved as an int).
	public static Session Start(int scene, string prefs = "")
	{
		PlayerPrefs.UseFile(null);
		foreach (string pair in prefs.Split(' ').Where(p => p != ""))
		{
			string[] parts = pair.Split('=');
			int number;
			// "Music=1" is saved as an int and "Language=EN" as a string; a word without "="
			// throws at parts[1].
			if (int.TryParse(parts[1], out number))
				PlayerPrefs.SetInt(parts[0], number);
			else
				PlayerPrefs.SetString(parts[0], parts[1]);
		}
		return new Session(null, 800, 480, scene);
	}

	public static void Run(this Session session, string script)
	{
		foreach (string line in script.Split('\n'))
			Assert.True(session.Execute(line), line);
	}

	// The lines printed since `from`.
	public static string Since(this Session session, int from)
	{
		return string.Join("\n", session.Output.Skip(from));
	}

	public static string Shown(this Session session)
	{
		// Only what "show" prints is returned, not earlier output.
		int from = session.Output.Count;
		session.Execute("show");
		return session.Since(from);
	}

	public static bool Saw(this Session session, string text)
	{
		return session.Output.Any(line => line.Contains(text));
	}

	// Runs frame by frame until `done` holds, for `seconds` at most; false if it never did.
	public static bool Until(this Session session, Func<bool> done, float seconds)
	{
		for (int frame = 0; frame < seconds * Session.FramesPerSecond; frame++)
		{
			if (done())
				return true;
			session.Wait(1f / Session.FramesPerSecond);
		}
		// Checked once more after the last wait, so a condition met on the final frame still
		// counts.
		return done();
	}
}
