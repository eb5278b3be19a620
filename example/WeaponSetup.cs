/*
 * Sizes weaponOrder one past the highest WeaponArrayIndex across primary and secondary weapons, so
 * each weapon lands in its own slot and unused indices stay null.
 */
using System.Collections.Generic;
using UnityEngine;

partial class Scenes
{
	// The player's weapons as the FPS asset holds them (weaponOrder children, stats from the table)
	// and the shop's textures: one per weapon, named after it.
	static partial void SetupWeapons(GameObject player, ShopManager shop)
	{
		WeaponAttributes table = WeaponAttributes.Load(false, string.Empty);
		List<WeaponAttribute> all = new List<WeaponAttribute>(table.PrimaryWeapons);
		all.AddRange(table.SecondaryWeapons);

		int count = 0;
		foreach(WeaponAttribute w in all)
		{
			// Indices 0, 1 and 4 give a count of 5, which leaves slots 2 and 3 empty.
			count = Mathf.Max(count, w.WeaponArrayIndex + 1);
		}
		PlayerWeapons weapons = player.AddComponent<PlayerWeapons>();
		weapons.weaponOrder = new GameObject[count];
		foreach(WeaponAttribute w in all)
		{
			GameObject weapon = new GameObject(w.Name);
			weapon.transform.parent = player.transform;
			WeaponBehavior behavior = weapon.AddComponent<WeaponBehavior>();
			behavior.damage = w.Damage;
			behavior.bulletsPerClip = (int)w.ClipSize;
			behavior.range = w.Range;
			behavior.bulletsLeft = (int)w.ClipSize;
			// A full clip plus three clips spare: a clip size of 30 gives 30 loaded and 90 in
			// reserve.
			behavior.ammo = (int)w.ClipSize * 3;
			// If two weapons share an index, the later one takes the slot, but both stay children
			// of the player.
			weapons.weaponOrder[w.WeaponArrayIndex] = weapon;
		}

		shop.primaryWeaponTextures = table.PrimaryWeapons.ConvertAll(w => Tex(w.Name)).ToArray();
		shop.secondaryWeaponTextures = table.SecondaryWeapons.ConvertAll(w => Tex(w.Name)).ToArray();
		shop.progressBar = Tex("ProgressBar");
		shop.progressBarPossible = Tex("ProgressBarPossible");
		shop.progressBarBg = Tex("ProgressBarBg");
		shop.buyAmmoSoundFX = Clip("BuyAmmo");
		shop.skin = Skin();
	}
}
