// The main menu (scene 0) as a player uses it, then the rules they rest on.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the main menu, scene 0, with the session's text commands and checks the printed screen
/// lines and the saved prefs. MainMenu gets past the title screen and makes sure the main buttons
/// are up. Options and Help build on it by tapping MenuButton03 and MenuButton02. Button checks end
/// with a space so one name cannot match a longer name that starts with it. The test that changes
/// PluginManager's unlock flag sets it back in a finally block, because later tests share it.
/// </summary>
public class MenuTests
{
	static readonly string[] Flags = { "EN", "FR", "ES", "DE", "JP", "KR", "CN", "CT" };
	static readonly string[] MainButtons = { "MenuButton01", "MenuButton02", "MenuButton03", "MenuButton04", "EVDENIX", "GetFull", "GetFree" };

	static Session MainMenu(string prefs = "Language=EN")
	{
		Session session = Game.Start(0, prefs);
		// Two seconds covers the title, the tap at the screen centre opens the menu, and 2.5 s
		// lets the menu come in.
		session.Run("wait 2\ntap 400 240\nwait 2.5");
		Assert.Contains("button MenuButton04 ", session.Shown());
		return session;
	}

	static Session Options(string prefs = "Language=EN")
	{
		Session session = MainMenu(prefs);
		session.Run("tap MenuButton03\nwait 1.5");
		return session;
	}

	static Session Help()
	{
		Session session = MainMenu();
		session.Run("tap MenuButton02\nwait 1.5");
		return session;
	}

	[Fact]
	public void FirstLaunchFlagChoosesTheLanguage()
	{
		// With no Language pref, the first launch shows the language selector with all eight
		// flags. The test waits until the last flag, CT, exists.
		Session session = Game.Start(0);
		Assert.True(session.Until(() => Screenshot.Find("CT") != null, 2));
		string shown = session.Shown();
		foreach (string flag in Flags)
			Assert.Contains("button " + flag + " ", shown);
		Assert.Contains("selectlanguage(Clone)", shown);
		// Tapping a flag saves the language, shows the title with that language's textures and
		// removes the selector.
		session.Run("tap FR\nwait 3");
		Assert.Equal("FR", PlayerPrefs.GetString("Language"));
		shown = session.Shown();
		Assert.Contains("title(Clone)", shown);
		Assert.Contains("texture Translation/FRHD/buttons", shown);
		Assert.DoesNotContain("selectlanguage", shown);
		Assert.DoesNotContain("button EN ", shown);
	}

	[Fact]
	public void TitleScreenTapOpensTheMainMenuAndEscapeQuits()
	{
		Session session = Game.Start(0, "Language=EN");
		session.Run("wait 0.5");
		string title = session.Shown();
		Assert.Contains("background(Clone)", title);
		Assert.Contains("bulba(Clone)", title);
		Assert.Contains("title(Clone)", title);
		// The touch prompt appears only later, after 2 s in all.
		Assert.DoesNotContain("touchscreen", title);
		session.Run("wait 1.5");
		Assert.Contains("touchscreen(Clone)", session.Shown());
		session.Run("tap 400 240\nwait 1.7");
		string menu = session.Shown();
		foreach (string button in MainButtons)
			Assert.Contains("button " + button + " ", menu);
		Assert.DoesNotContain("title(Clone)", menu);

		session = Game.Start(0, "Language=EN");
		// Escape on the title screen quits without a tap.
		session.Run("wait 2\nkey Escape");
		Assert.True(session.HasQuit);
	}

	[Fact]
	public void GetFreeShowsOnlyWhileUnpaid()
	{
		// An unlocked game still shows GetFull but hides GetFree.
		PluginManager.SetUnlockedForTest(true);
		try
		{
			string menu = MainMenu().Shown();
			Assert.Contains("button GetFull ", menu);
			Assert.DoesNotContain("button GetFree", menu);
		}
		finally
		{
			PluginManager.SetUnlockedForTest(false);
		}
	}

	[Fact]
	public void OptionsToggleMusicAndReturn()
	{
		Session session = Options();
		string options = session.Shown();
		Assert.Contains("button MenuButton03 ", options);
		Assert.Contains("button Back ", options);
		Assert.DoesNotContain("button MenuButton04", options);
		int from = session.Output.Count;
		// The tap at 700 400 hits no button and must do nothing. MenuButton01 in the options then
		// stops the menu music and saves Music=0.
		session.Run("tap 700 400\nwait 0.3\ntap MenuButton01\nwait 0.3");
		Assert.Contains("sound stopped: Music/menu", session.Since(from));
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		from = session.Output.Count;
		session.Run("tap MenuButton01\nwait 0.3");
		Assert.Contains("sound: Music/menu", session.Since(from));
		Assert.Equal(1, PlayerPrefs.GetInt("Music"));
		session.Run("tap Back\nwait 1.5");
		Assert.Contains("button MenuButton04 ", session.Shown());
	}

