// Stand-in for the Unity 4 engine (UnityEngine): the object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour), messages, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model on top of EngineHost: every GameObject registers itself with
	/// the host when built and starts with a Transform, and destroyed objects compare equal to
	/// null. Active state, child searches and world positions are worked out by walking the
	/// Transform parent chain. Cloning, destruction, message calls and coroutines are passed to
	/// EngineHost to carry out.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class RPC : Attribute { }

	public class Object
	{
		static int nextId;
		[NonSerialized] int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		public string name = string.Empty;

		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position, rotation, null); }
		public static void Destroy(Object o, float t = 0) { if(!IsNull(o)) EngineHost.ScheduleDestroy(o, t); }
		public static void DestroyImmediate(Object o) { if(!IsNull(o)) EngineHost.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if(go != null) go.transform.root.gameObject.kept = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject go in EngineHost.objects.ToArray())
			{
				if(!go.activeInHierarchy) continue;
				if(type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach(Component c in go.components)
					if(type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool active = true, asset, kept;
		Transform t;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			t = new Transform();
			t.gameObject = this;
			components.Add(t);
			EngineHost.objects.Add(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !asset && !destroyed && (t.parent == null || t.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if(active == value) return;
			active = value;
			EngineHost.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			EngineHost.Refresh(this);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() where T : class { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			List<T> found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found, bool includeInactive) where T : class
		{
			if(!includeInactive && !go.active) return;
			found.AddRange(go.GetComponents<T>());
			foreach(Transform child in go.t.children.ToArray()) Collect(child.gameObject, found, includeInactive);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		/// <summary>
		/// The options argument is ignored here, so a message that no MonoBehaviour handles passes
		/// without a word; Unity reports a missing receiver under RequireReceiver.
		/// </summary>
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach(Component c in components.ToArray())
				if(c is MonoBehaviour && !c.destroyed) EngineHost.Invoke(c, method, value);
		}
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public static GameObject Find(string name)
		{
			return EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		/// <summary>
		/// The name is copied from the GameObject once, when the component is attached, so a later
		/// rename does not reach it; in Unity a component's name is always its GameObject's name.
		/// </summary>
		public GameObject gameObject { get { return go; } internal set { go = value; name = value.name; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string tag) { return go.tag == tag; }
		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() where T : class { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : class { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(method, value, options); }
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, null, options); }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Collider2D collider2D { get { return go.collider2D; } }
		public Renderer renderer { get { return go.renderer; } }
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool on = true;
		public bool enabled
		{
			get { return on; }
			set { if(on == value) return; on = value; if(go != null) EngineHost.Refresh(go); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, live, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public void Invoke(string method, float time) { StartCoroutine(InvokeLater(method, time)); }
		IEnumerator InvokeLater(string method, float time) { yield return new WaitForSeconds(time); EngineHost.Invoke(this, method, null); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if(parentT != null) parentT.children.Remove(this);
				parentT = value;
				if(value != null)
				{
					value.children.Add(this);
					if(value.go.asset) EngineHost.MakeAsset(go);
				}
				position = p;
				rotation = r;
				EngineHost.Refresh(go);
			}
		}

		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach(string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.go.name == part);
				if(t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 point) { rotation = Quaternion.LookRotation(point - position); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}
}
