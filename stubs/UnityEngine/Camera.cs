// Stand-in for Unity's Camera and colliders: an orthographic camera's screen-to-world mapping and a real ray-sphere test (no rendering, no physics engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;


		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>For an orthographic camera: the screen centre is the camera's position; orthographicSize is half the height.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize * 2f / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width * 0.5f) * unit, c.y + (p.y - Screen.height * 0.5f) * unit, c.z + p.z);
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			Camera s = (Camera)src;
			orthographic = s.orthographic;
			orthographicSize = s.orthographicSize;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;

		/// <summary>A ray-sphere test in world space; the radius scales with the largest world scale axis.</summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(scale, center);
			float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
			Vector3 d = ray.direction.normalized;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, d);
			float q = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - q;
			if (disc < 0f)
			{
				return false;
			}
			float s = (float)Math.Sqrt(disc);
			float t = -b - s;
			if (t < 0f)
			{
				t = -b + s;
			}
			if (t < 0f || t > maxDistance)
			{
				return false;
			}
			hitInfo.distance = t;
			hitInfo.point = ray.origin + d * t;
			hitInfo.collider = this;
			return true;
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			SphereCollider s = (SphereCollider)src;
			enabled = s.enabled;
			radius = s.radius;
			center = s.center;
		}
	}
}
