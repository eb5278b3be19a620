/*
 * Adds the menu's shop component and links it to MenuManager.
 */
using UnityEngine;

public static partial class Scenes
{
	static partial void SetupMenuShop(GameObject menu, GUISkin skin, MenuManager menuManager)
	{
		MenuShopManager shop = menu.AddComponent<MenuShopManager>();
		shop.skin = skin;
		menuManager.menuShopManager = shop;
	}
}
