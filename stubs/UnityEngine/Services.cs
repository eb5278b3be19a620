// Stand-in for the Unity 4 engine (UnityEngine): Time, Input, Screen, Application, PlayerPrefs, Physics, Debug,
// Resources and the other static services the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's static services on top of EngineHost: time moves a fixed 1/30 s per
	/// Advance, key changes and scene loads wait for the host's next frame, PlayerPrefs live in a
	/// text file in the data folder, and physics queries test collider bounds. Unlike Unity,
	/// realtimeSinceStartup and unscaledDeltaTime follow that fixed step, not the wall clock.
	/// </summary>
	public static class Time
	{
		internal const float frameTime = 1f / 30f;
		static float scale = 1;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get { return frameTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }

		internal static void Advance()
		{
			frameCount++;
			deltaTime = frameTime * scale;
			time += deltaTime;
			realtimeSinceStartup += frameTime;
		}

		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; frameCount = 0; scale = 1; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
		public static Vector3 mousePosition { get; internal set; }
		public static Touch[] touches { get; internal set; }
		public static int touchCount { get { return touches.Length; } }

		static Input() { touches = new Touch[0]; }

		internal static void Press(KeyCode k) { queued.Add(new KeyValuePair<KeyCode, bool>(k, true)); }
		internal static void Release(KeyCode k) { queued.Add(new KeyValuePair<KeyCode, bool>(k, false)); }

		// Changes queued by the host take effect at the start of the next frame.
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach(KeyValuePair<KeyCode, bool> q in queued)
			{
				if(q.Value && held.Add(q.Key)) down.Add(q.Key);
				if(!q.Value && held.Remove(q.Key)) up.Add(q.Key);
			}
			queued.Clear();
		}

		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); queued.Clear(); touches = new Touch[0]; mousePosition = Vector3.zero; }

		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetMouseButtonDown(int b) { return down.Contains((KeyCode)(1000 + b)); }
		public static bool GetMouseButton(int b) { return held.Contains((KeyCode)(1000 + b)); }
		public static bool GetMouseButtonUp(int b) { return up.Contains((KeyCode)(1000 + b)); }
		/// <summary>
		/// Every axis reads 0 here, unlike Unity, which reads the axes set up in its input manager.
		/// </summary>
		public static float GetAxis(string name) { return 0; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }
	public enum ThreadPriority { Low, BelowNormal, Normal, High }

	public static class Screen
	{
		public static int width { get { return EngineHost.ScreenWidth; } }
		public static int height { get { return EngineHost.ScreenHeight; } }
		public static int sleepTimeout;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool allowSceneActivation = true;
		public bool isDone { get; internal set; }
		public float progress { get; private set; }

		// Loading reaches 0.9 over a few frames, then waits for activation.
		internal void Advance()
		{
			progress = Math.Min(0.9f, progress + 0.3f);
			if(progress >= 0.9f && allowSceneActivation && EngineHost.pendingScene == null) EngineHost.pendingScene = scene;
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static int targetFrameRate;
		public static ThreadPriority backgroundLoadingPriority;
		public static string dataPath { get { return EngineHost.DataPath; } }
		/// <summary>
		/// This is the same folder as dataPath, whereas Unity gives two separate locations.
		/// </summary>
		public static string persistentDataPath { get { return EngineHost.DataPath; } }

		public static void LoadLevel(string name) { EngineHost.pendingScene = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			EngineHost.pendingAsync = new AsyncOperation { scene = name };
			return EngineHost.pendingAsync;
		}
		public static void Quit() { EngineHost.QuitRequested = true; }
		/// <summary>
		/// Only logs the URL; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		// A renderer is not rebuilt: the capture is a blank PNG of the screen's size. Windows paths keep their
		// folders; a drive letter stands for the data folder.
		public static void CaptureScreenshot(string path)
		{
			path = path.Replace('\\', '/');
			while(path.Contains("//")) path = path.Replace("//", "/");
			if(path.Length > 1 && path[1] == ':') path = Path.Combine(EngineHost.DataPath, path.Substring(2).TrimStart('/'));
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllBytes(path, BlankPng(Screen.width, Screen.height));
		}

		static byte[] BlankPng(int w, int h)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream ihdr = new MemoryStream();
			ihdr.Write(BigEndian(w), 0, 4);
			ihdr.Write(BigEndian(h), 0, 4);
			ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			byte[] raw = new byte[(w * 3 + 1) * h];
			MemoryStream z = new MemoryStream();
			z.WriteByte(0x78);
			z.WriteByte(0x9C);
			using(DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach(byte x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
			z.Write(BigEndian((int)(b << 16 | a)), 0, 4);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(BigEndian(data.Length), 0, 4);
			s.Write(head, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach(byte x in head.Concat(data))
			{
				crc ^= x;
				for(int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BigEndian((int)~crc), 0, 4);
		}
	}

	// Kept in a file of the data folder, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if(values != null) return values;
				values = new Dictionary<string, object>();
				if(File.Exists(FilePath))
					foreach(string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if(p.Length != 3) continue;
						string v = Uri.UnescapeDataString(p[2]);
						values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? (object)int.Parse(v) : p[1] == "f" ? (object)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
					}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))).ToArray());
		}

		internal static void Reset() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// Errors print exactly as Log does, and DrawLine draws nothing, unlike Unity, which marks
		/// errors and draws the line in the Scene view.
		/// </summary>
		public static void LogError(object message) { Console.WriteLine(message); }
		public static void LogException(Exception e) { Console.WriteLine(e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class QualitySettings
	{
		static int level;
		public static void SetQualityLevel(int index) { level = index; }
		public static int GetQualityLevel() { return level; }
	}

	public static class RenderSettings { public static Color ambientLight; }

	public static class AudioListener { public static bool pause; }

	public static class Resources
	{
		public static Object Load(string path) { Object o; return EngineHost.resources.TryGetValue(path, out o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders(int mask)
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return Colliders(layerMask).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
		}

		/// <summary>
		/// Hits are tested against each collider's bounds and sorted nearest first; Unity tests the
		/// collider's own shape and promises no order.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = -1)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(Collider c in Colliders(layerMask))
			{
				float d;
				if(c.bounds.IntersectRay(ray, out d) && d <= distance) hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
