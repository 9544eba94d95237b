// Stand-in for Unity's physics queries: Physics.Raycast hits the enabled colliders of active
// objects by their world bounds, nearest first, within the distance and the layer mask. As in
// Unity, a collider that holds the ray's origin is not hit.
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		/// <summary>
		/// On a miss the collider is null, so this throws, where Unity's RaycastHit.transform gives
		/// null.
		/// </summary>
		public Transform transform { get { return collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				// The box is scaled but never turned, so a rotated BoxCollider keeps unrotated
				// bounds, where Unity's bounds enclose the rotated box.
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = Engine.Objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.components.OfType<Collider>())
				.Where(c => c.enabled && !c.destroyed && !c.bounds.Contains(ray.origin))
				.Select(c => { float d; bool hit = c.bounds.IntersectRay(ray, out d); return new RaycastHit { collider = hit && d <= maxDistance ? c : null, distance = d, point = ray.GetPoint(d) }; })
				.Where(h => h.collider != null)
				.OrderBy(h => h.distance)
				.FirstOrDefault();
			return hitInfo.collider != null;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), maxDistance, layerMask);
		}
	}
}
