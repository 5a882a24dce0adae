// Stand-in for UnityEngine.Physics (Unity engine): no simulation; a ray hits the world-space bounds of the box colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = RaycastAll(ray, float.MaxValue);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, float.MaxValue);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			List<float> near = new List<float>();
			foreach (Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)o;
				Bounds bounds = new Bounds(box.transform.TransformPoint(box.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
					bounds.Encapsulate(box.transform.TransformPoint(box.center + Vector3.Scale(box.size, corner)));
				}
				float t;
				if (Hit(bounds, ray, out t) && t <= distance)
				{
					int at = near.FindIndex(n => n > t);
					at = at < 0 ? near.Count : at;
					near.Insert(at, t);
					hits.Insert(at, new RaycastHit { point = ray.origin + ray.direction * t, collider = box });
				}
			}
			return hits.ToArray();
		}

		static bool Hit(Bounds b, Ray ray, out float near)
		{
			near = 0f;
			float far = float.MaxValue;
			for (int a = 0; a < 3; a++)
			{
				float o = At(ray.origin, a), d = At(ray.direction, a), lo = At(b.min, a), hi = At(b.max, a);
				if (Mathf.Abs(d) < 1e-6f)
				{
					if (o < lo || o > hi)
						return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			return near <= far;
		}

		static float At(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		}
	}
}
