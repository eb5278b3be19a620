using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the example's scenes in this process: a fresh data folder, frames, clicks and keys.
public static class Harness
{
	static string data;

	public static void Start(string scene)
	{
		data = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
		Boot(scene);
	}

	// A new run of the example on the same data folder.
	public static void Restart(string scene = "menu") { Boot(scene); }

	static void Boot(string scene)
	{
		EngineHost.Reset();
		Directory.CreateDirectory(data);
		EngineHost.DataPath = data;
		Scenes.RegisterAll();
		EngineHost.LoadScene(scene);
		EngineHost.Step();
	}

	public static void Run(float seconds) { EngineHost.Run(seconds); }
	public static bool Has(string text) { return EngineHost.Controls.Any(c => c.Text == text || c.Image == text); }
	public static List<GUIControl> All(string kind) { return EngineHost.Controls.Where(c => c.Kind == kind).ToList(); }

	public static void Click(string text)
	{
		Assert.True(Program.Find(text).Enabled, text + " is disabled");
		Program.Click(text);
	}

	public static void Click(GUIControl control)
	{
		EngineHost.Click(control.Rect.center);
		EngineHost.Step();
	}

	public static void Key(KeyCode key) { Program.Run("key " + key); }
}
