// Stand-in for Unity's Input and Touch: one finger and the left mouse button, driven by the host (engine stand-in).
using System;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		enum Finger { Up, Down, Released }

		static Finger s_finger;
		static bool s_fingerNew;
		static bool s_fingerMoved;
		static Vector2 s_point;
		static Touch s_touch;
		static int s_touchCount;
		static bool s_mousePress;
		static bool s_mouseDown;
		static bool s_mouseHeld;
		static bool s_mouseUp;

		internal static void Reset()
		{
			s_finger = Finger.Up;
			s_fingerNew = s_fingerMoved = false;
			s_touch = new Touch();
			s_touchCount = 0;
			s_mousePress = s_mouseDown = s_mouseHeld = s_mouseUp = false;
		}

		internal static void SetTouch(float x, float y)
		{
			if (s_finger != Finger.Down)
			{
				s_finger = Finger.Down;
				s_fingerNew = true;
			}
			else if (s_point.x != x || s_point.y != y)
			{
				s_fingerMoved = true;
			}
			s_point = new Vector2(x, y);
		}

		internal static void ReleaseTouch()
		{
			if (s_finger == Finger.Down)
			{
				s_finger = Finger.Released;
			}
		}

		internal static void PressMouse()
		{
			s_mousePress = true;
		}

		/// <summary>Sets the state the game reads during the next frame.</summary>
		internal static void BeginFrame()
		{
			s_mouseUp = false;
			s_mouseDown = false;
			if (s_mouseHeld)
			{
				s_mouseHeld = false;
				s_mouseUp = true;
			}
			if (s_mousePress)
			{
				s_mousePress = false;
				s_mouseDown = s_mouseHeld = true;
			}
			switch (s_finger)
			{
				case Finger.Down:
					TouchPhase phase = s_fingerNew ? TouchPhase.Began : s_fingerMoved ? TouchPhase.Moved : TouchPhase.Stationary;
					s_touch = new Touch { fingerId = 0, position = s_point, phase = phase };
					s_touchCount = 1;
					s_fingerNew = s_fingerMoved = false;
					break;
				case Finger.Released:
					s_touch = new Touch { fingerId = 0, position = s_point, phase = TouchPhase.Ended };
					s_touchCount = 1;
					s_finger = Finger.Up;
					break;
				default:
					s_touchCount = 0;
					break;
			}
		}

		/// <summary>
		/// Never more than 1 here, unlike Unity, which counts every finger touching the screen.
		/// </summary>
		public static int touchCount
		{
			get { return s_touchCount; }
		}

		public static Touch GetTouch(int index)
		{
			if (index != 0 || s_touchCount == 0)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return s_touch;
		}

		/// <summary>
		/// This is the last touch point, because a mouse press here carries no position of its own;
		/// Unity reports the pointer's position.
		/// </summary>
		public static Vector3 mousePosition
		{
			get { return new Vector3(s_point.x, s_point.y, 0f); }
		}

		/// <summary>
		/// Only button 0 can read true in this stub; Unity also tracks the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && (s_mouseDown || (s_touchCount > 0 && s_touch.phase == TouchPhase.Began));
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && (s_mouseHeld || (s_touchCount > 0 && s_touch.phase != TouchPhase.Ended));
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && (s_mouseUp || (s_touchCount > 0 && s_touch.phase == TouchPhase.Ended));
		}
	}
}
