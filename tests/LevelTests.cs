/*
 * Plays the single-player level through the harness: each test boots the menu on a fresh data
 * folder, writes PlayerPrefs for mode and stock, loads level0, steps one frame and then reads
 * LevelManager.me. Time moves either by running seconds of game time or by writing LevelManager
 * fields such as currentWave, levelState and the timers and then stepping once. Zombies are found
 * by scanning live objects and hurt through Program.Hit. Animation events and trigger entries go
 * in as Program.Run command strings built from instance IDs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// The prefs are written after the menu boots but before level0 loads, so the level reads them
	/// at load; ExperiencePoints starts at 0 so every score check counts from zero.
	/// </summary>
	static LevelManager Level(int healthPacks = 0, int revives = 0)
	{
		Harness.Start("menu");
		PlayerPrefs.SetInt("IsSinglePlayer", 1);
		PlayerPrefs.SetInt("HealthPack", healthPacks);
		PlayerPrefs.SetInt("InstaRevive", revives);
		PlayerPrefs.SetInt("ExperiencePoints", 0);
		EngineHost.LoadScene("level0");
		EngineHost.Step();
		return LevelManager.me;
	}

	static ZombieManager[] Zombies() { return Object.FindObjectsOfType<ZombieManager>(); }
	static GameObject Named(string name) { return Object.FindObjectsOfType<GameObject>().First(g => g.name == name); }
	/// <summary>
	/// Joins every on-screen GUIText with | so that one Contains call can look for a label
	/// anywhere.
	/// </summary>
	static string Texts() { return string.Join("|", Object.FindObjectsOfType<GUIText>().Select(t => t.text)); }

	// Starts wave n straight from a break that is over.
	static void Wave(LevelManager lm, int n)
	{
		// Example: Wave(lm, 3) leaves currentWave at 2 with a 30 second break timer, so the one
		// Step ends the break and wave 3 begins.
		lm.currentWave = n - 1;
		lm.levelState = LevelState.BetweenWaves;
		lm.betweenWavesTimer = 30f;
		EngineHost.Step();
	}

	static void KillAll(float damage = 1000f)
	{
		// The false argument marks a body hit; the headshot test passes true.
		foreach(ZombieManager z in Zombies())
			Program.Hit(z.gameObject, damage, false);
	}

	/// <summary>
	/// Fakes a trigger entry of a into b, with both addressed by instance ID.
	/// </summary>
	static void Enter(GameObject a, GameObject b) { Program.Run("enter " + a.GetInstanceID() + " " + b.GetInstanceID()); }

	[Fact]
	public void LoadingScreenShowsAHintAndTheBarThenOpensTheLevel()
	{
		Harness.Start("menu");
		// Level 2 is requested, so the loading scene must end in level2.
		PlayerPrefs.SetInt("LevelToBeLoaded", 2);
		EngineHost.LoadScene("loading");
		EngineHost.Step();
		Assert.Contains(Object.FindObjectOfType<TextMesh>().text, Strings.Hints);
		// One second in, the bar shows progress7; three seconds in, the level has been opened.
		Harness.Run(1);
		Assert.Equal("progress7", Object.FindObjectOfType<SpriteRenderer>().sprite.name);
		Harness.Run(2);
		Assert.Equal("level2", Application.loadedLevelName);
	}

	[Fact]
	public void CountdownThenWaveOneSpawnsItsZombiesOneByOne()
	{
		LevelManager lm = Level();
		Assert.True(Harness.Has("Get Ready For Action"));
		// The countdown lasts eight seconds: the level is still Starting at 7.9 and in wave 1 by
		// 8.1, with one zombie spawned at once.
		Harness.Run(7.9f);
		Assert.Equal(LevelState.Starting, lm.levelState);
		Harness.Run(0.2f);
		Assert.Equal(1, lm.currentWave);
		Assert.Contains("Wave 1", Texts());
		Assert.Equal(4, lm.targetNumberOfZombies);
		Assert.Single(Zombies());
		// The other three of the four come one per ZombieSpawnTimeout(1): two are alive after one
		// interval, and four after three more.
		Harness.Run(Constants.ZombieSpawnTimeout(1) + 0.1f);
		Assert.Equal(2, Zombies().Length);
		Harness.Run(Constants.ZombieSpawnTimeout(1) * 3);
		Assert.Equal(4, Zombies().Length);
		Assert.All(Zombies(), z => Assert.Equal(150f, z.health));
		Assert.All(Zombies(), z => Assert.Equal(ZombieState.Walking, z.zombieState));
	}

	[Fact]
	public void KilledWaveEarnsMoneyBreakPaysItOutAndSkipShortensTheBreak()
	{
		LevelManager lm = Level();
		int coins = lm.coins;
		Harness.Run(8.1f);
		// Only the first zombie is alive here; the wait lets the other three spawn, and then they
		// die too.
		KillAll(200f);
		Harness.Run(Constants.ZombieSpawnTimeout(1) * 3 + 0.2f);
		KillAll(200f);
		// Each kill: 200 damage * 0.02 + 2.
		Assert.Equal(LevelState.BetweenWaves, lm.levelState);
		// Four kills at 6 each make the 24 that is paid to both Coins and ExperiencePoints.
		Assert.Contains("©24 TRANSFERRED\nTO SHOP ACCOUNT", Texts());
		Assert.Equal(coins + 24, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(24, PlayerPrefs.GetInt("ExperiencePoints"));
		Assert.Equal(4, lm.totalKilledZombies);
		Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "FirstAidKit(Clone)");
		// Skip cuts the break to about three seconds, so wave 2 is running after 3.1.
		Program.Press("skip");
		Harness.Run(3.1f);
		Assert.Equal(2, lm.currentWave);
		Assert.Equal(LevelState.PlayingWave, lm.levelState);
		// each later wave drops its own kit, counted in that wave's kills
		KillWave(lm);
		Wave(lm, 3);
		KillWave(lm);
		// One kit from each of waves 1, 2 and 3.
		Assert.Equal(3, Object.FindObjectsOfType<GameObject>().Count(g => g.name == "FirstAidKit(Clone)"));
	}

	static void KillWave(LevelManager lm)
	{
		// Each pass kills what is alive and sets zombieSpawnTimer to 10 so that the next Step can
		// spawn again without real time passing; the loop ends once the wave's kills take the
		// level out of PlayingWave.
		while(lm.levelState == LevelState.PlayingWave)
		{
			KillAll();
			lm.zombieSpawnTimer = 10f;
			EngineHost.Step();
		}
	}

	[Fact]
	public void ScoreIsRoundedUpThenDoubledWithDoubleScore()
	{
		LevelManager lm = Level();
		// 3.2 rounds up to 4; with double score the second call adds 2 × 4 = 8, for a total of 12.
		lm.ScoreUpdate(3.2f, 1);
		Assert.Equal(4, PlayerPrefs.GetInt("ExperiencePoints"));
		lm.hasDoubleScore = true;
		lm.ScoreUpdate(3.2f, 0);
		Assert.Equal(12, PlayerPrefs.GetInt("ExperiencePoints"));
		// One frame lets the HUD show the new total.
		Harness.Run(0.1f);
		Assert.True(Harness.Has("12"));
	}

	[Fact]
	public void ZombiesBreakTheBarrierAndThePlayerRepairsIt()
	{
		LevelManager lm = Level();
		Harness.Run(8.1f);
		ZombieManager z = Zombies()[0];
		GameObject area = Named("Barrier East Break Area");
		BarrierManager barrier = Named("Barrier East").GetComponent<BarrierManager>();
		// Entering the break area sets Breaking; three AttackBarrier events bring the barrier down
		// and hide its boards, after which the zombie walks again.
		Enter(z.gameObject, area);
		Assert.Equal(ZombieState.Breaking, z.zombieState);
		for(int i = 0; i < 3; i++)
			Program.Run("event " + z.gameObject.GetInstanceID() + " AttackBarrier");
		Assert.True(barrier.isDown);
		Assert.False(barrier.boards.activeSelf);
		Assert.Equal(ZombieState.Walking, z.zombieState);

		GameObject player = lm.fpsPlayer.gameObject;
		Enter(player, Named("Barrier East Repair Area"));
		Assert.True(lm.repairButton.enable);
		// No repair while a zombie is in the break area.
		lm.repairButton.Press(1f);
		Harness.Run(1f);
		Assert.Equal(0f, barrier.health);
		// At 1000 damage the kill scores 1000 × 0.02 + 2 = 22.
		Program.Hit(z.gameObject, 1000f, false);
		lm.repairButton.Press(3f);
		Harness.Run(3.1f);
		Assert.False(lm.isRepairing);
		Assert.Equal(barrier.maxHealth, barrier.health);
		Assert.True(barrier.boards.activeSelf);
		// The kill's 22 and the repair's 5.
		Assert.Equal(27, PlayerPrefs.GetInt("ExperiencePoints"));
	}

	[Fact]
	public void ZombieAttackHurtsThePlayerAndAHeadshotBleeds()
	{
		LevelManager lm = Level();
		Harness.Run(8.1f);
		GameObject z = Zombies()[0].gameObject;
		// Out of reach, the attack event does nothing; once the zombie stands on the player and
		// one location check has passed, it is Attacking and the event takes 10 to 20 points.
		Program.Run("event " + z.GetInstanceID() + " AttackPlayer 0");
		Assert.Equal(100f, lm.fpsPlayer.hitPoints);
		z.transform.position = lm.fpsPlayer.transform.position;
		Harness.Run(Constants.PlayerLocationCheckTimeout);
		Assert.Equal(ZombieState.Attacking, z.GetComponent<ZombieManager>().zombieState);
		Program.Run("event " + z.GetInstanceID() + " AttackPlayer 0");
		Assert.InRange(lm.fpsPlayer.hitPoints, 80f, 90f);
		// A headshot of 10 takes 150 health down to 140 and leaves blood.
		Program.Hit(z, 10f, true);
		Assert.Equal(140f, z.GetComponent<ZombieManager>().health);
		Assert.Contains(Object.FindObjectsOfType<GameObject>(), g => g.name == "Blood(Clone)");
	}

	[Fact]
	public void PauseStopsTimeAndOffersResumeRestartAndMenu()
	{
		LevelManager lm = Level();
		// Escape pauses with timeScale 0 and the pause button off; RESUME restores 1, and RESTART
		// goes to the loading scene.
		Harness.Key(KeyCode.Escape);
		Assert.True(lm.isPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Harness.Has("RESUME") && Harness.Has("MAIN MENU"));
		Assert.False(lm.pauseButton.enable);
		Harness.Click("RESUME");
		Assert.Equal(1f, Time.timeScale);
		Program.Press("pause");
		Assert.True(lm.isPaused);
		Harness.Click("RESTART");
		Assert.Equal("loading", Application.loadedLevelName);
	}

	[Fact]
	public void DeathShowsTheEndScreenAndARevivePutsThePlayerFarthestFromTheZombies()
	{
		// Two revives are in stock, so the button reads x2 and one use leaves 1.
		LevelManager lm = Level(0, 2);
		Harness.Run(8.1f);
		ZombieManager z = Zombies()[0];
		// 100 damage kills at full health, which ends the level and stops time.
		lm.fpsPlayer.ApplyDamage(100f);
		Assert.Equal(LevelState.End, lm.levelState);
		Assert.Equal(0f, Time.timeScale);
		Harness.Run(0.1f);
		Assert.True(Harness.Has("RESTART") && Harness.Has("Zombies Killed: "));
		Harness.Click("USE INSTANT REVIVE x2");
		Assert.Equal(1, PlayerPrefs.GetInt("InstaRevive"));
		Assert.Equal(LevelState.PlayingWave, lm.levelState);
		Assert.Equal(Constants.ReviveHealth, lm.fpsPlayer.hitPoints);
		Vector3 spawn = lm.playerSpawnPoint.position;
		Assert.Equal(spawn, lm.fpsPlayer.transform.position);
		// Skip(1) drops the parent's own Transform, which GetComponentsInChildren includes; the
		// revive point must be at least as far from the zombie as every child point.
		Transform[] points = Named("Player Spawn Points").GetComponentsInChildren<Transform>().Skip(1).ToArray();
		Assert.All(points, p => Assert.True(Vector3.Distance(p.position, z.transform.position) <= Vector3.Distance(spawn, z.transform.position)));
		// The wave goes on after the revive: another zombie spawns after one interval.
		Harness.Run(Constants.ZombieSpawnTimeout(1) + 0.1f);
		Assert.Equal(2, Zombies().Length);
	}

	[Fact]
	public void FreeReviveAfterTheRewardVideo()
	{
		LevelManager lm = Level();
		Harness.Run(8.1f);
		Utility.AdcolonyConfigure();
		// an interstitial shown and closed before does not hold the revive back
		Utility.RequestAdmobInterstitial();
		Harness.Run(3f);
		lm.fpsPlayer.ApplyDamage(100f);
		Harness.Run(0.1f);
		Harness.Click("WATCH & FREE REVIVE");
		// the video covers the game for two seconds
		Harness.Run(2.1f);
		Assert.Equal(LevelState.PlayingWave, lm.levelState);
		Assert.Equal(Constants.ReviveHealth, lm.fpsPlayer.hitPoints);
		// Once the video is over, the level fade is off again.
		Assert.False(LevelLoadFade.me.enabled);
	}

	[Fact]
	public void HealthPackButtonHealsAtHalfHealthAndSavesTheCount()
	{
		LevelManager lm = Level(2);
		Harness.Run(8.1f);
		// At full health the pack button is off; at half health it is on and shows the count 2x,
		// and after the heal to 100 the count 1 is saved and the button is off again.
		Assert.False(lm.healthPackButton.enable);
		lm.fpsPlayer.ApplyDamage(50f);
		Harness.Run(0.1f);
		Assert.True(Harness.Has("2x"));
		Program.Press("healthpack");
		Assert.Equal(100f, lm.fpsPlayer.hitPoints);
		Assert.Equal(1, PlayerPrefs.GetInt("HealthPack"));
		Assert.False(lm.healthPackButton.enable);
	}

	[Fact]
	public void WaveSizeAndZombieHealthGrowWithTheWave()
	{
		LevelManager lm = Level();
		// Health rises by 100 per wave up to 950 at wave 9, then by a tenth per wave: 950 × 1.1 =
		// 1045 and 1045 × 1.1 = 1149.5.
		int[] waves = { 1, 4, 9, 10, 11 };
		int[] sizes = { 4, 16, 37, 42, 46 };
		float[] health = { 150f, 450f, 950f, 1045f, 1149.5f };
		for(int i = 0; i < waves.Length; i++)
		{
			// Clearing the live zombies makes Zombies()[0] the first spawn of the new wave.
			foreach(ZombieManager z in Zombies())
				Object.DestroyImmediate(z.gameObject);
			Wave(lm, waves[i]);
			Assert.Equal(sizes[i], lm.targetNumberOfZombies);
			Assert.Equal(health[i], Zombies()[0].health, 1);
		}
	}

	[Fact]
	public void SpawnTypesWidenWithTheWavesAndBossesComeOnEveryThirdWave()
	{
		LevelManager lm = Level();
		int[] waves = { 2, 5, 9, 12 };
		int[][] types = { new[] { 0 }, new[] { -1, 0 }, new[] { -1, 0, 1 }, new[] { -1, 0, 1, 2 } };
		for(int i = 0; i < waves.Length; i++)
		{
			SortedSet<int> seen = new SortedSet<int>();
			// Forty entries per wave give each allowed type a chance to appear, and the set of
			// types seen must match the expected set exactly.
			for(int n = 0; n < 40; n++)
			{
				Wave(lm, waves[i]);
				// The animator tells the type: a crawler's state is negative, else the action is the origin.
				Animator a = Zombies().Last().GetComponent<Animator>();
				seen.Add(a.GetFloat(ZombieAnimStates.state) < 0 ? 2 : a.GetInteger(ZombieAnimStates.action));
			}
			Assert.Equal(types[i], seen.ToArray());
		}
		foreach(ZombieManager z in Zombies())
			Object.DestroyImmediate(z.gameObject);
		Wave(lm, 3);
		// The 11th spawn of wave 3's twelve is the boss.
		for(int n = 0; n < 10; n++)
		{
			// Ten rounds of kill and forced spawn bring in spawns 2 to 11, and the tenth kill
			// leaves only the 11th alive.
			KillAll();
			lm.zombieSpawnTimer = 10f;
			EngineHost.Step();
		}
		GameObject boss = Zombies().Single().gameObject;
		// Unity's (Clone) suffix is stripped before the name is looked up; the boss has wave 3's
		// 350 health times the multiplier.
		Assert.Contains(boss.name.Replace("(Clone)", string.Empty), Strings.ZombieBossPrefabNames);
		Assert.Equal(350f * Constants.BossHealthMultiplier, boss.GetComponent<ZombieManager>().health);
	}
}
