// Stand-in for the FPS controller asset's weapon switcher (PlayerWeapons).
using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{
	public GameObject[] weaponOrder;

	[HideInInspector]
	public WeaponBehavior CurrentWeaponBehaviorComponent;

	private int primaryIndex;
	private int secondaryIndex;
	private bool isPrimarySelected;

	void Awake()
	{
		primaryIndex = PlayerPrefs.GetInt(Strings.PKeyEquippedPrimaryWeaponsIndex, Constants.DefaultPrimaryWeapon);
		secondaryIndex = PlayerPrefs.GetInt(Strings.PKeyEquippedSecondaryWeaponsIndex, Constants.DefaultSecondaryWeapon);
		foreach(GameObject weapon in weaponOrder)
		{
			if(weapon != null)
			{
				weapon.SetActive(false);
			}
		}
		Select(true);
	}

	/// <summary>
	/// Puts weaponOrder[newIndex] in the slot in place of oldIndex and takes it in hand.
	/// </summary>
	public void EquipNewWeapon(int newIndex, int oldIndex, bool isPrimary)
	{
		weaponOrder[oldIndex].SetActive(false);
		if(isPrimary)
		{
			primaryIndex = newIndex;
		}
		else
		{
			secondaryIndex = newIndex;
		}
		Select(isPrimary);
	}

	public void AddAmmo(int weaponIndex, int amount)
	{
		weaponOrder[weaponIndex].GetComponent<WeaponBehavior>().ammo += amount;
	}

	public bool IsPrimarySelected()
	{
		return isPrimarySelected;
	}

	void Select(bool isPrimary)
	{
		if(CurrentWeaponBehaviorComponent != null)
		{
			CurrentWeaponBehaviorComponent.gameObject.SetActive(false);
		}
		isPrimarySelected = isPrimary;
		GameObject weapon = weaponOrder[isPrimary ? primaryIndex : secondaryIndex];
		weapon.SetActive(true);
		CurrentWeaponBehaviorComponent = weapon.GetComponent<WeaponBehavior>();
	}
}
