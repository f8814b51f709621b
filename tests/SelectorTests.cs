// The level selector (scene 1), played through the host as a player would,
// and the rules they rest on: SaveManager's unlocks and stars, the selector's clamps, the lock of sign 60.
using System.Linq;
using UnityEngine;
using Xunit;

public class SelectorTests
{
	/// <summary>
	/// Quick swipe, with the arguments read as start x, start y, end x, end y, seconds. The finger
	/// moves left, yet the tests use this drag to push CameraX up to its right clamp, so the name
	/// follows the camera's direction.
	/// </summary>
	const string QuickDragRight = "drag 700 400 100 400 0.3";
	const string QuickDragLeft = "drag 100 400 700 400 0.3";

	// "Level0Done=1 ... Level{count-1}Done=1": levels 1..count done.
	static string Done(int count)
	{
		// Example: Done(3) gives "Level0Done=1 Level1Done=1 Level2Done=1", so levels 1 to 3 are
		// done. Done(0) gives an empty string.
		return string.Join(" ", Enumerable.Range(0, count).Select(i => "Level" + i + "Done=1"));
	}

	// From the title screen, Play in the main menu leads to the selector.
	static Session FromMenu(string prefs)
	{
		// The caller's prefs follow "Language=EN " after its space, so they add to the language
		// setting.
		Session session = Game.Start(0, "Language=EN " + prefs);
		// Each step is one line of the script. The tap at 400 240 leaves the title screen,
		// MenuButton01 is Play, and the last wait gives the next scene time to load before the
		// caller checks it.
		session.Run("wait 2\ntap 400 240\nwait 3\ntap MenuButton01\nwait 4");
		return session;
	}

	/// <summary>
	/// Read live from the scene, so the value reflects the moment the last Run returned.
	/// </summary>
	static float CameraX
	{
		get
		{
			return Camera.main.transform.position.x;
		}
	}

	static float BulbaX
	{
		get
		{
			return Screenshot.Find("Bulba").transform.position.x;
		}
	}

