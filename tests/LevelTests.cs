// A level (scenes 2..61), played through the host as a player does, then the rules they rest on.
// The sample level: ground top y=0 over x,z in [-8,8], Bulba at (0,1,0), sushi at x=+3 and x=-3, enemy at x=+6,
// jump zone at z=+4, Jumper at z=-4, windmill near x=-6 blowing toward +x, moving platform from z=9, plank at z=-9.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays levels through Game.Start and the session's text commands, then checks what the host
/// prints (with Shown, Since and Saw) and the live objects behind it, such as PlayerStatus,
/// LevelStatus and objects found in the scene. Play is the usual entry point and leaves Bulba in
/// NORMAL from t=2. Where a player could not easily reach a state, the tests set fields directly
/// (jumpCount, isLooping, IsWaiting, timeToStart) or call PlayerStatus methods by reflection. Prefs
/// and singletons are shared by every session, so each test starts its own, and the assembly
/// attribute in Game runs tests one at a time.
/// </summary>
public class LevelTests
{
	/// <summary>
	/// At full speed, 8 units a second, 0.4 s to the right carries Bulba about 3.2 to the sushi at
	/// x=+3. The next 0.8 s to the left carries him about 6.4 back, to x≈-3.2, past the sushi at
	/// x=-3.
	/// </summary>
	const string TakeBothSushi = "axis 1 0\nwait 0.4\naxis 0 0\nwait 0.5\naxis -1 0\nwait 0.8\naxis 0 0";
	/// <summary>
	/// 0.233 s to the right puts Bulba at x≈1.9, beside the jump zone at x=0. Then 0.9 s forward
	/// reaches z≈7.2, 0.233 s to the left returns to x≈0, and 0.2 s more ends at z≈8.8 on the
	/// platform at z=9. ToPlank mirrors this toward z=-9 and passes the Jumper at z=-4.
	/// </summary>
	const string ToPlatform = "axis 1 0\nwait 0.233\naxis 0 1\nwait 0.9\naxis -1 0\nwait 0.233\naxis 0 1\nwait 0.2\naxis 0 0";
	const string ToPlank = "axis 1 0\nwait 0.233\naxis 0 -1\nwait 0.9\naxis -1 0\nwait 0.233\naxis 0 -1\nwait 0.2\naxis 0 0";
	/// <summary>
	/// The diagonal is clamped to 8 units a second in all, about 5.66 on each axis, so 1.8 s moves
	/// Bulba about 10.2 along +x and -z, past the ground's edge at 8.
	/// </summary>
	const string OffTheEdge = "axis 1 -1\nwait 1.8\naxis 0 0";

	// Starts the level at `scene` and taps the ready message: Bulba plays from t=2.
	static Session Play(int scene, string prefs = "")
	{
		// FX=1 lets sound effects print as "sound:" lines, which the tests look for. The caller's
		// prefs follow, and a later pair sets the same key again.
		Session session = Game.Start(scene, "Language=EN FX=1 " + prefs);
		// The tap lands at the centre of the 800x480 screen. The first wait lets the start screen
		// come up, and the last one leaves Bulba playing from t=2.
		session.Run("wait 1\ntap 400 240\nwait 1");
		return session;
	}

	static PlayerState State
	{
		get { return PlayerStatus.Instance.State; }
	}

	static Vector3 Bulba
	{
		get { return PlayerStatus.Instance.transform.position; }
	}

	// Bulba's highest point over the next `seconds`.
	static float Highest(Session session, float seconds)
	{
		// The predicate never returns true, so Until runs for the whole time and only samples y
		// each frame, before each wait and once more at the end.
		float top = Bulba.y;
		session.Until(() => { top = Mathf.Max(top, Bulba.y); return false; }, seconds);
		return top;
	}

	// The shown line about `name` ("" when none).
	static string Line(string shown, string name)
	{
		// When no line matches, the result is "", so callers' Contains checks fail instead of
		// throwing. TipsShowWhilePlayingLevelsOneToFive relies on this to get false.
		return shown.Split('\n').FirstOrDefault(line => line.Contains(name)) ?? "";
	}

	static int Count(string text, string part)
	{
		return text.Split('\n').Count(line => line.Contains(part));
	}

	// Full stars shown in the result box.
	static int Stars(string shown)
	{
		// A star counts only when its offset is exactly (0, 0). Result stars with any other offset
		// are left out.
		return shown.Split('\n').Count(line => line.Contains("resultstar(Clone)") && line.Contains("offset (0, 0)"));
	}

