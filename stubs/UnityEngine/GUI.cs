// Stand-in for Unity's immediate-mode GUI: buttons answer the host's presses, boxes and buttons are recorded (no drawing).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		static string s_pressCaption;
		static int s_pressNth;
		static bool s_armed;
		static bool s_inPass;
		static Dictionary<string, int> s_seen = new Dictionary<string, int>();
		static List<string> s_boxes = new List<string>();
		static List<string> s_buttons = new List<string>();

		public static Color color { get; set; } = Color.white;

		internal static void Reset()
		{
			s_pressCaption = null;
			s_armed = false;
			s_inPass = false;
			s_seen = new Dictionary<string, int>();
			s_boxes = new List<string>();
			s_buttons = new List<string>();
			color = Color.white;
		}

		internal static void Press(string caption, int nth)
		{
			s_pressCaption = caption.Trim();
			s_pressNth = nth;
			s_armed = false;
		}

		internal static void BeginFrame()
		{
			s_seen.Clear();
			s_boxes = new List<string>();
			s_buttons = new List<string>();
			s_armed = s_pressCaption != null;
			s_inPass = true;
		}

		internal static void EndFrame()
		{
			s_inPass = false;
			if (s_armed)
			{
				s_pressCaption = null;
				s_armed = false;
			}
			Engine.GuiBoxes = s_boxes;
			Engine.GuiButtons = s_buttons;
		}

		/// <summary>Records a button caption; true once for the caption the host pressed (spaces around it ignored).</summary>
		internal static bool Button(string caption)
		{
			if (!s_inPass)
			{
				return false;
			}
			s_buttons.Add(caption);
			string key = caption.Trim();
			s_seen.TryGetValue(key, out int n);
			s_seen[key] = ++n;
			if (s_armed && key == s_pressCaption && n == s_pressNth)
			{
				s_pressCaption = null;
				s_armed = false;
				return true;
			}
			return false;
		}

		internal static void Box(string text)
		{
			if (s_inPass)
			{
				s_boxes.Add(text);
			}
		}

		public static bool Button(Rect position, string text)
		{
			return Button(text);
		}

		public static void Box(Rect position, string text)
		{
			Box(text);
		}

		public static int Toolbar(Rect position, int selected, string[] texts)
		{
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				if (Button(texts[i]))
				{
					result = i;
				}
			}
			return result;
		}
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.Button(text);
		}

		public static void Box(string text, params GUILayoutOption[] options)
		{
			GUI.Box(text);
		}

		/// <summary>
		/// Empty here, so nothing is laid out; Unity's GUILayout places the controls between
		/// BeginHorizontal and EndHorizontal side by side in a row.
		/// </summary>
		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		/// <summary>
		/// The height argument is ignored and the option carries nothing, unlike Unity, where it
		/// gives the control a fixed height.
		/// </summary>
		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}
	}
}
