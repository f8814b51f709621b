// The ending and the rest (full-screen picture, staff roll, loading page, music,
// debug log, start-up settings, scenery), then the rules they rest on.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndingTests
{
	// The alpha `show` gives an object by its name, 0 when it is not shown.
	static float Alpha(Session session, string name)
	{
		// Takes the first line of the `show` text that contains two spaces, the name and " at ",
		// so a name that only ends another object's name does not match.
		string line = session.Shown().Split('\n').FirstOrDefault(l => l.Contains("  " + name + " at "));
		if (line == null)
			return 0;
		// The 6 skips the length of "alpha ". Using the last occurrence means the number is read
		// from the end of the line.
		return float.Parse(line.Substring(line.LastIndexOf("alpha ") + 6), CultureInfo.InvariantCulture);
	}

	[Fact]
	public void PictureFillsTheScreenThenTheStaffRoll()
	{
		Session session = Game.Start(62, "Language=EN");
		session.Run("wait 0.1");
		Assert.Contains("picture fullscreen inset (x:-400.00, y:-300.00, width:800.00, height:600.00)", session.Shown());
		// After 0.1 + 2.8 = 2.9 seconds the staff roll must not have loaded yet, but by 3.1
		// seconds it must have, so the picture is held for close to 3 seconds.
		session.Run("wait 2.8");
		Assert.False(session.Saw("scene 63 loaded"));
		session.Run("wait 0.2");
		Assert.True(session.Saw("scene 63 loaded"));
	}

	[Fact]
	public void StaffRollShowsNamesAndATapReturnsToTheMenu()
	{
		Session session = Game.Start(63, "Language=EN Music=1");
		Assert.True(session.Until(() => session.Shown().Contains("text \"Game published by\""), 13));
		Assert.Contains("text \"EVDENIX\"", session.Shown());
		Assert.True(session.Saw("sound: Music/staffroll (loop)"));
		// Run takes several commands separated by newlines. Here a tap lands while the roll is
		// playing.
		session.Run("tap 400 240\nwait 0.1");
		Assert.True(session.Saw("scene 0 loaded"));

		// Without a tap the roll runs to "THE END" and goes back to the menu only after about 4
		// more seconds. With Music=0 the staff-roll track is never started.
		session = Game.Start(63, "Language=EN Music=0");
		Assert.True(session.Until(() => session.Shown().Contains("text \"THE END\""), 140));
		Assert.False(session.Saw("scene 0 loaded"));
		session.Run("wait 4");
		Assert.True(session.Saw("scene 0 loaded"));
		Assert.False(session.Saw("Music/staffroll"));
	}

	[Fact]
	public void StaffRollFadesEachScreenOutOfWhiteAndBack()
	{
		Session session = Game.Start(63, "Language=EN");
		// The white screen must reach full alpha and then stay there for at least 3 seconds.
		Assert.True(session.Until(() => Alpha(session, "whitescreen(Clone)") == 1, 2));
		session.Run("wait 3");
		Assert.Equal(1, Alpha(session, "whitescreen(Clone)"));
		// Until stops on the first frame the fade is below 1. Half a second later the alpha is
		// near 0.5 and a second after that it is 0, so each fade lasts about a second. The next
		// check, near 0.5 again, shows it coming back, and it is nearly opaque again when the next
		// names appear.
		Assert.True(session.Until(() => Alpha(session, "whitescreen(Clone)") < 1, 4));
		session.Run("wait 0.5");
		Assert.InRange(Alpha(session, "whitescreen(Clone)"), 0.4f, 0.6f);
		session.Run("wait 1");
		Assert.Equal(0, Alpha(session, "whitescreen(Clone)"));
		session.Run("wait 1");
		Assert.InRange(Alpha(session, "whitescreen(Clone)"), 0.4f, 0.6f);
		Assert.True(session.Until(() => session.Shown().Contains("text \"Game published by\""), 4));
		Assert.True(Alpha(session, "whitescreen(Clone)") > 0.9f);
	}

	// From 500 pixels wide every part of the game takes the HD art.
	[Theory]
	[InlineData(800, 480, "Menu/HD/")]
	[InlineData(500, 300, "Menu/HD/")]
	[InlineData(480, 320, "Menu/LD/")]
	public void LoadingPageAndArtFollowTheScreenWidth(int width, int height, string folder)
	{
		bool hd = folder == "Menu/HD/";
		// Prefs are kept in memory only, and the Session below is given no prefs file, so it keeps
		// these. Levels 0 to 4 are the same keys SaveManager.IsFirstPartUnlocked checks.
		PlayerPrefs.UseFile(null);
		PlayerPrefs.SetString("Language", "EN");
		for (int level = 0; level < 5; level++)
			PlayerPrefs.SetInt("Level" + level + "Done", 1);
		Session session = new Session(null, width, height, 0);
		session.Run("wait 2\ntap 200 100\nwait 2.5\ntap MenuButton01");
		// The loading picture is centred with integer halves of the screen, for example (250, 150)
		// for 500 × 300, and its folder follows the width alone: 500 wide takes HD, 480 takes LD.
		Assert.True(session.Until(() => session.Shown().Contains("LoadingRenderer at (" + width / 2 + ", " + height / 2 + ") texture " + folder + "introduction"), 2));
		Assert.True(session.Until(() => session.Saw("scene 1 loaded") && !session.Shown().Contains("LoadingRenderer"), 4));
		string selector = session.Shown();
		Assert.Equal(hd, selector.Contains("texture LevelSelector/HD/stars"));
		Assert.Equal(hd, selector.Contains("texture Menu/HD/navi"));
		session.Run("wait 1\ntap sign 1");
		Assert.True(session.Until(() => session.Shown().Contains("LoadingRenderer at (" + width / 2 + ", " + height / 2 + ") texture " + folder + "loading"), 3));
		Assert.True(session.Until(() => session.Saw("scene 2 loaded") && !session.Shown().Contains("LoadingRenderer"), 4));
		Assert.Equal(hd, session.Shown().Contains("texture Game/numbers"));
		session.Run("wait 1\ntap 200 100\nwait 1.5\nkey Escape\nwait 1");
		// Escape opens the pause; the line holding pausemessage02 uses the numbers texture only on
		// HD.
		Assert.Equal(hd, session.Shown().Split('\n').First(line => line.Contains("pausemessage02")).Contains("texture Game/numbers"));
	}

	[Fact]
	public void LevelMusicFollowsTheMusicSettingAndFxOffSilencesTheWaves()
	{
		Session session = Game.Start(2, "Language=EN Music=1 FX=0");
		session.Run("wait 0.5");
		Assert.True(session.Saw("sound: Music/BO Bulba - "));
		Assert.True(session.Saw("sound stopped: waves"));
		// The Music pref is changed mid-level, and the track stops within 0.1 seconds, so the
		// level watches the pref while playing rather than only at start.
		PlayerPrefs.SetInt("Music", 0);
		session.Run("wait 0.1");
		Assert.True(session.Saw("sound stopped: Music/BO Bulba - "));

		session = Game.Start(2, "Language=EN Music=0 FX=1");
		session.Run("wait 0.5");
		Assert.False(session.Saw("Music/BO Bulba"));
		Assert.False(session.Saw("sound stopped: waves"));
		PlayerPrefs.SetInt("Music", 1);
		session.Run("wait 0.1");
		Assert.True(session.Saw("sound: Music/BO Bulba - "));
	}

	[Fact]
	public void LevelMusicIsOneOfFiveTracks()
	{
		HashSet<string> tracks = new HashSet<string>();
		for (int seed = 0; seed < 30; seed++)
		{
			Session session = Game.Start(2, "Language=EN Music=1");
			// The seed is set after Game.Start, replacing the seed 1 that Session's constructor
			// sets, so the track is drawn within the first 0.2 seconds. Over 30 seeds, each of the
			// five tracks must turn up and nothing else may.
			Random.InitState(seed);
			session.Run("wait 0.2");
			string line = session.Output.First(l => l.Contains("sound: Music/"));
			tracks.Add(line.Substring(line.IndexOf("Music/")));
		}
		string[] five = { "Bubarmitzva", "Bulbacchanales", "Bulballerine", "Bulbarmaid", "Bulbartabac" };
		Assert.Equal(five.Select(t => "Music/BO Bulba - " + t + " (loop)").OrderBy(t => t), tracks.OrderBy(t => t));
	}

	[Fact]
	public void DebugLogListsLinesDroppingTheOldest()
	{
		Session session = Game.Start(0, "Language=EN");
		session.Run("wait 0.5");
		for (int line = 1; line <= 25; line++)
			DebugLogManager.Instance.Log("line " + line);
		session.Run("wait 0.1");
		string[] labels = session.Shown().Split('\n').Where(l => l.Contains("]   label \"")).ToArray();
		Assert.Equal(20, labels.Length);
		Assert.EndsWith("\"line 25\"", labels[0]);
		Assert.EndsWith("\"line 6\"", labels[19]);

		// isDebugBuild is static and is shared with the other tests, so the finally block puts it
		// back even when an assertion fails.
		Debug.isDebugBuild = false;
		try
		{
			session = Game.Start(0, "Language=EN");
			DebugLogManager.Instance.Log("hidden");
			session.Run("wait 0.1");
			Assert.DoesNotContain("label \"", session.Shown());
		}
		finally
		{
			Debug.isDebugBuild = true;
		}
	}

	[Fact]
	public void StartUpAllowsOneTouchNoSleepNoRotation()
	{
		// Each setting starts at the opposite value, so the assertions show that start-up writes
		// them.
		Input.multiTouchEnabled = true;
		Screen.sleepTimeout = -1;
		TouchScreenKeyboard.autorotateToPortrait = true;
		TouchScreenKeyboard.autorotateToPortraitUpsideDown = true;
		TouchScreenKeyboard.autorotateToLandscapeLeft = true;
		TouchScreenKeyboard.autorotateToLandscapeRight = true;
		Game.Start(0, "Language=EN");
		Assert.False(Input.multiTouchEnabled);
		Assert.Equal(0, Screen.sleepTimeout);
		Assert.False(TouchScreenKeyboard.autorotateToPortrait);
		Assert.False(TouchScreenKeyboard.autorotateToPortraitUpsideDown);
		Assert.False(TouchScreenKeyboard.autorotateToLandscapeLeft);
		Assert.False(TouchScreenKeyboard.autorotateToLandscapeRight);
	}

	[Theory]
	[InlineData(4)]
	[InlineData(2)]
	public void PulpaSpriteSheetShowsItsFramesRowByRow(int rows)
	{
		Session session = Game.Start(2, "Language=EN");
		Screenshot.Find("Pulpa").GetComponent<TextureAnimationPulpa>().uvAnimationTileY = rows;
		Material sheet = Screenshot.Find("Pulpa").GetComponent<Renderer>().material;
		List<string> frames = new List<string>();
		for (int frame = 0; frame < 30; frame++)
		{
			// Wait rounds 0.034 × 30 = 1.02 to one frame, so each step is one frame. Repeated
			// offsets are collapsed, so each sheet frame counts once however long it stays.
			session.Run("wait 0.034");
			string offset = "(" + sheet.mainTextureOffset.x.ToString("0.##", CultureInfo.InvariantCulture) + ", "
				+ sheet.mainTextureOffset.y.ToString("0.##", CultureInfo.InvariantCulture) + ")";
			if (frames.Count == 0 || frames[frames.Count - 1] != offset)
				frames.Add(offset);
		}
		List<string> expected = new List<string>();
		for (int row = 1; row <= rows; row++)
		{
			foreach (string x in new[] { "0", "0.25", "0.5", "0.75" })
				expected.Add("(" + x + ", " + (1 - (float)row / rows).ToString(CultureInfo.InvariantCulture) + ")");
		}
		Assert.Equal(expected, frames);
	}

	// Played back and forth twice, Pulpa still plays the second time; its end fade goes down without a jump.
	[Fact]
	public void PulpaCountsEachLoopOnceAndFadesOutSmoothly()
	{
		Session session = Game.Start(2, "Language=EN");
		TextureAnimationPulpa pulpa = Screenshot.Find("Pulpa").GetComponent<TextureAnimationPulpa>();
		Material sheet = pulpa.GetComponent<Renderer>().material;
		pulpa.reverse = true;
		pulpa.loopCount = 2;
		session.Run("wait 3");
		Vector2 offset = sheet.mainTextureOffset;
		session.Run("wait 0.3");
		Assert.NotEqual(offset, sheet.mainTextureOffset);

		session = Game.Start(2, "Language=EN");
		pulpa = Screenshot.Find("Pulpa").GetComponent<TextureAnimationPulpa>();
		sheet = pulpa.GetComponent<Renderer>().material;
		pulpa.clampLastFrame = 0.2f;
		pulpa.fadeBeginning = 0.15f;
		pulpa.fadeEnding = 0.4f;
		float alpha = 0, rise = 0;
		for (int frame = 0; frame < 40; frame++)
		{
			session.Run("wait 0.034");
			// Keeps the largest one-frame increase of alpha over 40 frames; it must stay between
			// 0.1 and 0.3.
			rise = Mathf.Max(rise, sheet.GetColor("_Color").a - alpha);
			alpha = sheet.GetColor("_Color").a;
		}
		Assert.InRange(rise, 0.1f, 0.3f);
	}

	[Fact]
	public void BirdsFlyOffWhenBulbaComes()
	{
		Session session = Game.Start(2, "Language=EN");
		Animation birds = Screenshot.Find("Birds").GetComponent<Animation>();
		session.Run("wait 1\ntap 400 240\nwait 1");
		Assert.False(birds.IsPlaying("flyAway"));
		// Tapping alone must not scare the birds; only moving Bulba with the axis makes them fly
		// within 2 seconds.
		session.Run("axis -0.7 0.7");
		Assert.True(session.Until(() => birds.IsPlaying("flyAway"), 2));
	}

	[Fact]
	public void WindmillTurnsFasterWhileItBlows()
	{
		Session session = Game.Start(2, "Language=EN");
		AnimationState turn = Screenshot.Find("Windmill").GetComponent<Animation>()["turn"];
		session.Run("wait 1\ntap 400 240");
		// Resting starts at 30 so that the first speed seen without wind lowers it. Over 90
		// one-frame steps the turn speed must pass 25 while the wind particles show, and drop
		// below 1.5 when they don't.
		float blowing = 0, resting = 30;
		for (int frame = 0; frame < 90; frame++)
		{
			session.Run("wait 0.034");
			if (session.Shown().Contains("particles Wind emitting"))
				blowing = Mathf.Max(blowing, turn.speed);
			else
				resting = Mathf.Min(resting, turn.speed);
		}
		Assert.True(blowing > 25, "blowing " + blowing);
		Assert.True(resting < 1.5f, "resting " + resting);
	}
}