	static void Near(float expected, float actual, float tolerance)
	{
		Assert.InRange(actual, expected - tolerance, expected + tolerance);
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Passes when the two points are within 0.2 units of each other.
		Assert.InRange((expected - actual).magnitude, 0, 0.2f);
	}

	/// <summary>
	/// Scene 2 shows the help sprite and no start message. Scene 3 shows its own start message with
	/// the numbers texture at the given offset, and no help.
	/// </summary>
	[Theory]
	[InlineData(2, "help(Clone)", "offset (0, 1)", "startmessage")]
	[InlineData(3, "startmessage03(Clone)", "texture Game/numbers offset (0.2, 0)", "help(Clone)")]
	public void StartShowsLevelNumberOrHelpAndReadyThenATapStarts(int scene, string message, string look, string absent)
	{
		Session session = Game.Start(scene, "Language=EN FX=1");
		session.Run("wait 0.5");
		string start = session.Shown();
		Assert.Contains("jumpeffect(Clone)", start);
		Assert.Contains("particles particlesStart(Clone) emitting", start);
		session.Run("tap 400 240\nwait 0.5");
		string waiting = session.Shown();
		Assert.Contains("ready(Clone)", waiting);
		Assert.Contains(look, Line(waiting, message));
		Assert.DoesNotContain(absent, waiting);
		// The first tap only brings up the ready message. Bulba waits until a second tap.
		Assert.Equal(PlayerState.WAITING_START, State);

		int from = session.Output.Count;
		session.Run("tap 400 240\nwait 1");
		Assert.Contains("sound: start", session.Since(from));
		Assert.Equal(PlayerState.NORMAL, State);
		Assert.DoesNotContain("ready(Clone)", session.Shown());
	}

	/// <summary>
	/// This uses Game.Start, not Play, so steering happens before the start tap and must not move
	/// Bulba off x=0.
	/// </summary>
	[Theory]
	[InlineData("axis 1 0", "axis 0 0")]
	[InlineData("tilt -0.33 -0.5 -0.9", "tilt 0 0 0")]
	public void BulbaBouncesByHimselfAndIsSteered(string steer, string stop)
	{
		Session session = Game.Start(2, "Language=EN");
		session.Run("wait 1\n" + steer + "\nwait 1");
		// While waiting to start, the steering has no effect.
		Assert.Equal(0, Bulba.x, 2);
		session.Run(stop + "\ntap 400 240\nwait 1.5");
		int bounces = LevelStatus.Instance.jumpCount;
		Assert.InRange(bounces, 1, 2);
		Assert.InRange(Highest(session, 1.2f), 2.5f, 3.5f);
		Assert.Equal(0, Bulba.x, 2);

		// 0.2 s of steering at 8 units a second moves Bulba about 1.6, so x falls within 1.4..1.8.
		// He keeps bouncing by himself and adds 2..4 bounces over the 2.2 s.
		session.Run(steer + "\nwait 0.2\n" + stop + "\nwait 2");
		Assert.InRange(Bulba.x, 1.4f, 1.8f);
		Assert.Equal(0, Bulba.z, 2);
		Assert.InRange(LevelStatus.Instance.jumpCount - bounces, 2, 4);
		// The state line printed by show carries the bounce count.
		Assert.Contains("bounces " + LevelStatus.Instance.jumpCount, session.Shown());
	}

	[Fact]
	public void EachSushiTakenDisappearsAndCountsTheLastFinishes()
	{
		Session session = Play(2);
		int from = session.Output.Count;
		// Right 0.4 s (x≈3.2) takes the sushi at +3. Left 0.3 s (x≈0.8) and right 0.3 s (x≈3.2)
		// cross that spot again, and the taken sushi must not count twice.
		session.Run("axis 1 0\nwait 0.4\naxis -1 0\nwait 0.3\naxis 1 0\nwait 0.3\naxis 0 0\nwait 0.3");
		string shown = session.Shown();
		Assert.Equal(1, Count(shown, "  Sushi at"));
		Assert.Contains("offset (0.1, 0)", Line(shown, "message_pause_num_a"));
		Assert.Contains("sushi 1/2", shown);
		Assert.Equal(1, Count(session.Since(from), "sound: sushi"));

		// From x≈3.2, 0.9 s to the left reaches x≈-4, past the last sushi at -3, which finishes
		// the level.
		session.Run("axis -1 0\nwait 0.9\naxis 0 0\nwait 0.2");
		Assert.Equal(0, Count(session.Shown(), "  Sushi at"));
		Assert.Equal(2, Count(session.Since(from), "sound: sushi"));
		Assert.Equal(PlayerState.LEVEL_FINISHED, State);
	}

