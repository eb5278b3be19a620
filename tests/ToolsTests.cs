/*
 * Drives the game's tool components through Harness, which starts scenes, presses keys, clicks
 * buttons and advances time, then checks the results in GameConsole, in files under
 * EngineHost.DataPath, in PlayerPrefs and in CrossPlatformInput answers. Each test begins with
 * Harness.Start or EngineHost.Reset, because GameConsole.me, the touch list and the scene are
 * shared state that an earlier test may have changed.
 */
using System.IO;
using System.Linq;
using Mivalix;
using UnityEngine;
using Xunit;

public class ToolsTests
{
	[Fact]
	public void ConsoleOpensWithBackQuoteOrItsButtonAndEchoesTypedLines()
	{
		Harness.Start("level0");
		GameConsole console = GameConsole.me;
		// BackQuote opens the console, and the "Toggle Console" button closes it again.
		Harness.Key(KeyCode.BackQuote);
		Assert.True(console.isConsoleOn);
		Program.Run("type hello");
		Harness.Key(KeyCode.Return);
		Assert.EndsWith("\nhello", console.consoleContents);
		Harness.Click("Toggle Console");
		Assert.False(console.isConsoleOn);
	}

	[Fact]
	public void ConsoleKeepsTheLast10000CharactersAndLogsNothingWhenDisabled()
	{
		Harness.Start("level0");
		// These two logs plus their line breaks come to more than 10000 characters, so the start
		// is cut off and the length stays at exactly 10000 with the newest line at the end.
		GameConsole.Log(new string('a', 9990));
		GameConsole.Log("0123456789");
		Assert.Equal(10000, GameConsole.me.consoleContents.Length);
		Assert.EndsWith("a\n0123456789", GameConsole.me.consoleContents);
		GameConsole.me.isConsoleEnabled = false;
		GameConsole.Log("lost");
		Assert.DoesNotContain("lost", GameConsole.me.consoleContents);
		// While the console is disabled, BackQuote does not open it either.
		Harness.Key(KeyCode.BackQuote);
		Assert.False(GameConsole.me.isConsoleOn);
	}

	[Fact]
	public void ScreenshotsAreNumberedOnAcrossRestartsAndKeptOnSceneLoads()
	{
		Harness.Start("menu");
		string cwd = Directory.GetCurrentDirectory();
		// The tool also makes its Windows folder name relative to the working folder, as the example's data folder.
		Directory.SetCurrentDirectory(EngineHost.DataPath);
		// The Z key and a mouse-button-1 click each take one screenshot, numbered S1 and S2.
		Harness.Key(KeyCode.Z);
		Program.Run("mouse 1");
		string folder = Path.Combine(EngineHost.DataPath, "Screenshots", "Res1280x720");
		Assert.True(File.Exists(Path.Combine(folder, "S1.png")));
		Assert.True(File.Exists(Path.Combine(folder, "S2.png")));
		Harness.Click("SINGLE PLAY");
		// This clicks the first button with empty text, which loads a further scene.
		Harness.Click(Harness.All("Button").First(b => b.Text.Length == 0));
		// After these scene loads there is still only one ScreenshotManager.
		Assert.Single(Object.FindObjectsOfType<ScreenshotManager>());
		Harness.Restart();
		Harness.Key(KeyCode.Z);
		Assert.True(File.Exists(Path.Combine(folder, "S3.png")));
		// After the restart the numbering continues at S3, so the next number, 4, is kept in
		// PlayerPrefs under "pId".
		Assert.Equal(4, PlayerPrefs.GetInt("pId"));
		Directory.SetCurrentDirectory(cwd);
	}

	[Fact]
	public void VisibilityCheckListsTheMeshObjectsNoRayHit()
	{
		Harness.Start("visibility");
		// The ids are sorted and comma-joined so that the order in which F2 writes them does not
		// matter.
		string expected = string.Join(",", new[] { "Hidden Box", "Side Box" }.Select(n => GameObject.Find(n).GetInstanceID()).OrderBy(i => i));
		System.Func<string> listed = () =>
		{
			Harness.Key(KeyCode.F2);
			string ids = File.ReadAllText(Path.Combine(EngineHost.DataPath, "ObjectsToDelete.txt"));
			return string.Join(",", ids.Split(',').Select(int.Parse).OrderBy(i => i));
		};
		Assert.Equal(expected, listed());
		// turned to +x, the sweep spans the horizontal view and pitches in the camera's axes
		Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
		// Edge Box is added inside the turned view and must be hit, so the expected list stays the
		// same.
		Scenes.Mesh("Edge Box", new Vector3(7, 2.1f, -6), Vector3.one);
		Assert.Equal(expected, listed());
	}

