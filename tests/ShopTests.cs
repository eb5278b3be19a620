/*
 * Drives the in-level weapon shop. Shop boots the menu and sets single-player and coins; Level
 * then loads level0, forces a break with SetLevelInfo and presses the shop button. Level alone is
 * reused after a restart so that saved coins and weapons stay. Weapon reads the player's weapon
 * list by index, where the tests expect the first primary at 8, the second primary at 9, the
 * pistol at 12 and the second secondary at 13. Purchases and upgrades are checked both on the live
 * weapon and in the table that WeaponAttributes.Load reads back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	// The level in a break with the shop pressed open.
	static LevelManager Shop(int coins = 5000)
	{
		Harness.Start("menu");
		PlayerPrefs.SetInt("IsSinglePlayer", 1);
		PlayerPrefs.SetInt("Coins", coins);
		return Level();
	}

	static LevelManager Level()
	{
		EngineHost.LoadScene("level0");
		EngineHost.Step();
		LevelManager.me.SetLevelInfo(LevelState.BetweenWaves, 0);
		Program.Press("shop");
		return LevelManager.me;
	}

	static WeaponBehavior Weapon(int index) { return LevelManager.me.playerWeapons.weaponOrder[index].GetComponent<WeaponBehavior>(); }
	static WeaponBehavior InHand() { return LevelManager.me.playerWeapons.CurrentWeaponBehaviorComponent; }
	static GUIControl Control(string text) { return EngineHost.Controls.First(c => c.Text == text); }
	static int Bars(string image) { return EngineHost.Controls.Count(c => c.Image == image); }

	static void Click(string text, int times = 1)
	{
		for(int i = 0; i < times; i++)
			Harness.Click(text);
	}

	[Fact]
	public void OpensOnTheSlotInHandWithBothWeaponsAndBrowsesAround()
	{
		Shop();
		Assert.True(Harness.Has("©5000"));
		// The shop opens on the primary tab with 30 rounds loaded and 90 spare.
		Assert.True(Harness.Has("*PRIMARY"));
		Assert.True(Harness.Has("30/90"));
		Assert.Equal(2, EngineHost.Controls.Count(c => c.Image == "Assault Rifle"));
		Assert.Equal(6, Bars("ProgressBar"));
		Assert.Equal(6, Bars("ProgressBarPossible"));
		Click("»");
		Assert.True(Harness.Has("Submachine Gun"));
		// There are four primaries: from the first, one » gives the submachine gun and four wrap
		// back to the rifle, and « from there goes to the last one, the sniper rifle.
		Click("»", 3);
		Assert.Equal("Assault Rifle", EngineHost.Controls.Last(c => c.Kind == "Box").Text);
		Click("«");
		Assert.True(Harness.Has("Sniper Rifle"));
	}

	[Fact]
	public void TheEquippedPictureIsTheOneItsTableRowNames()
	{
		Harness.Start("menu");
		PlayerPrefs.SetInt("IsSinglePlayer", 1);
		// pictures out of list order: the rifle has the second one
		WeaponAttributes table = WeaponAttributes.Load(true, string.Empty);
		table.PrimaryWeapons[0].Texture = 1;
		table.PrimaryWeapons[1].Texture = 0;
		table.Save();
		Level();
		Assert.Equal(2, Bars("Submachine Gun"));
	}

	[Fact]
	public void OpensBeforeTheFirstWaveAndClosingGivesTheButtonsBack()
	{
		Harness.Start("menu");
		PlayerPrefs.SetInt("IsSinglePlayer", 1);
		EngineHost.LoadScene("level0");
		EngineHost.Step();
		Program.Press("shop");
		// The shop opens during the countdown and turns the pause button off until CLOSE.
		Assert.Equal(LevelState.Starting, LevelManager.me.levelState);
		Assert.False(LevelManager.me.pauseButton.enable);
		Harness.Click("CLOSE");
		Assert.True(LevelManager.me.pauseButton.enable);
	}

	[Fact]
	public void BuyingTakesAndSavesTheCoinsOwnsAndEquipsTheWeapon()
	{
		LevelManager lm = Shop();
		Click("»");
		// 5000 - 1500 = 3500, saved at once; the bought gun is equipped, its index 9 is saved, and
		// its button turns into Equip Weapon.
		Click("Buy for ©1500");
		Assert.Equal(3500, lm.coins);
		Assert.Equal(3500, PlayerPrefs.GetInt(Strings.PKeyCoins));
		Assert.True(lm.weaponAttributes.PrimaryWeapons[1].IsOwned);
		Assert.Same(Weapon(9), InHand());
		Assert.Equal(9, PlayerPrefs.GetInt(Strings.PKeyEquippedPrimaryWeaponsIndex));
		Assert.True(WeaponAttributes.Load(false, string.Empty).PrimaryWeapons[1].IsOwned);
		Assert.True(Harness.Has("Equip Weapon"));
	}

	[Fact]
	public void EquipsAnOwnedWeaponAndSwitchingTabsEquipsThatSlot()
	{
		LevelManager lm = Shop();
		Click("»");
		Click("Buy for ©1500");
		Click("«");
		Click("Equip Weapon");
		Assert.Same(Weapon(8), InHand());
		Assert.Equal(8, PlayerPrefs.GetInt(Strings.PKeyEquippedPrimaryWeaponsIndex));
		// Switching tab equips that slot's weapon, here the pistol.
		Click("SECONDARY");
		Assert.False(lm.playerWeapons.IsPrimarySelected());
		Assert.Same(Weapon(12), InHand());
		Assert.True(Harness.Has("Pistol"));
	}

	[Fact]
	public void UpgradesChangeTheLiveWeaponUntilFullAndAreSaved()
	{
		LevelManager lm = Shop();
		// Three damage steps at 250 each leave 4250 coins and damage 45, after which the button
		// reads Full and is off.
		Click("(+) ©250", 3);
		Assert.False(Control("Full").Enabled);
		Assert.Equal(4250, lm.coins);
		Assert.Equal(4250, PlayerPrefs.GetInt(Strings.PKeyCoins));
		Assert.Equal(45f, Weapon(8).damage);
		// One clip step and one range step give 35 and 90, and all three values are saved.
		Click("(+) ©200");
		Click("(+) ©150");
		Assert.Equal(35, Weapon(8).bulletsPerClip);
		Assert.Equal(90f, Weapon(8).range);
		WeaponAttribute saved = WeaponAttributes.Load(false, string.Empty).PrimaryWeapons[0];
		Assert.Equal(new[] { 45f, 35f, 90f }, new[] { saved.Damage, saved.ClipSize, saved.Range });
	}

	[Fact]
	public void BuyAmmoAddsAClipUntilAmmoFull()
	{
		LevelManager lm = Shop();
		// Each buy adds a clip of 30, taking 90 to 120; six more reach the cap of 300, and the
		// seven buys cost 420, leaving 4580.
		Click("Buy Ammo: ©60");
		Assert.Equal(120, InHand().ammo);
		Click("Buy Ammo: ©60", 6);
		Assert.Equal(300, InHand().ammo);
		Assert.Equal(5000 - 7 * 60, lm.coins);
		Assert.Equal(lm.coins, PlayerPrefs.GetInt(Strings.PKeyCoins));
		Assert.False(Control("Ammo Full").Enabled);
	}

	[Fact]
	public void ClosesAndStaysClosedDuringAWaveOrWhenPaused()
	{
		LevelManager lm = Shop();
		Click("CLOSE");
		Assert.False(lm.shopManager.isShopOn);
		Assert.False(Harness.Has("CLOSE"));
		Program.Press("shop");
		Assert.True(Harness.Has("CLOSE"));
		// Escape closes an open shop.
		Harness.Key(KeyCode.Escape);
		Assert.False(Harness.Has("CLOSE"));
		Assert.False(lm.shopManager.isShopOn);
		Harness.Key(KeyCode.Escape);
		Program.Press("shop");
		Assert.True(Harness.Has("CLOSE"));
		// A 30 second timer ends the break within one frame, and the start of the wave closes the
		// shop.
		lm.betweenWavesTimer = 30f;
		Harness.Run(0.1f);
		Assert.Equal(LevelState.PlayingWave, lm.levelState);
		Assert.False(Harness.Has("CLOSE"));
		Assert.False(lm.shopManager.isShopOn);
	}

	[Fact]
	public void RestartKeepsOwnedUpgradedAndEquippedWeapons()
	{
		Shop();
		Click("»");
		Click("Buy for ©1500");
		Click("(+) ©300");
		Click("SECONDARY");
		Click("»");
		Click("Buy for ©1000");
		Harness.Restart();
		LevelManager lm = Level();
		// 5000 - 1500 - 300 - 1000 = 2200; a plain Level keeps the saved coins instead of setting
		// them again.
		Assert.Equal(2200, lm.coins);
		Assert.Same(Weapon(9), InHand());
		// The ©300 upgrade survives the restart, leaving damage at 30.
		Assert.Equal(30f, Weapon(9).damage);
		Assert.True(Harness.Has("Submachine Gun"));
		Click("SECONDARY");
		Assert.Same(Weapon(13), InHand());
		Assert.True(lm.weaponAttributes.SecondaryWeapons[1].IsOwned);
	}

	[Fact]
	public void SavedTableLoadsBackAndMaximaAreTheLargestOfAnyWeapon()
	{
		Harness.Start("menu");
		WeaponAttributes table = WeaponAttributes.Load(false, string.Empty);
		// A fresh table owns only the first primary.
		Assert.Equal(new[] { true, false, false, false }, table.PrimaryWeapons.Select(w => w.IsOwned));
		Assert.Equal(new[] { 8, 12 }, new[] { table.PrimaryWeapons[0].WeaponArrayIndex, table.SecondaryWeapons[0].WeaponArrayIndex });
		Assert.Equal(table.PrimaryWeapons.Concat(table.SecondaryWeapons).Max(w => w.DamageMax), table.MaxDamage);
		Assert.Equal(table.PrimaryWeapons.Concat(table.SecondaryWeapons).Max(w => w.ClipSizeMax), table.MaxClipSize);
		Assert.Equal(table.PrimaryWeapons.Concat(table.SecondaryWeapons).Max(w => w.RangeMax), table.MaxRange);
		table.SecondaryWeapons[2].IsOwned = true;
		table.SecondaryWeapons[2].Upgrade(UpgradeType.Range);
		table.Save();
		WeaponAttribute saved = WeaponAttributes.Load(false, string.Empty).SecondaryWeapons[2];
		Assert.True(saved.IsOwned);
		Assert.Equal(table.SecondaryWeapons[2].Range, saved.Range);
		// The saved ownership survives Load(false, …) but not Load(true, …).
		Assert.False(WeaponAttributes.Load(true, string.Empty).SecondaryWeapons[2].IsOwned);
	}

	[Fact]
	public void UpgradesStepUpToTheirCeiling()
	{
		WeaponAttribute w = new WeaponAttribute { Damage = 10, DamageMax = 25, DamageStep = 10, ClipSize = 6, ClipSizeMax = 8, ClipSizeStep = 4, Range = 50, RangeMax = 50, RangeStep = 5 };
		// Each upgrade adds the step but stops at the max: 10 + 10 = 20, then 20 + 10 is capped at
		// 25; the clip goes 6 + 4, capped at 8; the range is already at 50 and stays there.
		Assert.Equal(20f, w.Upgrade(UpgradeType.Damage));
		Assert.True(w.IsDamageUpgradeable);
		Assert.Equal(25f, w.Upgrade(UpgradeType.Damage));
		Assert.False(w.IsDamageUpgradeable);
		Assert.Equal(8f, w.Upgrade(UpgradeType.ClipSize));
		Assert.False(w.IsClipSizeUpgradeable);
		Assert.False(w.IsRangeUpgradeable);
		Assert.Equal(50f, w.Upgrade(UpgradeType.Range));
	}

	// 10 clips of 30, 10 more every ten waves.
	[Theory]
	[InlineData(9, 299, true)]
	[InlineData(9, 300, false)]
	[InlineData(10, 599, true)]
	[InlineData(10, 600, false)]
	public void AmmoCapIsTenClipsMoreEveryTenWaves(int wave, int ammo, bool canBuy)
	{
		LevelManager lm = Shop();
		// The cap is 300 at wave 9 and 600 at wave 10: at wave 9 the buy button shows at 299 but
		// not at 300, and at wave 10 the same holds for 599 and 600; the Step redraws the shop.
		lm.currentWave = wave;
		InHand().ammo = ammo;
		EngineHost.Step();
		Assert.Equal(canBuy, Harness.Has("Buy Ammo: ©60"));
	}

	[Theory]
	[InlineData(1500, true)]
	[InlineData(1499, false)]
	public void BuyingNeedsCoinsForThePrice(int coins, bool enabled)
	{
		Shop(coins);
		Click("»");
		// Buying needs coins of at least the price, so 1499 greys it; the 250 upgrade is on in
		// both cases.
		Assert.Equal(enabled, Control("Buy for ©1500").Enabled);
		Assert.Equal(coins >= 250, Control("(+) ©250").Enabled);
	}
}
