// Stand-in for Unity's Transform: hierarchy, positions composed with parent position and scale; rotation kept, not applied.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 position
		{
			// The parent's rotation is never applied to the child's offset, unlike Unity, where a
			// rotated parent also turns its children's world positions.
			get { return m_parent == null ? m_localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_localPosition); }
			set { m_localPosition = m_parent == null ? value : Divide(value - m_parent.position, m_parent.lossyScale); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}



		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			// A zero scale on an axis gives 0 on that axis instead of a division by zero.
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == m_parent)
			{
				return;
			}
			bool before = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			AttachTo(newParent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				m_localScale = m_parent == null ? scale : Divide(scale, m_parent.lossyScale);
			}
			Engine.ActiveChanged(gameObject, before);
		}

		internal void AttachTo(Transform newParent)
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if (newParent != null)
			{
				newParent.m_children.Add(this);
			}
		}

		public Transform root
		{
			get { return m_parent == null ? this : m_parent.root; }
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}


		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			Transform s = (Transform)src;
			m_localScale = s.m_localScale;
			if (s.m_parent != null && m_parent != null)
			{
				m_localPosition = s.m_localPosition;
				m_localRotation = s.m_localRotation;
			}
		}
	}
}
