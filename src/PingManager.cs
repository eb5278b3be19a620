/*
 * Publishes this player's ping as the custom property "ping" every PingRecordInterval seconds
 * while in a room. On the game's master it then picks the other player with the lowest published
 * ping as LevelManager.me.candidateMaster, or -1 if there is none.
 */
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PingManager : MonoBehaviour {
	public static PingManager me;
	
	float lastRecord;
	
	void Awake(){
		me = this;
	}
	
	void Update(){
		if(PhotonNetwork.inRoom && Time.time > lastRecord + Constants.PingRecordInterval)
			RecordPingData();
	}
	
	//share this player's ping with the room
	public void RecordPingData(){
		lastRecord = Time.time;
		Hashtable props = new Hashtable();
		props["ping"] = PhotonNetwork.GetPing();
		PhotonNetwork.player.SetCustomProperties(props);
		if(LevelManager.me.IsMasterClient())
			FindCandidate();
	}
	
	public bool ShouldChangeMaster(){
		FindCandidate();
		PhotonPlayer candidate = PhotonPlayer.Find(LevelManager.me.candidateMaster);
		if(candidate == null || PhotonNetwork.player.customProperties["ping"] == null)
			return false;
		// With a threshold of 100, a local ping of 180 against a candidate's 60 gives 120 > 100,
		// so true.
		return (int)PhotonNetwork.player.customProperties["ping"] - (int)candidate.customProperties["ping"] > Constants.MinPingDiffToSwitchMaster;
	}
	
	//the other player with the lowest shared ping, -1 for none
	void FindCandidate(){
		int candidate = -1;
		int lowest = int.MaxValue;
		foreach(PhotonPlayer p in PhotonNetwork.playerList){
			object ping = p.customProperties["ping"];
			if(!p.isLocal && ping != null && (int)ping < lowest){
				lowest = (int)ping;
				candidate = p.ID;
			}
		}
		LevelManager.me.candidateMaster = candidate;
	}
}
