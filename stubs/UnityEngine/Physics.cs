// Stand-in for the Unity engine's Collider, BoxCollider, Ray, RaycastHit and Physics.RaycastAll (UnityEngine):
// rays along z against the x/y rectangles of box colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public struct Ray
	{
		public Vector3 origin;

		// Rays run along z here: the direction is not kept.
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public static class Physics
	{
		// Every enabled box collider of an active object whose x/y rectangle holds the ray's x/y and which is not
		// behind the ray's origin; nearest first. Box: transform.position + center, half size = size * localScale / 2.
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
				{
					BoxCollider box = c as BoxCollider;
					if (box == null || box.destroyed || !box.enabled)
						continue;
					Vector3 scale = go.transform.localScale;
					Vector3 center = go.transform.position + box.center;
					float halfX = Mathf.Abs(box.size.x * scale.x) / 2f;
					float halfY = Mathf.Abs(box.size.y * scale.y) / 2f;
					float halfZ = Mathf.Abs(box.size.z * scale.z) / 2f;
					if (ray.origin.x < center.x - halfX || ray.origin.x > center.x + halfX)
						continue;
					if (ray.origin.y < center.y - halfY || ray.origin.y > center.y + halfY)
						continue;
					if (center.z + halfZ < ray.origin.z)
						continue;
					RaycastHit hit = new RaycastHit();
					hit.collider = box;
					hit.distance = center.z - ray.origin.z;
					hit.point = new Vector3(ray.origin.x, ray.origin.y, center.z);
					hits.Add(hit);
				}
			}
			hits.Sort(delegate(RaycastHit a, RaycastHit b) { return a.distance.CompareTo(b.distance); });
			return hits.ToArray();
		}
	}
}
