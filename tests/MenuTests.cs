/*
 * Checks the main menu screens through the harness: the name editor, the options and how they are
 * saved, joystick binding, level select, and Escape on each screen. The last two tests call
 * Utility and Constants directly, with no scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void MainMenuShowsItsButtonsAndKeepsTheEditedName()
	{
		Harness.Start("menu");
		foreach(string text in new[] { "options", "shop", "info", "SINGLE PLAY", "CO-OP PLAY", "OTHER MODES" }) Assert.True(Harness.Has(text), text);
		// The default name starts with "Player "; typed text is appended to it, and Return closes
		// the field and keeps the result across a restart.
		string name = PlayerPrefs.GetString("PlayerName");
		Assert.StartsWith("Player ", name);
		Harness.Click("edit");
		Assert.Single(Harness.All("TextField"));
		// The command word is followed by the text to type, here a space and Neo.
		Program.Run("type  Neo");
		Harness.Key(KeyCode.Return);
		Assert.Empty(Harness.All("TextField"));
		Assert.True(Harness.Has(name + " Neo"));
		Harness.Restart();
		Assert.True(Harness.Has(name + " Neo"));
	}

	[Fact]
	public void OtherModesShowsComingSoonAndReturns()
	{
		Harness.Start("menu");
		Harness.Click("OTHER MODES");
		Assert.True(Harness.Has("comingSoon"));
		Harness.Click("BACK");
		Assert.True(Harness.Has("SINGLE PLAY"));
		Harness.Click("OTHER MODES");
		Harness.Key(KeyCode.Escape);
		Assert.True(Harness.Has("SINGLE PLAY"));
	}

	[Fact]
	public void OptionsAreAppliedSavedAndKeptAfterARestart()
	{
		Harness.Start("menu");
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Harness.Click("options");
		// There are three toggles, with the first two on: the first mutes zombie sound, the second
		// stops the music, and the third is the joystick toggle.
		Assert.Equal(new[] { "[x] ", "[x] ", "[ ] " }, Harness.All("Toggle").Select(t => t.Text));
		Harness.Click(Harness.All("Toggle")[1]);
		Assert.False(music.isPlaying);
		Harness.Click(Harness.All("Toggle")[0]);
		Assert.True(GameObject.Find("Zombie Sound 1").GetComponent<AudioSource>().volume == 0);
		GUIControl slider = Harness.All("Slider")[0];
		// A click at the slider's middle sets sensitivity to 1.55, which is saved when BACK is
		// pressed.
		EngineHost.Click(new Vector2(slider.Rect.x + slider.Rect.width / 2, slider.Rect.center.y));
		EngineHost.Step();
		Harness.Click("LOW");
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Harness.Click("BACK");
		Assert.Equal(1.55f, PlayerPrefs.GetFloat("Sensitivity"), 2);
		Harness.Restart();
		Assert.False(GameObject.Find("Music").GetComponent<AudioSource>().isPlaying);
		Harness.Click("options");
		Assert.Equal(new[] { "[ ] ", "[ ] ", "[ ] " }, Harness.All("Toggle").Select(t => t.Text));
		// The asterisk marks the selected quality.
		Assert.True(Harness.Has("*LOW"));
		Assert.Equal("1.55", Harness.All("Slider")[0].Text);
	}

	[Fact]
	public void JoystickSetupBindsFiveButtonsInOrder()
	{
		Harness.Start("menu");
		Harness.Click("options");
		Assert.False(Harness.Has("JOYSTICK SETUP"));
		Harness.Click(Harness.All("Toggle")[2]);
		Harness.Click("JOYSTICK SETUP");
		Assert.True(Harness.Has("Press a button for\n\nFIRE"));
		// Buttons 3 to 7 bind Fire, Reload, Switch, Repair and Escape, in that order.
		for(int button = 3; button < 8; button++) Harness.Key(KeyCode.JoystickButton0 + button);
		Assert.Equal(new[] { 3, 4, 5, 6, 7 }, new[] { "JKeyFire", "JKeyReload", "JKeySwitch", "JKeyRepair", "JKeyEscape" }.Select(k => PlayerPrefs.GetInt(k)));
		Harness.Click("OK");
		Assert.True(Harness.Has("JOYSTICK SETUP"));
		Harness.Click("JOYSTICK SETUP");
		// Binding Fire to button 19 and then cancelling keeps 19 saved, but the next setup starts
		// again at FIRE.
		Harness.Key(KeyCode.JoystickButton19);
		Harness.Click("Cancel");
		Harness.Click("JOYSTICK SETUP");
		Assert.True(Harness.Has("Press a button for\n\nFIRE"));
		Assert.Equal(19, PlayerPrefs.GetInt("JKeyFire"));
	}

	[Fact]
	public void SinglePlayStoresTheLevelAndLoadsTheLoadingScene()
	{
		Harness.Start("menu");
		Harness.Click("SINGLE PLAY");
		// The six unlabelled buttons are the levels; the fifth, at index 4, stores level 4.
		Assert.Equal(6, Harness.All("Button").Count(b => b.Text.Length == 0));
		Harness.Click(Harness.All("Button").Where(b => b.Text.Length == 0).ElementAt(4));
		Assert.Equal(4, PlayerPrefs.GetInt("LevelToBeLoaded"));
		Assert.Equal(1, PlayerPrefs.GetInt("IsSinglePlayer"));
		Assert.Equal("loading", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeGoesBackOnEachScreenAndQuitsFromTheMainMenu()
	{
		Harness.Start("menu");
		Harness.Click("SINGLE PLAY");
		Harness.Key(KeyCode.Escape);
		Assert.True(Harness.Has("SINGLE PLAY"));
		// Escape on Options saves what BACK saves
		Harness.Click("options");
		// The #n in the command is the 1-based control index, so the slider is clicked at 0, which
		// saves 0.1.
		Program.Run("click #" + (EngineHost.Controls.IndexOf(Harness.All("Slider")[0]) + 1) + " 0");
		Harness.Key(KeyCode.Escape);
		Assert.True(Harness.Has("SINGLE PLAY"));
		Assert.Equal(0.1f, PlayerPrefs.GetFloat("Sensitivity"), 2);
		// and Escape in the joystick setup rewinds it to Fire, as Cancel does
		Harness.Click("options");
		Harness.Click(Harness.All("Toggle")[2]);
		Harness.Click("JOYSTICK SETUP");
		Harness.Key(KeyCode.JoystickButton1);
		Harness.Key(KeyCode.Escape);
		Assert.True(Harness.Has("JOYSTICK SETUP"));
		Harness.Click("JOYSTICK SETUP");
		Assert.True(Harness.Has("Press a button for\n\nFIRE"));
		// Escape first leaves the prompt, then the options screen, and only the third Escape, on
		// the main menu, asks to quit.
		Harness.Key(KeyCode.Escape);
		Harness.Key(KeyCode.Escape);
		Assert.False(EngineHost.QuitRequested);
		Harness.Key(KeyCode.Escape);
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void LevelAndExperienceRules()
	{
		Assert.Equal(1, Utility.XPToLevel(0));
		// Level 1 holds 0 to 277 XP, and 278 starts level 2; 139 is halfway, since 139 / 278 =
		// 0.5.
		Assert.Equal(1, Utility.XPToLevel(277));
		Assert.Equal(2, Utility.XPToLevel(278));
		Assert.Equal(278, Utility.LevelToXP(1));
		Assert.Equal(0f, Utility.CurrentXPLevelUpRatio(0));
		Assert.Equal(0.5f, Utility.CurrentXPLevelUpRatio(139), 2);
		Assert.Equal(277, Utility.LevelUp(100));
	}

	[Fact]
	public void SpawnTimeoutFallsWithTheWaveDownToItsFloor()
	{
		// The timeout starts at its maximum on wave 1 and stays at its minimum from wave 10 on.
		Assert.Equal(Constants.ZombieSpawnTimeoutMax, Constants.ZombieSpawnTimeout(1), 3);
		Assert.Equal(Constants.ZombieSpawnTimeoutMin, Constants.ZombieSpawnTimeout(10), 3);
		Assert.Equal(Constants.ZombieSpawnTimeoutMin, Constants.ZombieSpawnTimeout(25), 3);
	}
}