	[Fact]
	public void WaterSplashesThenRestartsTheLevelATapSkips()
	{
		Session session = Play(2);
		// The first 0.4 s to the right takes the sushi at +3, which is why "sushi 1/2" still shows
		// while splashing.
		session.Run("axis 1 0\nwait 0.4\n" + OffTheEdge);
		Assert.True(session.Until(() => State == PlayerState.IN_WATER, 2));
		session.Run("wait 0.5");
		string splashing = session.Shown();
		Assert.Contains("plouf(Clone)", splashing);
		Assert.Contains("ploufplus(Clone)", splashing);
		Assert.Contains("splash(Clone)", splashing);
		Assert.Contains("sushi 1/2", splashing);
		Assert.True(session.Saw("sound: plouf"));
		Assert.Equal(PlayerState.IN_WATER, State);

		// A tap during the splash skips straight to the restart. Counters, position and both sushi
		// come back as they were at the start.
		session.Run("tap 400 240\nwait 0.1");
		string restarted = session.Shown();
		Assert.Equal(PlayerState.WAITING_START, State);
		Assert.Equal(new Vector3(0, 1, 0), Bulba);
		Assert.DoesNotContain("plouf", restarted);
		Assert.DoesNotContain("splash", restarted);
		Assert.Contains("sushi 0/2 bounces 0", restarted);
		Assert.Contains("ready(Clone)", restarted);
		session.Run("wait 1\ntap 400 240\nwait 1");
		Assert.Equal(2, Count(session.Shown(), "  Sushi at"));
	}

	[Fact]
	public void EnemyBangsThrowsBulbaWhoDiesOnLandingAndTheLevelRestarts()
	{
		Session session = Play(2);
		session.Run("axis 1 0");
		// Holding right runs Bulba into the enemy at x=+6.
		Assert.True(session.Until(() => State == PlayerState.ENNEMI_HIT, 2));
		session.Run("axis 0 0\nwait 0.1");
		float hitX = Bulba.x;
		string bang = session.Shown();
		Assert.Contains("bang(Clone)", bang);
		Assert.Contains("particles bangparticles(Clone) emitted 20", bang);
		Assert.True(session.Saw("sound: bang"));

		Assert.True(session.Until(() => State == PlayerState.DEAD, 3));
		// After the hit, Bulba is thrown more than 2 units back toward -x before he lands and
		// dies.
		Assert.True(Bulba.x < hitX - 2);
		Assert.Contains("bulbaeffect(Clone)", session.Shown());
		// The restart comes without any tap.
		Assert.True(session.Until(() => State == PlayerState.WAITING_START, 2));
		Assert.Equal(new Vector3(0, 1, 0), Bulba);
	}

	[Fact]
	public void JumpZoneGivesADirectedJumpAndTheJumperASuperJumpWithSpeedLinesAndBlueFilter()
	{
		Session session = Play(2);
		// 0.5 s forward puts Bulba at z≈4, in the jump zone. The jump carries him to a peak of
		// 5..9 and lands him beyond z=6.
		session.Run("axis 0 1\nwait 0.5\naxis 0 0");
		float top = Highest(session, 1.2f);
		Assert.True(session.Saw("sound: salto"));
		Assert.InRange(top, 5f, 9f);
		Assert.True(Bulba.z > 6);
		Assert.Equal(PlayerState.SPECIAL_JUMP_END, State);

		// A fresh Play reloads the scene for the second part. 0.5 s backward reaches the Jumper at
		// z=-4.
		session = Play(2);
		session.Run("axis 0 -1\nwait 0.5\naxis 0 0");
		Assert.True(session.Until(() => State == PlayerState.BIG_JUMP, 1));
		Assert.True(session.Saw("sound: superjump"));
		Assert.True(Highest(session, 1f) > 10);
		Assert.Contains("speedlines(Clone)", session.Shown());
		Assert.True(session.Until(() => session.Shown().Contains("  bluefilter at"), 1.5f));
		// Steering after the super jump must not keep the faders alive. Both must turn off within
		// 8 s.
		session.Run("wait 1\naxis 0 1\nwait 0.3\naxis 0 0");
		Assert.True(session.Until(() => !BlueFilter.Instance.IsActive && !TimeFading.Instance.IsActive, 8));
	}

