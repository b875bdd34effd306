// Stand-in for Unity's asset types: ScriptableObject, TextAsset, AudioClip, Sprite, Mesh and MeshFilter (no rendering, no sound).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			// Only runs the constructor, a non-public one included; Unity also calls the new
			// instance's Awake and OnEnable.
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this(new byte[0])
		{
		}

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
		{
		}

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public byte[] bytes
		{
			get { return (byte[])m_bytes.Clone(); }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_bytes); }
		}
	}

	public sealed class AudioClip : Object
	{
		/// <summary>Seconds; the host sets it (the clip is silent).</summary>
		public float length { get; set; }
	}



	public sealed class Sprite : Object
	{
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Color[] m_colors = new Color[0];
		Vector2[] m_uv = new Vector2[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = (Color[])(value ?? new Color[0]).Clone(); }
		}


		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = (Vector2[])(value ?? new Vector2[0]).Clone(); }
		}



		internal Mesh Copy()
		{
			return new Mesh { name = name + " Instance", m_vertices = m_vertices, m_colors = m_colors, m_uv = m_uv };
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_shared;
		bool m_owned;

		public Mesh sharedMesh
		{
			get { return m_shared; }
			set
			{
				m_shared = value;
				m_owned = false;
			}
		}

		/// <summary>This filter's own copy of the shared mesh, made on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_owned && m_shared != null)
				{
					m_shared = m_shared.Copy();
					m_owned = true;
				}
				return m_shared;
			}
			set { sharedMesh = value; }
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			m_shared = ((MeshFilter)src).m_shared;
		}
	}
}
