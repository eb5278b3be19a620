// Stand-in for the Photon Unity Networking client (PUN): PhotonNetwork talking over TCP to the Photon server
// stand-in (stubs/Photon/PhotonServer.cs). The server is found through the environment setting PHOTON_SERVER
// (host:port; on this machine the default is 127.0.0.1:5055). Incoming messages are dispatched on the main thread
// at the start of each frame, and callbacks go by name to every active MonoBehaviour.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Debug = UnityEngine.Debug;

public static class PhotonNetwork
{
	class Connection
	{
		public TcpClient tcp = new TcpClient();
		public Stream stream;
		public bool requested;
		public ConcurrentQueue<object[]> inbox = new ConcurrentQueue<object[]>();
	}

	public static TypedLobby lobby = TypedLobby.Default;
	public static PhotonPlayer player = new PhotonPlayer(true, -1, "");
	public static Room room { get; private set; }
	public static PhotonPlayer masterClient { get; private set; }
	public static bool connected { get; private set; }
	public static bool insideLobby { get; private set; }
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return room != null && masterClient == player; } }
	public static int countOfPlayersOnMaster { get; private set; }
	public static int countOfRooms { get; private set; }
	public static int countOfPlayersInRooms { get; private set; }
	public static volatile bool isMessageQueueRunning = true;
	public static PhotonPlayer[] playerList { get { return players.ToArray(); } }

	static Connection conn;
	static List<PhotonPlayer> players = new List<PhotonPlayer>();
	static RoomInfo[] roomList = new RoomInfo[0];
	static Stopwatch clock = Stopwatch.StartNew();
	static int ping, frames, lastViewID;

	public static RoomInfo[] GetRoomList() { return roomList; }
	public static int GetPing() { return ping; }

	public static bool ConnectUsingSettings(string version)
	{
		Hook();
		if(conn != null && !conn.requested) return false;
		connected = insideLobby = false;
		LeftRoom();
		// The version argument is ignored and the address comes from PHOTON_SERVER, whereas PUN
		// reads its server and app settings from PhotonServerSettings.
		string[] address = (Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "127.0.0.1:5055").Split(':');
		Connection c = conn = new Connection();
		new Thread(() => Receive(c, address[0], int.Parse(address[1]))) { IsBackground = true }.Start();
		return true;
	}

	static void Receive(Connection c, string host, int port)
	{
		try
		{
			c.tcp.Connect(host, port);
			c.stream = c.tcp.GetStream();
		}
		catch(Exception e)
		{
			c.inbox.Enqueue(new object[] { "connectfail", e.Message });
			return;
		}
		c.inbox.Enqueue(new object[] { "connected" });
		try
		{
			for(object[] msg; (msg = PhotonWire.Receive(c.stream)) != null; ) c.inbox.Enqueue(msg);
		}
		catch(Exception) { }
		c.inbox.Enqueue(new object[] { "closed" });
	}

	public static void Disconnect()
	{
		Connection c = conn;
		if(c == null) return;
		c.requested = true;
		connected = false;
		c.tcp.Close();
	}

	internal static void Send(params object[] msg)
	{
		Connection c = conn;
		if(c == null || c.stream == null) return;
		try
		{
			PhotonWire.Send(c.stream, msg);
		}
		catch(Exception) { }
	}

	// Re-subscribed on each use, since EngineHost.Reset drops the frame hook.
	static void Hook()
	{
		EngineHost.OnFrame -= Pump;
		EngineHost.OnFrame += Pump;
	}

	public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
	{
		return Create(roomName, options, typedLobby, false);
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		RoomOptions o = new RoomOptions { isVisible = isVisible, isOpen = isOpen, maxPlayers = maxPlayers, customRoomProperties = customRoomProperties, customRoomPropertiesForLobby = propsToListInLobby };
		return Create(roomName, o, null, false);
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
	{
		return Create(roomName, options, typedLobby, true);
	}

	// A room goes to the given lobby, or to the one this client is in when none is named.
	static bool Create(string roomName, RoomOptions o, TypedLobby typedLobby, bool join)
	{
		Hook();
		string lobbyName = typedLobby != null && typedLobby.Name != "" ? typedLobby.Name : lobby.Name;
		Send("create", roomName, lobbyName, o.maxPlayers, o.isOpen, o.isVisible, o.customRoomProperties, o.customRoomPropertiesForLobby, o.cleanupCacheOnLeave, player.name, join);
		return conn != null;
	}

	public static bool JoinRoom(string roomName)
	{
		Hook();
		Send("join", roomName, player.name);
		return conn != null;
	}

	public static bool LeaveRoom()
	{
		Send("leave");
		return inRoom;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		Hook();
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if(!inRoom || prefab == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") failed: " + (inRoom ? "no such resource" : "not in a room"));
			return null;
		}
		object[] ids = new object[prefab.GetComponentsInChildren<PhotonView>(true).Length];
		for(int i = 0; i < ids.Length; i++)
		{
			do lastViewID = lastViewID % 999 + 1;
			while(PhotonView.views.ContainsKey(player.ID * 1000 + lastViewID));
			ids[i] = player.ID * 1000 + lastViewID;
		}
		Send("inst", ids, prefabName, position, rotation, data);
		return Spawn(player.ID, ids, prefabName, position, rotation, data);
	}

	static GameObject Spawn(int owner, object[] ids, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if(prefab == null) return null;
		return EngineHost.Instantiate(prefab, position, rotation, go =>
		{
			PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
			for(int i = 0; i < views.Length && i < ids.Length; i++)
			{
				views[i].viewID = (int)ids[i];
				views[i].ownerId = owner;
				views[i].instantiationData = data;
				PhotonView.views[views[i].viewID] = views[i];
			}
		});
	}

	public static void Destroy(GameObject go)
	{
		PhotonView view = go == null ? null : go.GetComponent<PhotonView>();
		if(view != null && inRoom)
		{
			// Only the owner may network-destroy here; PUN also lets the master client remove
			// another player's object.
			if(!view.isMine)
			{
				Debug.LogError("Failed to network-remove " + go.name + ": not the owner nor the master client");
				return;
			}
			Send("destroy", view.viewID);
		}
		UnityEngine.Object.Destroy(go);
	}

	static PhotonView View(object id)
	{
		PhotonView v;
		return PhotonView.views.TryGetValue((int)id, out v) && v != null ? v : null;
	}

	// Main thread, start of each frame: dispatch what came in (unless the queue is held), stream the views, ping.
	static void Pump()
	{
		Connection c = conn;
		if(c == null) return;
		object[] msg;
		while(isMessageQueueRunning && c == conn && c.inbox.TryDequeue(out msg))
		{
			try
			{
				Handle(c, msg);
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}
		if(c != conn || !connected) return;
		// GetPing reports the round trip of this echo, sent every 30th frame, whereas PUN reports
		// the transport's measured round-trip time.
		if(++frames % 30 == 1) Send("ping", clock.Elapsed.TotalMilliseconds);
		// Views are serialized every third frame here, not at PUN's sendRateOnSerialize rate.
		if(frames % 3 == 0 && isMessageQueueRunning && players.Count > 1)
			foreach(PhotonView v in PhotonView.views.Values.ToArray())
			{
				if(v == null || !v.isMine || !v.gameObject.activeInHierarchy) continue;
				PhotonStream s = new PhotonStream(true, null);
				v.Serialize(s, player);
				if(s.data.Count > 0) Send("ser", v.viewID, s.data.ToArray());
			}
	}

	static void Handle(Connection c, object[] m)
	{
		switch((string)m[0])
		{
			case "connected":
				connected = true;
				EngineHost.Broadcast("OnConnectedToPhoton");
				Send("lobby", lobby.Name);
				break;
			case "connectfail":
				conn = null;
				EngineHost.Broadcast("OnFailedToConnectToPhoton", m[1]);
				break;
			case "closed":
				conn = null;
				connected = insideLobby = false;
				LeftRoom();
				// The cause is passed as a string, whereas PUN passes a DisconnectCause value.
				if(!c.requested) EngineHost.Broadcast("OnConnectionFail", "DisconnectByServer");
				EngineHost.Broadcast("OnDisconnectedFromPhoton");
				break;
			case "lobby":
				insideLobby = true;
				EngineHost.Broadcast("OnJoinedLobby");
				break;
			case "rooms":
				roomList = ((object[])m[1]).Select(o =>
				{
					object[] r = (object[])o;
					return new RoomInfo { name = (string)r[0], playerCount = (int)r[1], maxPlayers = (int)r[2], customProperties = (Hashtable)r[3] };
				}).ToArray();
				countOfPlayersOnMaster = (int)m[2];
				countOfRooms = (int)m[3];
				countOfPlayersInRooms = (int)m[4];
				EngineHost.Broadcast("OnReceivedRoomListUpdate");
				break;
			case "joined":
				insideLobby = false;
				player.ID = (int)m[2];
				players.Clear();
				players.Add(player);
				foreach(object[] p in ((object[])m[8]).Cast<object[]>()) AddPlayer(p);
				room = new Room { name = (string)m[4], maxPlayers = (int)m[5], playerCount = players.Count, customProperties = (Hashtable)m[7] };
				room.SetFlags((bool)m[6], (bool)m[9]);
				masterClient = PhotonPlayer.Find((int)m[3]);
				if((bool)m[1]) EngineHost.Broadcast("OnCreatedRoom");
				EngineHost.Broadcast("OnJoinedRoom");
				break;
			case "joinfail":
				EngineHost.Broadcast((bool)m[1] ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed");
				break;
			case "left":
				LeftRoom();
				EngineHost.Broadcast("OnLeftRoom");
				Send("lobby", lobby.Name);
				break;
			case "pjoin":
			{
				PhotonPlayer p = AddPlayer(new object[] { m[1], m[2], m[3] });
				room.playerCount = players.Count;
				EngineHost.Broadcast("OnPhotonPlayerConnected", p);
				break;
			}
			case "pleft":
			{
				PhotonPlayer p = PhotonPlayer.Find((int)m[1]);
				players.Remove(p);
				room.playerCount = players.Count;
				PhotonPlayer oldMaster = masterClient;
				masterClient = PhotonPlayer.Find((int)m[2]);
				EngineHost.Broadcast("OnPhotonPlayerDisconnected", p);
				if(masterClient != oldMaster) EngineHost.Broadcast("OnMasterClientSwitched", masterClient);
				break;
			}
			case "pname":
				PhotonPlayer.Find((int)m[1]).name = (string)m[2];
				break;
			case "pprops":
				PhotonPlayer.Find((int)m[1]).customProperties.Merge((Hashtable)m[2]);
				break;
			case "roomprops":
				room.customProperties.Merge((Hashtable)m[1]);
				break;
			case "flags":
				room.SetFlags((bool)m[1], (bool)m[2]);
				break;
			case "inst":
				Spawn((int)m[1], (object[])m[2], (string)m[3], (Vector3)m[4], (Quaternion)m[5], (object[])m[6]);
				break;
			case "destroy":
			{
				PhotonView v = View(m[1]);
				if(v != null) UnityEngine.Object.Destroy(v.gameObject);
				break;
			}
			case "rpc":
			{
				PhotonView v = View(m[2]);
				if(v != null) v.Invoke((string)m[3], (object[])m[4], PhotonPlayer.Find((int)m[1]));
				break;
			}
			case "ser":
			{
				PhotonView v = View(m[2]);
				if(v != null && !v.isMine) v.Serialize(new PhotonStream(false, (object[])m[3]), PhotonPlayer.Find((int)m[1]));
				break;
			}
			case "pong":
				ping = (int)(clock.Elapsed.TotalMilliseconds - (double)m[1]);
				break;
		}
	}

	static PhotonPlayer AddPlayer(object[] p)
	{
		PhotonPlayer pl = new PhotonPlayer(false, (int)p[0], (string)p[1]) { customProperties = (Hashtable)p[2] };
		players.Add(pl);
		return pl;
	}

	static void LeftRoom()
	{
		room = null;
		masterClient = null;
		players.Clear();
		player.ID = -1;
	}
}
