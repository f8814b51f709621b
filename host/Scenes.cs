// The scenes that Unity would load, built in code as the missing scene files would have held them:
// only the objects, fields, tags, layers, child names and clip names that the scripts look up. All art is blank.
using UnityEngine;

/// <summary>
/// Build maps a scene index to one builder: 0 menu, 1 level selector, 2 through 61 the shared level
/// layout, 62 the picture and 63 the staff roll; any index above 63 builds nothing. Each builder
/// makes objects through Kit, sets tags, layers and positions, and fills the scripts' public
/// fields, turning reusable pieces into prefabs with Kit.Prefab. Level lays out one course for
/// every level index and calls Hud to fill the GameHUD's prefab fields, and only the last level
/// swaps its two sushi for a crow.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Levels run from scene 2 to this index, 60 in all, one per sign built by Selector.
	/// </summary>
	public const int LastLevelScene = 61;

	public static void Build(int index)
	{
		// The tests run in order, so the third branch only sees indexes above 1.
		if (index == 0)
			Menu();
		else if (index == 1)
			Selector();
		else if (index <= LastLevelScene)
			Level(index);
		else if (index == 62)
			Picture();
		else if (index == 63)
			StaffRoll();
	}

	static GameObject Camera(string name, Vector3 position, Quaternion rotation)
	{
		GameObject go = Kit.Make(name);
		// Camera.main, which Screenshot uses to project points, finds the camera by this tag.
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go;
	}

	static Transform MenuButton(string name, Vector3 offset, Vector3 size)
	{
		// Builds the button, registers it as a prefab and keeps only its transform for the prefab
		// field.
		return Kit.Prefab(Kit.Button(name, offset, size)).transform;
	}

	// Scene 0: the main menu, seen by an orthographic camera looking back along z.
	static void Menu()
	{
		// Placed at z 10 and turned 180 degrees about y, the camera faces back toward the origin;
		// orthographicSize 1.6 makes the view 3.2 units tall.
		GameObject camera = Camera("Main Camera", new Vector3(0, 0, 10), Quaternion.Euler(0, 180, 0));
		camera.GetComponent<Camera>().orthographic = true;
		camera.GetComponent<Camera>().orthographicSize = 1.6f;
		GameObject music = Kit.Make("Music");
		// Plays on awake and loops, so the menu music runs from the first frame.
		AudioSource musicSource = Kit.Audio(music, "Music/menu", true);
		musicSource.loop = true;
		GameObject loading = Kit.Make("LoadingPage", null, new Vector3(0, 0, 5));
		loading.AddComponent<LoadingPage>();
		Kit.Sprite(Kit.Make("LoadingRenderer", loading.transform, Vector3.zero), "Menu/LD/loading");
		Kit.Make("GameInitialization").AddComponent<GameInitialization>();
		MenuManager menu = camera.AddComponent<MenuManager>();
		menu.musicPlayer = musicSource;
		// A second AudioSource on the camera, with no clip of its own.
		menu.audioSource = Kit.Audio(camera, null, false);
		menu.changeHelpPageSound = Kit.Clip("page", 0.3f);
		menu.MenuButtonPrefab = MenuButton("MenuButton", Vector3.zero, new Vector3(1.2f, 0.45f, 0.2f));
		menu.MenuFlagPrefab = MenuButton("Flag", Vector3.zero, new Vector3(0.8f, 0.5f, 0.2f));
		// The three navigation buttons put their box and sprite 1 unit below the root.
		menu.MenuNaviNextPrefab = MenuButton("NaviNext", new Vector3(0, -1, 0), new Vector3(0.6f, 0.4f, 0.2f));
		menu.MenuNaviBackPrefab = MenuButton("NaviBack", new Vector3(0, -1, 0), new Vector3(0.6f, 0.4f, 0.2f));
		menu.MenuNaviMenuPrefab = MenuButton("NaviMenu", new Vector3(0, -1, 0), new Vector3(0.6f, 0.4f, 0.2f));
		menu.MenuEVDENIXPrefab = MenuButton("EVDENIX", Vector3.zero, new Vector3(0.6f, 0.3f, 0.2f));
		menu.MenuGetFullPrefab = MenuButton("GetFull", Vector3.zero, new Vector3(0.6f, 0.3f, 0.2f));
		menu.MenuGetFreePrefab = MenuButton("GetFree", Vector3.zero, new Vector3(0.6f, 0.3f, 0.2f));
		menu.MenuBackgroundPrefab = Kit.Prefab(Kit.SpriteInOut("background", false)).transform;
		menu.MenuBulbaPrebaf = Kit.Prefab(Kit.SpriteInOut("bulba", true)).transform;
		menu.MenuTitlePrefab = Kit.Prefab(Kit.SpriteInOut("title", true)).transform;
		menu.MenuTouchScreenPrefab = Kit.Prefab(Kit.Fading("touchscreen")).transform;
		// The help and credits pictures and the help texts hold still; the language message fades in before the
		// flags answer, so that a flag tapped at once still finds it shown and takes it away.
		FadingSpriteInAndOut whiteScreen = Kit.Fading("whitescreen");
		whiteScreen.clipping = false;
		menu.MenuWhiteScreenPrefab = Kit.Prefab(whiteScreen).transform;
		FadingSpriteInAndOut selectLanguage = Kit.Fading("selectlanguage");
		// Cuts the fade-in from Kit.Fading's 0.5 s to 0.2 s, six frames at 30 frames a second.
		selectLanguage.fadeInDuration = 0.2f;
		menu.MenuSelectLanguagePrefab = Kit.Prefab(selectLanguage).transform;
		FadingSpriteInAndOut helpMessage = Kit.Fading("helpmessage");
		helpMessage.clipping = false;
		menu.MenuHelpMessagePrefab = Kit.Prefab(helpMessage).transform;
	}

	// Scene 1: the level selector, a row of 60 signs along x: signs 1-5, the drawbridge, then signs 6-60
	// from just past the view's right edge when the camera stops at the drawbridge (x -198).
	public static float SignX(int id)
	{
		// Sign 1 is at x -250 and sign 5 at -217.2; sign 6 jumps to -185, past the drawbridge at
		// -204, and sign 60 lands at -185 + 54 × 7.7 = 230.8.
		return id <= 5 ? -250 + (id - 1) * 8.2f : -185 + (id - 6) * 7.7f;
	}

	static void Selector()
	{
		// The camera starts level with Bulba at x -251, 10 units back along z.
		GameObject camera = Camera("Main Camera", new Vector3(-251, 2, -10), Quaternion.identity);
		GameObject bulba = Kit.Make("Bulba", null, new Vector3(-251, 0, 0));
		bulba.tag = "Player";
		CameraFollower follower = bulba.AddComponent<CameraFollower>();
		// "begin" comes first, so it becomes the Animation's default clip.
		follower.BulbaAnimation = Kit.Clips(bulba, "begin", "idle", "idleLeft", "startMove", "startMoveLeft", "move", "endMove", "endMoveLeft", "end");
		Kit.Audio(bulba, null, false);
		follower.BulbaLevelEnterSound = Kit.Clip("enter", 1);
		follower.BulbaLevelQuitSound = Kit.Clip("quit", 1);
		Kit.Sprite(bulba, "bulba");

		LevelSelector selector = Kit.Make("LevelSelector").AddComponent<LevelSelector>();
		// The lower bound is Bulba's start; the upper one lies just past sign 60 at 230.8.
		selector.MinimumX = -251;
		selector.MaximumX = 241;
		selector.PancartesAnimation = Kit.Clips(Kit.Make("Pancartes"), "pancarte");
		// At x -204 the drawbridge sits between sign 5 (-217.2) and sign 6 (-185).
		selector.Pontlevis = Kit.Make("Pontlevis", null, new Vector3(-204, 1, 0));
		Kit.Clips(selector.Pontlevis, "close");
		Kit.Sprite(selector.Pontlevis, "pontlevis");
		selector.starsPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("stars"), "stars").gameObject);
		selector.lockerPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("locker"), "locker").gameObject);
		selector.ArrowPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("arrow"), "arrow").gameObject);
		// Each sign carries its ID and a 2×2 box, which lets Screenshot.Find answer "sign N" and
		// ScreenPoint aim at the box.
		for (int id = 1; id <= 60; id++)
		{
			GameObject sign = Kit.Make("Pancarte" + id, null, new Vector3(SignX(id), 1, 0));
			sign.tag = "Pancarte";
			sign.AddComponent<PancarteStatus>().ID = id;
			Kit.Box(sign, Vector3.zero, new Vector3(2, 2, 0.5f), false);
			Kit.Sprite(sign, "pancarte");
		}

		LevelSelectorGui gui = camera.AddComponent<LevelSelectorGui>();
		gui.MessagePrefab = Kit.Prefab(Kit.Fading("hudmsg")).transform;
		GameObject hand = Kit.Make("hand");
		LevelSelectorHand handScript = hand.AddComponent<LevelSelectorHand>();
		handScript.handAnimation = Kit.Clips(hand, "appear", "push", "drag", "unleash", "disappear");
		handScript.handRenderer = Kit.Sprite(hand, "hand");
		gui.HandPrefab = Kit.Prefab(hand);
		gui.MenuNaviCancelPrefab = MenuButton("NaviCancel", Vector3.zero, new Vector3(0.8f, 0.6f, 0.4f));
		gui.MenuGetFullPrefab = MenuButton("GetFull", new Vector3(0.8f, 0, 0), new Vector3(1.2f, 0.5f, 0.4f));
		gui.MenuGetFreePrefab = MenuButton("GetFree", new Vector3(-0.8f, 0, 0), new Vector3(1.2f, 0.5f, 0.4f));
		camera.AddComponent<CameraDragging>();

		GameObject jumpEffect = Kit.Make("JumpEffect");
		Kit.Clips(jumpEffect, "begin", "end");
		Kit.Sprite(jumpEffect, "jumpeffect");
		jumpEffect.AddComponent<JumpEffectManager>();
		Kit.Particles(Kit.Make("StartParticles"), "stars").gameObject.AddComponent<StartParticles>();
		Kit.Particles(Kit.Make("EndParticles"), "stars").gameObject.AddComponent<EndParticles>();
		GameObject bubble = Kit.Make("Bubble");
		Kit.Sprite(bubble, "bubble");
		// The bubble is told to follow the selector's Bulba.
		bubble.AddComponent<BubbleManager>().objectToFollow = bulba;
	}

	// Scenes 2..61: one sample level for every index; the last one has the crow instead of sushi.
	static void Level(int index)
	{
		GameObject level = Kit.Make("Level");
		LevelStatus status = level.AddComponent<LevelStatus>();
		status.audioStart = Kit.Clip("start", 1);
		status.resetItemAfterDeath = true;
		// Gives the level object an AudioSource with no clip.
		Kit.Audio(level, null, false);

		// A 1-unit-thick box centred at y -0.5 puts the ground's top face at y 0.
		GameObject ground = Kit.Make("Ground", null, new Vector3(0, -0.5f, 0));
		ground.layer = LayerMask.NameToLayer("Ground");
		Kit.Box(ground, Vector3.zero, new Vector3(16, 1, 16), false);
		GameObject water = Kit.Make("Water", null, new Vector3(0, -2.5f, 0));
		water.layer = LayerMask.NameToLayer("Water");
		// A 200×200 trigger centred 2.5 below the origin, its top at y -2, lies under the whole
		// 16×16 ground.
		Kit.Box(water, Vector3.zero, new Vector3(200, 1, 200), true);
		water.AddComponent<DeadZone>();

		// The player starts at (0, 1, 0), 1 unit above the ground's top.
		GameObject player = Kit.Make("Bulba", null, new Vector3(0, 1, 0));
		player.tag = "Player";
		ControllerManager controller = player.AddComponent<ControllerManager>();
		player.AddComponent<PlayerStatus>();
		controller.gravity = new Vector3(0, 20, 0);
		// The starting camera below sits at the player's start plus this offset: (0, 1, 0) + (0,
		// 5, -8) = (0, 6, -8).
		controller.cameraOffset = new Vector3(0, 5, -8);
		// Each jump sound is a one-clip array.
		controller.normalJump = new AudioClip[] { Kit.Clip("jump", 0.3f) };
		controller.woodJump = new AudioClip[] { Kit.Clip("wood", 0.3f) };
		controller.superJump = new AudioClip[] { Kit.Clip("superjump", 0.5f) };
		controller.fallingWoodJump = new AudioClip[] { Kit.Clip("fallingwood", 0.5f) };
		controller.saltoJump = new AudioClip[] { Kit.Clip("salto", 0.3f) };
		controller.audioEnd = Kit.Clip("end", 1);
		controller.windJump = Kit.Clip("wind", 0.5f);
		controller.bulba = BulbaModel();
		controller.shadow = Kit.Prefab(Kit.Sprite(Kit.Make("shadow"), "shadow").gameObject);
		controller.particlesStart = Kit.Prefab(Kit.Particles(Kit.Make("particlesStart"), "stars").gameObject.AddComponent<StartParticles>()).transform;
		controller.particlesEnd = Kit.Prefab(Kit.Particles(Kit.Make("particlesEnd"), "stars").gameObject.AddComponent<EndParticles>()).transform;

		// The look direction (0, -5, 8) from (0, 6, -8) points at (0, 1, 0), the player's start.
		GameObject camera = Camera("Main Camera", new Vector3(0, 6, -8), Quaternion.LookRotation(new Vector3(0, -5, 8)));
		GameHUD hud = camera.AddComponent<GameHUD>();
		Hud(hud);

		// Every level but scene 61 gets two sushi, at x 3 and x -3.
		if (index != LastLevelScene)
		{
			Sushi(new Vector3(3, 0.5f, 0));
			Sushi(new Vector3(-3, 0.5f, 0));
		}
		else
		{
			Crow();
		}

		GameObject enemy = Kit.Make("Enemy", null, new Vector3(6, 0.5f, 0));
		// The tag "Ennemi" is kept as spelled.
		enemy.tag = "Ennemi";
		// From y 0.5 with the centre raised 1.5, the 4-unit-tall box spans y 0 to 4.
		Kit.Box(enemy, new Vector3(0, 1.5f, 0), new Vector3(1, 4, 1), false);
		Kit.Sprite(enemy, "enemy");

		GameObject jumpZone = Kit.Make("JumpZone", null, new Vector3(0, 0.5f, 4));
		Kit.Box(jumpZone, Vector3.zero, new Vector3(2, 1, 2), true);
		// A trigger box 4 units along z from the start.
		jumpZone.AddComponent<JumpZone>().jumpFactor = new Vector3(0, 1.5f, 0.5f);

		GameObject jumper = Kit.Make("Jumper", null, new Vector3(0, 0, -4));
		jumper.tag = "Jumper";
		// A Jumper on the Ground layer, its box raised 0.5 so it spans y 0 to 1.
		jumper.layer = LayerMask.NameToLayer("Ground");
		Kit.Box(jumper, new Vector3(0, 0.5f, 0), new Vector3(2, 1, 2), false);
		Kit.Clips(jumper, "jump");
		jumper.AddComponent<BigJumper>().jumpFactor = new Vector3(0, 2, 0);

		Windmill();
		MobilePlatform();

		GameObject plank = Kit.Make("Plank", null, new Vector3(0, -0.5f, -9));
		// The plank behind the start is tagged "Respawn", is on the Ground layer and has a "fall"
		// clip.
		plank.tag = "Respawn";
		plank.layer = LayerMask.NameToLayer("Ground");
		Kit.Box(plank, Vector3.zero, new Vector3(2, 1, 2), false);
		Kit.Clips(plank, "fall");
		Kit.Sprite(plank, "plank");
		plank.AddComponent<PlayAndHide>();
		Kit.Audio(plank, null, false);

		GameObject boat = Kit.Make("Boat");
		PathFollower path = boat.AddComponent<PathFollower>();
		// The boat's path runs between two points at y -2, z 12, from x -20 to x 20.
		path.balizePath = new GameObject[] { Kit.Make("BoatBalize0", null, new Vector3(-20, -2, 12)), Kit.Make("BoatBalize1", null, new Vector3(20, -2, 12)) };
		path.speedPerSeconde = 4;
		Kit.Sprite(boat, "boat");

		GameObject birds = Kit.Make("Birds", null, new Vector3(-4, 0.5f, 4));
		Kit.Box(birds, Vector3.zero, new Vector3(2, 2, 2), true);
		Kit.Clips(birds, "stand", "flyAway");
		// A trigger with "stand" and "flyAway" clips, 4 units left and 4 ahead of the start.
		birds.AddComponent<CrowZone>();

		GameObject pulpa = Kit.Make("Pulpa", null, new Vector3(8, 0, 10));
		Kit.Sprite(pulpa, "pulpa");
		TextureAnimationPulpa sheet = pulpa.AddComponent<TextureAnimationPulpa>();
		sheet.fadeBeginning = 0.2f;
		sheet.fadeEnding = 0.2f;

		GameObject waves = Kit.Make("Waves");
		AudioSource wavesSource = Kit.Audio(waves, "waves", true);
		wavesSource.loop = true;
		// Loops the "waves" clip from awake.
		waves.AddComponent<AudioControl>();
	}

	static Transform BulbaModel()
	{
		GameObject model = Kit.Make("Bulba");
		// Thirty-nine clip names; "normal1" comes first and so becomes the default clip.
		string[] clips = { "normal1", "normal2", "normal3", "normal4", "salto11", "salto12", "salto13", "salto14",
			"salto21", "salto22", "salto23", "salto24", "vrilleg1", "vrilleg2", "vrilleg3", "vrilleg4",
			"vrilled1", "vrilled2", "vrilled3", "vrilled4", "lateralg1", "lateralg2", "lateralg3", "lateralg4",
			"laterald1", "laterald2", "laterald3", "laterald4", "death1", "death2", "death3", "death4",
			"rollvg", "rollvd", "rollav", "rollar", "begin", "end", "final" };
		Kit.Clips(model, clips);
		Transform node = model.transform;
		// Builds the chain bulba_armature, move_controller, COG, bulba_0, each parented to the one
		// before, and draws the sprite on the deepest node.
		foreach (string part in new string[] { "bulba_armature", "move_controller", "COG", "bulba_0" })
			node = Kit.Make(part, node, Vector3.zero).transform;
		Kit.Sprite(node.gameObject, "bulba");
		return Kit.Prefab(model);
	}

	static void Sushi(Vector3 position)
	{
		GameObject sushi = Kit.Make("Sushi", null, position);
		sushi.tag = "Item";
		// The trigger is centred 1 above the sushi and is 3 tall, so it spans 1.5 units up and
		// down from there.
		Kit.Box(sushi, new Vector3(0, 1, 0), new Vector3(1, 3, 1), true);
		Kit.Sprite(sushi, "sushi");
		// The "sushi" clip is set on the source but is not played on awake.
		Kit.Audio(sushi, "sushi", false);
		sushi.AddComponent<ItemCapture>();
	}

	static void Windmill()
	{
		GameObject windmill = Kit.Make("Windmill", null, new Vector3(-6, 0, 0));
		Animation turn = Kit.Clips(windmill, "turn:1");
		turn.wrapMode = WrapMode.Loop;
		// Overrides Kit.Clips' playAutomatically false, so the 1-second "turn" clip loops from the
		// start.
		turn.playAutomatically = true;
		GameObject wind = Kit.Make("Wind", windmill.transform, new Vector3(0, 1, 0));
		Kit.Particles(wind, "wind");
		GameObject zone = Kit.Make("BlowZone", windmill.transform, Vector3.zero);
		// The blow zone is a child turned -90 degrees about y, so its frame differs from the
		// windmill's.
		zone.transform.localRotation = Quaternion.Euler(0, -90, 0);
		Kit.Box(zone, new Vector3(0, 0.5f, 0), new Vector3(2, 3, 2), true);
		zone.AddComponent<BlowZone>();
		Windmill script = windmill.AddComponent<Windmill>();
		script.timeBetweenBlow = 1;
		script.blowDuration = 1;
	}

	static void MobilePlatform()
	{
		GameObject platform = Kit.Make("MobilePlatform");
		platform.tag = "MobilePlatform";
		platform.layer = LayerMask.NameToLayer("Ground");
		Kit.Box(platform, Vector3.zero, Vector3.one, false);
		// A trigger child 3 units above the platform root.
		GameObject woodZone = Kit.Make("Wood Zone", platform.transform, new Vector3(0, 3, 0));
		Kit.Box(woodZone, Vector3.zero, Vector3.one, true);
		woodZone.AddComponent<WoodZone>();
		PlateformMovement movement = platform.AddComponent<PlateformMovement>();
		// The platform's path runs from z 9 to z 15 at y -0.5.
		movement.balizePath = new GameObject[] { Kit.Make("PlatformBalize0", null, new Vector3(0, -0.5f, 9)), Kit.Make("PlatformBalize1", null, new Vector3(0, -0.5f, 15)) };
		movement.speedPerSeconde = 2;
		// Flags the platform to start on contact.
		movement.startOnContact = true;
		movement.bambousPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("bambou"), "bambou").gameObject);
	}

	static void Crow()
	{
		GameObject crow = Kit.Make("Crow");
		crow.tag = "Crow";
		Kit.Box(crow, Vector3.zero, Vector3.one, false);
		Kit.Clips(crow, "flyloop", "ko");
		Kit.Sprite(crow, "crow");
		CrowManager manager = crow.AddComponent<CrowManager>();
		manager.balizePath = new GameObject[] { Kit.Make("CrowBalize0", null, new Vector3(2, 0.5f, 0)), Kit.Make("CrowBalize1", null, new Vector3(4, 0.5f, 0)), Kit.Make("CrowBalize2", null, new Vector3(6, 0.5f, -2)) };
		// The timing arrays run parallel to balizePath, one entry per point, all three of length
		// 3.
		manager.timeToReach = new float[] { 0, 1, 1 };
		manager.timeToWait = new float[] { 0, 0, 0 };
		GameObject far = Kit.Make("FarFearZone", crow.transform, Vector3.zero);
		// Both fear zones are children centred on the crow; the 1.6-wide near zone sits inside the
		// 3-wide far zone, and both are 6 tall.
		Kit.Box(far, Vector3.zero, new Vector3(3, 6, 3), true);
		far.AddComponent<FarFearZone>();
		GameObject near = Kit.Make("NearFearZone", crow.transform, Vector3.zero);
		Kit.Box(near, Vector3.zero, new Vector3(1.6f, 6, 1.6f), true);
		near.AddComponent<NearFearZone>();

		GameObject bubble = Kit.Make("CrowBubble");
		Kit.Sprite(bubble, "bubble");
		Kit.Audio(bubble, null, false);
		CrowBubbleManager bubbleManager = bubble.AddComponent<CrowBubbleManager>();
		// The bubble follows the crow and has an AudioSource for the two croak clips.
		bubbleManager.objectToFollow = crow;
		bubbleManager.croa1 = Kit.Clip("croa1", 0.5f);
		bubbleManager.croa2 = Kit.Clip("croa2", 0.5f);
		Kit.Particles(Kit.Make("CrowParticles"), "feathers").gameObject.AddComponent<CrowParticles>();
	}

	static Transform HudSprite(string name)
	{
		// An animated SpriteInOut, registered as a prefab.
		return Kit.Prefab(Kit.SpriteInOut(name, true)).transform;
	}

	/// <summary>
	/// Names the object, its sprite texture and its clips after the arguments, adds script T and
	/// registers the whole as a prefab.
	/// </summary>
	static Transform Effect<T>(string name, params string[] clips) where T : MonoBehaviour
	{
		GameObject go = Kit.Make(name);
		Kit.Clips(go, clips);
		Kit.Sprite(go, name);
		go.AddComponent<T>();
		return Kit.Prefab(go);
	}

	static void Hud(GameHUD hud)
	{
		hud.startMessage01Prefab = HudSprite("startmessage01");
		hud.startMessage02Prefab = HudSprite("startmessage02");
		hud.startMessage03Prefab = HudSprite("startmessage03");
		hud.startMessage04Prefab = HudSprite("startmessage04");
		hud.endMessage01Prefab = HudSprite("endmessage01");
		hud.endMessage02Prefab = HudSprite("endmessage02");
		hud.endMessage03Prefab = HudSprite("endmessage03");
		hud.endMessage04Prefab = HudSprite("endmessage04");
		hud.endMessage05Prefab = HudSprite("endmessage05");
		SpriteInAndOut tab = Kit.SpriteInOut("resultbox", true);
		GameObject score = Kit.Make("Score", tab.transform, new Vector3(0, 0.2f, 0));
		score.AddComponent<TextMesh>();
		// Kit.Sprite with a null texture gives each text a MeshRenderer whose material has no
		// texture, and Screenshot.Describe only prints a text while that renderer is enabled.
		Kit.Sprite(score, null);
		GameObject bestScore = Kit.Make("BestScore", tab.transform, new Vector3(0, -0.2f, 0));
		bestScore.AddComponent<TextMesh>();
		Kit.Sprite(bestScore, null);
		hud.resultTabPrefab = Kit.Prefab(tab).transform;
		hud.resultStartPrefab = HudSprite("resultstar");
		hud.readyMessagePrefab = Kit.Prefab(Kit.Fading("ready")).transform;
		hud.helpMessagePrefab = Kit.Prefab(Kit.Fading("help")).transform;
		// Menu and retry put their box and sprite 1.64 to the right, next 1.64 to the left.
		hud.naviMenuPrefab = MenuButton("NaviMenu", new Vector3(1.64f, 0, 0), new Vector3(0.8f, 0.6f, 0.4f));
		hud.naviRetryPrefab = MenuButton("NaviRetry", new Vector3(1.64f, 0, 0), new Vector3(0.8f, 0.6f, 0.4f));
		hud.naviNextPrefab = MenuButton("NaviNext", new Vector3(-1.64f, 0, 0), new Vector3(0.8f, 0.6f, 0.4f));

		GameObject count = Kit.Make("SushiCount");
		Kit.Sprite(Kit.Make("sushicount", count.transform, Vector3.zero), "sushicount");
		// Two digit sprites sit 0.3 and 0.5 to the right of the sushi icon.
		Kit.Sprite(Kit.Make("message_pause_num_a", count.transform, new Vector3(0.3f, 0, 0)), "numbers");
		Kit.Sprite(Kit.Make("message_pause_num_b", count.transform, new Vector3(0.5f, 0, 0)), "numbers");
		hud.sushiCountPrefab = Kit.Prefab(count);

		hud.waterPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("water"), "water").gameObject);
		hud.ploufPrefab = Effect<FallInWaterManager>("plouf", "plouf:1.5");
		// Each splash effect's animationName repeats the clip name Effect gave it.
		hud.ploufPrefab.GetComponent<FallInWaterManager>().animationName = "plouf";
		Kit.Audio(hud.ploufPrefab.gameObject, "plouf", false);
		hud.ploufPlusPrefab = Effect<Ploufplus>("ploufplus", "ploufplus:1.5");
		hud.ploufPlusPrefab.GetComponent<Ploufplus>().animationName = "ploufplus";
		hud.SplashPrefab = Effect<Splash>("splash", "splash:1");
		hud.SplashPrefab.GetComponent<Splash>().animationName = "splash";

		GameObject music = Kit.Make("MusicPlayer");
		Kit.Audio(music, null, false).loop = true;
		music.AddComponent<MusicPlayer>();
		hud.MusicPlayerPrefab = Kit.Prefab(music);
		hud.JumpEffectPrefab = Effect<JumpEffectManager>("jumpeffect", "begin", "end");
		// "dust" comes first, so it is the default clip.
		hud.BulbaEffectPrefab = Effect<BulbaEffectManager>("bulbaeffect", "dust", "superjump", "mort");
		hud.BangPrefab = Effect<Bang>("bang", "bang");
		hud.BangPrefab.GetComponent<Bang>().animationName = "bang";
		Kit.Audio(hud.BangPrefab.gameObject, "bang", false);
		hud.BangParticlesPrefab = Kit.Prefab(Kit.Particles(Kit.Make("bangparticles"), "stars").gameObject.AddComponent<BangParticles>()).transform;
		GameObject superJump = Kit.Make("superjumpparticles");
		SuperJumpParticles particles = superJump.AddComponent<SuperJumpParticles>();
		// Two child emitters, "orange" and "yellow", are wired to the particle script's fields.
		particles.orangeEmitter = Kit.Particles(Kit.Make("orange", superJump.transform, Vector3.zero), "superjump");
		particles.yellowEmitter = Kit.Particles(Kit.Make("yellow", superJump.transform, Vector3.zero), "superjump");
		hud.superJumpParticlesPrefab = Kit.Prefab(superJump);
		GameObject speed = Kit.Make("speedlines");
		Kit.Sprite(speed, "speedlines");
		// The speed lines face the camera, their quad in front of it; the box only tells where (it touches nothing)
		speed.transform.rotation = hud.transform.rotation;
		Kit.Box(speed, new Vector3(0, 0, 1), Vector3.zero, true);
		speed.AddComponent<TimeFading>();
		// The blue filter is a child half a unit in front of the speed lines.
		GameObject blue = Kit.Make("bluefilter", speed.transform, new Vector3(0, 0, 0.5f));
		Kit.Sprite(blue, "bluefilter");
		blue.AddComponent<BlueFilter>();
		hud.superJumpEffectPrefab = Kit.Prefab(speed);
		hud.cloudsPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("clouds"), "clouds").gameObject);

		GameObject pause = Kit.Make("PauseMenu");
		PauseManager pauseManager = pause.AddComponent<PauseManager>();
		pauseManager.buttonPrefab = MenuButton("PauseMenuButton", Vector3.zero, new Vector3(1, 0.4f, 0.4f));
		GameObject pauseButton = Kit.Make("PauseButton");
		GameObject pauseIcon = Kit.Make("icon", pauseButton.transform, Vector3.zero);
		ButtonOffset offset = pauseIcon.AddComponent<ButtonOffset>();
		// With the tag "Pause" on the icon's ButtonOffset, Screenshot.Find lets "tap Pause" reach
		// the icon while it is visible.
		offset.buttonTag = "Pause";
		offset.buttonRenderer = Kit.Sprite(pauseIcon, "pause");
		// A 0.3-unit cube on the icon itself gives ScreenPoint a box centre to aim at.
		Kit.Box(pauseIcon, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f), false);
		pauseManager.pauseButtonPrefab = Kit.Prefab(pauseButton);
		pauseManager.pauseMessage01Prefab = HudSprite("pausemessage01");
		pauseManager.pauseMessage02Prefab = HudSprite("pausemessage02");
		pauseManager.pauseMessage03Prefab = HudSprite("pausemessage03");
		pauseManager.pauseBackgroundPrefab = HudSprite("pausebackground");
		hud.PauseMenuPrefab = Kit.Prefab(pause);
	}

	// Scene 62: the full-screen picture.
	static void Picture()
	{
		GameObject picture = Kit.Make("Picture");
		GUITexture texture = picture.AddComponent<GUITexture>();
		texture.texture = new Texture2D();
		texture.texture.name = "fullscreen";
		texture.texture.width = 1024;
		// The texture is given a size of 1024×768.
		texture.texture.height = 768;
		picture.AddComponent<CenterImageFullScreen>();
	}

	// Scene 63: the staff roll.
	static void StaffRoll()
	{
		GameObject camera = Camera("Main Camera", new Vector3(0, 0, -10), Quaternion.identity);
		// A white sprite 5 units in front of the camera, as its child.
		Kit.Sprite(Kit.Make("white", camera.transform, new Vector3(0, 0, 5)), "white");
		Kit.Clips(camera, "finish");
		// The staff-roll music loops but does not play on awake.
		Kit.Audio(camera, "Music/staffroll", false).loop = true;
		ConclusionManager conclusion = camera.AddComponent<ConclusionManager>();
		conclusion.screenCount = 44;
		GameObject label = Kit.Make("label");
		label.AddComponent<TextMesh>();
		// The label prefab gets a TextMesh and a MeshRenderer with no texture.
		Kit.Sprite(label, null);
		conclusion.labelPrefab = Kit.Prefab(label);
		conclusion.conclusionPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("conclusion"), "conclusion").gameObject);
		conclusion.whiteScreenPrefab = Kit.Prefab(Kit.Sprite(Kit.Make("whitescreen"), "white").gameObject);
	}
}