	// Landing sounds, the big jump's roll and the wind's roll each pick any of their variants.
	[Fact]
	public void JumpSoundsAndRollsPickAmongAllTheirVariants()
	{
		Session session = Play(2);
		// The landing clips are replaced by two named variants, so the printed names show which
		// one was picked.
		ControllerManager.Instance.normalJump = new AudioClip[] { Kit.Clip("jump", 0.3f), Kit.Clip("jump2", 0.3f) };
		session.Run("wait 4");
		// EndsWith is used instead of Contains, so a "sound: jump2" line cannot also pass as
		// "sound: jump".
		Assert.Contains(session.Output, line => line.EndsWith("sound: jump"));
		Assert.Contains(session.Output, line => line.EndsWith("sound: jump2"));

		string rolls = "";
		// Six seeds times two moves (backward to the Jumper, left to the windmill) make 12 runs.
		// InitState makes each run's random pick repeatable. Across the runs, all four roll names
		// must be seen.
		for (int seed = 1; seed <= 6; seed++)
		{
			foreach (string move in new[] { "axis 0 -1\nwait 0.5\naxis 0 0", "axis -1 0\nwait 0.8\naxis 0 0" })
			{
				session = Play(2);
				UnityEngine.Random.InitState(seed);
				session.Run(move);
				Animation bulba = PlayerStatus.Instance.GetComponentInChildren<Animation>();
				// This waits up to 2.5 s for a roll to play. The names of whatever plays at that
				// point are then collected either way.
				session.Until(() => bulba.States.Any(state => state.name.StartsWith("roll") && bulba.IsPlaying(state.name)), 2.5f);
				rolls += string.Join(" ", bulba.States.Where(state => bulba.IsPlaying(state.name)).Select(state => state.name)) + " ";
			}
		}
		foreach (string roll in new[] { "rollav", "rollar", "rollvg", "rollvd" })
			Assert.Contains(roll, rolls);
	}

	// The speed lines and the blue filter may have their renderer on a child, as their Awake allows.
	[Theory]
	[InlineData(typeof(TimeFading))]
	[InlineData(typeof(BlueFilter))]
	public void SuperJumpFadersRunTheRendererOnTheirChild(Type fader)
	{
		Session session = Play(2);
		GameObject root = new GameObject("fader");
		GameObject child = new GameObject("quad");
		child.transform.parent = root.transform;
		MeshRenderer quad = child.AddComponent<MeshRenderer>();
		// The fader type is known only as a Type, so the component is added and Play is invoked by
		// reflection. The only renderer sits on the child.
		fader.GetMethod("Play").Invoke(root.AddComponent(fader), null);
		session.Run("wait 1.3");
		Assert.True(quad.enabled);
		Assert.NotEqual(Vector2.zero, quad.material.mainTextureOffset);
		Assert.False(session.Saw("NullReferenceException"));
	}

	[Fact]
	public void WindmillBlowsBulbaAwayWhenItBlowsThenHeLandsNormally()
	{
		Session session = Play(2);
		// 0.8 s to the left reaches x≈-6.4, at the windmill. Bulba stays NORMAL until the windmill
		// next blows.
		session.Run("axis -1 0\nwait 0.8\naxis 0 0");
		Assert.True(Bulba.x < -5.5f);
		Assert.Equal(PlayerState.NORMAL, State);
		Assert.DoesNotContain("particles Wind emitting", session.Shown());

		Assert.True(session.Until(() => State == PlayerState.BLOWED, 1));
		Assert.Contains("particles Wind emitting", session.Shown());
		Assert.True(session.Saw("sound: wind"));
		Assert.True(session.Until(() => State == PlayerState.BLOWED_END, 2));
		Assert.True(session.Until(() => State == PlayerState.NORMAL, 2));
		// The wind toward +x carries Bulba back past x=-1.
		Assert.True(Bulba.x > -1);
	}

