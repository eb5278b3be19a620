/*
 * Main reads its options, prepares the data folder, loads the first scene and then runs a read,
 * run and print loop over standard input. Run maps each line's first word to an EngineHost input
 * or a direct call, and then steps frames. Show and Find share the control numbering: #N is the
 * Nth entry of EngineHost.Controls. Objects prints instance ids, and ById resolves those ids back
 * to objects.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// The start: does the host's part of Unity's player. It builds the scenes, runs frames, feeds typed commands
// as input and prints what the game drew.
public static class Program
{
	public static int Main(string[] args)
	{
		// Defaults: a "data" folder under the current directory, and the "menu" scene.
		string data = Path.Combine(Directory.GetCurrentDirectory(), "data"), scene = "menu";
		bool visibilityCheck = false;
		for(int i = 0; i < args.Length; i++)
		{
			if(args[i] == "--data") data = Path.GetFullPath(args[++i]);
			else if(args[i] == "--scene") scene = args[++i];
			else if(args[i] == "--visibility-check") visibilityCheck = true;
			else if(args[i] == "--photon-server")
			{
				// The server mode takes an optional port in the next argument, runs the server and
				// exits without starting the game.
				PhotonServer.Run(i + 1 < args.Length ? int.Parse(args[i + 1]) : PhotonServer.DefaultPort);
				return 0;
			}
		}
		Directory.CreateDirectory(data);
		// Making data the current directory lets relative file paths in the game resolve inside
		// it.
		Directory.SetCurrentDirectory(data);
		EngineHost.DataPath = data;
		Scenes.RegisterAll();
		EngineHost.LoadScene(scene);
		// The check is added after the load, so that Camera.main exists.
		if(visibilityCheck) Camera.main.gameObject.AddComponent<VisibilityCheck>();
		// One frame and one print come before input, so the first screen is shown.
		EngineHost.Step();
		Show();
		string line;
		// The loop stops on "quit", at end of input, or when the game requests quit; a failing
		// command prints its error and the loop goes on.
		while(!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if(line == "quit") break;
			if(line.Length == 0) continue;
			try
			{
				Run(line);
			}
			catch(Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			Show();
		}
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static GameObject ById(string id)
	{
		int n = int.Parse(id);
		// The id is an instance id, as printed by the "objects" command.
		GameObject go = UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.GetInstanceID() == n);
		if(go == null) throw new ArgumentException("no object " + id);
		return go;
	}

	public static void Run(string line)
	{
		string[] p = line.Split(new[] { ' ' }, 2);
		string rest = p.Length > 1 ? p[1] : string.Empty;
		// The words after the command, with runs of spaces removed; "wait" and "type" use the raw
		// rest instead.
		string[] a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch(p[0])
		{
			case "wait":
				// A moment of real time a frame, so that network replies can arrive as they would on a device.
				for(float t = 0; t < F(rest) && !EngineHost.QuitRequested; t += 1f / 30f)
				{
					EngineHost.Step();
					System.Threading.Thread.Sleep(1);
				}
				break;
			case "show": break;
			case "click": Click(rest); break;
			case "type": EngineHost.Type(rest); EngineHost.Step(); break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
				// Down and up land on separate frames, so scripts see a press and then a release.
				EngineHost.KeyDown(key);
				EngineHost.Step();
				EngineHost.KeyUp(key);
				EngineHost.Step();
				break;
			case "mouse":
				EngineHost.MouseDown(int.Parse(rest));
				EngineHost.Step();
				EngineHost.MouseUp(int.Parse(rest));
				EngineHost.Step();
				break;
			case "press": Press(a[0], a.Length > 1 ? F(a[1]) : 0f); break;
			case "objects": Objects(); break;
			case "hit": Hit(ById(a[0]), F(a[1]), a.Length > 2 && a[2] == "head"); break;
			case "event":
				object arg = null;
				if(a.Length > 2) arg = int.Parse(a[2]);
				// The optional third word is passed as an int; with no receiver, the message is
				// ignored.
				ById(a[0]).SendMessage(a[1], arg, SendMessageOptions.DontRequireReceiver);
				EngineHost.Step();
				break;
			case "enter":
			case "exit":
				Collider x = ById(a[0]).GetComponentInChildren<Collider>(), y = ById(a[1]).GetComponentInChildren<Collider>();
				string message = p[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit";
				// Each collider is told about the other, as a trigger overlap would be reported to
				// both objects.
				y.SendMessage(message, x, SendMessageOptions.DontRequireReceiver);
				x.SendMessage(message, y, SendMessageOptions.DontRequireReceiver);
				EngineHost.Step();
				break;
			case "move": ById(a[0]).transform.position = new Vector3(F(a[1]), F(a[2]), F(a[3])); EngineHost.Step(); break;
			case "pause": EngineHost.Broadcast("OnApplicationPause", rest == "on"); EngineHost.Step(); break;
			case "focus": EngineHost.Broadcast("OnApplicationFocus", rest == "on"); EngineHost.Step(); break;
			default: throw new ArgumentException("unknown command " + p[0]);
		}
	}

	public static GUIControl Find(string text)
	{
		if(text.StartsWith("#")) return EngineHost.Controls[int.Parse(text.Substring(1)) - 1];
		// The first try takes exact text, or the image name of a control with no text; the
		// fallback ignores case and surrounding spaces.
		GUIControl c = EngineHost.Controls.FirstOrDefault(x => x.Text == text || x.Image == text && x.Text.Length == 0)
			?? EngineHost.Controls.FirstOrDefault(x => string.Equals(x.Text.Trim(), text, StringComparison.OrdinalIgnoreCase));
		if(c == null) throw new ArgumentException("no control " + text);
		return c;
	}

	// "#N F" clicks control N at the fraction F of its width (a slider's value), else a control's centre.
	public static void Click(string text)
	{
		string[] at = text.StartsWith("#") ? text.Split(' ') : new[] { text };
		Rect r = Find(at[0]).Rect;
		// Clamping below 1 keeps the point inside the rect, so a fraction of 1 still hits the
		// right end.
		float f = at.Length > 1 ? Mathf.Clamp(F(at[1]), 0f, 0.999f) : 0.5f;
		EngineHost.Click(new Vector2(r.x + r.width * f, r.center.y));
		EngineHost.Step();
	}

	// An on-screen EasyButton of the level, held for some seconds (a tap when 0), then released.
	public static void Press(string name, float seconds = 0f)
	{
		EasyButton button = UnityEngine.Object.FindObjectsOfType<EasyButton>().FirstOrDefault(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase));
		if(button == null) throw new ArgumentException("no button " + name);
		button.Press(seconds);
		// Frames run for the hold time, so the release happens after that much game time.
		EngineHost.Run(seconds);
		EngineHost.Step();
	}

	// What a weapon's raycast delivers to the zombie it hits.
	public static void Hit(GameObject zombie, float damage, bool head)
	{
		ZombieCollisionInfo info = new ZombieCollisionInfo();
		info.damage = damage;
		// The limb names match the bones made for zombies and ragdolls, so the ragdoll can find
		// the limb to push.
		info.hitAreaName = head ? "BodyPartHead" : "BodyPart";
		info.hitPoint = zombie.transform.position + Vector3.up;
		// This needs a level with the player in place; otherwise LevelManager.me.player is not
		// set.
		info.whoHit = LevelManager.me.player.transform;
		info.direction = Vector3.forward;
		info.limb = head ? "head" : "spine";
		info.force = 10;
		zombie.GetComponent<NetworkZombie>().ApplyDamage(info);
		EngineHost.Step();
	}

	static void Objects()
	{
		// Only root objects are printed; the position is that of the first collider in the
		// hierarchy, if there is one.
		foreach(GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
		{
			Collider c = go.GetComponentInChildren<Collider>();
			Console.WriteLine(go.GetInstanceID() + " " + go.name + " " + (c != null ? c.transform.position : go.transform.position) + (go.activeSelf ? string.Empty : " inactive"));
		}
	}

	public static void Show()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		int i = 0;
		foreach(GUIControl c in EngineHost.Controls)
		{
			// The counter advances for skipped controls too, so the printed #N stays equal to
			// Find's index.
			i++;
			if(c.Kind == "Texture" || c.Kind == "Box" && c.Text.Length == 0) continue;
			Console.WriteLine("#" + i + " " + c.Kind + " " + (c.Image != null ? "<" + c.Image + "> " : string.Empty) + "\"" + c.Text.Replace("\n", "\\n") + "\"" + (c.Enabled ? string.Empty : " (disabled)"));
		}
		foreach(GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>())
			if(t.text.Length > 0) Console.WriteLine("text: " + t.text.Replace("\n", "\\n"));
		foreach(TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if(t.text.Length > 0 && t.gameObject.activeInHierarchy) Console.WriteLine("text: " + t.text.Replace("\n", "\\n"));
	}
}
