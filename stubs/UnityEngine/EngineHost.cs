// Stand-in for the Unity 4 engine (UnityEngine): the player loop that Unity runs and the host side that the
// example (the start) and the tests drive: scenes, frames, input, prefabs and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class GUIControl
	{
		public string Kind, Text, Image;
		public Rect Rect;
		public bool Enabled;
	}

	public static class EngineHost
	{
		public static string DataPath = ".";
		public static int ScreenWidth = 1280, ScreenHeight = 720;
		public static List<GUIControl> Controls = new List<GUIControl>();
		public static bool QuitRequested;
		public static event Action OnFrame;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int building;
		internal static string pendingScene;
		internal static AsyncOperation pendingAsync;
		internal static Vector2? pendingClick;
		internal static string pendingText;
		internal static Queue<Event> pendingEvents = new Queue<Event>();

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterResource(string name, Object asset) { resources[name] = asset; }

		public static void Reset()
		{
			foreach(GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			resources.Clear();
			scenes.Clear();
			pendingDestroy.Clear();
			pendingEvents.Clear();
			pendingScene = null;
			pendingAsync = null;
			pendingClick = null;
			pendingText = null;
			OnFrame = null;
			QuitRequested = false;
			Controls = new List<GUIControl>();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application.loadedLevelName = string.Empty;
		}

		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			MakeAsset(go);
			return go;
		}

		internal static void MakeAsset(GameObject go)
		{
			go.asset = true;
			objects.Remove(go);
			foreach(Transform child in go.transform.children) MakeAsset(child.gameObject);
		}

		// Awake, OnEnable and OnDisable for every behaviour of the hierarchy whose state changed.
		internal static void Refresh(GameObject root)
		{
			if(building > 0) return;
			foreach(Component c in root.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb == null || mb.destroyed) continue;
				bool active = root.activeInHierarchy;
				if(active && !mb.awoken)
				{
					mb.awoken = true;
					Invoke(mb, "Awake", null);
				}
				bool live = active && mb.enabled && !mb.destroyed && root.activeInHierarchy;
				if(live != mb.live)
				{
					mb.live = live;
					Invoke(mb, live ? "OnEnable" : "OnDisable", null);
					if(!live) coroutines.RemoveAll(co => co.owner == mb && !root.activeInHierarchy);
				}
			}
			foreach(Transform child in root.transform.children.ToArray()) Refresh(child.gameObject);
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if(methods.TryGetValue(key, out m)) return m;
			for(Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			methods[key] = m;
			return m;
		}

		internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

		internal static object Invoke(object target, string name, object arg)
		{
			MethodInfo m = Find(target.GetType(), name);
			if(m == null) return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			catch(ArgumentException e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		public static void Broadcast(string method, object arg = null)
		{
			foreach(MonoBehaviour mb in LiveBehaviours())
				if(mb.live && !mb.destroyed) Invoke(mb, method, arg);
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach(GameObject go in objects.ToArray())
				foreach(Component c in go.components)
					if(c is MonoBehaviour && ((MonoBehaviour)c).live && !c.destroyed) list.Add((MonoBehaviour)c);
			return list;
		}

		// Instantiate

		public static GameObject Instantiate(Object original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake)
		{
			Object clone = Clone(original, position, rotation, beforeAwake);
			return clone is Component ? ((Component)clone).gameObject : clone as GameObject;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			// Anything that is neither a GameObject nor a Component comes back as the same
			// instance, unlike Unity, whose Instantiate also copies other objects such as assets.
			if(source == null) return original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try
			{
				copy = CopyHierarchy(source, null, map);
				foreach(KeyValuePair<Object, Object> pair in map.ToList())
					if(pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
				copy.transform.localPosition = position ?? source.transform.position;
				copy.transform.localRotation = rotation ?? source.transform.rotation;
				copy.name = source.name + "(Clone)";
				if(beforeAwake != null) beforeAwake(copy);
			}
			finally
			{
				building--;
			}
			Refresh(copy);
			return map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if(parent != null)
			{
				copy.transform.parentT = parent;
				parent.children.Add(copy.transform);
			}
			foreach(Component c in source.components)
			{
				if(c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach(Transform child in source.transform.children) CopyHierarchy(child.gameObject, copy.transform, map);
			return copy;
		}

		// Unity serialization: public fields of scripts, all state of engine components; references into the
		// copied hierarchy point at the copies.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for(Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engine = t.Namespace == "UnityEngine";
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private fields of scripts are skipped even when marked SerializeField,
					// unlike Unity, which copies those too.
					if(f.IsNotSerialized || (!engine && !f.IsPublic)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if(o != null) return map.TryGetValue(o, out mapped) ? mapped : value;
			Array array = value as Array;
			if(array != null)
			{
				Array copy = (Array)array.Clone();
				for(int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IDictionary dict = value as IDictionary;
			if(dict != null)
			{
				// A dictionary is copied with its entries unchanged, with no references pointed at
				// the clones, while Unity does not serialize dictionaries at all, so there the
				// clone keeps whatever its field initializer gives.
				IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach(DictionaryEntry e in dict) copy[e.Key] = e.Value;
				return copy;
			}
			IList list = value as IList;
			if(list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach(object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// Destroy

		internal static void ScheduleDestroy(Object o, float t) { pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if(o.destroyed) return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if(go != null)
			{
				foreach(Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach(Component comp in go.components.ToArray()) DestroyComponent(comp);
				go.destroyed = true;
				objects.Remove(go);
				if(go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
			}
			else if(c != null)
			{
				// Destroying a Transform silently does nothing here, whereas Unity refuses it with
				// a logged error.
				if(c is Transform) return;
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb != null)
			{
				if(mb.live)
				{
					mb.live = false;
					Invoke(mb, "OnDisable", null);
				}
				if(mb.awoken) Invoke(mb, "OnDestroy", null);
				coroutines.RemoveAll(co => co.owner == mb);
			}
			c.destroyed = true;
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if(!more)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			co.wait = co.routine.Current;
			co.frame = Time.frameCount;
			WaitForSeconds w = co.wait as WaitForSeconds;
			if(w != null) co.resumeAt = Time.time + w.seconds;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach(Coroutine co in coroutines.ToArray())
			{
				if(co.done || !coroutines.Contains(co)) continue;
				object w = co.wait;
				bool ready;
				if(w is WaitForEndOfFrame) ready = endOfFrame;
				else if(endOfFrame) ready = false;
				else if(w is WaitForSeconds) ready = Time.time >= co.resumeAt;
				else if(w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else if(w is Coroutine) ready = ((Coroutine)w).done;
				else ready = Time.frameCount > co.frame;
				if(ready) Step(co);
			}
		}

		// Scenes

		public static void LoadScene(string name)
		{
			foreach(GameObject go in objects.ToArray())
				if(go.transform.parentT == null && !go.kept && !go.destroyed) DestroyNow(go);
			Action build;
			// An unregistered scene throws here, unlike Unity, which logs an error and does not
			// load the level.
			if(!scenes.TryGetValue(name, out build)) throw new ArgumentException("no scene " + name);
			Application.loadedLevelName = name;
			Controls = new List<GUIControl>();
			building++;
			List<GameObject> before = objects.ToList();
			try
			{
				build();
			}
			finally
			{
				building--;
			}
			foreach(GameObject go in objects.Except(before).Where(g => g.transform.parentT == null).ToList()) Refresh(go);
		}

		// Frames

		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / Time.frameTime - 0.001f);
			for(int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();
			if(OnFrame != null) OnFrame();
			if(pendingAsync != null) pendingAsync.Advance();

			List<MonoBehaviour> live = LiveBehaviours();
			foreach(MonoBehaviour mb in live)
			{
				if(mb.started || !mb.live || mb.destroyed) continue;
				mb.started = true;
				IEnumerator routine = Invoke(mb, "Start", null) as IEnumerator;
				if(routine != null) StartCoroutine(mb, routine);
			}
			foreach(MonoBehaviour mb in live)
				if(mb.live && !mb.destroyed && mb.started) Invoke(mb, "Update", null);
			ResumeCoroutines(false);
			foreach(MonoBehaviour mb in LiveBehaviours())
				if(mb.live && !mb.destroyed) Invoke(mb, "LateUpdate", null);

			GUIPasses();
			ResumeCoroutines(true);

			foreach(KeyValuePair<Object, float> d in pendingDestroy.ToArray())
			{
				if(d.Value > Time.time) continue;
				pendingDestroy.Remove(d);
				if(!d.Key.destroyed) DestroyNow(d.Key);
			}
			if(pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				LoadScene(scene);
				if(pendingAsync != null && pendingAsync.scene == scene)
				{
					pendingAsync.isDone = true;
					pendingAsync = null;
				}
			}
		}

		static void GUIPasses()
		{
			// No Layout event is sent, unlike Unity, which sends one ahead of each other event, so
			// OnGUI code that acts only on Layout never runs here.
			List<MonoBehaviour> gui = LiveBehaviours().Where(mb => Has(mb, "OnGUI")).ToList();
			List<Event> events = new List<Event>();
			while(pendingEvents.Count > 0) events.Add(pendingEvents.Dequeue());
			if(pendingClick != null) events.Add(new Event { type = EventType.MouseDown, mousePosition = pendingClick.Value });
			pendingClick = null;
			if(pendingText != null) events.Add(new Event { type = EventType.KeyDown });
			events.Add(new Event { type = EventType.Repaint });
			foreach(Event e in events)
			{
				GUI.BeginPass(e);
				foreach(MonoBehaviour mb in gui)
					if(mb.live && !mb.destroyed) Invoke(mb, "OnGUI", null);
				if(e.type == EventType.Repaint) Controls = GUI.recorded;
			}
			pendingText = null;
		}

		// Input for the next frame

		public static void KeyDown(KeyCode key) { Input.Press(key); pendingEvents.Enqueue(new Event { type = EventType.KeyDown, keyCode = key }); }
		public static void KeyUp(KeyCode key) { Input.Release(key); pendingEvents.Enqueue(new Event { type = EventType.KeyUp, keyCode = key }); }
		public static void MouseDown(int button) { Input.Press((KeyCode)(1000 + button)); }
		public static void MouseUp(int button) { Input.Release((KeyCode)(1000 + button)); }
		public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }
		public static Touch[] Touches { get { return Input.touches; } set { Input.touches = value ?? new Touch[0]; } }
		public static void Click(Vector2 guiPoint) { pendingClick = guiPoint; }
		public static void Type(string text) { pendingText = text; }
	}
}
