/*
 * Relays the level's state between clients as Photon RPCs on one PhotonView, and moves the game's
 * master role between players. The static helpers send by method name through the instance that
 * Awake stores in me, so they fail until Awake has run. Most [RPC] handlers hand their arguments
 * straight to LevelManager.me. ForceChangeMaster picks a new owner ID and sends SwitchMaster to
 * everyone; that handler records the ID in LevelManager and raises MasterClientSwitched. When the
 * master disconnects, the role passes to Photon's master client.
 */
using UnityEngine;

public class NetworkManager : Photon.MonoBehaviour {
	public static NetworkManager me;
	
	public delegate void MasterClientSwitchedHandler(int oldMaster, int newMaster);
	public event MasterClientSwitchedHandler MasterClientSwitched;
	
	void Awake(){
		me = this;
	}
	
	public static void CallRPCOthers(string method, params object[] args){
		me.photonView.RPC(method, PhotonTargets.Others, args);
	}
	
	public static void CallRPCAll(string method, params object[] args){
		me.photonView.RPC(method, PhotonTargets.All, args);
	}
	
	public static void CallRPCPlayer(string method, PhotonPlayer player, params object[] args){
		me.photonView.RPC(method, player, args);
	}
	
	//the game's master, which may differ from photon's master client
	public static void CallRPCMaster(string method, params object[] args){
		me.photonView.RPC(method, PhotonPlayer.Find(LevelManager.me.master), args);
	}
	
	//on the master's death the role goes to another player alive, else (in a break) to the ping candidate
	public static void ForceChangeMaster(bool isDead){
		// -1 means no player was found, and then nothing is sent.
		int newMaster = -1;
		if(isDead){
			foreach(Transform p in LevelManager.me.activePlayers){
				PhotonView view = (p != null) ? p.root.GetComponent<PhotonView>() : null;
				// Null entries and the local player are skipped, so with only the caller left no
				// one is chosen.
				if(view != null && view.ownerId != PhotonNetwork.player.ID){
					newMaster = view.ownerId;
					break;
				}
			}
		}
		else
			newMaster = LevelManager.me.candidateMaster;
		
		// candidateMaster is -1 when PingManager found no other player with a shared ping, so in a
		// break with no candidate the master stays unchanged.
		if(newMaster != -1)
			CallRPCAll("SwitchMaster", LevelManager.me.master, newMaster);
	}
	
	[RPC]
	void SwitchMaster(int oldMaster, int newMaster){
		// The master is set before the event fires, so handlers already see the new one.
		LevelManager.me.SetMaster(newMaster);
		if(MasterClientSwitched != null)
			MasterClientSwitched(oldMaster, newMaster);
	}
	
	//the game's master left: photon's new master client takes the role
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer){
		// Every client runs this locally rather than through an RPC, so they agree on the new
		// master only because they all read the same PhotonNetwork.masterClient.
		if(!LevelManager.me.isSinglePlayer && otherPlayer.ID == LevelManager.me.master && PhotonNetwork.masterClient != null)
			SwitchMaster(otherPlayer.ID, PhotonNetwork.masterClient.ID);
	}
	
	[RPC]
	void SetLevelInfo(LevelState state, int waveNumber, float timer, int masterClient){
		LevelManager.me.SetLevelInfo(state, waveNumber, timer, masterClient);
	}
	
	[RPC]
	void UpdateStats(int accum, int target, int current, int killed, int totalKilled){
		LevelManager.me.accumNumberOfZombies = accum;
		LevelManager.me.targetNumberOfZombies = target;
		LevelManager.me.currentNumberOfZombies = current;
		LevelManager.me.numberOfKilledZombies = killed;
		LevelManager.me.totalKilledZombies = totalKilled;
	}
	
	[RPC]
	void DeployData(float levelTimer, float startTimer, float zombieSpawnTimer, float betweenWavesTimer, int currentWave, int accum, int target, int current, int killed, int totalKilled, int levelState, bool firstAidKitDropped, bool isBossSpawned, bool levelInitialized, PhotonMessageInfo info){
		LevelData levelData = new LevelData();
		levelData.LevelTimer = levelTimer;
		levelData.StartTimer = startTimer;
		levelData.ZombieSpawnTimer = zombieSpawnTimer;
		levelData.BetweenWavesTimer = betweenWavesTimer;
		levelData.CurrentWave = currentWave;
		levelData.AccumNumberOfZombies = accum;
		levelData.TargetNumberOfZombies = target;
		levelData.CurrentNumberOfZombies = current;
		levelData.NumberOfKilledZombies = killed;
		levelData.TotalKilledZombies = totalKilled;
		levelData.LevelState = levelState;
		levelData.FirstAidKitDropped = firstAidKitDropped;
		levelData.IsBossSpawned = isBossSpawned;
		levelData.LevelInitialized = levelInitialized;
		LevelManager.me.ReceiveGameData(levelData);
		// Whoever sends the full level data becomes the game's master on this client.
		LevelManager.me.SetMaster(info.sender.ID);
	}
	
	[RPC]
	void GameIsOver(float timer){
		LevelManager.me.EndGame(timer);
	}
	
	[RPC]
	void ScoreUpdate(float scoreAdd, int killAdd){
		LevelManager.me.ScoreUpdate(scoreAdd, killAdd);
	}
	
	[RPC]
	void GetRoomState(int playerId){
		// Only the asking player gets the answer, with the level state cast to an int.
		CallRPCPlayer("SetRoomState", PhotonPlayer.Find(playerId), (int)LevelManager.me.levelState);
	}
	
	[RPC]
	void SetRoomState(int roomState){
		LevelManager.me.SetRoomState(roomState);
	}
}
