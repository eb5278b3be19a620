// Stand-in for the Photon Unity Networking client (PUN): players, rooms, options, views, streams.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Only these two targets exist here, whereas PUN also offers MasterClient and buffered or
/// via-server targets.
/// </summary>
public enum PhotonTargets { All, Others }

public class TypedLobby
{
	public string Name;
	public static readonly TypedLobby Default = new TypedLobby("", LobbyType.Default);
	/// <summary>
	/// The lobby type is ignored and not stored, unlike PUN's TypedLobby, which keeps it in its
	/// Type field.
	/// </summary>
	public TypedLobby(string name, LobbyType type) { Name = name; }
}

public class RoomOptions
{
	public bool isVisible = true, isOpen = true, cleanupCacheOnLeave = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public readonly bool isLocal;
	public Hashtable customProperties = new Hashtable();
	string nick;

	public PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; ID = id; nick = name; }

	public string name
	{
		get { return nick; }
		set
		{
			nick = value;
			if(isLocal && PhotonNetwork.inRoom) PhotonNetwork.Send("name", value);
		}
	}

	public void SetCustomProperties(Hashtable props)
	{
		customProperties.Merge(props);
		if(isLocal && PhotonNetwork.inRoom) PhotonNetwork.Send("pprops", props);
	}

	public static PhotonPlayer Find(int id)
	{
		foreach(PhotonPlayer p in PhotonNetwork.playerList)
			if(p.ID == id) return p;
		return null;
	}
}

public class RoomInfo
{
	public string name;
	public int playerCount, maxPlayers;
	protected bool isOpen = true, isVisible = true;
	public Hashtable customProperties = new Hashtable();
}

public class Room : RoomInfo
{
	public bool open
	{
		get { return isOpen; }
		set { isOpen = value; PhotonNetwork.Send("flags", isOpen, isVisible); }
	}

	public bool visible
	{
		get { return isVisible; }
		set { isVisible = value; PhotonNetwork.Send("flags", isOpen, isVisible); }
	}

	internal void SetFlags(bool open, bool visible) { isOpen = open; isVisible = visible; }

	public void SetCustomProperties(Hashtable props)
	{
		customProperties.Merge(props);
		PhotonNetwork.Send("roomprops", props);
	}
}

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonStream
{
	internal List<object> data = new List<object>();
	int next;
	public readonly bool isWriting;
	public PhotonStream(bool write, object[] incoming) { isWriting = write; if(incoming != null) data.AddRange(incoming); }
	public void SendNext(object o) { data.Add(o); }
	public object ReceiveNext() { return data[next++]; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID, ownerId;
	public object[] instantiationData;
	internal static Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }

	// Scene objects own no player; the master client acts for them and for players who left.
	public bool isMine
	{
		get { return !PhotonNetwork.inRoom || ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient); }
	}

	void Awake()
	{
		// A scene view gets the same id on every client from its place in the scene (the editor's job in Unity).
		if(viewID == 0)
		{
			int h = 17;
			for(Transform t = transform; t != null; t = t.parent)
				foreach(char c in t.name) h = unchecked(h * 31 + c);
			viewID = 1 + (int)((uint)h % 999);
		}
		views[viewID] = this;
	}

	void OnDestroy()
	{
		PhotonView v;
		if(views.TryGetValue(viewID, out v) && ReferenceEquals(v, this)) views.Remove(viewID);
	}

	public void RPC(string method, PhotonTargets target, params object[] args)
	{
		if(target == PhotonTargets.All) Invoke(method, args, PhotonNetwork.player);
		if(PhotonNetwork.inRoom) PhotonNetwork.Send("rpc", 0, viewID, method, args);
	}

	public void RPC(string method, PhotonPlayer target, params object[] args)
	{
		if(target == null)
			Debug.LogError("RPC " + method + " has no target player");
		else if(target.isLocal || !PhotonNetwork.inRoom)
			Invoke(method, args, PhotonNetwork.player);
		else
			PhotonNetwork.Send("rpc", target.ID, viewID, method, args);
	}

	// Calls the [RPC] method of that name on this object's scripts; a trailing PhotonMessageInfo gets the sender.
	internal void Invoke(string method, object[] args, PhotonPlayer sender)
	{
		foreach(UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
			foreach(MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] ps = m.GetParameters();
				bool info = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
				if(m.Name != method || !m.IsDefined(typeof(RPC), true) || (ps.Length != args.Length && !info)) continue;
				object[] call = new object[ps.Length];
				for(int i = 0; i < args.Length; i++)
				{
					Type type = ps[i].ParameterType;
					call[i] = args[i] is Enum || (type.IsEnum && args[i] != null) ? (type.IsEnum ? Enum.ToObject(type, Convert.ToInt32(args[i])) : Convert.ToInt32(args[i])) : args[i];
				}
				if(info) call[args.Length] = new PhotonMessageInfo(sender);
				try
				{
					m.Invoke(mb, call);
				}
				catch(TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
				return;
			}
		Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + method + "\" marked with the [RPC] attribute");
	}

	// The script that answers OnPhotonSerializeView (PUN's "observed" component).
	internal void Serialize(PhotonStream stream, PhotonPlayer sender)
	{
		foreach(UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo m = mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m == null || !mb.enabled) continue;
			try
			{
				m.Invoke(mb, new object[] { stream, new PhotonMessageInfo(sender) });
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return;
		}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
