/*
 * Test harness for a two-player room. It connects on Start and joins or creates "Room 1" from the
 * lobby, with a full property set to 0. Each joining client spawns its own FpsPUN avatar. The
 * client whose join fills the room marks it full, closes and hides it, and spawns a zombie. The
 * remaining callbacks only log.
 */
using UnityEngine;
using System.Collections;

public class PUN_Manager : MonoBehaviour {
	public Transform spawnPoint;
	public Transform spawnPointSwat;
	
	// Use this for initialization
	void Start () {
		PhotonNetwork.ConnectUsingSettings("v4.2");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	void OnConnectedToPhoton()
	{
		Debug.Log("On Connected");
		
		// Int Random.Range excludes its maximum, so names run from Player 10 to Player 98.
		PhotonNetwork.player.name = "Player " + Random.Range(10, 99);
	}
	
	void OnJoinedLobby()
	{
		Debug.Log("On Joinded Lobby");
		
		ExitGames.Client.Photon.Hashtable fullHashTable = new ExitGames.Client.Photon.Hashtable();
		fullHashTable.Add ("full", 0);
		
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.customRoomProperties = fullHashTable;
		
		roomOptions.maxPlayers = 2;
		
		PhotonNetwork.JoinOrCreateRoom("Room 1", roomOptions, PhotonNetwork.lobby);
	}
	
	void OnFailedToConnectToPhoton(object parameters)
	{
		Debug.Log("Connection Failed");
	}
	
	void OnJoinedRoom()
	{
		Debug.Log("Room Connected");
		PhotonNetwork.Instantiate("FpsPUN", spawnPointSwat.position, Quaternion.identity, 0);
		
		// Only the client whose join brings the count up to the limit of two runs this block.
		if(PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
		{
			Debug.Log("Room Full");
			
			ExitGames.Client.Photon.Hashtable fullHashTable = new ExitGames.Client.Photon.Hashtable();
			fullHashTable.Add ("full", 1);
			
			PhotonNetwork.room.SetCustomProperties(fullHashTable);
			
			PhotonNetwork.room.open = false;
			PhotonNetwork.room.visible = false;
			
			// The zombie belongs to that client, so its AI runs there.
			NetworkZombie.Create("MortimerZombiePUN", spawnPoint.position, Quaternion.identity);
		}
	}
	
	void OnPhotonRandomJoinFailed()
	{
		 Debug.Log("Random Join Failed");
	}
	
	void OnCreatedRoom()
	{
		  Debug.Log("Room Created : " + PhotonNetwork.room.name);
	}
	
	void OnPhotonCreateRoomFailed()
	{
		  Debug.Log("Create Room Failed");
	}
	
	void OnDisconnectedFromPhoton()
	{
		Debug.Log("Photon Disconnected");
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		Debug.Log("Photon Player Connected : " + newPlayer.name);
	}
	
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log("Photon Player Disconnected : " + otherPlayer.name);
	}
	
	void OnBeforePhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		 Debug.Log("Photon Player Is About to Disconnect : " + otherPlayer.name);
	}
}
