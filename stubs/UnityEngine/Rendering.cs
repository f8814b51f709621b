// Plain stand-in for Unity's rendering objects: nothing is drawn, the host reads what would show
// (renderers, materials, textures, texts, particles, the camera's projection).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		/// <summary>
		/// Every texture reports 256 by 256 here, where in Unity the size comes from the image.
		/// </summary>
		public int width = 256;
		public int height = 256;
	}

	public class Texture2D : Texture
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = Vector2.one;
		private Dictionary<string, Color> mColors = new Dictionary<string, Color>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			mColors = new Dictionary<string, Color>(source.mColors);
		}

		public void SetColor(string propertyName, Color color)
		{
			mColors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color color;
			return mColors.TryGetValue(propertyName, out color) ? color : Color.white;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			// Only _MainTex is stored here and other property names are ignored, unlike Unity,
			// which keeps an offset for each texture property.
			if (propertyName == "_MainTex")
				mainTextureOffset = offset;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material mMaterial;
		private bool mInstanced;

		// The renderer's own copy of its material, made on first use.
		public Material material
		{
			get
			{
				if (!mInstanced)
				{
					mMaterial = mMaterial == null ? new Material() : new Material(mMaterial);
					mInstanced = true;
				}
				return mMaterial;
			}
			set
			{
				mMaterial = value;
				mInstanced = true;
			}
		}

		public Material sharedMaterial
		{
			get
			{
				if (mMaterial == null)
					mMaterial = new Material();
				return mMaterial;
			}
			set
			{
				mMaterial = value;
				mInstanced = false;
			}
		}

		internal override void OnCloned(Dictionary<Object, Object> map)
		{
			mInstanced = false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public Vector3 worldVelocity;
		public int emitted;

		public void Emit(int count)
		{
			// Only counts here, unlike Unity, which creates the particles.
			emitted += count;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		// Host hooks: a 2D menu camera projects orthographically.
		public bool orthographic;
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.LiveObjects())
				{
					// The camera's enabled flag is not checked here, unlike Unity, which returns
					// the first enabled camera tagged MainCamera.
					if (go.tag == "MainCamera" && go.GetComponent<Camera>() != null)
						return go.GetComponent<Camera>();
				}
				return null;
			}
		}

		float Aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		// Half the view's height at distance `depth`.
		float HalfHeight(float depth)
		{
			return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * halfHeight * Aspect,
				(position.y / Screen.height * 2 - 1) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(local.z);
			if (halfHeight == 0)
				return new Vector3(-1, -1, local.z);
			return new Vector3((local.x / (halfHeight * Aspect) + 1) * Screen.width / 2,
				(local.y / halfHeight + 1) * Screen.height / 2, local.z);
		}
	}
}
