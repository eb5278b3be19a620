/*
 * Draws an immediate-mode weapon shop where the player picks a primary or secondary slot, views
 * and upgrades the equipped weapon, buys ammo, and browses, buys or equips other weapons. Awake
 * derives a 40-column by 20-row layout grid from the screen size and loads the equipped slot
 * indices from PlayerPrefs, and Start points the shop at the primary list. OnGUI redraws
 * everything each frame and sends clicks to the purchase methods. Those methods deduct
 * LevelManager coins, persist coins and equipment to PlayerPrefs, and forward changes to the
 * player's weapons. ModifyShop swaps the shared list, textures and indices whenever the selected
 * slot changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Assigned to GUI.skin every frame, and its label, button and box font sizes are overwritten
	/// while drawing.
	/// </summary>
	public GUISkin skin;

	/// <summary>
	/// Each stat bar is drawn in three layers: the progressBarBg background, progressBarPossible
	/// for the maximum the weapon can reach, then progressBar for its current value on top.
	/// </summary>
	public Texture2D progressBar;
	public Texture2D progressBarPossible;
	public Texture2D progressBarBg;

	/// <summary>
	/// Indexed by each weapon attribute's Texture value rather than by list position; BrowseWeapons
	/// also uses these lengths to wrap.
	/// </summary>
	public Texture2D[] primaryWeaponTextures;
	public Texture2D[] secondaryWeaponTextures;

	public AudioClip buyAmmoSoundFX;

	/// <summary>
	/// OnGUI forces this to false whenever the shop cannot be shown, so the shop stays closed until
	/// ToggleShop reopens it.
	/// </summary>
	[HideInInspector]
	public bool isShopOn = true;

	/// <summary>
	/// 0 is primary and 1 is secondary, matching the order of buySlotNames.
	/// </summary>
	private int buySlot = 1;
	private string[] buySlotNames = {"PRIMARY", "SECONDARY"};
	
	// Equipped indices
	private int equippedPrimaryShopIndex;
	/// <summary>
	/// Shop indices are positions in the PrimaryWeapons or SecondaryWeapons list; Weapons indices
	/// hold the matching WeaponArrayIndex values.
	/// </summary>
	private int equippedSecondaryShopIndex;
	private int equippedPrimaryWeaponsIndex;
	private int equippedSecondaryWeaponsIndex;

	// Shop indices
	private int shopWeaponIndex;
	/// <summary>
	/// Each slot remembers its own browse position, which shopWeaponIndex mirrors for whichever
	/// slot is active.
	/// </summary>
	private int shopPrimaryWeaponIndex;
	private int shopSecondaryWeaponIndex;

	/// <summary>
	/// Position of the equipped weapon within the current shopWeapons list; drives the left-hand
	/// panel.
	/// </summary>
	private int shopEquippedIndex;

	/// <summary>
	/// Shared by every drawing and purchase method; all shop indices above point into whichever
	/// list ModifyShop last assigned.
	/// </summary>
	private List<WeaponAttribute> shopWeapons;
	private Texture2D[] shopTextures;
	
	// Browsing
	private int buySlotPrev;

	// Progress bars
	private float progressBarWidth;

	// Sizes
	private float screenWidth;
	/// <summary>
	/// Captured once in Awake, so the layout is not recomputed if the screen size changes later.
	/// </summary>
	private float screenHeight;
	private float gridWidth;
	private float gridHeight;
	
	// Font sizes
	private int smallFontSize;
	/// <summary>
	/// Example: on a 1080-pixel-high screen gridHeight is 54, giving fontSize 54, small 27, large
	/// 64 (floor of 64.8) and xLarge 97 (floor of 97.2).
	/// </summary>
	private int fontSize;
	private int largeFontSize;
	private int xLargeFontSize;

	// GUI rectangles
	private Rect mainContainerBox;
	private Rect coinsLabel;
	private Rect weaponSelectionGrid;
	private Rect currentlyEquippedBox;

	private Rect equippedWeaponLabel;
	private Rect equippedDamageLabel;
	private Rect equippedDamageProgressBar;
	private Rect equippedDamageProgressBarBg;
	private Rect damageUpgradeButton;

	private Rect equippedClipSizeLabel;
	private Rect equippedClipSizeProgressBar;
	private Rect equippedClipSizeProgressBarBg;
	private Rect clipSizeUpgradeButton;

	private Rect equippedRangeLabel;
	private Rect equippedRangeProgressBar;
	private Rect equippedRangeProgressBarBg;
	private Rect rangeUpgradeButton;

	private Rect buyAmmoButton;
	private Rect currentAmmoLabel;

	private Rect nextWeaponButton;
	private Rect previousWeaponButton;

	private Rect shopContainerBox;

	private Rect shopWeaponTextureLabel;

	private Rect shopDamageLabel;
	private Rect shopDamageProgressBar;
	private Rect shopDamageProgressBarBg;

	private Rect shopClipSizeLabel;
	private Rect shopClipSizeProgressBar;
	private Rect shopClipSizeProgressBarBg;

	private Rect shopRangeLabel;
	private Rect shopRangeProgressBar;
	private Rect shopRangeProgressBarBg;

	private Rect buyWeaponButton;

	private Rect closeShopButton;
	private Rect openShopButton;

	void Awake()
	{
		// Example: at 1920x1080, gridWidth is 48 and gridHeight is 54, so the screen is 40 grid
		// columns by 20 rows.
		screenWidth = Screen.width;
		screenHeight = Screen.height;

		gridWidth = screenWidth * 0.025f;
		gridHeight = screenHeight * 0.05f;

		// A full bar spans 5 columns, which is 240 pixels at 1920 wide; OnGUI scales this by value
		// over maximum.
		progressBarWidth = gridWidth * 5f;

		fontSize = Mathf.FloorToInt(gridHeight * 1f);
		smallFontSize = Mathf.FloorToInt(fontSize * 0.5f);
		largeFontSize = Mathf.FloorToInt(fontSize * 1.2f);
		xLargeFontSize = Mathf.FloorToInt(fontSize * 1.8f);

		// Seed defaults on first run so the GetInt calls below always read a stored value.
		if(!PlayerPrefs.HasKey("EquippedPrimaryShopIndex"))
		{
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", 0);
		}

		if(!PlayerPrefs.HasKey("EquippedSecondaryShopIndex"))
		{
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", 0);
		}

		if(!PlayerPrefs.HasKey("EquippedPrimaryWeaponsIndex"))
		{
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", Constants.DefaultPrimaryWeapon);
		}

		if(!PlayerPrefs.HasKey("EquippedSecondaryWeaponsIndex"))
		{
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", Constants.DefaultSecondaryWeapon);
		}

		// The seeding above guarantees these reads return stored values rather than GetInt's
		// fallback.
		equippedPrimaryShopIndex = PlayerPrefs.GetInt("EquippedPrimaryShopIndex");
		equippedPrimaryWeaponsIndex = PlayerPrefs.GetInt("EquippedPrimaryWeaponsIndex");

		equippedSecondaryShopIndex = PlayerPrefs.GetInt("EquippedSecondaryShopIndex");
		equippedSecondaryWeaponsIndex = PlayerPrefs.GetInt("EquippedSecondaryWeaponsIndex");

		// Every rectangle is given in grid units; the main box spans columns 1 to 39 and rows 2 to
		// 19.
		mainContainerBox = new Rect(gridWidth * 1, gridHeight * 2, gridWidth * 38, gridHeight * 17);
		coinsLabel = new Rect(gridWidth * 3, gridHeight * 3, gridWidth * 8, gridHeight * 2);
		weaponSelectionGrid = new Rect(gridWidth * 14, gridHeight * 3, gridWidth * 12, gridHeight * 2);
		currentlyEquippedBox = new Rect(gridWidth * 2, gridHeight * 5, gridWidth * 18, gridHeight * 13);

		buyAmmoButton = new Rect(gridWidth * 7, gridHeight * 16, gridWidth * 7, gridHeight * 1.5f);

		previousWeaponButton = new Rect(gridWidth * 21.2f, gridHeight * 8, gridWidth * 2, gridHeight * 2);
		nextWeaponButton = new Rect(gridWidth * 34.8f, gridHeight * 8, gridWidth * 2, gridHeight * 2);

		shopWeaponTextureLabel = new Rect(gridWidth * 24.5f, gridHeight * 5, gridWidth * 9, gridHeight * 7);

		buyWeaponButton = new Rect(gridWidth * 26, gridHeight * 16, gridWidth * 7, gridHeight * 1.5f);

		closeShopButton = new Rect(gridWidth * 33, gridHeight * 3, gridWidth * 4, gridHeight * 2);
		openShopButton = new Rect(gridWidth * 35, gridHeight * 1, gridWidth * 4, gridHeight * 2);

		currentAmmoLabel = new Rect(gridWidth * 6.5f, gridHeight * 9, gridWidth * 12, gridHeight * 1);

		equippedWeaponLabel = new Rect(gridWidth * 6.5f, gridHeight * 5, gridWidth * 9, gridHeight * 7);

		equippedDamageLabel = new Rect(gridWidth * 3.5f, gridHeight * 11, gridWidth * 9, gridHeight * 1);
		equippedClipSizeLabel = new Rect(gridWidth * 3.5f, gridHeight * 12.5f, gridWidth * 9, gridHeight * 1);
		equippedRangeLabel = new Rect(gridWidth * 3.5f, gridHeight * 14, gridWidth * 9, gridHeight * 1);

		// Each bar starts with the same rectangle as its background; OnGUI overwrites only the
		// bar's width each frame.
		equippedDamageProgressBarBg = new Rect(gridWidth * 8, gridHeight * 11.1f, progressBarWidth, gridHeight * 0.75f);
		equippedDamageProgressBar = new Rect(gridWidth * 8, gridHeight * 11.1f, progressBarWidth, gridHeight * 0.75f);
		equippedClipSizeProgressBarBg = new Rect(gridWidth * 8, gridHeight * 12.6f, progressBarWidth, gridHeight * 0.75f);
		equippedClipSizeProgressBar = new Rect(gridWidth * 8, gridHeight * 12.6f, progressBarWidth, gridHeight * 0.75f);
		equippedRangeProgressBarBg = new Rect(gridWidth * 8, gridHeight * 14.1f, progressBarWidth, gridHeight * 0.75f);
		equippedRangeProgressBar = new Rect(gridWidth * 8, gridHeight * 14.1f, progressBarWidth, gridHeight * 0.75f);

		shopContainerBox = new Rect(gridWidth * 20, gridHeight * 5, gridWidth * 18, gridHeight * 13);
		
		shopDamageLabel = new Rect(gridWidth * 24.5f, gridHeight * 11, gridWidth * 10, gridHeight * 1);
		shopClipSizeLabel = new Rect(gridWidth * 24.5f, gridHeight * 12.5f, gridWidth * 10, gridHeight * 1);
		shopRangeLabel = new Rect(gridWidth * 24.5f, gridHeight * 14, gridWidth * 10, gridHeight * 1);

		// Right-hand shop panel bars, at column 29.2, mirror the equipped bars on the left.
		shopDamageProgressBarBg = new Rect(gridWidth * 29.2f, gridHeight * 11.1f, progressBarWidth, gridHeight * 0.75f);
		shopDamageProgressBar = new Rect(gridWidth * 29.2f, gridHeight * 11.1f, progressBarWidth, gridHeight * 0.75f);
		shopClipSizeProgressBarBg = new Rect(gridWidth * 29.2f, gridHeight * 12.6f, progressBarWidth, gridHeight * 0.75f);
		shopClipSizeProgressBar = new Rect(gridWidth * 29.2f, gridHeight * 12.6f, progressBarWidth, gridHeight * 0.75f);
		shopRangeProgressBarBg = new Rect(gridWidth * 29.2f, gridHeight * 14.1f, progressBarWidth, gridHeight * 0.75f);
		shopRangeProgressBar = new Rect(gridWidth * 29.2f, gridHeight * 14.1f, progressBarWidth, gridHeight * 0.75f);

		damageUpgradeButton = new Rect(gridWidth * 14, gridHeight * 11, gridWidth * 5, gridHeight * 1.25f);
		clipSizeUpgradeButton = new Rect(gridWidth * 14, gridHeight * 12.5f, gridWidth * 5, gridHeight * 1.25f);
		rangeUpgradeButton = new Rect(gridWidth * 14, gridHeight * 14, gridWidth * 5, gridHeight * 1.25f);
	}

	void Start()
	{
		// Starts on the primary list to match buySlotPrev's default of 0, which the selection grid
		// is seeded with on the first frame.
		shopWeapons = LevelManager.me.weaponAttributes.PrimaryWeapons;
		shopWeaponIndex = shopPrimaryWeaponIndex;

		shopTextures = primaryWeaponTextures;

		shopEquippedIndex = equippedPrimaryShopIndex;
	}

	void OnGUI()
	{
		// The shop is drawn only before the first wave, between waves or during a boss wave, and in
		// multiplayer only once inside a room; otherwise it is forced closed.
		if((LevelManager.me.levelState == LevelState.Starting || LevelManager.me.levelState == LevelState.BetweenWaves || LevelManager.me.levelState == LevelState.BossWave) && (LevelManager.me.isSinglePlayer || (!LevelManager.me.isSinglePlayer && PhotonNetwork.inRoom)))
		{
			// Pausing also closes the shop, through the else branch below.
			if(!LevelManager.me.isPaused)
			{
				GUI.skin = skin;

				// Sizes are reset each frame because the same skin styles are resized for
				// individual controls further down.
				GUI.skin.label.fontSize = largeFontSize;
				GUI.skin.button.fontSize = largeFontSize;
				GUI.skin.box.fontSize = largeFontSize;

				if(isShopOn)
				{
					GUI.Box(mainContainerBox, string.Empty);

					GUI.skin.label.fontSize = xLargeFontSize;
					GUI.Label(coinsLabel, "©" + LevelManager.me.coins);
					GUI.skin.label.fontSize = largeFontSize;

					// The grid is seeded with last frame's slot and returns either that slot or
					// the one just clicked, so a difference means the player switched tabs.
					buySlot = GUI.SelectionGrid(weaponSelectionGrid, buySlotPrev, buySlotNames, 2);

					if(buySlot != buySlotPrev)
					{
						// Runs while buySlot already holds the new slot, so ModifyShop loads that
						// slot's list and equips its stored weapon.
						ModifyShop();
					}

					buySlotPrev = buySlot;

					GUI.Box(currentlyEquippedBox, "CURRENTLY EQUIPPED");
					// The weapon's Texture value selects the image from the active slot's texture
					// array.
					GUI.Label(equippedWeaponLabel, shopTextures[shopWeapons[shopEquippedIndex].Texture]);

					GUI.skin.label.alignment = TextAnchor.UpperRight;
					// Shows bullets in the clip over reserve ammo for the weapon the player is
					// currently holding.
					GUI.Label(currentAmmoLabel, LevelManager.me.playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft + "/" + LevelManager.me.playerWeapons.CurrentWeaponBehaviorComponent.ammo);
					GUI.skin.label.alignment = TextAnchor.UpperLeft;
					
					GUI.Label(equippedDamageLabel, "Damage");
					GUI.DrawTexture(equippedDamageProgressBarBg, progressBarBg);

					// Bar width is the full width times the value's share of the global maximum;
					// for example, with DamageMax 60 and MaxDamage 100 at 240 pixels, the possible
					// layer is 144 pixels wide.
					equippedDamageProgressBar.width = progressBarWidth * (shopWeapons[shopEquippedIndex].DamageMax / LevelManager.me.weaponAttributes.MaxDamage);
					GUI.DrawTexture(equippedDamageProgressBar, progressBarPossible);

					equippedDamageProgressBar.width = progressBarWidth * (shopWeapons[shopEquippedIndex].Damage / LevelManager.me.weaponAttributes.MaxDamage);
					GUI.DrawTexture(equippedDamageProgressBar, progressBar);

					GUI.skin.button.fontSize = fontSize;
					if(shopWeapons[shopEquippedIndex].IsDamageUpgradeable)
					{
						// A disabled GUI greys the button and ignores clicks; GUI.enabled is
						// restored right after so later controls stay active.
						if(!LevelManager.me.CanPlayerBuy(shopWeapons[shopEquippedIndex].DamageUpgradePrice))
						{
							GUI.enabled = false;
						}

						if(GUI.Button(damageUpgradeButton, "(+) ©" + shopWeapons[shopEquippedIndex].DamageUpgradePrice))
						{
							UpgradeWeapon(shopEquippedIndex, UpgradeType.Damage, shopWeapons[shopEquippedIndex].DamageUpgradePrice);
						}

						GUI.enabled = true;
					}
					else
					{
						// Drawn disabled only as a label, so clicks on "Full" do nothing.
						GUI.enabled = false;
						GUI.Button(damageUpgradeButton, "Full");
						GUI.enabled = true;
					}
					
					GUI.Label(equippedClipSizeLabel, "Clip Size");
					GUI.DrawTexture(equippedClipSizeProgressBarBg, progressBarBg);

					equippedClipSizeProgressBar.width = progressBarWidth * (shopWeapons[shopEquippedIndex].ClipSizeMax / LevelManager.me.weaponAttributes.MaxClipSize);
					GUI.DrawTexture(equippedClipSizeProgressBar, progressBarPossible);

					equippedClipSizeProgressBar.width = progressBarWidth * (shopWeapons[shopEquippedIndex].ClipSize / LevelManager.me.weaponAttributes.MaxClipSize);
					GUI.DrawTexture(equippedClipSizeProgressBar, progressBar);

					if(shopWeapons[shopEquippedIndex].IsClipSizeUpgradeable)
					{
						if(!LevelManager.me.CanPlayerBuy(shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice))
						{
							GUI.enabled = false;
						}

						if(GUI.Button(clipSizeUpgradeButton, "(+) ©" + shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice))
						{
							UpgradeWeapon(shopEquippedIndex, UpgradeType.ClipSize, shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice);
						}

						GUI.enabled = true;
					}
					else
					{
						GUI.enabled = false;
						GUI.Button(clipSizeUpgradeButton, "Full");
						GUI.enabled = true;
					}

					GUI.Label(equippedRangeLabel, "Range");
					GUI.DrawTexture(equippedRangeProgressBarBg, progressBarBg);

					equippedRangeProgressBar.width = progressBarWidth * (shopWeapons[shopEquippedIndex].RangeMax / LevelManager.me.weaponAttributes.MaxRange);
					GUI.DrawTexture(equippedRangeProgressBar, progressBarPossible);

					equippedRangeProgressBar.width = progressBarWidth * (shopWeapons[shopEquippedIndex].Range / LevelManager.me.weaponAttributes.MaxRange);
					GUI.DrawTexture(equippedRangeProgressBar, progressBar);

					if(shopWeapons[shopEquippedIndex].IsRangeUpgradeable)
					{
						if(!LevelManager.me.CanPlayerBuy(shopWeapons[shopEquippedIndex].RangeUpgradePrice))
						{
							GUI.enabled = false;
						}

						if(GUI.Button(rangeUpgradeButton, "(+) ©" + shopWeapons[shopEquippedIndex].RangeUpgradePrice))
						{
							UpgradeWeapon(shopEquippedIndex, UpgradeType.Range, shopWeapons[shopEquippedIndex].RangeUpgradePrice);
						}

						GUI.enabled = true;
					}
					else
					{
						GUI.enabled = false;
						GUI.Button(rangeUpgradeButton, "Full");
						GUI.enabled = true;
					}

					// The ammo button is disabled when the player can't afford a clip or is
					// already at the carry cap.
					if(!LevelManager.me.CanPlayerBuy(shopWeapons[shopEquippedIndex].AmmoClipPrice) || !CanCarryAmmo(shopEquippedIndex))
					{
						GUI.enabled = false;
					}

					if(CanCarryAmmo(shopEquippedIndex))
					{
						if(GUI.Button(buyAmmoButton, "Buy Ammo: ©" + shopWeapons[shopEquippedIndex].AmmoClipPrice))
						{
							BuyAmmo(shopEquippedIndex, shopWeapons[shopEquippedIndex].AmmoClipPrice, shopWeapons[shopEquippedIndex].ClipSize);
						}
					}
					else
					{
						GUI.Button(buyAmmoButton, "Ammo Full");
					}
					// Re-enables the GUI after the ammo button, whether or not it was disabled.
					GUI.enabled = true;

					// The right-hand panel shows the browsed weapon, which may differ from the
					// equipped one.
					GUI.Box(shopContainerBox, shopWeapons[shopWeaponIndex].Name);

					GUI.Label(shopWeaponTextureLabel, shopTextures[shopWeapons[shopWeaponIndex].Texture]);

					GUI.skin.button.fontSize = largeFontSize;
					if(GUI.Button(previousWeaponButton, "«"))
					{
						// buySlot 0 browses the primary list; anything else browses the secondary
						// list.
						BrowseWeapons(false, buySlot == 0 ? true : false);
					}
					if(GUI.Button(nextWeaponButton, "»"))
					{
						BrowseWeapons(true, buySlot == 0 ? true : false);
					}
					GUI.skin.button.fontSize = fontSize;
					
					GUI.Label(shopDamageLabel, "Damage");
					GUI.DrawTexture(shopDamageProgressBarBg, progressBarBg);

					shopDamageProgressBar.width = progressBarWidth * (shopWeapons[shopWeaponIndex].DamageMax / LevelManager.me.weaponAttributes.MaxDamage);
					GUI.DrawTexture(shopDamageProgressBar, progressBarPossible);

					shopDamageProgressBar.width = progressBarWidth * (shopWeapons[shopWeaponIndex].Damage / LevelManager.me.weaponAttributes.MaxDamage);
					GUI.DrawTexture(shopDamageProgressBar, progressBar);

					GUI.Label(shopClipSizeLabel, "Clip Size");
					GUI.DrawTexture(shopClipSizeProgressBarBg, progressBarBg);

					shopClipSizeProgressBar.width = progressBarWidth * (shopWeapons[shopWeaponIndex].ClipSizeMax / LevelManager.me.weaponAttributes.MaxClipSize);
					GUI.DrawTexture(shopClipSizeProgressBar, progressBarPossible);

					shopClipSizeProgressBar.width = progressBarWidth * (shopWeapons[shopWeaponIndex].ClipSize / LevelManager.me.weaponAttributes.MaxClipSize);
					GUI.DrawTexture(shopClipSizeProgressBar, progressBar);

					GUI.Label(shopRangeLabel, "Range");
					GUI.DrawTexture(shopRangeProgressBarBg, progressBarBg);

					shopRangeProgressBar.width = progressBarWidth * (shopWeapons[shopWeaponIndex].RangeMax / LevelManager.me.weaponAttributes.MaxRange);
					GUI.DrawTexture(shopRangeProgressBar, progressBarPossible);

					shopRangeProgressBar.width = progressBarWidth * (shopWeapons[shopWeaponIndex].Range / LevelManager.me.weaponAttributes.MaxRange);
					GUI.DrawTexture(shopRangeProgressBar, progressBar);

					// Owned weapons can be equipped for free, while unowned ones show their price
					// and are disabled if unaffordable.
					if(shopWeapons[shopWeaponIndex].IsOwned)
					{
						if(GUI.Button(buyWeaponButton, "Equip Weapon"))
						{
							EquipWeapon(shopWeaponIndex, buySlot == 0 ? true : false);
						}
					}
					else
					{
						if(!LevelManager.me.CanPlayerBuy(shopWeapons[shopWeaponIndex].Price))
						{
							GUI.enabled = false;
						}

						if(GUI.Button(buyWeaponButton, "Buy for ©" + shopWeapons[shopWeaponIndex].Price))
						{
							BuyWeapon(shopWeaponIndex, buySlot == 0 ? true : false);
						}
						GUI.enabled = true;
					}

					GUI.skin.button.fontSize = largeFontSize;
					if(GUI.Button(closeShopButton, "CLOSE"))
					{
						isShopOn = false;

						// Refreshes LevelManager's other on-screen buttons now that the shop is
						// closed.
						LevelManager.me.UpdateButtons();
					}
				}
			}
			else
			{
				isShopOn = false;
			}
		}
		else
		{
			isShopOn = false;
		}
	}

	/// <summary>
	/// Opening syncs the tab to the weapon the player holds, then loads that list without
	/// equipping. Setting buySlotPrev afterwards stops OnGUI from seeing a tab change next frame
	/// and equipping again.
	/// </summary>
	public void ToggleShop(bool isOn)
	{
		if(isOn)
		{
			isShopOn = true;

			LevelManager.me.UpdateButtons();

			buySlot = LevelManager.me.playerWeapons.IsPrimarySelected()? 0: 1;

			ModifyShop(false);

			buySlotPrev = buySlot;
		}
		else
		{
			isShopOn = false;

			LevelManager.me.UpdateButtons();
		}
	}

	void ShopActive(bool isOn)
	{
		// Changes only the flag, without the UpdateButtons refresh that ToggleShop performs.
		isShopOn = isOn;
	}

	/// <summary>
	/// Steps the active slot's browse index with wraparound. For example, with 4 textures, going
	/// back from 0 gives (0 - 1 + 4) % 4 = 3; the added length keeps the left operand non-negative,
	/// since C#'s % keeps the dividend's sign.
	/// </summary>
	void BrowseWeapons(bool isNext, bool isPrimary)
	{
		if(isPrimary)
		{
			if(isNext)
			{
				shopPrimaryWeaponIndex = (shopPrimaryWeaponIndex + 1) % primaryWeaponTextures.Length;
			}
			else
			{
				shopPrimaryWeaponIndex = (shopPrimaryWeaponIndex - 1 + primaryWeaponTextures.Length) % primaryWeaponTextures.Length;
			}

			shopWeaponIndex = shopPrimaryWeaponIndex;
		}
		else
		{
			if(isNext)
			{
				shopSecondaryWeaponIndex = (shopSecondaryWeaponIndex + 1) % secondaryWeaponTextures.Length;
			}
			else
			{
				shopSecondaryWeaponIndex = (shopSecondaryWeaponIndex - 1 + secondaryWeaponTextures.Length) % secondaryWeaponTextures.Length;
			}

			shopWeaponIndex = shopSecondaryWeaponIndex;
		}
	}

	/// <summary>
	/// Deducts the price without checking it, so callers must first confirm CanPlayerBuy, as OnGUI
	/// does by disabling the button.
	/// </summary>
	void BuyWeapon(int shopIndex, bool isPrimary)
	{
		LevelManager.me.coins -= shopWeapons[shopIndex].Price;
		shopWeapons[shopIndex].IsOwned = true;

		// Equipping also calls ModifyShop, so the left panel shows the new weapon immediately.
		EquipWeapon(shopIndex, isPrimary);

		// Coins are saved on every purchase: weapons, upgrades and ammo.
		PlayerPrefs.SetInt("Coins", LevelManager.me.coins);

		if(isPrimary)
		{
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", shopIndex);
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}
		else
		{
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", shopIndex);
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}

		// Persists the weapon's new IsOwned state along with the other weapon attributes.
		LevelManager.me.weaponAttributes.Save();
	}

	/// <summary>
	/// isFromModifyShop is true when ModifyShop is the caller; it stops EquipWeapon from calling
	/// ModifyShop back and looping.
	/// </summary>
	void EquipWeapon(int shopIndex, bool isPrimary, bool isFromModifyShop = false)
	{
		if(isPrimary)
		{
			// Passes both the new weapon and the currently equipped one to playerWeapons, so this
			// must run before equippedPrimaryShopIndex is overwritten.
			LevelManager.me.playerWeapons.EquipNewWeapon(shopWeapons[shopIndex].WeaponArrayIndex, shopWeapons[equippedPrimaryShopIndex].WeaponArrayIndex, true);

			equippedPrimaryShopIndex = shopIndex;
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", equippedPrimaryShopIndex);
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}
		else
		{
			LevelManager.me.playerWeapons.EquipNewWeapon(shopWeapons[shopIndex].WeaponArrayIndex, shopWeapons[equippedSecondaryShopIndex].WeaponArrayIndex, false);

			equippedSecondaryShopIndex = shopIndex;
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", equippedSecondaryShopIndex);
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}

		if(!isFromModifyShop)
		{
			// Refreshes shopEquippedIndex and the list after a button-driven equip, so the left
			// panel updates.
			ModifyShop();
		}
	}

	void BuyAmmo(int shopIndex, float price, float ammoAmount)
	{
		// Checks the carry cap again at click time and adds one full clip of rounds; price is
		// truncated to an int before deduction.
		if(CanCarryAmmo(shopIndex))
		{
			LevelManager.me.coins -= (int)price;
			PlayerPrefs.SetInt("Coins", LevelManager.me.coins);
			LevelManager.me.playerWeapons.AddAmmo(shopWeapons[shopIndex].WeaponArrayIndex, (int)shopWeapons[shopIndex].ClipSize);

			// Plays at the main camera's position, which requires a camera tagged MainCamera.
			AudioSource.PlayClipAtPoint(buyAmmoSoundFX, Camera.main.transform.position, 1.0f);
		}
	}

	/// <summary>
	/// Applies one upgrade step and returns the new value. That value is pushed to the
	/// WeaponBehavior on the weaponOrder entry at the weapon's WeaponArrayIndex, so the in-game
	/// weapon matches the shop data.
	/// </summary>
	void UpgradeWeapon(int shopIndex, UpgradeType upgradeType, float price)
	{
		LevelManager.me.coins -= (int)price;
		PlayerPrefs.SetInt("Coins", LevelManager.me.coins);
		
		float newAttributeValue = shopWeapons[shopIndex].Upgrade(upgradeType);

		LevelManager.me.playerWeapons.weaponOrder[shopWeapons[shopIndex].WeaponArrayIndex].GetComponent<WeaponBehavior>().Upgrade(upgradeType, newAttributeValue);
		LevelManager.me.weaponAttributes.Save();
	}

	/// <summary>
	/// Points the shared list, textures, browse index and equipped index at the selected slot. When
	/// equipWeapon is true, it also equips that slot's stored weapon, passing isFromModifyShop so
	/// EquipWeapon does not call back here.
	/// </summary>
	void ModifyShop(bool equipWeapon = true)
	{
		if(buySlot == 0)
		{
			shopWeapons = LevelManager.me.weaponAttributes.PrimaryWeapons;
			shopWeaponIndex = shopPrimaryWeaponIndex;

			shopTextures = primaryWeaponTextures;

			shopEquippedIndex = equippedPrimaryShopIndex;

			if(equipWeapon)
			{
				EquipWeapon(shopEquippedIndex, true, true);
			}
		}
		else
		{
			shopWeapons = LevelManager.me.weaponAttributes.SecondaryWeapons;
			shopWeaponIndex = shopSecondaryWeaponIndex;

			shopTextures = secondaryWeaponTextures;

			shopEquippedIndex = equippedSecondaryShopIndex;

			if(equipWeapon)
			{
				EquipWeapon(shopEquippedIndex, false, true);
			}
		}
	}

	/// <summary>
	/// The cap is 10 clips, growing by 10 clips every 10 waves. For example, with ClipSize 30 at
	/// wave 14, floor(1.4) + 1 = 2, so the cap is 600 and buying is allowed while the held weapon's
	/// ammo is below 600.
	/// </summary>
	bool CanCarryAmmo(int shopIndex)
	{
		return (LevelManager.me.playerWeapons.CurrentWeaponBehaviorComponent.ammo < (10 * (int)shopWeapons[shopIndex].ClipSize * (Mathf.FloorToInt(LevelManager.me.currentWave / 10f) + 1)));
	}
}
