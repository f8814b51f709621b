// The host's part of Unity's player: runs the frames, feeds the player's touches, keys and tilt,
// and tells what the screen shows and what was heard. The console program and the tests both drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Session
{
	public const int FramesPerSecond = 30;
	public readonly List<string> Output = new List<string>();
	public Action<string> Echo;

	// Starts the game at `scene` (the player's start is scene 0); with no prefs file the prefs set before are kept.
	public Session(string prefsFile, int width, int height, int scene)
	{
		if (prefsFile != null)
			PlayerPrefs.UseFile(prefsFile);
		Screen.width = width;
		Screen.height = height;
		Time.deltaTime = 1f / FramesPerSecond;
		UnityEngine.Random.InitState(1);
		Engine.BuildScene = Scenes.Build;
		Engine.Report = Print;
		Engine.Boot(scene);
	}

	public bool HasQuit
	{
		get { return Engine.QuitRequested; }
	}

	void Print(string line)
	{
		string stamped = "[" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + line;
		Output.Add(stamped);
		if (Echo != null)
			Echo(stamped);
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	// Runs one command line; false when it is not understood.
	public bool Execute(string line)
	{
		int comment = line.IndexOf('#');
		if (comment >= 0)
			line = line.Substring(0, comment);
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		switch (words[0])
		{
			case "wait":
				Wait(Number(words[1]));
				return true;
			case "tap":
				Vector2 point;
				if (!Locate(words, out point))
				{
					Print("no " + string.Join(" ", words, 1, words.Length - 1) + " on screen");
					return true;
				}
				Touch(TouchPhase.Began, point);
				Touch(TouchPhase.Ended, point);
				return true;
			case "drag":
				Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])), Number(words[5]));
				return true;
			case "key":
				Input.keysHeld.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Frame();
				Input.keysHeld.Clear();
				return true;
			case "axis":
				Input.horizontal = Number(words[1]);
				Input.vertical = Number(words[2]);
				return true;
			case "tilt":
				Input.acceleration = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
				return true;
			case "pause":
			case "resume":
				Engine.SendToAll("OnApplicationPause", words[0] == "pause");
				return true;
			case "show":
				foreach (string shown in Screenshot.Describe())
					Print(shown);
				return true;
			case "prefs":
				foreach (string pref in PlayerPrefs.Lines())
					Print("pref " + pref.Replace('\t', ' '));
				return true;
		}
		return false;
	}

	public void Wait(float seconds)
	{
		int frames = Mathf.RoundToInt(seconds * FramesPerSecond);
		for (int i = 0; i < frames && !HasQuit; i++)
			Frame();
	}

	void Frame()
	{
		Engine.Step();
	}

	void Touch(TouchPhase phase, Vector2 point)
	{
		Touch touch = new Touch();
		touch.phase = phase;
		touch.position = point;
		Input.touches = new Touch[] { touch };
		Frame();
		Input.touches = new Touch[0];
	}

	void Drag(Vector2 from, Vector2 to, float seconds)
	{
		int frames = Mathf.Max(2, Mathf.RoundToInt(seconds * FramesPerSecond));
		Touch(TouchPhase.Began, from);
		for (int i = 1; i < frames; i++)
			Touch(TouchPhase.Moved, Vector3.Lerp(from, to, (float)i / frames));
		Touch(TouchPhase.Ended, to);
	}

	// A screen point: "X Y", or where a button's tag, "sign N" or an object's name shows on screen.
	bool Locate(string[] words, out Vector2 point)
	{
		point = Vector2.zero;
		float x, y;
		if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
		{
			point = new Vector2(x, y);
			return true;
		}
		GameObject target = Screenshot.Find(string.Join(" ", words, 1, words.Length - 1));
		if (target == null)
			return false;
		Vector3 screenPoint = Screenshot.ScreenPoint(target);
		point = screenPoint;
		return Screenshot.OnScreen(screenPoint);
	}
}
