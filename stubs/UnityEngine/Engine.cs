// Plain stand-in for Unity's player loop, Application, Time, Screen, Input, PlayerPrefs, Resources and Debug.
// The class Engine holds the host hooks (not Unity's API): build a scene through a callback, step one frame,
// mark prefabs, and report what a player would see or hear (logs, sounds, URLs, scene loads, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// Host hooks.
		public static Action<int> BuildScene;
		public static Action<string> Report;
		public static bool QuitRequested;

		static List<GameObject> sObjects = new List<GameObject>();
		static List<Coroutine> sCoroutines = new List<Coroutine>();
		static List<Object> sToDestroy = new List<Object>();
		static int sLevelToLoad = -1;
		static bool sBuilding;
		static Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

		// Starts a new game: nothing kept from a former run, then scene `scene` is built.
		public static void Boot(int scene)
		{
			foreach (GameObject go in sObjects)
				Kill(go);
			sObjects.Clear();
			sCoroutines.Clear();
			sToDestroy.Clear();
			Physics.sContacts.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			QuitRequested = false;
			Input.Clear();
			Load(scene);
		}

		public static void MakePrefab(GameObject root)
		{
			root.mIsPrefab = true;
			sObjects.Remove(root);
			foreach (Transform child in root.transform)
				MakePrefab(child.gameObject);
		}

		public static List<GameObject> LiveObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in sObjects)
			{
				if (go.mAlive)
					live.Add(go);
			}
			return live;
		}

		public static void Say(string line)
		{
			if (Report != null)
				Report(line);
		}

		internal static void Register(GameObject go)
		{
			sObjects.Add(go);
		}

		internal static void Awaken(Component component)
		{
			if (sBuilding || component.gameObject.mIsPrefab)
				return;
			component.OnAwake();
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && !behaviour.mAwoken)
			{
				behaviour.mAwoken = true;
				Send(behaviour, "Awake");
			}
		}

		internal static void Awaken(GameObject root)
		{
			List<Component> all = new List<Component>();
			root.CollectComponents(all);
			foreach (Component component in all)
				Awaken(component);
		}

		static void Load(int scene)
		{
			Application.loadedLevel = scene;
			Say("scene " + scene + " loaded");
			int first = sObjects.Count;
			sBuilding = true;
			try
			{
				if (BuildScene != null)
					BuildScene(scene);
			}
			finally
			{
				sBuilding = false;
			}
			List<GameObject> created = sObjects.GetRange(first, sObjects.Count - first);
			List<Component> all = new List<Component>();
			foreach (GameObject go in created)
			{
				foreach (Component component in go.mComponents)
					all.Add(component);
			}
			foreach (Component component in all)
			{
				if (!component.gameObject.mIsPrefab)
					Awaken(component);
			}
		}

		// Calls a message by name (public or not, on the class or a base class); an IEnumerator result runs as a coroutine.
		public static bool Send(Component target, string message, params object[] args)
		{
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (behaviour == null)
				return false;
			MethodInfo method = FindMethod(behaviour.GetType(), message, args.Length);
			if (method == null)
				return false;
			try
			{
				object result = method.Invoke(behaviour, args);
				if (result is IEnumerator)
					StartCoroutine(behaviour, (IEnumerator)result);
			}
			catch (TargetInvocationException exception)
			{
				Debug.LogError(exception.InnerException.GetType().Name + ": " + exception.InnerException.Message + " (" + behaviour.GetType().Name + "." + message + ")\n" + exception.InnerException.StackTrace);
			}
			return true;
		}

		static MethodInfo FindMethod(Type type, string name, int argumentCount)
		{
			string key = type.FullName + "." + name + "/" + argumentCount;
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found))
				return found;
			for (Type current = type; current != null && current != typeof(MonoBehaviour); current = current.BaseType)
			{
				foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == name && method.GetParameters().Length == argumentCount)
					{
						found = method;
						break;
					}
				}
				if (found != null)
					break;
			}
			sMethods[key] = found;
			return found;
		}

		// Sends a message to every script of a game object.
		public static void SendToObject(GameObject go, string message, params object[] args)
		{
			foreach (Component component in go.mComponents.ToArray())
			{
				if (component.mAlive && component is MonoBehaviour && ((MonoBehaviour)component).enabled)
					Send(component, message, args);
			}
		}

		public static void SendToAll(string message, params object[] args)
		{
			foreach (GameObject go in LiveObjects())
				SendToObject(go, message, args);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine();
			coroutine.mOwner = owner;
			coroutine.mRoutine = routine;
			sCoroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		static void Advance(Coroutine coroutine)
		{
			bool more;
			try
			{
				more = coroutine.mRoutine.MoveNext();
			}
			catch (Exception exception)
			{
				Debug.LogError(exception.GetType().Name + ": " + exception.Message + " (coroutine of " + coroutine.mOwner.GetType().Name + ")\n" + exception.StackTrace);
				more = false;
			}
			if (!more)
			{
				coroutine.mDone = true;
				return;
			}
			object current = coroutine.mRoutine.Current;
			coroutine.mResumeFrame = Time.frameCount + 1;
			coroutine.mResumeTime = 0;
			coroutine.mWaitFor = null;
			if (current is WaitForSeconds)
				coroutine.mResumeTime = Time.time + ((WaitForSeconds)current).mSeconds;
			else if (current is Coroutine)
				coroutine.mWaitFor = (Coroutine)current;
		}

		static bool Ready(Coroutine coroutine)
		{
			if (Time.frameCount < coroutine.mResumeFrame || Time.time < coroutine.mResumeTime)
				return false;
			return coroutine.mWaitFor == null || ((Coroutine)coroutine.mWaitFor).mDone;
		}

		internal static void Destroy(Object obj)
		{
			if (!Object.IsNull(obj))
				sToDestroy.Add(obj);
		}

		static void Kill(GameObject go)
		{
			if (!go.mAlive)
				return;
			foreach (Component component in go.mComponents.ToArray())
				KillComponent(component);
			go.mAlive = false;
			foreach (Transform child in go.transform.mChildren.ToArray())
				Kill(child.gameObject);
		}

		static void KillComponent(Component component)
		{
			if (!component.mAlive)
				return;
			if (component is MonoBehaviour && ((MonoBehaviour)component).mAwoken)
				Send(component, "OnDestroy");
			component.mAlive = false;
			if (component is AudioSource)
				((AudioSource)component).mPlaying = false;
		}

		internal static void LoadLevel(int level)
		{
			sLevelToLoad = level;
		}

		// Runs one frame of Time.deltaTime with the input the host set for it.
		public static void Step()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			List<GameObject> objects = LiveObjects();
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
			{
				foreach (Component component in go.mComponents)
				{
					if (component is MonoBehaviour && component.mAlive && ((MonoBehaviour)component).mAwoken)
						behaviours.Add((MonoBehaviour)component);
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.mAlive && !behaviour.mStarted)
				{
					behaviour.mStarted = true;
					Send(behaviour, "Start");
				}
			}
			Physics.CheckTriggers();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.mAlive && behaviour.mStarted && behaviour.enabled && behaviour.gameObject.mAlive)
					Send(behaviour, "Update");
			}
			foreach (Coroutine coroutine in sCoroutines.ToArray())
			{
				if (coroutine.mDone)
					continue;
				if (!coroutine.mOwner.mAlive)
				{
					coroutine.mDone = true;
					continue;
				}
				if (Ready(coroutine))
					Advance(coroutine);
			}
			sCoroutines.RemoveAll(delegate(Coroutine c) { return c.mDone; });
			foreach (GameObject go in objects)
			{
				foreach (Component component in go.mComponents)
				{
					if (!component.mAlive)
						continue;
					if (component is Animation)
						((Animation)component).Advance(Time.deltaTime);
					else if (component is AudioSource)
						((AudioSource)component).Advance();
				}
			}
			GUI.sLabels.Clear();
			// OnGUI runs once per frame, after animations and sounds advance, whereas Unity may
			// call it several times a frame, once for each GUI event such as layout and repaint.
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.mAlive && behaviour.enabled)
					Send(behaviour, "OnGUI");
			}
			EndFrame();
		}

		static void EndFrame()
		{
			foreach (Object obj in sToDestroy.ToArray())
			{
				if (obj is GameObject)
				{
					GameObject go = (GameObject)obj;
					Kill(go);
					if (go.transform.mParent != null)
						go.transform.mParent.mChildren.Remove(go.transform);
				}
				else if (obj is Component)
				{
					KillComponent((Component)obj);
				}
				else
				{
					obj.mAlive = false;
				}
			}
			sToDestroy.Clear();
			sObjects.RemoveAll(delegate(GameObject go) { return !go.mAlive; });
			if (sLevelToLoad >= 0)
			{
				int level = sLevelToLoad;
				sLevelToLoad = -1;
				foreach (GameObject go in sObjects.ToArray())
				{
					if (go.transform.mParent == null && !go.mKeep)
						Kill(go);
				}
				sObjects.RemoveAll(delegate(GameObject go) { return !go.mAlive; });
				Load(level);
			}
		}
	}

	public static class Application
	{
		public static int loadedLevel;

		public static void LoadLevel(int index)
		{
			Engine.LoadLevel(index);
		}

		public static void OpenURL(string url)
		{
			// The URL is only reported to the host, whereas Unity opens it with the system's
			// browser or handler.
			Engine.Say("URL opened: " + url);
		}

		public static void Quit()
		{
			// Only the request is flagged and reported, whereas Unity ends the player (the editor
			// ignores Quit).
			Engine.QuitRequested = true;
			Engine.Say("quit");
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame is exactly a thirtieth of a second of game time, whereas in Unity deltaTime
		/// is measured frame by frame.
		/// </summary>
		public static float deltaTime = 1f / 30f;
		public static float time;
		public static int frameCount;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is fixed at 800 by 480, whereas in Unity these values come from the display
		/// or window.
		/// </summary>
		public static int width = 800;
		public static int height = 480;
		public static int sleepTimeout;
	}

	public static class TouchScreenKeyboard
	{
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>
	/// Only these two keys exist here, whereas Unity's KeyCode names every key and mouse or
	/// joystick button.
	/// </summary>
	public enum KeyCode
	{
		None,
		Escape
	}

	public static class Input
	{
		public static bool multiTouchEnabled = true;
		// Host hooks: what the player does in the coming frame.
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;
		public static bool mouseDown, mouseHeld, mouseUp;
		public static List<KeyCode> keysHeld = new List<KeyCode>();
		public static float horizontal, vertical;
		public static Vector3 acceleration;

		internal static void Clear()
		{
			touches = new Touch[0];
			mouseDown = mouseHeld = mouseUp = false;
			keysHeld.Clear();
			horizontal = vertical = 0;
			acceleration = Vector3.zero;
		}

		/// <summary>
		/// Only button 0 can report anything here and any other button gives false, whereas Unity
		/// reports the right and middle buttons too.
		/// </summary>
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			if (axisName == "Horizontal")
				return horizontal;
			if (axisName == "Vertical")
				return vertical;
			// A name other than Horizontal or Vertical gives 0 here, whereas Unity throws an
			// ArgumentException for an axis not set up in its input settings.
			return 0;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> sInts = new Dictionary<string, int>();
		static Dictionary<string, string> sStrings = new Dictionary<string, string>();
		static string sFile;

		// Host hook: keep the prefs in a plain text file (null: in memory only), loading what it holds.
		public static void UseFile(string file)
		{
			sFile = file;
			sInts.Clear();
			sStrings.Clear();
			if (file == null || !File.Exists(file))
				return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				if (parts[1] == "int")
					sInts[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
				else
					sStrings[parts[0]] = parts[2];
			}
		}

		public static IEnumerable<string> Lines()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in sInts)
				lines.Add(pair.Key + "\tint\t" + pair.Value.ToString(CultureInfo.InvariantCulture));
			foreach (KeyValuePair<string, string> pair in sStrings)
				lines.Add(pair.Key + "\tstring\t" + pair.Value);
			lines.Sort(StringComparer.Ordinal);
			return lines;
		}

		/// <summary>
		/// Every SetInt and SetString rewrites the whole file at once, whereas Unity keeps changes
		/// in memory until PlayerPrefs.Save or a normal quit.
		/// </summary>
		static void Save()
		{
			if (sFile != null)
				File.WriteAllLines(sFile, Lines());
		}

		public static int GetInt(string key)
		{
			int value;
			return sInts.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			sStrings.Remove(key);
			sInts[key] = value;
			Save();
		}

		public static string GetString(string key)
		{
			string value;
			return sStrings.TryGetValue(key, out value) ? value : "";
		}

		public static void SetString(string key, string value)
		{
			sInts.Remove(key);
			sStrings[key] = value;
			Save();
		}

		public static bool HasKey(string key)
		{
			return sInts.ContainsKey(key) || sStrings.ContainsKey(key);
		}
	}

	public static class Resources
	{
		static Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		// The art is missing: a blank placeholder named by its path.
		public static Object Load(string path)
		{
			Object found;
			if (!sLoaded.TryGetValue(path, out found))
			{
				// Any path gives an object here and never null, whereas Unity gives null for a
				// path with no asset; paths under Music/ give an AudioClip, all others a
				// Texture2D, and the same object comes back each time.
				if (path.StartsWith("Music/"))
					found = new AudioClip();
				else
					found = new Texture2D();
				found.name = path;
				sLoaded[path] = found;
			}
			return found;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is freed here and the operation only carries the next frame's number,
			// whereas Unity unloads assets that nothing references.
			AsyncOperation operation = new AsyncOperation();
			operation.mDoneFrame = Time.frameCount + 1;
			return operation;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// This is always true here, whereas in Unity it is true only in the editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild = true;

		public static void Log(object message)
		{
			Engine.Say("log: " + message);
		}

		public static void LogError(object message)
		{
			Engine.Say("error: " + message);
		}

		/// <summary>
		/// Nothing is drawn, whereas Unity draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 direction, Color color)
		{
		}

		/// <summary>
		/// Nothing is paused, whereas Unity pauses the editor's play mode.
		/// </summary>
		public static void Break()
		{
		}
	}

	public static class GUI
	{
		internal static List<string> sLabels = new List<string>();

		public static IList<string> Labels
		{
			get { return sLabels; }
		}

		public static void Label(Rect position, string text)
		{
			// Only the text is kept, for the host to read through Labels; the position is ignored
			// and nothing is drawn, unlike Unity.
			sLabels.Add(text);
		}
	}
}