	/// <summary>
	/// Waits before each check, so text that is already shown still costs half a second. Example:
	/// seconds 2 gives four polls, adding up to 2 seconds of game time to the session even when the
	/// text never shows.
	/// </summary>
	static bool ShowsWithin(Session session, string text, float seconds)
	{
		for (float waited = 0; waited < seconds; waited += 0.5f)
		{
			session.Run("wait 0.5");
			if (session.Shown().Contains(text))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Counts output lines, so the tests can assert that an event happened exactly once rather than
	/// merely that it happened.
	/// </summary>
	static int Count(Session session, string text)
	{
		return session.Output.Count(line => line.Contains(text));
	}

	[Fact]
	public void EnteringFromTheMenuShowsBulbaOrStartsTheFirstUnfinishedLevel()
	{
		// With levels 1-5 done, the menu leads to the selector itself: the enter sound plays and
		// no level scene loads.
		Session session = FromMenu(Done(5));
		Assert.True(session.Saw("sound: enter"));
		Assert.False(session.Saw("scene 2 loaded"));
		Assert.Contains("Bulba at (400", session.Shown());

		session = Game.Start(1, "Language=EN");
		session.Run("wait 1");
		Assert.Contains("Pancarte1 at (441.57, 198.43)", session.Shown());
		Assert.Contains("arrow(Clone) at (400, 271.66) texture LevelSelector/HD/arrow", session.Shown());

		// With levels 1 and 2 done, the menu skips the selector and starts level 3, which is scene
		// 4 (level n loads scene n+1, as at 109 and 267). IsFromMenu is then written back as 0.
		session = FromMenu(Done(2));
		Assert.True(session.Saw("analytics: StartLevel3"));
		Assert.True(session.Saw("scene 4 loaded"));
		session.Run("prefs");
		Assert.True(session.Saw("pref IsFromMenu int 0"));
	}

	[Fact]
	public void DraggingScrollsTheSignsAndBulbaWalksAfter()
	{
		Session session = Game.Start(1, "Language=EN " + Done(5));
		session.Run("wait 0.3");
		Assert.True(Screenshot.Find("Pontlevis").animation.IsPlaying("close"));
		// A slow 30-pixel drag over 2 seconds leaves the camera between -244 and -243. The camera
		// is still there a second later, so a slow drag gives no glide.
		session.Run("wait 2\ndrag 430 400 400 400 2");
		float slow = CameraX;
		Assert.InRange(slow, -244f, -243f);
		session.Run("wait 1");
		Assert.Equal(slow, CameraX);

		// Right after a quick swipe, Bulba trails the camera by more than 10 units. The camera
		// glides more than 10 further within a second, and after 5 seconds Bulba has caught up to
		// one decimal place.
		session.Run(QuickDragRight);
		float released = CameraX;
		Assert.True(BulbaX < released - 10);
		session.Run("wait 1");
		Assert.True(CameraX > released + 10);
		session.Run("wait 5");
		Assert.Equal(CameraX, BulbaX, 1);
	}

	[Fact]
	public void TappingASignStartsItsLevel()
	{
		Session session = FromMenu(Done(5));
		session.Run("tap sign 2");
		Assert.True(Screenshot.Find("Pancartes").animation.IsPlaying("pancarte2"));
		session.Run("wait 2\nprefs");
		Assert.True(session.Saw("sound: quit"));
		Assert.True(session.Saw("analytics: StartLevel2"));
		Assert.True(session.Saw("scene 3 loaded"));
		Assert.True(session.Saw("pref Level2Played int 1"));

		// The script goes from level 2 back to the selector (tap, Escape, ButtonQuit), then taps
		// sign 3, so the selector must still work after returning from a level.
		session.Run("wait 1\ntap 400 240\nwait 1\nkey Escape\nwait 1\ntap ButtonQuit\nwait 4\ntap sign 3\nwait 2\nprefs");
		Assert.True(session.Saw("analytics: StartLevel3"));
		Assert.True(session.Saw("scene 4 loaded"));
		Assert.True(session.Saw("pref Level3Played int 1"));

		// A finger that moves on the sign presses it once, as it comes down, not again each frame
		session = FromMenu(Done(5));
		// The sign's screen point is rounded to whole pixels for the drag command. The finger then
		// slides 10 pixels over 1.5 seconds while staying on the sign.
		Vector3 sign = Screenshot.ScreenPoint(Screenshot.Find("Pancarte2"));
		int x = Mathf.RoundToInt(sign.x), y = Mathf.RoundToInt(sign.y);
		session.Run("drag " + x + " " + y + " " + x + " " + (y + 10) + " 1.5");
		Assert.False(Screenshot.Find("Pancartes").animation.IsPlaying("pancarte2"));
		session.Run("wait 2");
		Assert.True(session.Saw("analytics: StartLevel2"));
	}

	[Fact]
	public void FinishedSignsShowTheirStarsAndTheCameraStartsAtTheLastLevel()
	{
		// LastLevel=2 places the camera at sign 2.
		Session session = Game.Start(1, "Language=EN LastLevel=2 Level0Done=3 Level1Done=2 Level2Done=1");
		session.Run("wait 1");
		string shown = session.Shown();
		Assert.Contains("Pancarte2 at (441.57", shown);
		// The star offset comes from the stored value s as (4 - s) * 0.25: 3 gives 0.25, 2 gives
		// 0.5, 1 gives 0.75. The signs are 339.85 apart: 105.74, 445.59, 785.44.
		Assert.Contains("stars(Clone) at (105.74, 252.43) texture LevelSelector/HD/stars offset (0, 0.25)", shown);
		Assert.Contains("stars(Clone) at (445.59, 252.43) texture LevelSelector/HD/stars offset (0, 0.5)", shown);
		Assert.Contains("stars(Clone) at (785.44, 252.43) texture LevelSelector/HD/stars offset (0, 0.75)", shown);
		// One stars object for each finished level, and none for unfinished ones.
		Assert.Equal(3, shown.Split('\n').Count(line => line.Contains("stars(Clone)")));
	}

	[Fact]
	public void NaviCancelOrEscapeReturnsToTheMenuAndTheShopButtonsWork()
	{
		Session session = Game.Start(1, "Language=EN " + Done(5));
		// Each shop button is tapped once, and neither tap leaves the selector. Only NaviCancel,
		// at 148, loads scene 0.
		session.Run("wait 1\ntap 10 470\ntap 600 40\ntap GetFull\ntap GetFree\nwait 1");
		Assert.True(session.Saw("URL opened: https://play.google.com/store/apps/details?id=com.pelmevel.BulbaTheCatfull"));
		Assert.Equal(1, Count(session, "Tapjoy: virtual goods offer asked"));
		Assert.False(session.Saw("scene 0 loaded"));
		session.Run("tap NaviCancel\nwait 1");
		Assert.True(session.Saw("scene 0 loaded"));

		session = Game.Start(1, "Language=EN " + Done(5));
		session.Run("wait 1\nkey Escape\nwait 1");
		Assert.True(session.Saw("scene 0 loaded"));

		// The flag is cleared in finally, so it is reset even when an assertion fails. When set,
		// GetFull still shows and GetFree is hidden.
		PluginManager.SetUnlockedForTest(true);
		try
		{
			session = Game.Start(1, "Language=EN");
			session.Run("wait 1");
			Assert.Contains("button GetFull", session.Shown());
			Assert.DoesNotContain("button GetFree", session.Shown());
		}
		finally
		{
			PluginManager.SetUnlockedForTest(false);
		}
	}

	[Fact]
	public void IdleShowsTheHandAndTheLockedEndTheBubble()
	{
		Session session = Game.Start(1, "Language=EN " + Done(5));
		session.Run("wait 2");
		Assert.DoesNotContain("hand(Clone)", session.Shown());
		// The hand is absent after 2 idle seconds but appears within the next 2.
		Assert.True(ShowsWithin(session, "hand(Clone)", 2));

		session.Run(QuickDragRight + "\nwait 0.5");
		Assert.DoesNotContain("Bubble at", session.Shown());
		// With only levels 1-5 done, more swipes take the camera to its right clamp, 241 at 229.
		// The bubble then appears within 6 seconds.
		session.Run(QuickDragRight + "\nwait 0.5\n" + QuickDragRight);
		Assert.True(ShowsWithin(session, "Bubble at", 6));
	}

	[Fact]
	public void TheTapjoyPaidAppActionIsRegisteredOnceAfterLevelsOneToThreeWerePlayed()
	{
		// Levels 1 and 2 played are not enough; with level 3 played as well, the action is
		// registered exactly once.
		Session session = Game.Start(1, "Language=EN Level1Played=1 Level2Played=1");
		session.Run("wait 2");
		Assert.False(session.Saw("paid app action"));

		session = Game.Start(1, "Language=EN Level1Played=1 Level2Played=1 Level3Played=1");
		session.Run("wait 3");
		Assert.Equal(1, Count(session, "Tapjoy: paid app action YOUR_TAPJOY_ACTION_ID registered"));
	}

	// Rules: levels 1-5 done open the second part, levels 1-59 the last level.
	[Theory]
	[InlineData(4, -1, false, false)]
	[InlineData(5, -1, true, false)]
	[InlineData(5, 2, false, false)]
	[InlineData(59, -1, true, true)]
	[InlineData(59, 30, true, false)]
	public void UnlocksFollowTheLevelsDone(int done, int undone, bool firstPart, bool lastLevel)
	{
		PlayerPrefs.UseFile(null);
		for (int i = 0; i < done; i++)
			PlayerPrefs.SetInt("Level" + i + "Done", i == undone ? 0 : 1 + i % 3);
		Assert.Equal(firstPart, SaveManager.Instance.IsFirstPartUnlocked);
		Assert.Equal(lastLevel, SaveManager.Instance.IsLastLevelUnlocked);
	}

	// Rules: fewer bounces, more stars, from 3 down to 1.
	[Theory]
	[InlineData(0, 3)]
	[InlineData(20, 3)]
	[InlineData(21, 2)]
	[InlineData(40, 2)]
	[InlineData(41, 1)]
	[InlineData(1000, 1)]
	public void StarsFollowTheBounces(int bounces, int stars)
	{
		// Level 7's boundaries: up to 20 bounces gives 3 stars, 21-40 gives 2, and any more gives
		// 1.
		Assert.Equal(stars, SaveManager.Instance.GetStar(7, bounces));
	}

	// Rules: the camera stays between the first sign and the drawbridge, or the last sign once levels 1-5 are done.
	[Theory]
	[InlineData(4, -198)]
	[InlineData(5, 241)]
	public void DraggingIsClamped(int done, float maximumX)
	{
		Session session = Game.Start(1, "Language=EN " + Done(done));
		session.Run("wait 1");
		// Three swipes each way are enough to reach either clamp. The left clamp is -251 whatever
		// the count.
		for (int i = 0; i < 3; i++)
			session.Run(QuickDragRight + "\nwait 1");
		Assert.Equal(maximumX, CameraX);
		for (int i = 0; i < 3; i++)
			session.Run(QuickDragLeft + "\nwait 1");
		Assert.Equal(-251, CameraX);
	}

	// Rules: the camera stops at the drawbridge, with no sign past it on screen, until levels 1-5 are done.
	[Theory]
	[InlineData(4, false)]
	[InlineData(5, true)]
	public void SignsPastTheDrawbridgeOpenOnceLevelsOneToFiveAreDone(int done, bool opens)
	{
		// LastLevel=6 asks for the camera at sign 6. When it opens, the camera rests 1 unit left
		// of that sign; otherwise it stops at the drawbridge clamp of -198, and the drawbridge
		// shows instead of sign 6.
		Session session = Game.Start(1, "Language=EN LastLevel=6 " + Done(done));
		session.Run("wait 1");
		Assert.Equal(opens ? Scenes.SignX(6) - 1 : -198, CameraX);
		Assert.Equal(!opens, session.Shown().Contains("Pontlevis at"));
		Assert.Equal(opens, session.Shown().Contains("Pancarte6 at"));
		session.Run("tap sign 6\nwait 2");
		Assert.Equal(!opens, session.Saw("no sign 6 on screen"));
		Assert.Equal(opens, session.Saw("analytics: StartLevel6"));
	}

	// Rules: sign 60 shows a locker and opens nothing until levels 1-59 are done; the unlock brings the camera to it.
	[Theory]
	[InlineData(58, "LastLevel=60", false)]
	[InlineData(59, "animateEnd=1", true)]
	public void SignSixtyIsLockedUntilLevelsOneToFiftyNineAreDone(int done, string start, bool opens)
	{
		// Both rows go through sign 60's position, one with LastLevel=60 and one with
		// animateEnd=1. When it opens, sign 60 starts scene 61.
		Session session = Game.Start(1, "Language=EN " + start + " " + Done(done));
		session.Run("wait 1");
		Assert.Equal(!opens, session.Shown().Contains("locker(Clone)"));
		session.Run("tap sign 60\nwait 2");
		Assert.Equal(opens, session.Saw("analytics: StartLevel60"));
		Assert.Equal(opens, session.Saw("scene 61 loaded"));
	}
}