	[Fact]
	public void PlatformStartsOnContactPlankCollapsesBoatFollowsItsPath()
	{
		Session session = Play(2);
		Transform platform = Screenshot.Find("MobilePlatform").transform;
		Transform boat = Screenshot.Find("Boat").transform;
		float boatX = boat.position.x;
		// By now the boat has moved more than 5 units along x by itself, while the platform is
		// still at z=9.
		session.Run(ToPlatform + "\nwait 0.4");
		Assert.Equal(9, platform.position.z, 2);
		Assert.True(boat.position.x > boatX + 5);
		// Steering forward at a quarter axis, about 2 units a second, keeps Bulba over the
		// platform as it moves off to z 10..12.
		session.Run("axis 0 0.25\nwait 1.5");
		Assert.True(session.Saw("sound: wood"));
		Assert.InRange(platform.position.z, 10f, 12f);
		Assert.InRange(Bulba.z, platform.position.z - 1, platform.position.z + 1);

		session = Play(2);
		Collider plank = Screenshot.Find("Plank").GetComponent<Collider>();
		session.Run(ToPlank);
		Assert.True(session.Until(() => State == PlayerState.IN_WATER, 3));
		Assert.True(session.Saw("sound: fallingwood"));
		// The collapsed plank turns into a trigger, and Bulba falls through it into the water.
		Assert.True(plank.isTrigger);
		Assert.True(session.Until(() => State == PlayerState.WAITING_START, 2));
		// The restart makes the plank solid again, on the Ground layer.
		Assert.False(plank.isTrigger);
		Assert.Equal(LayerMask.NameToLayer("Ground"), plank.gameObject.layer);
	}

	/// <summary>
	/// Scene s counts as level s-1 for analytics and BestScoreLevel, and its stars are saved as
	/// Level{s-2}Done. For example, finishing scene 2 logs FinishLevel1 and saves BestScoreLevel1
	/// and Level0Done, and scene 3 sets Level2Played.
	/// </summary>
	[Theory]
	[InlineData("NaviNext", "analytics: StartLevel2", 3)]
	[InlineData("NaviMenu", "scene 1 loaded", 1)]
	[InlineData("NaviRetry", "ready(Clone)", 2)]
	public void FinishShowsTheResultAndItsButtonsLeadOn(string button, string then, int scene)
	{
		Session session = Play(2);
		int from = session.Output.Count;
		// The first tap on the button comes before the result box is up. It must do nothing, since
		// the box and all three buttons still show 1.7 s later.
		session.Run(TakeBothSushi + "\nwait 0.3\ntap " + button + "\nwait 1.7");
		string result = session.Shown();
		Assert.Contains("resultbox(Clone)", result);
		// Two bounces are at most 20, so this earns 3 stars, and with no saved best it is a new
		// best.
		Assert.Contains("text \"BOUNCES : 2\"", result);
		Assert.Contains("text \"BEST : 2 new\"", result);
		Assert.Equal(3, Stars(result));
		Assert.Contains("button NaviMenu", result);
		Assert.Contains("button NaviRetry", result);
		Assert.Contains("button NaviNext", result);
		Assert.Contains("analytics: FinishLevel1", session.Since(from));
		Assert.Equal(2, PlayerPrefs.GetInt("BestScoreLevel1"));
		Assert.Equal(3, PlayerPrefs.GetInt("Level0Done"));

		session.Run("tap " + button);
		// The result box and its messages go with the stars, not after the delay they came in with
		if (scene == 2)
			Assert.True(session.Until(() => !session.Shown().Contains("resultstar"), 1) && !session.Shown().Contains("resultbox"));
		session.Run("wait 1.5");
		// The expected line may already be printed or may still be on screen, so both are
		// searched.
		Assert.Contains(then, session.Since(from) + session.Shown());
		Assert.Equal(scene, Application.loadedLevel);
		if (scene == 2)
		{
			Assert.Equal(PlayerState.WAITING_START, State);
			Assert.DoesNotContain("BOUNCES", session.Shown());
		}
		if (scene == 3)
			Assert.Equal(1, PlayerPrefs.GetInt("Level2Played"));
	}

	[Theory]
	[InlineData("tap Pause")]
	[InlineData("key Escape")]
	[InlineData("pause")]
	public void PauseOpensResumeContinues(string open)
	{
		// This uses Game.Start, so the first pause comes before the start tap. It must not open
		// the menu, and resume undoes it.
		Session session = Game.Start(2, "Language=EN");
		session.Run("wait 1\npause\nwait 0.5");
		Assert.DoesNotContain("ButtonResume", session.Shown());
		session.Run("resume\ntap 400 240\nwait 1.5\n" + open + "\nwait 1");
		Vector3 paused = Bulba;
		string menu = session.Shown();
		Assert.Contains("button ButtonResume", menu);
		Assert.Contains("button ButtonRetry", menu);
		Assert.Contains("button ButtonQuit", menu);
		Assert.Equal(PlayerState.WAITING, State);
		session.Run("wait 1");
		// While paused, Bulba stays exactly where he was.
		Assert.Equal(paused, Bulba);

		session.Run("tap ButtonResume\nwait 1");
		Assert.Equal(PlayerState.NORMAL, State);
		Assert.NotEqual(paused, Bulba);
		Assert.DoesNotContain("ButtonResume", session.Shown());
	}