	[Fact]
	public void TouchesAnswerByPhaseOnAnObjectThroughTheGUICamera()
	{
		EngineHost.Reset();
		Camera gui = Scenes.MainCamera();
		gui.tag = "GUICamera";
		gui.transform.position = new Vector3(0, 0, -10);
		GameObject button = Scenes.Mesh("Button", Vector3.zero, new Vector3(2, 2, 1));
		Assert.False(CrossPlatformInput.IsObjectClickedDown(button));
		// With the camera at z = -10 facing the button, the screen centre (640, 360) falls on it
		// and the corner (0, 0) misses it.
		Vector2 on = new Vector2(640, 360), off = new Vector2(0, 0);
		Assert.True(Touching(button, TouchPhase.Began, on, InputEvent.Down));
		Assert.False(Touching(button, TouchPhase.Began, off, InputEvent.Down));
		Assert.True(Touching(button, TouchPhase.Ended, on, InputEvent.Up));
		Assert.True(Touching(button, TouchPhase.Moved, on, InputEvent.On));
		Assert.False(Touching(button, TouchPhase.Moved, on, InputEvent.Canceled));
		// A Stationary touch that is off the object counts as canceled, while a Moved touch on it
		// does not.
		Assert.True(Touching(button, TouchPhase.Stationary, off, InputEvent.Canceled));
		button.SetActive(false);
		// An inactive object no longer answers touches.
		Assert.False(Touching(button, TouchPhase.Began, on, InputEvent.Down));
	}

	/// <summary>
	/// Replaces the touch list with one touch in the given phase and position, then asks the
	/// CrossPlatformInput query that matches inputEvent.
	/// </summary>
	static bool Touching(GameObject target, TouchPhase phase, Vector2 position, InputEvent inputEvent)
	{
		EngineHost.Touches = new[] { new Touch { phase = phase, position = position } };
		switch(inputEvent)
		{
			case InputEvent.Down: return CrossPlatformInput.IsObjectClickedDown(target);
			case InputEvent.Up: return CrossPlatformInput.IsObjectClickedUp(target);
			case InputEvent.On: return CrossPlatformInput.IsObjectClicked(target);
			default: return CrossPlatformInput.IsObjectClickedCanceled(target);
		}
	}

	[Fact]
	public void ColoursGoToHexAndBack()
	{
		Assert.Equal("FF0000", Color.red.ToHex());
		Assert.Equal("00FF80", "00FF80".ToColor().ToHex());
		// 300.7 gives 2C, which fits truncating to 300 and keeping the low byte (300 - 256 = 44 =
		// 0x2C); 10 gives 0A.
		Assert.Equal("2C0A00", new Vector3(300.7f, 10, 0).ToColor().ToHex());
	}

	[Fact]
	public void SmallComponentsDoTheirPartInAScene()
	{
		Harness.Start("level0");
		GameObject actor = new GameObject("Actor");
		actor.AddComponent<Animator>();
		actor.AddComponent<SetStartState>().state = 2;
		GameObject blood = new GameObject("Blood");
		blood.AddComponent<ParticleSystem>();
		blood.AddComponent<ShurikenAutoDestruct>();
		Harness.Run(0.1f);
		// After 0.1 seconds SetStartState has written 2 into the Animator's "state" float.
		Assert.Equal(2f, actor.GetComponent<Animator>().GetFloat("state"));
		Assert.Equal(Animator.StringToHash("rifle_fire"), SWATAnimStates.rifle_fire);
		Assert.Null(Object.FindObjectOfType<SWATAnimStates>());
		Harness.Run(1.5f);
		// After 1.5 more seconds ShurikenAutoDestruct has destroyed the Blood object.
		Assert.True(blood == null);
		string path = Path.Combine(EngineHost.DataPath, "f.txt");
		Assert.False(FileTools.Exists(path));
		FileTools.Write(path, "x");
		Assert.Equal("x", FileTools.Read(path));
	}
}
