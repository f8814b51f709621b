// What the screen would show, read off the stand-in: renderers, texts, buttons, pictures, particles,
// and in a level one line for Bulba.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Renders the scene as text for the session: Describe lists the scene index, then each live
/// object's visible sprite, text, picture, particles and button, then GUI labels and, in a level,
/// the player. ScreenPoint projects an object through Camera.main, aiming at the centre of its box
/// when it has one, and OnScreen checks the result against Screen's size. Find resolves a target
/// name for a tap, and Session then projects the object it returns.
/// </summary>
public static class Screenshot
{
	static string Format(float value)
	{
		// 1.5 prints as "1.5", 2 as "2" and 0.333 as "0.33", always with a dot.
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string Point(Vector3 point)
	{
		// Drops z; OnScreen uses it only to test whether the point is in front of the camera.
		return "(" + Format(point.x) + ", " + Format(point.y) + ")";
	}

	public static Vector3 ScreenPoint(GameObject go)
	{
		Vector3 world = go.transform.position;
		Collider collider = go.GetComponent<Collider>();
		// A button whose box sits at an offset is located at the box, not at its root; other
		// collider types fall back to the position.
		if (collider is BoxCollider)
			world = go.transform.TransformPoint(((BoxCollider)collider).center);
		Camera camera = Camera.main;
		return camera == null ? Vector3.zero : camera.WorldToScreenPoint(world);
	}

	public static bool OnScreen(Vector3 point)
	{
		// The edges count as on screen, so (0, 0) and (width, height) both pass.
		return point.z > 0 && point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height;
	}

	static string ButtonTag(GameObject go, bool visibleOnly)
	{
		Button button = go.GetComponent<Button>();
		// Button is checked before ButtonOffset; with visibleOnly, a hidden one gives null.
		if (button != null && (!visibleOnly || button.IsVisible))
			return button.buttonTag;
		ButtonOffset offset = go.GetComponent<ButtonOffset>();
		if (offset != null && (!visibleOnly || offset.IsVisible))
			return offset.buttonTag;
		return null;
	}

	// A visible button by its tag, a sign by "sign N", else a live object by its name.
	public static GameObject Find(string target)
	{
		List<GameObject> live = Engine.LiveObjects();
		// Signs and visible button tags are tried across all objects before any name, so a tag
		// wins even over an object with that name earlier in the list.
		foreach (GameObject go in live)
		{
			PancarteStatus sign = go.GetComponent<PancarteStatus>();
			if (sign != null && "sign " + sign.ID == target)
				return go;
			if (ButtonTag(go, true) == target)
				return go;
		}
		foreach (GameObject go in live)
		{
			if (go.name == target)
				return go;
		}
		return null;
	}

	public static List<string> Describe()
	{
		List<string> lines = new List<string>();
		lines.Add("show: scene " + Application.loadedLevel);
		foreach (GameObject go in Engine.LiveObjects())
		{
			Renderer renderer = go.GetComponent<Renderer>();
			// Particle renderers are skipped here and reported by the emitter line.
			if (renderer != null && renderer.enabled && !(renderer is ParticleRenderer))
			{
				Vector3 point = ScreenPoint(go);
				Material material = renderer.sharedMaterial;
				// With no main camera every enabled renderer is listed; otherwise it must project
				// on screen and have a material alpha above 0.
				if ((Camera.main == null || OnScreen(point)) && material.GetColor("_Color").a > 0)
				{
					lines.Add("  " + go.name + " at " + Point(point)
						+ " texture " + (material.mainTexture == null ? "none" : material.mainTexture.name)
						+ " offset " + Point(material.mainTextureOffset)
						+ " alpha " + Format(material.GetColor("_Color").a));
				}
			}
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null && text.text != "" && (renderer == null || renderer.enabled))
				lines.Add("  text \"" + text.text + "\"");
			GUITexture picture = go.GetComponent<GUITexture>();
			if (picture != null)
				lines.Add("  picture " + picture.texture.name + " inset " + picture.pixelInset);
			ParticleEmitter emitter = go.GetComponent<ParticleEmitter>();
			// An emitter is listed while emitting and also after it stops if it emitted anything.
			if (emitter != null && (emitter.emit || emitter.emitted > 0))
				lines.Add("  particles " + go.name + (emitter.emit ? " emitting" : "") + " emitted " + emitter.emitted);
			string tag = ButtonTag(go, true);
			if (tag != null)
				lines.Add("  button " + tag + " at " + Point(ScreenPoint(go)));
		}
		foreach (string label in GUI.Labels)
			lines.Add("  label \"" + label + "\"");
		if (PlayerStatus.Instance != null)
		{
			PlayerStatus player = PlayerStatus.Instance;
			lines.Add("  player at " + player.transform.position + " " + player.State
				+ " sushi " + player.ItemCount + "/" + LevelStatus.Instance.maxItemCount
				+ " bounces " + LevelStatus.Instance.jumpCount);
		}
		return lines;
	}
}