	[Theory]
	[InlineData(6, true)]
	[InlineData(7, false)]
	public void TipsShowWhilePlayingLevelsOneToFive(int scene, bool tips)
	{
		// Scene 6 is level 5 and shows the help tips while playing. Scene 7 is level 6 and shows
		// none.
		Session session = Game.Start(scene, "Language=EN");
		session.Run("wait 1\ntap 400 240\nwait 1.5");
		Assert.Equal(tips, Line(session.Shown(), "help(Clone)").Contains("offset (0, 0.88)"));
		// Escape opens the pause menu, which hides the tips.
		session.Run("key Escape\nwait 1");
		Assert.DoesNotContain("help(Clone)", session.Shown());
	}

	[Fact]
	public void CrowCroaksFliesToItsBeaconsIsKnockedOutAndTheEndingFollows()
	{
		// The last level has no sushi. It ends only by knocking out the crow.
		Session session = Play(61);
		Transform crow = Screenshot.Find("Crow").transform;
		Assert.DoesNotContain("  Sushi at", session.Shown());
		session.Run("axis 0.3 0\nwait 0.5\naxis 0 0");
		Assert.True(session.Saw("sound: croa"));
		Assert.Contains("CrowBubble at", session.Shown());
		session.Run("wait 1.5");
		// A small nudge to the right makes the crow croak, show its bubble and fly to its first
		// beacon. A second nudge sends it on to the next one.
		Near(new Vector3(4, 0.5f, 0), crow.position);
		session.Run("axis 0.3 0\nwait 1\naxis 0 0\nwait 1.5");
		Near(new Vector3(6, 0.5f, -2), crow.position);
		Assert.Equal(PlayerState.NORMAL, State);

		int from = session.Output.Count;
		// Down, then right, brings Bulba onto the crow, which finishes the level with the crow's
		// particles.
		session.Run("axis 0 -1\nwait 0.25\naxis 1 0\nwait 0.3\naxis 0 0");
		Assert.True(session.Until(() => State == PlayerState.LEVEL_FINISHED, 2));
		session.Run("wait 0.2");
		Assert.Contains("particles CrowParticles emitted 15", session.Shown());
		Assert.Contains("analytics: FinishLevel60", session.Since(from));
		// Scene 61 is still loaded 2.5 s after the finish. The ending, scene 62, loads within the
		// next second.
		session.Run("wait 2.5");
		Assert.Equal(61, Application.loadedLevel);
		session.Run("wait 1");
		Assert.Contains("scene 62 loaded", session.Since(from));
	}

	// PlayerStatus: each call changes the state only where the game allows it.
	[Theory]
	[InlineData("Resume", PlayerState.NORMAL)]
	[InlineData("FallInWater EnnemiHit BigJump Jump AddItem AddItem", PlayerState.WAITING_START)]
	[InlineData("Resume Pause", PlayerState.WAITING)]
	[InlineData("Resume Pause Kill FallInWater", PlayerState.WAITING)]
	[InlineData("Resume Pause Pause", PlayerState.NORMAL)]
	[InlineData("Resume FallInWater EnnemiHit", PlayerState.IN_WATER)]
	[InlineData("Resume EnnemiHit Kill", PlayerState.DEAD)]
	[InlineData("Resume Jump JumpAnimation ExitJump", PlayerState.SPECIAL_JUMP_END)]
	[InlineData("Resume Jump JumpAnimation ExitJump Jump", PlayerState.SPECIAL_JUMP)]
	[InlineData("Resume MakeBigJump", PlayerState.NORMAL)]
	[InlineData("Resume BigJump MakeBigJump", PlayerState.BIG_JUMP)]
	[InlineData("Resume BigJump MakeBigJump EndEffect", PlayerState.NORMAL)]
	[InlineData("Resume Blow EndBlowEffect", PlayerState.BLOWED_END)]
	[InlineData("Resume AddItem", PlayerState.NORMAL)]
	[InlineData("Resume AddItem AddItem Kill FallInWater", PlayerState.LEVEL_FINISHED)]
	[InlineData("Resume AddItem AddItem ForceKill Reset", PlayerState.WAITING_START)]
	public void PlayerStatusStateTransitions(string calls, PlayerState expected)
	{
		// Before Resume the player waits to start. The first row's calls show that, in that state,
		// none of those calls changes anything.
		Game.Start(2, "Language=EN").Run("wait 0.5");
		PlayerStatus player = PlayerStatus.Instance;
		foreach (string call in calls.Split(' '))
		{
			switch (call)
			{
				// Jump and Blow need arguments. Every other name is invoked by reflection as a
				// method with no parameters.
				case "Jump": player.Jump(Vector3.up); break;
				case "Blow": player.Blow(Vector3.right, 1, Vector3.zero, null); break;
				default: typeof(PlayerStatus).GetMethod(call).Invoke(player, null); break;
			}
		}
		// Example: in "Resume Pause Kill FallInWater", Kill and FallInWater are ignored while
		// paused, so the state stays WAITING. Two AddItem calls take both sushi, and after that
		// Kill and FallInWater leave LEVEL_FINISHED.
		Assert.Equal(expected, player.State);
	}

