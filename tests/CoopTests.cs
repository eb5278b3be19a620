using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// Co-op: this process is one player, a second Example process driven over stdin is the other; they meet at the
// Photon server stand-in started here on a free port.
public class CoopTests : IDisposable
{
	static readonly int port = PhotonServer.Start(0);
	Other other;

	public CoopTests() { Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + port); }

	public void Dispose()
	{
		if(other != null) other.Quit();
		PhotonNetwork.Disconnect();
		PhotonNetwork.isMessageQueueRunning = true;
	}

	// Frames here and in the other process until the condition holds.
	void Until(Func<bool> done)
	{
		Stopwatch w = Stopwatch.StartNew();
		while(!done())
		{
			Assert.True(w.ElapsedMilliseconds < 15000, "timed out");
			EngineHost.Step();
			if(other != null) other.Do("wait 0.05");
			else Thread.Sleep(2);
		}
	}

	void UntilHas(string text) { Until(() => Harness.Has(text) || UnityEngine.Object.FindObjectsOfType<GUIText>().Any(t => t.text.Contains(text))); }

	class Other
	{
		Process p;
		BlockingCollection<string> lines = new BlockingCollection<string>();

		public Other(string scene = "menu")
		{
			string data = Path.Combine(Path.GetTempPath(), "coop-" + Path.GetRandomFileName());
			ProcessStartInfo si = new ProcessStartInfo("mono", "\"" + new Uri(typeof(Program).Assembly.CodeBase).LocalPath + "\" --data \"" + data + "\" --scene " + scene);
			si.UseShellExecute = false;
			si.RedirectStandardInput = si.RedirectStandardOutput = true;
			p = Process.Start(si);
			p.OutputDataReceived += (s, e) => { if(e.Data != null) lines.Add(e.Data); };
			p.BeginOutputReadLine();
			Do("show");
		}

		// Runs a command; its log lines and what the last frame drew.
		public string Do(string cmd)
		{
			p.StandardInput.WriteLine(cmd);
			p.StandardInput.WriteLine("mark");
			StringBuilder b = new StringBuilder();
			string l;
			int skip = 0;
			while(lines.TryTake(out l, 20000) && !l.StartsWith("error: unknown command mark"))
			{
				// the frame print after the last call's marker comes first
				bool scene = l.StartsWith("scene:");
				if(skip == 0 && scene || skip == 1 && !scene && (l.StartsWith("#") || l.StartsWith("text: "))) skip = 1;
				else skip = 2;
				if(skip == 2) b.AppendLine(l);
			}
			return b.ToString();
		}

		public string Until(string text)
		{
			Stopwatch w = Stopwatch.StartNew();
			for(string s = Do("wait 0.1"); ; s = Do("wait 0.1"))
			{
				if(s.Contains(text)) return s;
				Assert.True(w.ElapsedMilliseconds < 15000, "other: no " + text);
				EngineHost.Step();
			}
		}

		public string Click(string text, int nth = 1)
		{
			MatchCollection ms = Regex.Matches(Do("show"), "^#(\\d+) Button \"" + text + "\"", RegexOptions.Multiline);
			Assert.True(ms.Count >= nth, "other has no " + text);
			return Do("click #" + ms[nth - 1].Groups[1].Value);
		}

		public void Lobby()
		{
			Do("wait 1.1");
			Click("CO-OP PLAY");
			Until("continue");
			Click("continue");
			Until("RANDOM JOIN");
		}

		public string Id(string name) { return Regex.Match(Do("objects"), "^(\\d+) " + name, RegexOptions.Multiline).Groups[1].Value; }

		public void Quit()
		{
			p.StandardInput.WriteLine("quit");
			if(!p.WaitForExit(5000)) p.Kill();
		}
	}

	void Lobby()
	{
		Harness.Start("menu");
		// the menu filters the room list once a second of game time, the first time after 1 s
		Harness.Run(1.1f);
		Harness.Click("CO-OP PLAY");
		Assert.True(Harness.Has("connecting to master server..."));
		UntilHas("continue");
	}

	// One player creates a room on level 2 (its lobby row, the third); the other joins it, this one during wave 1.
	void PlayTogether(bool create = true, int instantRevives = 0)
	{
		other = new Other();
		other.Lobby();
		if(!create)
		{
			other.Click("Join", 3);
			other.Until("text: Wave 1");
		}
		Lobby();
		PlayerPrefs.SetInt("InstaRevive", instantRevives);
		Harness.Click("continue");
		Harness.Click(Harness.All("Button").Where(b => b.Text == "Join").ElementAt(create ? 2 : 0));
		Until(() => Application.loadedLevelName == "level2");
		if(create)
		{
			other.Until("1/4");
			other.Click("Join");
			other.Until("scene: level2");
		}
		Until(() => PhotonNetwork.playerList.Length == 2 && Zombies().Length > 0);
	}

	static NetworkZombie[] Zombies() { return UnityEngine.Object.FindObjectsOfType<NetworkZombie>(); }

	// The other process's copy of a zombie created by player 1 or 2.
	string OtherZombie(int owner)
	{
		string id = "";
		Until(() => (id = other.Id("\\S*Zombie\\S*\\(Clone\\)" + owner)) != "");
		return id;
	}

	static int OtherId() { return PhotonNetwork.playerList.First(p => !p.isLocal).ID; }

	// The other player, the master, kills its zombies until the break.
	void PlayOutTheWave()
	{
		for(int i = 0; LevelManager.me.levelState != LevelState.BetweenWaves; i++)
		{
			Assert.True(i < 30, "no break");
			foreach(Match m in Regex.Matches(other.Do("objects"), "^(\\d+) \\S*Zombie\\S*\\(Clone\\)" + OtherId(), RegexOptions.Multiline))
				other.Do("hit " + m.Groups[1].Value + " 1000 head");
			other.Do("wait 5");
			Harness.Run(0.5f);
		}
	}

	[Fact]
	public void CoopPlayWithoutServerShowsConnectionFailedAndALevelWithoutARoomDisconnects()
	{
		Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:1");
		Harness.Start("menu");
		Harness.Click("CO-OP PLAY");
		UntilHas("GO BACK");
		Assert.True(Harness.Has("CONNECTION FAILED. PLEASE CHECK YOUR INTERNET CONNECTION AND TRY AGAIN."));
		Harness.Click("GO BACK");
		Assert.True(Harness.Has("CO-OP PLAY"));
		// the room is gone when the level starts: a player with a health pack is sent back too
		PlayerPrefs.SetInt("HealthPack", 1);
		EngineHost.LoadScene("level0");
		EngineHost.Step();
		Assert.Equal(LevelState.Disconnect, LevelManager.me.levelState);
	}

	[Fact]
	public void LobbyListsFiltersAndGatesRoomsAndRandomJoinCreatesOne()
	{
		other = new Other();
		other.Lobby();
		other.Click("Join", 2);
		other.Until("Wave 1");
		Lobby();
		Assert.Equal(new[] { "PLAYERS IN LOBBY", "NUMBER OF ROOMS", "PLAYERS IN GAME", "1", "1", "1" }, Harness.All("Label").Skip(1).Select(c => c.Text));
		Harness.Click("continue");
		string[] texts = EngineHost.Controls.Select(c => c.Text).ToArray();
		Assert.Equal(new[] { "1", "1/4", "Join" }, texts.Skip(Array.IndexOf(texts, "1/4") - 1).Take(3));
		// the filter column: level 0 hides the room on level 1
		Harness.Click(Harness.All("Button").Where(b => b.Text == "").ElementAt(1));
		Harness.Run(1.1f);
		Assert.False(Harness.Has("1/4"));
		Harness.Click(Harness.All("Button").Where(b => b.Text == "").ElementAt(2));
		Harness.Run(1.1f);
		Assert.True(Harness.Has("1/4"));
		// the other plays on to wave 2, past this player's level
		for(int i = 0; !Harness.Has("Low XP"); i++)
		{
			Assert.True(i < 20, "no wave 2");
			foreach(Match m in Regex.Matches(other.Do("objects"), "^(\\d+) \\S*Zombie\\S*\\(Clone\\)", RegexOptions.Multiline))
				other.Do("hit " + m.Groups[1].Value + " 1000 head");
			other.Do("wait 5");
			Harness.Run(1.1f);
		}
		Assert.False(Program.Find("Low XP").Enabled);
		Harness.Click("RANDOM JOIN");
		Until(() => Application.loadedLevelName.StartsWith("level"));
		Assert.Equal(1, PhotonNetwork.room.playerCount);
	}

	[Fact]
	public void AClosedRoomCannotBeJoinedAndRandomJoinLoadsTheRoomsLevel()
	{
		Lobby();
		Harness.Click("continue");
		Harness.Click(Harness.All("Button").Where(b => b.Text == "Join").ElementAt(2));
		Until(() => PhotonNetwork.inRoom);
		other = new Other();
		other.Lobby();
		other.Until("1/4");
		PhotonNetwork.room.open = false;
		other.Click("Join");
		other.Until("ROOM IS FULL OR CLOSED. PLEASE TRY ANOTHER ROOM.");
		Assert.Contains("RANDOM JOIN", other.Click("OK"));
		Assert.Contains("CO-OP PLAY", other.Do("key Escape"));
		// random join takes the open room and loads its level, whatever the joiner played last
		PhotonNetwork.room.open = true;
		other.Quit();
		other = new Other();
		other.Lobby();
		other.Click("RANDOM JOIN");
		other.Until("scene: level2");
	}

	[Fact]
	public void TwoPlayersPlayAWaveTogether()
	{
		PlayTogether();
		Assert.Equal(PhotonNetwork.player.ID, LevelManager.me.master);
		// the joiner is in step with the master's wave
		other.Until("text: Wave 1");
		string zombie = OtherZombie(1);
		other.Do("hit " + zombie + " 1000 head");
		Until(() => GameObject.Find("Blood(Clone)") != null);
		Until(() => LevelManager.me.totalKilledZombies == 1);
		other.Until("1/1");
		// the other's soldier moves here
		other.Do("move " + other.Id("FpsPUN\\(Clone\\)2") + " 5 0 5");
		Transform swat = GameObject.Find("FpsPUN(Clone)" + OtherId() + "001").transform.Find("SWAT");
		Until(() => swat.position.x > 3);
		// and fires
		other.Do("press fire 1");
		Until(() => swat.parent.GetComponent<NetworkSWAT>().fireAS.isPlaying);
		// the master hands over to the other player when its shared ping is lower by enough
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "ping", 100 } });
		PhotonPlayer.Find(OtherId()).customProperties["ping"] = 70;
		Assert.False(PingManager.me.ShouldChangeMaster());
		Assert.Equal(OtherId(), LevelManager.me.candidateMaster);
		PhotonPlayer.Find(OtherId()).customProperties["ping"] = 69;
		Assert.True(PingManager.me.ShouldChangeMaster());
		NetworkManager.ForceChangeMaster(false);
		Assert.Equal(OtherId(), LevelManager.me.master);
		// the master leaves: the role comes back here
		other.Do("key Escape");
		other.Click("LEAVE GAME");
		other.Until("scene: menu");
		UntilHas(" left the game");
		Assert.Equal(PhotonNetwork.player.ID, LevelManager.me.master);
		// back in the lobby an interstitial covers the menu: the queue is held, the connection kept
		Harness.Run(30);
		Harness.Key(KeyCode.Escape);
		Harness.Click("LEAVE GAME");
		Until(() => !PhotonNetwork.isMessageQueueRunning);
		Until(() => PhotonNetwork.isMessageQueueRunning);
		Assert.True(PhotonNetwork.connected);
		UntilHas("RANDOM JOIN");
	}

	[Fact]
	public void ADeadPlayerIsRevivedAtTheNextBreak()
	{
		PlayTogether();
		// the joiner has had the zombie's state, so the new master can clone it
		Harness.Run(5);
		LevelManager.me.fpsPlayer.ApplyDamage(1000);
		UntilHas("YOU WILL BE REVIVED IF TEAM\nCAN MAKE IT TO NEXT WAVE");
		PlayOutTheWave();
		Until(() => LevelManager.me.player.activeSelf);
		Assert.Equal(Constants.ReviveHealth, LevelManager.me.fpsPlayer.hitPoints);
	}

	[Fact]
	public void ADeadMasterHandsOverWatchesAndIsRevivedByAdThenByAPack()
	{
		PlayTogether(true, 1);
		Harness.Run(30);
		LevelManager.me.fpsPlayer.ApplyDamage(1000);
		UntilHas("YOU WILL BE REVIVED IF TEAM\nCAN MAKE IT TO NEXT WAVE");
		// an interstitial covers the game: the queue is held until it closes
		Until(() => !PhotonNetwork.isMessageQueueRunning);
		other.Do("hit " + OtherZombie(2) + " 1000 head");
		Assert.Equal(0, LevelManager.me.totalKilledZombies);
		Until(() => LevelManager.me.totalKilledZombies == 1);
		Assert.Equal(OtherId(), LevelManager.me.master);
		// the new master cloned the zombies
		Until(() => Zombies().Length > 0 && Zombies().All(z => z.photonView.ownerId == OtherId()));
		Harness.Click("WATCH & FREE REVIVE");
		Until(() => LevelManager.me.levelState == LevelState.PlayingWave);
		Assert.True(LevelManager.me.player.activeSelf);
		// dead again in the same wave: no second free revive, but a pack brings the player back
		LevelManager.me.fpsPlayer.ApplyDamage(1000);
		UntilHas("INSTANT REVIVE x 1");
		Assert.False(Harness.Has(" WATCH & FREE REVIVE"));
		Harness.Click("INSTANT REVIVE x 1");
		Assert.Equal(LevelState.PlayingWave, LevelManager.me.levelState);
		Assert.True(LevelManager.me.fireButton.enable);
		Assert.Equal(0, PlayerPrefs.GetInt("InstaRevive"));
		// the video covered the game as an interstitial does, so a connection lost after it is noticed
		PhotonNetwork.Disconnect();
		UntilHas("DISCONNECTED FROM ROOM\nRETURNING TO MENU...");
		Assert.False(LevelManager.me.fireButton.enable);
	}

	[Fact]
	public void WhenTheMasterLeavesTheOtherRunsTheWavesAndABackgroundDropReturnsToMenu()
	{
		PlayTogether(false);
		LevelManager lm = LevelManager.me;
		Assert.Equal(OtherId(), lm.master);
		// joined during the wave: the wave's buttons
		Until(() => lm.levelState == LevelState.PlayingWave);
		Assert.True(lm.fireButton.enable);
		Assert.False(lm.shopButton.enable);
		float joined = lm.levelTimer;
		lm.fpsPlayer.ApplyDamage(1000);
		UntilHas(" WATCH & FREE REVIVE");
		Harness.Click("WATCH & FREE REVIVE");
		Until(() => lm.levelState == LevelState.PlayingWave);
		// the break brings the master's timer; this player shops until the master starts wave 2
		PlayOutTheWave();
		Assert.True(lm.levelTimer >= joined + 5);
		Program.Press("shop");
		Assert.True(lm.shopManager.isShopOn);
		other.Do("wait 31");
		Until(() => lm.levelState == LevelState.PlayingWave);
		Assert.False(lm.shopManager.isShopOn);
		Assert.True(lm.fireButton.enable);
		// a new wave, a new free revive
		lm.fpsPlayer.ApplyDamage(1000);
		UntilHas(" WATCH & FREE REVIVE");
		Harness.Click("WATCH & FREE REVIVE");
		Until(() => lm.levelState == LevelState.PlayingWave);
		other.Do("key Escape");
		other.Click("LEAVE GAME");
		UntilHas(" left the game");
		Assert.Equal(PhotonNetwork.player.ID, LevelManager.me.master);
		Until(() => Zombies().Length > 0 && Zombies().All(z => z.photonView.ownerId == PhotonNetwork.player.ID));
		Program.Run("pause on");
		UntilHas("DISCONNECTED FROM ROOM\nRETURNING TO MENU...");
		Harness.Run(3.1f);
		Assert.True(Harness.Has("CO-OP PLAY"));
	}

	[Fact]
	public void PunSceneMeetsInRoom1AndSpawnsAZombieWhenFull()
	{
		Harness.Start("pun");
		Until(() => PhotonNetwork.inRoom);
		Assert.Equal("Room 1", PhotonNetwork.room.name);
		other = new Other("pun");
		other.Until("Room Full");
		Until(() => GameObject.Find("MortimerZombiePUN(Clone)") != null);
		Assert.False(PhotonNetwork.room.open);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PhotonView>().Count(v => v.gameObject.name == "FpsPUN(Clone)"));
	}

	[Fact]
	public void WhenAllAreDeadBothSeeTheEndScreen()
	{
		PlayTogether();
		LevelManager.me.fpsPlayer.ApplyDamage(1000);
		// the other, now master, is bitten to death by its zombie
		string zombie = OtherZombie(2);
		Match at = Regex.Match(other.Do("objects"), "FpsPUN\\(Clone\\)2001 \\((.*), (.*), (.*)\\)");
		other.Do("move " + zombie + " " + at.Groups[1] + " " + at.Groups[2] + " " + at.Groups[3]);
		for(int i = 0; !other.Do("event " + zombie + " AttackPlayer 0").Contains("MAIN MENU"); i++) Assert.True(i < 50, "the other lives");
		UntilHas("MAIN MENU");
		Assert.Equal(LevelState.End, LevelManager.me.levelState);
	}
}
