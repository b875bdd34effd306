// Stand-in for Unity's player loop and scene loader: the host's API that runs frames, scenes and assets (engine stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<Object> s_all = new List<Object>();
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<Object> s_pendingDestroy = new List<Object>();
		internal static List<GameObject> s_built = new List<GameObject>();
		internal static int s_building;
		internal static int s_assetDepth;
		internal static int s_suspend;
		static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static List<(string name, bool additive, AsyncOperation op)> s_loads = new List<(string, bool, AsyncOperation)>();
		internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();

		public static event Action Resetting;
		public static event Action FrameEnded;

		public static Action<string> Output = Console.WriteLine;
		public static List<string> LoadedScenes = new List<string>();
		public static List<string> GuiBoxes = new List<string>();
		public static List<string> GuiButtons = new List<string>();
		public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static IEnumerable<GameObject> SceneObjects
		{
			get { return s_objects.Where(o => !o.m_asset && !o.m_destroyed).ToList(); }
		}

		public static void Reset()
		{
			// Everything is only marked destroyed: no OnDisable or OnDestroy messages are sent,
			// unlike Unity when objects go away.
			foreach (Object o in s_all)
			{
				o.m_destroyed = true;
			}
			s_all = new List<Object>();
			s_objects = new List<GameObject>();
			s_pendingDestroy = new List<Object>();
			s_built = new List<GameObject>();
			s_building = s_assetDepth = s_suspend = 0;
			s_scenes = new Dictionary<string, Action>();
			s_loads.Clear();
			s_resources = new Dictionary<string, Object>();
			Coroutines.s_list = new List<Coroutine>();
			LoadedScenes = new List<string>();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			GuiBoxes = new List<string>();
			GuiButtons = new List<string>();
			Screen.width = 1280;
			Screen.height = 720;
			Application.Reset();
			string path = Environment.GetEnvironmentVariable("MOB_DATA_PATH");
			// Unlike Unity's per-platform folder, persistentDataPath comes from MOB_DATA_PATH, or
			// a save folder under the working directory when that is unset or empty.
			Application.persistentDataPath = string.IsNullOrEmpty(path) ? Path.Combine(Environment.CurrentDirectory, "save") : path;
			PlayerPrefs.Load();
			Handheld.IndicatorShown = false;
			Social.Active = null;
			Resetting?.Invoke();
		}

		public static void RegisterScene(string name, Action build)
		{
			s_scenes[name] = build;
		}

		public static void RegisterResource(string path, Object asset)
		{
			s_resources[path] = asset;
		}

		public static void SetScreen(int w, int h)
		{
			Screen.width = w;
			Screen.height = h;
		}

		public static void SetTouch(float x, float y)
		{
			Input.SetTouch(x, y);
		}

		public static void ReleaseTouch()
		{
			Input.ReleaseTouch();
		}

		public static void PressMouse()
		{
			Input.PressMouse();
		}

		public static void PressGui(string caption, int nth = 1)
		{
			GUI.Press(caption, nth);
		}

		public static T BuildAsset<T>(Func<T> build) where T : Object
		{
			s_assetDepth++;
			try
			{
				return build();
			}
			finally
			{
				s_assetDepth--;
			}
		}

		public static void LoadScene(string name)
		{
			if (!s_scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			// Builds and wakes the scene at once inside this call; Unity's LoadScene finishes
			// loading in the next frame.
			DoLoad(name, false);
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			if (!s_scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			s_loads.Add((name, additive, op));
			return op;
		}

		static void DoLoad(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in SceneObjects.Where(o => o.transform.m_parent == null && !o.m_keep).ToList())
				{
					DestroyNow(go);
				}
				LoadedScenes.Clear();
				Application.s_loadedLevelName = name;
			}
			LoadedScenes.Add(name);
			List<GameObject> built = new List<GameObject>();
			s_building++;
			List<GameObject> outer = s_built;
			s_built = built;
			try
			{
				s_scenes[name]();
			}
			finally
			{
				s_built = outer;
				s_building--;
			}
			foreach (GameObject go in built)
			{
				if (Object.Alive(go) && !go.m_asset && go.activeInHierarchy)
				{
					WakeObject(go);
				}
			}
		}

		public static void Run(float seconds)
		{
			// Counts a fixed 60 frames a second, unlike Unity's variable frame rate: 0.5 s gives
			// Ceiling(30 - 0.0001) = 30 steps, and 0.51 s gives 31.
			int frames = (int)Math.Ceiling(seconds * 60f - 1e-4f);
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour b in Live())
			{
				if (!b.m_started && b.m_awoken && b.m_enabled && Object.Alive(b) && b.gameObject.activeInHierarchy)
				{
					b.m_started = true;
					Messages.Send(b, "Start", null, true);
				}
			}
			Call("Update");
			Coroutines.RunFrame();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_asset && !go.m_destroyed && go.activeInHierarchy)
				{
					foreach (Component c in go.m_components.ToArray())
					{
						c.Tick();
					}
				}
			}
			Call("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once a frame here; Unity calls it several times a frame, once per GUI
			// event such as layout and repaint.
			Call("OnGUI");
			GUI.EndFrame();
			FrameEnded?.Invoke();
			// Queued loads finish at the end of the frame that asked for them; Unity spreads an
			// async load over later frames.
			while (s_loads.Count > 0)
			{
				var load = s_loads[0];
				s_loads.RemoveAt(0);
				DoLoad(load.name, load.additive);
				load.op.m_done = true;
			}
			while (s_pendingDestroy.Count > 0)
			{
				Object o = s_pendingDestroy[0];
				s_pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_asset || go.m_destroyed)
				{
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (c is MonoBehaviour b)
					{
						list.Add(b);
					}
				}
			}
			return list;
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour b in Live())
			{
				if (b.m_started && b.m_enabled && Object.Alive(b) && b.gameObject.activeInHierarchy)
				{
					Messages.Send(b, message, null, true);
				}
			}
		}

		internal static IEnumerable<Object> FindLive(Type type)
		{
			foreach (GameObject go in SceneObjects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						yield return c;
					}
				}
			}
		}

		// ---- life cycle ----

		/// <summary>Whether an added component wakes at once.</summary>
		internal static bool Awakes(GameObject go)
		{
			return s_building == 0 && s_suspend == 0 && !go.m_asset && go.activeInHierarchy;
		}

		internal static void WakeComponent(Component c)
		{
			if (c.m_destroyed || c.m_gameObject.m_destroyed)
			{
				return;
			}
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				if (c is MonoBehaviour)
				{
					Messages.Send(c, "Awake", null, true);
				}
			}
			if (c is Behaviour b && b.m_enabled && !b.m_enableCalled && !c.m_destroyed && c.m_gameObject.activeInHierarchy)
			{
				EnableComponent(b);
			}
		}

		internal static void EnableComponent(Behaviour b)
		{
			b.m_enableCalled = true;
			if (b is MonoBehaviour)
			{
				Messages.Send(b, "OnEnable", null, true);
			}
			else
			{
				b.OnEngineEnable();
			}
		}

		internal static void DisableComponent(Behaviour b)
		{
			if (!b.m_enableCalled)
			{
				return;
			}
			b.m_enableCalled = false;
			if (b is MonoBehaviour)
			{
				Messages.Send(b, "OnDisable", null, true);
			}
			else
			{
				b.OnEngineDisable();
			}
		}

		/// <summary>Awake and OnEnable for the components of an object that became active, then its active children.</summary>
		internal static void WakeObject(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.m_activeSelf || go.m_destroyed)
				{
					return;
				}
				WakeComponent(c);
			}
		}

		internal static void Activate(GameObject root)
		{
			if (!root.activeInHierarchy)
			{
				return;
			}
			WakeObject(root);
			foreach (Transform child in root.transform.m_children.ToArray())
			{
				if (child.gameObject.m_activeSelf && child.m_parent == root.transform)
				{
					Activate(child.gameObject);
				}
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is Behaviour b)
				{
					DisableComponent(b);
				}
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (child.gameObject.m_activeSelf)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void ActiveChanged(GameObject go, bool before)
		{
			if (go.m_asset || s_building > 0 || s_suspend > 0)
			{
				return;
			}
			bool now = go.activeInHierarchy;
			if (now && !before)
			{
				Activate(go);
			}
			else if (before && !now)
			{
				Deactivate(go);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o))
			{
				return;
			}
			if (o is GameObject go)
			{
				if (go.activeInHierarchy && !go.m_asset)
				{
					Deactivate(go);
				}
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						if (c.m_awoken && c is MonoBehaviour)
						{
							Messages.Send(c, "OnDestroy", null, true);
						}
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components)
					{
						c.m_destroyed = true;
					}
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
				go.transform.AttachTo(null);
			}
			else if (o is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component.");
					return;
				}
				if (c is Behaviour b)
				{
					DisableComponent(b);
				}
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (c.m_awoken)
					{
						Messages.Send(c, "OnDestroy", null, true);
					}
				}
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
			}
			else
			{
				o.m_destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_children)
			{
				Collect(child.gameObject, tree);
			}
		}
	}
}
