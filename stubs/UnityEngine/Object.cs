// Plain stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, Transform):
// only what the game's scripts and the host call. Not Unity's code: written from the scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool mAlive;
		private string mName = "";

		public Object()
		{
			mAlive = !(this is Component);
		}

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		internal static bool IsNull(Object o)
		{
			return (object)o == null || !o.mAlive;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			return this == (other as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// Gives only the bare name in this stub, while Unity's ToString adds the object's type
			// in parentheses after the name, so text built from objects here is shorter than it
			// would be in Unity.
			return name;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject)
				return Cloner.CloneHierarchy((GameObject)original, null);
			if (original is Component)
			{
				Component component = (Component)original;
				Dictionary<Object, Object> map = new Dictionary<Object, Object>();
				Cloner.CloneHierarchy(component.gameObject, map);
				return map[component];
			}
			Object copy = original.ShallowCopy();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform root = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			root.position = position;
			root.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.LiveObjects())
			{
				Component found = go.GetComponent(type);
				if (found != null)
					return found;
			}
			return null;
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null)
				go.transform.root.gameObject.mKeep = true;
		}
	}

	// Copies a hierarchy as Instantiate does, pointing every field that refers inside the original at the copy.
	internal static class Cloner
	{
		internal static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map)
		{
			if (map == null)
				map = new Dictionary<Object, Object>();
			List<Component> copies = new List<Component>();
			GameObject root = CopyObject(original, map, copies);
			root.name = original.name + "(Clone)";
			root.transform.mParent = null;
			foreach (Component copy in copies)
				Remap(copy, map);
			foreach (Component copy in copies)
				copy.OnCloned(map);
			root.transform.position = original.transform.position;
			root.transform.rotation = original.transform.rotation;
			Engine.Awaken(root);
			return root;
		}

		static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map, List<Component> copies)
		{
			GameObject copy = new GameObject(original.name, false);
			copy.tag = original.tag;
			copy.layer = original.layer;
			map[original] = copy;
			foreach (Component component in original.mComponents)
			{
				Component clone = (Component)component.ShallowCopy();
				clone.mAlive = true;
				clone.mGameObject = copy;
				MonoBehaviour behaviour = clone as MonoBehaviour;
				if (behaviour != null)
				{
					behaviour.mAwoken = false;
					behaviour.mStarted = false;
				}
				map[component] = clone;
				copy.mComponents.Add(clone);
				copies.Add(clone);
				if (clone is Transform)
					copy.mTransform = (Transform)clone;
			}
			foreach (Transform child in original.transform.mChildren)
				CopyObject(child.gameObject, map, copies);
			return copy;
		}

		static void Remap(object target, Dictionary<Object, Object> map)
		{
			for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(target);
					Object reference = value as Object;
					Object mapped;
					if ((object)reference != null && map.TryGetValue(reference, out mapped))
					{
						field.SetValue(target, mapped);
					}
					else if (value is Array && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType()))
					{
						Array array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							Object element = array.GetValue(i) as Object;
							if ((object)element != null && map.TryGetValue(element, out mapped))
								array.SetValue(mapped, i);
						}
						field.SetValue(target, array);
					}
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mKeep;
		internal bool mIsPrefab;
		private string mTag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			if (withTransform)
			{
				mTransform = new Transform();
				Attach(mTransform);
			}
			Engine.Register(this);
		}

		public string tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		/// <summary>
		/// Only compares the two strings in this stub: a tag that is not defined just gives false
		/// here, whereas Unity throws for an undefined tag.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return mTag == tag;
		}

		internal void Attach(Component component)
		{
			component.mGameObject = this;
			component.mAlive = true;
			mComponents.Add(component);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type) == null)
					AddComponent(require.m_Type == typeof(Collider) ? typeof(BoxCollider) : require.m_Type == typeof(Renderer) ? typeof(MeshRenderer) : require.m_Type);
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			Engine.Awaken(component);
			return component;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in mComponents)
			{
				if (component.mAlive && type.IsInstanceOfType(component))
					return component;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in transform.mChildren)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			CollectComponents(list);
			return list.ToArray();
		}

		internal void CollectComponents<T>(List<T> list) where T : Component
		{
			foreach (Component component in mComponents)
			{
				if (component.mAlive && component is T)
					list.Add((T)component);
			}
			foreach (Transform child in transform.mChildren)
				child.gameObject.CollectComponents(list);
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which poses the object as the clip stands at
		/// the given time. Calls such as the splashes' reset to time 0 therefore leave every
		/// transform as it was.
		/// </summary>
		public void SampleAnimation(AnimationClip clip, float time)
		{
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws. Matching
		/// is a plain string comparison over Engine.LiveObjects, and the first match wins.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.tag == tag)
					return go;
			}
			return null;
		}

		/// <summary>
		/// An undefined tag gives an empty array in this stub, whereas Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.tag == tag)
					found.Add(go);
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.transform; }
		}

		public override string name
		{
			get { return mGameObject.name; }
			set { mGameObject.name = value; }
		}

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public bool CompareTag(string tag)
		{
			return mGameObject.CompareTag(tag);
		}

		public T GetComponent<T>() where T : Component
		{
			return mGameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return mGameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return mGameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return mGameObject.GetComponentsInChildren<T>();
		}

		// Fixes what a field copy can't after Instantiate (own lists, per-copy state).
		internal virtual void OnCloned(Dictionary<Object, Object> map)
		{
		}

		// What Unity does for a built-in component when its object wakes (play on awake...).
		internal virtual void OnAwake()
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken;
		internal bool mStarted;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type;

		public RequireComponent(Type type)
		{
			m_Type = type;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int mDoneFrame;

		public bool isDone
		{
			get { return Time.frameCount >= mDoneFrame; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal int mResumeFrame;
		internal float mResumeTime;
		internal YieldInstruction mWaitFor;
		internal bool mDone;
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		private Vector3 mLocalPosition = Vector3.zero;
		private Quaternion mLocalRotation = Quaternion.identity;
		private Vector3 mLocalScale = Vector3.one;

		internal override void OnCloned(Dictionary<Object, Object> map)
		{
			List<Transform> children = new List<Transform>();
			foreach (Transform child in mChildren)
				children.Add((Transform)map[child]);
			mChildren = children;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(mChildren).GetEnumerator();
		}

		public Transform root
		{
			get { return mParent == null ? this : mParent.root; }
		}

		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 position = this.position;
				Quaternion rotation = this.rotation;
				Vector3 scale = lossyScale;
				if (mParent != null)
					mParent.mChildren.Remove(this);
				mParent = value;
				if (mParent != null)
					mParent.mChildren.Add(this);
				this.position = position;
				this.rotation = rotation;
				Vector3 parentScale = mParent == null ? Vector3.one : mParent.lossyScale;
				mLocalScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
			}
		}

		static float Divide(float a, float b)
		{
			return b == 0 ? a : a / b;
		}

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 scale = lossyScale;
			return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void LookAt(Vector3 target)
		{
			Vector3 direction = target - position;
			if (direction != Vector3.zero)
				rotation = Quaternion.LookRotation(direction);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform current = this; current != null; current = current.mParent)
			{
				if (current == parent)
					return true;
			}
			return false;
		}

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.mChildren)
				{
					if (child.gameObject.name == part && child.mAlive)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}
	}
}
