// Helpers that build the objects a scene file would have held: blank art, named clips, boxes.
using UnityEngine;

/// <summary>
/// Creates named game objects and fits them with ready-set components: sprites whose material and
/// texture carry a name, audio sources and clips, animations built from named clips, box colliders
/// and particle emitters. Audio, Clips and Box reuse a component already on the object, so a repeat
/// call reconfigures it, while Sprite and Particles add a new one each time. Button, SpriteInOut
/// and Fading combine these builders. Prefab hands an object to Engine.MakePrefab and returns what
/// it was given, so the call can sit inside an assignment.
/// </summary>
public static class Kit
{
	public static GameObject Make(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		// Set after parenting, so with a parent the position is measured from it.
		go.transform.localPosition = localPosition;
		return go;
	}

	public static GameObject Make(string name)
	{
		return Make(name, null, Vector3.zero);
	}

	public static T Prefab<T>(T root) where T : Component
	{
		Engine.MakePrefab(root.gameObject);
		return root;
	}

	public static Transform Prefab(GameObject root)
	{
		Engine.MakePrefab(root);
		return root.transform;
	}

	public static MeshRenderer Sprite(GameObject go, string texture)
	{
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		// Every renderer gets its own new Material named after the texture argument; a null
		// texture leaves mainTexture unset, which Screenshot.Describe prints as "none".
		renderer.sharedMaterial = new Material();
		renderer.sharedMaterial.name = texture;
		if (texture != null)
		{
			renderer.sharedMaterial.mainTexture = new Texture2D();
			renderer.sharedMaterial.mainTexture.name = texture;
		}
		return renderer;
	}

	public static AudioClip Clip(string name, float length)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	public static AudioSource Audio(GameObject go, string clip, bool playOnAwake)
	{
		AudioSource source = go.GetComponent<AudioSource>();
		if (source == null)
			source = go.AddComponent<AudioSource>();
		source.playOnAwake = playOnAwake;
		if (clip != null)
			source.clip = Clip(clip, 1);
		return source;
	}

	// An Animation with clips of 0.5 s (or the length given after a name, "name:2"), none played at start.
	public static Animation Clips(GameObject go, params string[] names)
	{
		Animation animation = go.GetComponent<Animation>();
		if (animation == null)
			animation = go.AddComponent<Animation>();
		animation.playAutomatically = false;
		foreach (string entry in names)
		{
			// "appear:0.3" splits into "appear" and "0.3"; the invariant culture reads the dot in
			// any locale, and parts after a second colon are ignored.
			string[] parts = entry.Split(':');
			AnimationClip clip = new AnimationClip();
			clip.name = parts[0];
			if (parts.Length > 1)
				clip.length = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
			animation.AddClip(clip, parts[0]);
			// The first clip added becomes the default clip, unless a reused Animation already had
			// one.
			if (animation.clip == null)
				animation.clip = clip;
		}
		return animation;
	}

	public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
			box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	public static ParticleEmitter Particles(GameObject go, string texture)
	{
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		// Emission starts off, and the particle material is named but given no texture.
		emitter.emit = false;
		ParticleRenderer renderer = go.AddComponent<ParticleRenderer>();
		renderer.sharedMaterial = new Material();
		renderer.sharedMaterial.name = texture;
		return emitter;
	}

	// A Button (appear / disappear clips) whose box and sprite sit at `offset` from its root.
	public static Button Button(string name, Vector3 offset, Vector3 size)
	{
		GameObject go = Make(name);
		Button button = go.AddComponent<Button>();
		button.buttonTag = "";
		Clips(go, "appear:0.3", "disappear:0.3");
		// The root's collider and the child's sprite both sit at offset, so where a tap lands and
		// what is drawn line up.
		Box(go, offset, size, false);
		button.buttonRenderer = Sprite(Make(name, go.transform, offset), name);
		return button;
	}

	public static SpriteInAndOut SpriteInOut(string name, bool animated)
	{
		GameObject go = Make(name);
		SpriteInAndOut sprite = go.AddComponent<SpriteInAndOut>();
		if (animated)
			Clips(go, "appear", "disappear");
		sprite.spriteRenderer = Sprite(go, name);
		return sprite;
	}

	public static FadingSpriteInAndOut Fading(string name)
	{
		GameObject go = Make(name);
		FadingSpriteInAndOut sprite = go.AddComponent<FadingSpriteInAndOut>();
		sprite.fadeInDuration = 0.5f;
		sprite.fadeOutDuration = 0.5f;
		sprite.spriteRenderer = Sprite(go, name);
		return sprite;
	}
}
