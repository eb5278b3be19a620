// Stand-in for the Photon client library's wire layer (ExitGames.Client.Photon): its Hashtable and the framing
// of messages between the PUN client stand-in and the Photon server stand-in (TCP, length-prefixed frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; TryGetValue(key, out v); return v; }
			set { base[key] = value; }
		}

		/// <summary>
		/// Unlike PUN's Merge extension, which copies null values as they are, a null value here
		/// removes the key.
		/// </summary>
		internal void Merge(Hashtable other)
		{
			if(other == null) return;
			foreach(KeyValuePair<object, object> p in other)
				if(p.Value == null) Remove(p.Key); else base[p.Key] = p.Value;
		}
	}
}

// A message is an object[]: the op name first, then its values (null, int, float, double, bool, string, Vector3,
// Quaternion, arrays, Hashtable; enums travel as int).
static class PhotonWire
{
	public static void Send(Stream s, object[] msg)
	{
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		Write(w, msg);
		byte[] body = m.ToArray();
		byte[] frame = new byte[body.Length + 4];
		BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
		body.CopyTo(frame, 4);
		lock(s) s.Write(frame, 0, frame.Length);
	}

	public static object[] Receive(Stream s)
	{
		byte[] len = ReadAll(s, 4);
		if(len == null) return null;
		byte[] body = ReadAll(s, BitConverter.ToInt32(len, 0));
		return body == null ? null : (object[])Read(new BinaryReader(new MemoryStream(body)));
	}

	static byte[] ReadAll(Stream s, int n)
	{
		byte[] b = new byte[n];
		for(int got = 0; got < n; )
		{
			int r = s.Read(b, got, n - got);
			if(r <= 0) return null;
			got += r;
		}
		return b;
	}

	static void Write(BinaryWriter w, object o)
	{
		if(o is Enum) o = Convert.ToInt32(o);
		if(o == null) w.Write((byte)0);
		else if(o is int) { w.Write((byte)1); w.Write((int)o); }
		else if(o is float) { w.Write((byte)2); w.Write((float)o); }
		else if(o is bool) { w.Write((byte)3); w.Write((bool)o); }
		else if(o is string) { w.Write((byte)4); w.Write((string)o); }
		else if(o is Vector3) { Vector3 v = (Vector3)o; w.Write((byte)5); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
		else if(o is Quaternion) { Quaternion q = (Quaternion)o; w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
		else if(o is double) { w.Write((byte)9); w.Write((double)o); }
		else if(o is IDictionary)
		{
			IDictionary d = (IDictionary)o;
			w.Write((byte)8);
			w.Write(d.Count);
			foreach(DictionaryEntry e in d) { Write(w, e.Key); Write(w, e.Value); }
		}
		else if(o is Array)
		{
			Array a = (Array)o;
			w.Write((byte)7);
			w.Write(a.Length);
			foreach(object x in a) Write(w, x);
		}
		else throw new ArgumentException("Photon cannot serialize " + o.GetType());
	}

	static object Read(BinaryReader r)
	{
		switch(r.ReadByte())
		{
			case 1: return r.ReadInt32();
			case 2: return r.ReadSingle();
			case 3: return r.ReadBoolean();
			case 4: return r.ReadString();
			case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 6: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 7:
			{
				// Any array, such as an int[] or string[], comes back as object[], whereas
				// Photon's protocol keeps the element type of arrays it sends.
				object[] a = new object[r.ReadInt32()];
				for(int i = 0; i < a.Length; i++) a[i] = Read(r);
				return a;
			}
			case 8:
			{
				ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
				for(int n = r.ReadInt32(); n > 0; n--) { object k = Read(r); h[k] = Read(r); }
				return h;
			}
			case 9: return r.ReadDouble();
			default: return null;
		}
	}
}
