// Plain stand-in for Unity's physics: axis-aligned boxes and rays, a character controller that stops
// against solid boxes, and trigger messages. Nothing else is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			get { return collider.transform; }
		}
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;

		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}

		public Transform transform
		{
			get { return collider.transform; }
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The world box: min and max corners.
		internal abstract void GetBox(out Vector3 min, out Vector3 max);

		internal static void Box(Transform transform, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
		{
			Vector3 worldCenter = transform.TransformPoint(center);
			Vector3 scale = transform.lossyScale;
			Vector3 half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
			min = worldCenter - half;
			max = worldCenter + half;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			Box(transform, center, size, out min, out max);
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center = new Vector3(0, 0.5f, 0);
		public float radius = 0.5f;
		public float height = 1;
		public CollisionFlags collisionFlags;

		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			// The controller is a box here, with width and depth twice the radius. Unity collides
			// a capsule and also slides along slopes and climbs steps.
			Box(transform, center, new Vector3(radius * 2, height, radius * 2), out min, out max);
		}

		// Moves axis by axis, stopping at the face of each solid box in the way.
		public CollisionFlags Move(Vector3 motion)
		{
			collisionFlags = CollisionFlags.None;
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			List<Collider> solids = new List<Collider>();
			foreach (Collider other in Physics.AllColliders())
			{
				if (other != this && !other.isTrigger && !other.transform.IsChildOf(transform))
					solids.Add(other);
			}
			int[] axes = { 0, 2, 1 };
			foreach (int axis in axes)
			{
				float delta = motion[axis];
				if (delta == 0)
					continue;
				Vector3 min, max;
				GetBox(out min, out max);
				Collider blocker = null;
				foreach (Collider other in solids)
				{
					Vector3 otherMin, otherMax;
					other.GetBox(out otherMin, out otherMax);
					if (!Physics.Overlap(min, max, otherMin, otherMax, axis))
						continue;
					float room = delta > 0 ? otherMin[axis] - max[axis] : otherMax[axis] - min[axis];
					if (delta > 0 ? (room >= -0.001f && room < delta) : (room <= 0.001f && room > delta))
					{
						delta = room;
						blocker = other;
					}
				}
				Vector3 step = Vector3.zero;
				step[axis] = delta;
				transform.position += step;
				if (blocker != null)
				{
					Vector3 normal = Vector3.zero;
					normal[axis] = motion[axis] > 0 ? -1 : 1;
					collisionFlags |= axis != 1 ? CollisionFlags.Sides : (motion[axis] > 0 ? CollisionFlags.Above : CollisionFlags.Below);
					ControllerColliderHit hit = new ControllerColliderHit();
					hit.collider = blocker;
					hit.normal = normal;
					GetBox(out min, out max);
					hit.point = (min + max) * 0.5f - Vector3.Scale(normal, (max - min) * 0.5f);
					hits.Add(hit);
				}
			}
			foreach (ControllerColliderHit hit in hits)
			{
				if (mAlive)
					Engine.SendToObject(gameObject, "OnControllerColliderHit", hit);
			}
			return collisionFlags;
		}
	}

	public static class LayerMask
	{
		static Dictionary<string, int> sLayers = new Dictionary<string, int>();

		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
			}
			int layer;
			if (!sLayers.TryGetValue(layerName, out layer))
			{
				// A name that is not defined gets a new layer number here, counting up from 8.
				// Unity returns -1 for a layer name that is not defined. Built-in names other than
				// the four listed, such as UI, also land here.
				layer = 8 + sLayers.Count;
				sLayers[layerName] = layer;
			}
			return layer;
		}
	}

	public static class Physics
	{
		internal static HashSet<KeyValuePair<Collider, Collider>> sContacts = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static List<Collider> AllColliders()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				foreach (Component component in go.mComponents)
				{
					Collider collider = component as Collider;
					if (collider != null && collider.enabled)
						colliders.Add(collider);
				}
			}
			return colliders;
		}

		// Do the boxes overlap on the two axes other than `skipAxis` (-1: on all three)?
		internal static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax, int skipAxis)
		{
			for (int axis = 0; axis < 3; axis++)
			{
				if (axis != skipAxis && (aMax[axis] <= bMin[axis] || bMax[axis] <= aMin[axis]))
					return false;
			}
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 ray = direction.normalized;
			bool found = false;
			foreach (Collider collider in AllColliders())
			{
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				Vector3 min, max;
				// Every collider, a character controller included, is tested here as its box,
				// where Unity would use a capsule.
				collider.GetBox(out min, out max);
				float enter = 0, exit = distance;
				int enterAxis = -1;
				bool miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					if (Mathf.Abs(ray[axis]) < 1e-8f)
					{
						miss = origin[axis] < min[axis] || origin[axis] > max[axis];
						continue;
					}
					float t1 = (min[axis] - origin[axis]) / ray[axis];
					float t2 = (max[axis] - origin[axis]) / ray[axis];
					if (t1 > t2)
					{
						float swap = t1;
						t1 = t2;
						t2 = swap;
					}
					if (t1 > enter)
					{
						enter = t1;
						enterAxis = axis;
					}
					exit = Mathf.Min(exit, t2);
					miss = enter > exit;
				}
				if (miss || enterAxis < 0 || (found && enter >= hitInfo.distance))
					continue;
				found = true;
				hitInfo.distance = enter;
				hitInfo.point = origin + ray * enter;
				hitInfo.collider = collider;
				Vector3 normal = Vector3.zero;
				normal[enterAxis] = ray[enterAxis] > 0 ? -1 : 1;
				hitInfo.normal = normal;
			}
			return found;
		}

		// Once a frame: each controller against each trigger, Enter / Stay / Exit to the scripts of both.
		internal static void CheckTriggers()
		{
			List<Collider> colliders = AllColliders();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider controller in colliders)
			{
				// Only character controllers set off trigger messages here. In Unity, any collider
				// on an object with a Rigidbody can enter a trigger.
				if (!(controller is CharacterController))
					continue;
				Vector3 min, max;
				controller.GetBox(out min, out max);
				foreach (Collider trigger in colliders)
				{
					if (!trigger.isTrigger || trigger == controller)
						continue;
					Vector3 otherMin, otherMax;
					trigger.GetBox(out otherMin, out otherMax);
					if (Overlap(min, max, otherMin, otherMax, -1))
						now.Add(new KeyValuePair<Collider, Collider>(controller, trigger));
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in now)
				Notify(pair, sContacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> pair in sContacts)
			{
				if (!now.Contains(pair) && pair.Key.mAlive && pair.Value.mAlive)
					Notify(pair, "OnTriggerExit");
			}
			sContacts = now;
		}

		static void Notify(KeyValuePair<Collider, Collider> pair, string message)
		{
			if (pair.Value.mAlive && pair.Key.mAlive)
				Engine.SendToObject(pair.Value.gameObject, message, pair.Key);
			if (pair.Value.mAlive && pair.Key.mAlive)
				Engine.SendToObject(pair.Key.gameObject, message, pair.Value);
		}
	}
}