	[Theory]
	[InlineData("tap ButtonRetry", 2, PlayerState.WAITING_START)]
	[InlineData("tap ButtonQuit", 1, null)]
	[InlineData("key Escape", 2, PlayerState.NORMAL)]
	public void PauseMenuRetryRestartsQuitLeavesEscapeResumes(string command, int scene, PlayerState? state)
	{
		Session session = Play(2);
		// 0.4 s to the right puts Bulba at x≈3.2. Escape then opens the pause menu mid-level.
		session.Run("axis 1 0\nwait 0.4\naxis 0 0\nkey Escape\nwait 1");
		Assert.Equal(PlayerState.WAITING, State);
		session.Run(command + "\nwait 1");
		Assert.Equal(scene, Application.loadedLevel);
		if (state != null)
			Assert.Equal(state, State);
		if (state == PlayerState.WAITING_START)
			Assert.Contains("player at (0.0, 1.0, 0.0) WAITING_START sushi 0/2 bounces 0", session.Shown());
	}

	// Stars (20 bounces or fewer: 3, 40 or fewer: 2, else 1) shown for this finish, saved for the best as Level{i}Done.
	[Theory]
	[InlineData("BestScoreLevel1=2", 0, "BEST : 2", 3, 3)]
	[InlineData("", 23, "BEST : 25 new", 2, 2)]
	[InlineData("", 43, "BEST : 45 new", 1, 1)]
	[InlineData("BestScoreLevel1=30", 43, "BEST : 30", 1, 2)]
	public void BestScoreAndStarsSaved(string prefs, int extraBounces, string best, int stars, int saved)
	{
		Session session = Game.Start(2, "Language=EN " + prefs);
		session.Run("wait 1");
		// jumpCount is set before the start tap, and TakeBothSushi adds its own 2 bounces: 23
		// becomes 25 bounces for 2 stars, and 43 becomes 45 for 1. With a saved best of 30, the
		// 45-bounce finish shows 1 star, while the saved stars follow the best and stay at 2.
		LevelStatus.Instance.jumpCount = extraBounces;
		session.Run("tap 400 240\nwait 1\n" + TakeBothSushi + "\nwait 2");
		string result = session.Shown();
		Assert.Contains("text \"BOUNCES : " + (extraBounces + 2) + "\"", result);
		Assert.Contains("text \"" + best + "\"", result);
		Assert.Equal(stars, Stars(result));
		Assert.Equal(saved, PlayerPrefs.GetInt("Level0Done"));
		// The third word of, for example, "BEST : 25 new" is the saved best score, 25.
		Assert.Equal(int.Parse(best.Split(' ')[2]), PlayerPrefs.GetInt("BestScoreLevel1"));
	}

	// Next leads to the selector when this finish unlocks levels 6-59 or level 60, or while they stay locked.
	[Theory]
	[InlineData(6, 0, 1)]
	[InlineData(6, 4, 1)]
	[InlineData(6, 5, 7)]
	[InlineData(60, 0, 1)]
	[InlineData(60, 58, 1)]
	[InlineData(60, 59, 61)]
	public void NextLeadsOnOrBackToTheSelector(int scene, int levelsDone, int next)
	{
		// levelsDone n saves Level0Done..Level{n-1}Done. Finishing scene 6 saves Level4Done, so
		// with n=4 this finish unlocks the next levels, sets animatePontlevis and goes back to the
		// selector. With n=5 the levels are already open and Next loads scene 7. Scene 60 with 58
		// and 59 does the same for animateEnd and scene 61.
		string done = string.Join(" ", Enumerable.Range(0, levelsDone).Select(i => "Level" + i + "Done=1"));
		Session session = Play(scene, done);
		session.Run(TakeBothSushi + "\nwait 2\ntap NaviNext\nwait 1");
		Assert.Equal(next, Application.loadedLevel);
		Assert.Equal(levelsDone == 4 && scene == 6 ? 1 : 0, PlayerPrefs.GetInt("animatePontlevis"));
		Assert.Equal(levelsDone == 58 ? 1 : 0, PlayerPrefs.GetInt("animateEnd"));
	}

