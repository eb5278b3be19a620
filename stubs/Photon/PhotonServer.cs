// Stand-in for the Photon server (master and game server in one): lobbies with their room lists, rooms with
// players, master client, properties, the instantiation cache, and relaying of RPCs and view streams.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonServer
{
	class Peer
	{
		public NetworkStream stream;
		public string lobby, name;
		public GameRoom room;
		public int actor;
		public Hashtable props = new Hashtable();
		public void Send(params object[] msg)
		{
			try
			{
				PhotonWire.Send(stream, msg);
			}
			catch(Exception) { }
		}
	}

	class GameRoom
	{
		public string name, lobby;
		public int maxPlayers, master, lastActor;
		public bool open, visible, cleanup;
		public Hashtable props = new Hashtable();
		public object[] lobbyKeys;
		public List<Peer> peers = new List<Peer>();
		public List<object[]> cache = new List<object[]>();
	}

	public const int DefaultPort = 5055;
	static readonly object gate = new object();
	static List<Peer> peers = new List<Peer>();
	static Dictionary<string, GameRoom> rooms = new Dictionary<string, GameRoom>();

	public static void Run(int port)
	{
		Start(port);
		Thread.Sleep(Timeout.Infinite);
	}

	// Starts listening in the background (port 0: a free one) and returns the port.
	public static int Start(int port)
	{
		// Unlike a Photon server, which clients reach over the network, this one listens only on
		// the loopback address over TCP, so only clients on the same machine can connect.
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Console.WriteLine("Photon server listening on 127.0.0.1:" + port);
		new Thread(() =>
		{
			while(true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		return port;
	}

	static void Serve(TcpClient client)
	{
		Peer peer = new Peer { stream = client.GetStream() };
		lock(gate) peers.Add(peer);
		try
		{
			for(object[] msg; (msg = PhotonWire.Receive(peer.stream)) != null; )
				lock(gate) Handle(peer, msg);
		}
		catch(Exception) { }
		lock(gate)
		{
			Leave(peer);
			peers.Remove(peer);
			Lists();
		}
		client.Close();
	}

	static void Handle(Peer peer, object[] m)
	{
		GameRoom room = peer.room;
		// room operations that arrive after leaving are dropped
		if(room == null && Array.IndexOf(new[] { "roomprops", "flags", "inst", "destroy", "rpc" }, m[0]) >= 0) return;
		switch((string)m[0])
		{
			case "ping":
				peer.Send("pong", m[1]);
				return;
			case "lobby":
				peer.lobby = (string)m[1];
				Lists();
				peer.Send("lobby");
				return;
			case "create":
			{
				string name = (string)m[1];
				bool join = (bool)m[10];
				if(rooms.TryGetValue(name, out room))
				{
					if(join) Join(peer, room, (string)m[9], false);
					else peer.Send("joinfail", true);
					return;
				}
				room = new GameRoom { name = name, lobby = (string)m[2], maxPlayers = (int)m[3], open = (bool)m[4], visible = (bool)m[5], lobbyKeys = (object[])m[7] ?? new object[0], cleanup = (bool)m[8] };
				room.props.Merge((Hashtable)m[6]);
				rooms[name] = room;
				Join(peer, room, (string)m[9], true);
				break;
			}
			case "join":
				if(!rooms.TryGetValue((string)m[1], out room)) peer.Send("joinfail", false);
				else Join(peer, room, (string)m[2], false);
				break;
			case "leave":
				if(room == null) return;
				Leave(peer);
				peer.Send("left");
				break;
			case "name":
				peer.name = (string)m[1];
				Others(peer, "pname", peer.actor, peer.name);
				return;
			case "pprops":
				peer.props.Merge((Hashtable)m[1]);
				Others(peer, "pprops", peer.actor, m[1]);
				return;
			case "roomprops":
				room.props.Merge((Hashtable)m[1]);
				Others(peer, "roomprops", m[1]);
				break;
			case "flags":
				room.open = (bool)m[1];
				room.visible = (bool)m[2];
				Others(peer, "flags", m[1], m[2]);
				break;
			case "inst":
			{
				object[] inst = { "inst", peer.actor, m[1], m[2], m[3], m[4], m[5] };
				room.cache.Add(inst);
				Others(peer, inst);
				return;
			}
			case "destroy":
				room.cache.RemoveAll(c => ((object[])c[2]).Contains(m[1]));
				Others(peer, "destroy", m[1]);
				return;
			case "rpc":
				foreach(Peer p in room.peers)
					if(p != peer && ((int)m[1] == 0 || p.actor == (int)m[1])) p.Send("rpc", peer.actor, m[2], m[3], m[4]);
				return;
			case "ser":
				Others(peer, "ser", peer.actor, m[1], m[2]);
				return;
		}
		Lists();
	}

	static void Others(Peer peer, params object[] msg)
	{
		if(peer.room == null) return;
		foreach(Peer p in peer.room.peers)
			if(p != peer) p.Send(msg);
	}

	static void Join(Peer peer, GameRoom room, string name, bool created)
	{
		if(peer.room != null || !room.open || (room.maxPlayers > 0 && room.peers.Count >= room.maxPlayers))
		{
			peer.Send("joinfail", created);
			return;
		}
		peer.name = name;
		peer.lobby = null;
		peer.room = room;
		peer.actor = ++room.lastActor;
		peer.props = new Hashtable();
		if(room.peers.Count == 0) room.master = peer.actor;
		object[] others = room.peers.Select(p => (object)new object[] { p.actor, p.name, p.props }).ToArray();
		foreach(Peer p in room.peers) p.Send("pjoin", peer.actor, name, peer.props);
		room.peers.Add(peer);
		peer.Send("joined", created, peer.actor, room.master, room.name, room.maxPlayers, room.open, room.props, others, room.visible);
		foreach(object[] inst in room.cache) peer.Send(inst);
	}

	static void Leave(Peer peer)
	{
		GameRoom room = peer.room;
		if(room == null) return;
		peer.room = null;
		room.peers.Remove(peer);
		if(room.peers.Count == 0)
		{
			rooms.Remove(room.name);
			return;
		}
		if(room.cleanup)
			foreach(object[] inst in room.cache.Where(c => (int)c[1] == peer.actor).ToList())
			{
				room.cache.Remove(inst);
				foreach(object id in (object[])inst[2])
					foreach(Peer p in room.peers) p.Send("destroy", id);
			}
		if(room.master == peer.actor) room.master = room.peers.Min(p => p.actor);
		foreach(Peer p in room.peers) p.Send("pleft", peer.actor, room.master);
	}

	// Every lobby member gets its lobby's visible rooms (with the lobby-listed properties) and the counts.
	static void Lists()
	{
		int inRooms = peers.Count(p => p.room != null);
		foreach(Peer peer in peers.Where(p => p.lobby != null))
		{
			object[] list = rooms.Values.Where(r => r.visible && r.lobby == peer.lobby).Select(r =>
			{
				Hashtable shown = new Hashtable();
				foreach(object k in r.lobbyKeys)
					if(r.props.ContainsKey(k)) shown[k] = r.props[k];
				return (object)new object[] { r.name, r.peers.Count, r.maxPlayers, shown };
			}).ToArray();
			peer.Send("rooms", list, peers.Count - inRooms, rooms.Count, inRooms);
		}
	}
}
