using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// The shop's weapon table: shipped as Weapons.xml inside the game, saved to the data folder once
/// bought or upgraded.
/// </summary>
public class WeaponAttributes
{
	public const string FileName = "Weapons.xml";

	public List<WeaponAttribute> PrimaryWeapons;
	public List<WeaponAttribute> SecondaryWeapons;

	private string path;

	public float MaxDamage { get { return Largest(w => w.DamageMax); } }
	public float MaxClipSize { get { return Largest(w => w.ClipSizeMax); } }
	public float MaxRange { get { return Largest(w => w.RangeMax); } }

	/// <summary>
	/// isShipped reads the shipped table even when a saved one exists; an empty path means
	/// FileName in the data folder.
	/// </summary>
	public static WeaponAttributes Load(bool isShipped, string path)
	{
		if(path == string.Empty)
		{
			path = Path.Combine(Application.persistentDataPath, FileName);
		}

		string xml;
		if(!isShipped && FileTools.Exists(path))
		{
			xml = FileTools.Read(path);
		}
		else
		{
			using(StreamReader reader = new StreamReader(typeof(WeaponAttributes).Assembly.GetManifestResourceStream(FileName)))
			{
				xml = reader.ReadToEnd();
			}
		}

		WeaponAttributes attributes = (WeaponAttributes)new XmlSerializer(typeof(WeaponAttributes)).Deserialize(new StringReader(xml));
		attributes.path = path;
		return attributes;
	}

	public void Save()
	{
		StringWriter writer = new StringWriter();
		new XmlSerializer(typeof(WeaponAttributes)).Serialize(writer, this);
		FileTools.Write(path, writer.ToString());
	}

	float Largest(System.Func<WeaponAttribute, float> value)
	{
		float largest = 0f;
		foreach(WeaponAttribute weapon in PrimaryWeapons)
		{
			largest = Mathf.Max(largest, value(weapon));
		}
		foreach(WeaponAttribute weapon in SecondaryWeapons)
		{
			largest = Mathf.Max(largest, value(weapon));
		}
		return largest;
	}
}

/// <summary>
/// One weapon of the table. Texture indexes the shop's texture array of its list and
/// WeaponArrayIndex the player's weaponOrder. Each upgrade adds its Step, up to its Max.
/// </summary>
public class WeaponAttribute
{
	[XmlAttribute] public string Name;
	[XmlAttribute] public int Texture;
	[XmlAttribute] public int Price;
	[XmlAttribute] public bool IsOwned;
	[XmlAttribute] public int WeaponArrayIndex;

	[XmlAttribute] public float Damage;
	[XmlAttribute] public float DamageMax;
	[XmlAttribute] public float DamageStep;
	[XmlAttribute] public float ClipSize;
	[XmlAttribute] public float ClipSizeMax;
	[XmlAttribute] public float ClipSizeStep;
	[XmlAttribute] public float Range;
	[XmlAttribute] public float RangeMax;
	[XmlAttribute] public float RangeStep;

	[XmlAttribute] public float DamageUpgradePrice;
	[XmlAttribute] public float ClipSizeUpgradePrice;
	[XmlAttribute] public float RangeUpgradePrice;
	[XmlAttribute] public float AmmoClipPrice;

	public bool IsDamageUpgradeable { get { return Damage < DamageMax; } }
	public bool IsClipSizeUpgradeable { get { return ClipSize < ClipSizeMax; } }
	public bool IsRangeUpgradeable { get { return Range < RangeMax; } }

	public float Upgrade(UpgradeType upgradeType)
	{
		switch(upgradeType)
		{
			case UpgradeType.Damage:
				Damage = Mathf.Min(Damage + DamageStep, DamageMax);
				return Damage;
			case UpgradeType.ClipSize:
				ClipSize = Mathf.Min(ClipSize + ClipSizeStep, ClipSizeMax);
				return ClipSize;
			default:
				Range = Mathf.Min(Range + RangeStep, RangeMax);
				return Range;
		}
	}
}
