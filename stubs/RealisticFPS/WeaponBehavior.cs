// Stand-in for the FPS controller asset's weapon (WeaponBehavior), with the game's Upgrade.
using UnityEngine;

public class WeaponBehavior : MonoBehaviour
{
	public float damage;
	public int bulletsPerClip;
	public float range;

	public int bulletsLeft;
	public int ammo;

	[HideInInspector]
	public bool shooting;

	public void Upgrade(UpgradeType upgradeType, float value)
	{
		switch(upgradeType)
		{
			case UpgradeType.Damage:
				damage = value;
				break;
			case UpgradeType.ClipSize:
				bulletsPerClip = (int)value;
				break;
			case UpgradeType.Range:
				range = value;
				break;
		}
	}
}