	/// <summary>
	/// On and off differ only in the texture offset at the button's place. Each tap flips the state
	/// and saves it as 1 or 0.
	/// </summary>
	[Theory]
	[InlineData("MenuButton01", "Music", "at (400, 346.5) texture Translation/ENHD/mainmenu offset (0, 0.5)", "at (400, 346.5) texture Translation/ENHD/mainmenu offset (0, 0.38)")]
	[InlineData("MenuButton02", "FX", "at (400, 259.5) texture Translation/ENHD/mainmenu offset (0, 0.25)", "at (400, 259.5) texture Translation/ENHD/mainmenu offset (0, 0.13)")]
	public void OptionToggleIsSavedAndShown(string button, string key, string on, string off)
	{
		Session session = Options();
		Assert.Contains(on, session.Shown());
		session.Run("tap " + button + "\nwait 0.3");
		Assert.Equal(0, PlayerPrefs.GetInt(key));
		Assert.Contains(off, session.Shown());
		session.Run("tap " + button + "\nwait 0.3");
		Assert.Equal(1, PlayerPrefs.GetInt(key));
		Assert.Contains(on, session.Shown());
	}

	[Fact]
	public void SavedSoundSettingsRuleTheNextLaunch()
	{
		// Music=0 and FX=0 are read at launch: the menu music is stopped, and turning a help page
		// makes no page sound.
		Session session = Game.Start(0, "Language=EN Music=0 FX=0");
		session.Run("wait 2\ntap 400 240\nwait 2.5\ntap MenuButton02\nwait 1.5\ntap Next\nwait 0.5");
		Assert.Contains("sound stopped: Music/menu", session.Since(0));
		Assert.Contains("help_slides_01", session.Shown());
		Assert.DoesNotContain("sound: page", session.Since(0));
	}

	[Fact]
	public void LanguageMenuFlagThenNextKeepsIt()
	{
		Session session = Options();
		// MenuButton03 inside the options opens the language menu. Next appears only once a flag
		// has been tapped.
		session.Run("tap MenuButton03\nwait 1.5");
		string shown = session.Shown();
		foreach (string flag in Flags)
			Assert.Contains("button " + flag + " ", shown);
		Assert.Contains("button Back ", shown);
		Assert.DoesNotContain("button Next", shown);
		session.Run("tap 750 450\nwait 0.3\ntap DE\nwait 0.5");
		Assert.Equal("DE", PlayerPrefs.GetString("Language"));
		shown = session.Shown();
		Assert.Contains("button Next ", shown);
		Assert.Contains("texture Translation/DEHD/hudmsg", shown);
		// Tapping another flag before Next switches again, and Next keeps the last one chosen.
		session.Run("tap JP\nwait 0.5\ntap Next\nwait 2");
		shown = session.Shown();
		Assert.Equal("JP", PlayerPrefs.GetString("Language"));
		Assert.Contains("button MenuButton03 ", shown);
		Assert.Contains("texture Translation/JPHD/mainmenu", shown);
		Assert.DoesNotContain("button JP", shown);
	}

	[Theory]
	[InlineData("tap Back")]
	[InlineData("key Escape")]
	public void LanguageMenuBackOrEscapeRestoresTheFormerLanguage(string back)
	{
		Session session = Options("Language=ES");
		// After two changes, Back or Escape must bring back the language from before the menu
		// opened, ES, and not an intermediate choice.
		session.Run("tap MenuButton03\nwait 1.5\ntap KR\nwait 0.5\ntap CN\nwait 0.5");
		Assert.Equal("CN", PlayerPrefs.GetString("Language"));
		session.Run(back + "\nwait 2");
		Assert.Equal("ES", PlayerPrefs.GetString("Language"));
		string shown = session.Shown();
		Assert.Contains("button MenuButton03 ", shown);
		Assert.Contains("texture Translation/ESHD/mainmenu", shown);
		Assert.DoesNotContain("CNHD", shown);
	}

