// Stand-in for the Unity 4 engine (UnityEngine): the built-in components and assets. Physics, navigation,
// animation, audio and rendering are not simulated; each keeps the state the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { public int width = 1, height = 1; }
	public class Texture2D : Texture { public Texture2D(int w, int h) { width = w; height = h; } }
	public class Sprite : Object { }
	public class AudioClip : Object { public float length = 1; }
	public class Shader : Object { }
	public class Material : Object
	{
		public Shader shader = new Shader();
		public Texture mainTexture;
		public Material(Material m) { shader = m.shader; mainTexture = m.mainTexture; name = m.name; }
		public Material(Shader s) { shader = s; }
	}

	public class Collider : Component
	{
		public Vector3 center, size = Vector3.one;
		public bool enabled = true, isTrigger;
		/// <summary>
		/// These bounds ignore rotation, whereas Unity gives the world-space box around the rotated
		/// collider.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale)); } }
	}
	public class BoxCollider : Collider { }
	public class Collider2D : Component
	{
		public Vector3 center, size = Vector3.one;
		public bool enabled = true;
		public Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class Renderer : Component
	{
		public Vector3 center, size = Vector3.one;
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] Material[] instances;
		public Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale)); } }
		public Material[] materials
		{
			get
			{
				if(instances == null) instances = sharedMaterials.Select(m => new Material(m)).ToArray();
				return instances;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Sprite sprite; }

	public class Rigidbody : Component
	{
		public bool useGravity = true, isKinematic;
		public Vector3 velocity;
		/// <summary>
		/// The force is added straight to velocity, whereas Unity applies it over the physics step
		/// and scales it by mass.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force; }
	}

	public struct AnimatorStateInfo
	{
		public int nameHash;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		Dictionary<int, object> parameters = new Dictionary<int, object>();
		Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
		public float speed = 1;
		public int layerCount { get; set; }
		public Animator() { layerCount = 1; }

		// FNV-1a, so the same name always gives the same id.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach(char c in name) { h ^= c; h *= 16777619; }
			return (int)h;
		}

		T Get<T>(int id) { object v; return parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
		public void SetFloat(int id, float v) { parameters[id] = v; }
		public void SetFloat(string name, float v) { SetFloat(StringToHash(name), v); }
		public float GetFloat(int id) { return Get<float>(id); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public void SetBool(int id, bool v) { parameters[id] = v; }
		public void SetBool(string name, bool v) { SetBool(StringToHash(name), v); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetInteger(int id, int v) { parameters[id] = v; }
		public void SetInteger(string name, int v) { SetInteger(StringToHash(name), v); }
		public int GetInteger(int id) { return Get<int>(id); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		/// <summary>
		/// The trigger stays true until it is overwritten, whereas Unity resets a trigger once a
		/// transition uses it.
		/// </summary>
		public void SetTrigger(int id) { parameters[id] = true; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void StopPlayback() { }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0)
		{
			// A layer of -1 maps to layer 0, and normalizedTime never advances, whereas in Unity
			// it grows as the state plays.
			states[Math.Max(layer, 0)] = new AnimatorStateInfo { nameHash = stateNameHash, normalizedTime = normalizedTime };
		}
		public void Play(string stateName, int layer = -1, float normalizedTime = 0) { Play(StringToHash(stateName), layer, normalizedTime); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { AnimatorStateInfo s; states.TryGetValue(layer, out s); return s; }
	}

	public class NavMeshAgent : Behaviour
	{
		public Vector3 destination;
		public float speed = 3.5f, stoppingDistance;
		public bool isStopped;
		public bool SetDestination(Vector3 target) { destination = target; isStopped = false; return true; }
		public void Stop() { isStopped = true; }
		/// <summary>
		/// The agent never moves here, and this is a straight-line distance rather than Unity's
		/// distance along the path.
		/// </summary>
		public float remainingDistance { get { return Vector3.Distance(transform.position, destination); } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying never turns false when the clip ends, unlike Unity.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, farClipPlane = 1000, orthographicSize = 5;
		public bool useOcclusionCulling = true;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

		// An orthographic view of orthographicSize half-height around the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize / (Screen.height / 2f);
			return transform.position + new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
		}
	}

	public class Light : Behaviour { }

	// Alive for its duration after it starts.
	public class ParticleSystem : Component
	{
		public float duration = 1;
		[NonSerialized] float started = -1;
		public bool IsAlive() { if(started < 0) started = Time.time; return Time.time - started < duration; }
		public void Play() { started = Time.time; }
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
		public Vector2 pixelOffset;
		public int fontSize;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}
}