	// The platform goes to and fro between its beacons once touched and comes back waiting when the level restarts;
	// the boat loops along its path from the start. Both turn back the same at the path's ends when set not to loop.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PlatformAndBoatPaths(bool looping)
	{
		Session session = Play(2);
		Transform platform = Screenshot.Find("MobilePlatform").transform;
		Transform boat = Screenshot.Find("Boat").transform;
		PlateformMovement movement = platform.GetComponent<PlateformMovement>();
		movement.isLooping = looping;
		boat.GetComponent<PathFollower>().isLooping = looping;
		Near(-12, boat.position.x, 0.3f);
		session.Run("wait 1");
		Assert.Equal(new Vector3(0, -0.5f, 9), platform.position);
		// Clearing IsWaiting stands in for Bulba touching the platform.
		movement.IsWaiting = false;
		session.Run("wait 2");
		// The platform reaches z=13 after 2 s, holds there for the next 2 s, and is back at z=10
		// after 2.5 s more. The boat meanwhile goes from x≈-12 to 18, then back to 16 at z=12.
		Near(13, platform.position.z, 0.2f);
		session.Run("wait 2");
		Near(13, platform.position.z, 0.2f);
		session.Run("wait 2.5");
		Near(10, platform.position.z, 0.2f);
		Near(18, boat.position.x, 0.3f);
		session.Run("wait 1.5");
		Near(16, boat.position.x, 0.3f);
		Assert.Equal(12, boat.position.z, 2);

		// After the restart, the platform must be back at its start and waiting for contact again.
		session.Run(OffTheEdge);
		Assert.True(session.Until(() => State == PlayerState.WAITING_START, 4));
		Assert.Equal(new Vector3(0, -0.5f, 9), platform.position);
		Assert.True(movement.IsWaiting);
	}

	[Fact]
	public void PlatformStartDelayHoldsAgainAfterARestart()
	{
		Session session = Play(2);
		PlateformMovement movement = Screenshot.Find("MobilePlatform").GetComponent<PlateformMovement>();
		movement.timeToStart = 1;
		// With a start delay of 1 s, the released platform is still at z=9 after 0.5 s and past
		// 9.5 after 1.5 s.
		movement.IsWaiting = false;
		session.Run("wait 0.5");
		Assert.Equal(9, movement.transform.position.z, 2);
		session.Run("wait 1");
		Assert.True(movement.transform.position.z > 9.5f);

		session.Run(OffTheEdge);
		Assert.True(session.Until(() => State == PlayerState.WAITING_START, 4));
		session.Run("wait 1\ntap 400 240\nwait 1");
		// After the restart the same 1 s delay applies again, so 0.5 s after release the platform
		// has not moved.
		movement.IsWaiting = false;
		session.Run("wait 0.5");
		Assert.Equal(9, movement.transform.position.z, 2);
	}

	// Steering: full speed is 8 units a second whatever the input beyond it; tilt is clamped, half an axis is half speed.
	[Theory]
	[InlineData("axis 1 1", 1.13f, 1.13f)]
	[InlineData("axis 0.5 0", 0.8f, 0f)]
	[InlineData("tilt -0.33 -1 -0.9", 1.6f, 0f)]
	[InlineData("tilt 0.6 0 -0.9", 0f, 1.6f)]
	public void SteeringSpeedIsClamped(string steer, float x, float z)
	{
		// Worked values over 0.2 s: the diagonal "axis 1 1" gives 8/√2≈5.66 a second per axis, so
		// 1.13 each. "axis 0.5 0" gives 4 a second, so 0.8. Both tilts give the full 8 a second,
		// so 1.6. Bulba then stands still for 0.5 s before the check.
		Session session = Play(2);
		session.Run(steer + "\nwait 0.2\naxis 0 0\ntilt 0 0 0\nwait 0.5");
		Near(x, Bulba.x, 0.05f);
		Near(z, Bulba.z, 0.05f);
	}
}