	[Fact]
	public void HelpTurnsPagesAndReturns()
	{
		Session session = Help();
		string shown = session.Shown();
		// Page 00 shows the first help slide and message, with Next and Menu but no Back.
		Assert.Contains("whitescreen(Clone) at (400, 240) texture Menu/HD/help_slides_00 offset (0, 0) alpha 1", shown);
		Assert.Contains("helpmessage(Clone) at (400, 442.5) texture Translation/ENHD/help offset (0, 1) alpha 1", shown);
		Assert.Contains("button Next ", shown);
		Assert.Contains("button Menu ", shown);
		Assert.DoesNotContain("button Back", shown);
		Assert.True(session.Saw("sound: page"));
		session.Run("tap 400 240\nwait 0.3\ntap Next\nwait 0.5");
		shown = session.Shown();
		Assert.Contains("help_slides_01", shown);
		Assert.Contains("texture Translation/ENHD/help offset (0, 0.88)", shown);
		Assert.Contains("button Back ", shown);
		session.Run("tap Back\nwait 0.5");
		shown = session.Shown();
		Assert.Contains("help_slides_00", shown);
		Assert.DoesNotContain("button Back", shown);
		session.Run("tap Menu\nwait 2");
		shown = session.Shown();
		Assert.Contains("button MenuButton04 ", shown);
		Assert.DoesNotContain("whitescreen", shown);
	}

	[Fact]
	public void HelpPagesStayWithinZeroToSeven()
	{
		Session session = Help();
		// Seven Next taps reach page 07, where Next goes away, and the tap at 470 90 must leave
		// page 07 shown. Seven Back taps and the tap at 330 90 must likewise stay on page 00.
		for (int page = 1; page <= 7; page++)
			session.Run("tap Next\nwait 0.5");
		session.Run("tap 470 90\nwait 0.5");
		string shown = session.Shown();
		Assert.Contains("help_slides_07", shown);
		Assert.DoesNotContain("button Next", shown);
		for (int page = 6; page >= 0; page--)
			session.Run("tap Back\nwait 0.5");
		session.Run("tap 330 90\nwait 0.5");
		shown = session.Shown();
		Assert.Contains("help_slides_00", shown);
		Assert.DoesNotContain("button Back", shown);
		Assert.Contains("button Next ", shown);
		session.Run("key Escape\nwait 2");
		Assert.Contains("button MenuButton04 ", session.Shown());
	}

	[Fact]
	public void CreditsShowAndBackReturns()
	{
		Session session = MainMenu();
		// MenuButton04 opens the credits, and the tap at 700 400 hits no button.
		session.Run("tap MenuButton04\nwait 1.5\ntap 700 400\nwait 0.5");
		string shown = session.Shown();
		Assert.Contains("whitescreen(Clone) at (400, 240) texture Menu/HD/credits offset (0, 0) alpha 1", shown);
		Assert.Contains("button Back ", shown);
		Assert.DoesNotContain("button MenuButton01", shown);
		session.Run("tap Back\nwait 2");
		shown = session.Shown();
		Assert.Contains("button MenuButton04 ", shown);
		Assert.DoesNotContain("credits", shown);
	}

	[Fact]
	public void LinksOpenTheirPages()
	{
		Session session = MainMenu();
		int from = session.Output.Count;
		// A tap on empty space prints nothing at all.
		session.Run("tap 300 45\nwait 0.2");
		Assert.Equal("", session.Since(from));
		// Each link button prints its own line, and the main menu stays up afterward.
		session.Run("tap EVDENIX\nwait 0.2\ntap GetFull\nwait 0.2\ntap GetFree\nwait 0.2");
		string said = session.Since(from);
		Assert.Contains("URL opened: http://studio.example/mobile", said);
		Assert.Contains("URL opened: https://play.google.com/store/apps/details?id=com.pelmevel.BulbaTheCatfull", said);
		Assert.Contains("Tapjoy: virtual goods offer asked", said);
		Assert.Contains("button MenuButton04 ", session.Shown());
	}

	[Fact]
	public void PlayShowsTheIntroductionThenTheSelector()
	{
		// With levels 0..4 done, Play shows the introduction, then loads the selector, scene 1,
		// and saves IsFromMenu=1.
		Session session = MainMenu("Language=EN Level0Done=1 Level1Done=1 Level2Done=1 Level3Done=1 Level4Done=1");
		session.Run("tap MenuButton01");
		Assert.True(session.Until(() => session.Shown().Contains("LoadingRenderer at (400, 240) texture Menu/HD/introduction"), 2));
		Assert.True(session.Until(() => session.Saw("scene 1 loaded"), 2));
		Assert.Equal(1, PlayerPrefs.GetInt("IsFromMenu"));
	}

	[Fact]
	public void EscapeOnTheMainMenuQuits()
	{
		Session session = MainMenu();
		// A stray tap on empty space must not quit. Escape then does, and prints "quit".
		session.Run("tap 700 400\nwait 0.5");
		Assert.False(session.HasQuit);
		session.Run("key Escape\nwait 1");
		Assert.True(session.HasQuit);
		Assert.True(session.Saw("quit"));
	}
}
