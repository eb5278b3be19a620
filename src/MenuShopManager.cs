using UnityEngine;
using System;

/// <summary>
/// The menu's shop, on the menu object beside MenuManager, whose menuState tells which screen is
/// up. The Shop screen sells for coins what the level reads from PlayerPrefs; the Buy screen sells
/// coin packs and Remove Ads through the app store.
/// </summary>
public class MenuShopManager : MonoBehaviour
{
	public GUISkin skin;

	public int healthPackPrice = 1000;
	public int instaRevivePrice = 1500;
	public int doubleScorePrice = 2500;

	// Store products; coinPackAmounts[i] is what coinPackSkus[i] gives.
	public string[] coinPackSkus = {"coins_10000", "coins_50000", "coins_200000"};
	public int[] coinPackAmounts = {10000, 50000, 200000};
	public string removeAdsSku = "remove_ads";

	[HideInInspector]
	public PurchaseState purchaseState;
	[HideInInspector]
	public Vector2 buyScroll;
	[HideInInspector]
	public bool removeAds;

	private string outcome;

	private float gridWidth;
	private float gridHeight;

	void Awake()
	{
		gridWidth = Screen.width * 0.025f;
		gridHeight = Screen.height * 0.05f;

		removeAds = PlayerPrefs.GetInt(Strings.PKeyRemoveAds) == 1;
	}

	public void ActivateShop(bool isOn)
	{
		purchaseState = PurchaseState.None;

		if(isOn)
		{
			MenuManager.me.menuState = MenuState.Shop;
		}
		else
		{
			MenuManager.me.menuState = MenuState.Menu;

			Utility.ShowAdmobBanner();
		}
	}

	int Coins()
	{
		return PlayerPrefs.GetInt(Strings.PKeyCoins, Constants.StartingCoins);
	}

	void OnGUI()
	{
		if(MenuManager.me.menuState != MenuState.Shop) return;

		GUI.skin = skin;

		GUI.Label(new Rect(gridWidth * 2.0f, gridHeight * 1.0f, gridWidth * 20.0f, gridHeight * 2.0f), "COINS: " + Coins());

		if(GUI.Button(new Rect(gridWidth * 27.0f, gridHeight * 1.0f, gridWidth * 11.0f, gridHeight * 2.0f), "BUY COINS"))
		{
			purchaseState = PurchaseState.None;
			MenuManager.me.menuState = MenuState.Buy;
		}

		BuyItem(5.0f, "HEALTH PACK x " + Constants.DefaultHealthPackBuy, healthPackPrice, Strings.PKeyHealthPack, Constants.DefaultHealthPackBuy);
		BuyItem(8.5f, "INSTANT REVIVE x " + Constants.DefaultInstaReviveBuy, instaRevivePrice, Strings.PKeyInstantRevive, Constants.DefaultInstaReviveBuy);
		// Double Score is kept for good once bought, so it is a flag.
		BuyItem(12.0f, "DOUBLE SCORE", doubleScorePrice, Strings.PKeyDoubleScore, 0);

		if(GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 17.0f, gridWidth * 8.0f, gridHeight * 2.0f), "BACK"))
		{
			ActivateShop(false);
		}
	}

	/// <summary>
	/// amount 0 is a flag bought once; otherwise each purchase adds amount to the saved count.
	/// </summary>
	void BuyItem(float row, string itemName, int price, string key, int amount)
	{
		int owned = PlayerPrefs.GetInt(key);

		GUI.Label(new Rect(gridWidth * 2.0f, gridHeight * row, gridWidth * 24.0f, gridHeight * 2.5f), (amount == 0 && owned == 1) ? "OWNED" : price + " COINS (you have " + owned + ")");

		GUI.enabled = Coins() >= price && (amount > 0 || owned == 0);

		if(GUI.Button(new Rect(gridWidth * 26.0f, gridHeight * row, gridWidth * 12.0f, gridHeight * 2.5f), itemName))
		{
			PlayerPrefs.SetInt(Strings.PKeyCoins, Coins() - price);
			PlayerPrefs.SetInt(key, amount > 0 ? owned + amount : 1);
		}

		GUI.enabled = true;
	}

	/// <summary>
	/// The Buy screen, drawn by MenuManager.OnGUI with the menu skin; MenuManager scrolls the
	/// product list through buyScroll.
	/// </summary>
	public void DrawBuyGUI()
	{
		if(purchaseState == PurchaseState.Outcome)
		{
			GUI.Label(new Rect(gridWidth * 4.0f, gridHeight * 6.0f, gridWidth * 32.0f, gridHeight * 4.0f), outcome);

			if(GUI.Button(new Rect(gridWidth * 15.0f, gridHeight * 12.0f, gridWidth * 10.0f, gridHeight * 2.0f), "OK"))
			{
				purchaseState = PurchaseState.None;
			}

			return;
		}

		GUI.Label(new Rect(gridWidth * 2.0f, gridHeight * 1.0f, gridWidth * 20.0f, gridHeight * 2.0f), "COINS: " + Coins());

		if(GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 17.0f, gridWidth * 8.0f, gridHeight * 2.0f), "BACK"))
		{
			ActivateShop(true);
		}

		buyScroll = GUI.BeginScrollView(new Rect(gridWidth * 10.0f, gridHeight * 4.0f, gridWidth * 20.0f, gridHeight * 12.0f), buyScroll, new Rect(gridWidth * 10.0f, gridHeight * 4.0f, gridWidth * 19.0f, gridHeight * 3.0f * (coinPackSkus.Length + 1)), GUIStyle.none, GUIStyle.none);

		for(int i = 0; i < coinPackSkus.Length; i++)
		{
			if(GUI.Button(new Rect(gridWidth * 10.0f, gridHeight * (4.0f + 3.0f * i), gridWidth * 19.0f, gridHeight * 2.5f), coinPackAmounts[i] + " COINS"))
			{
				Store.purchaseProduct(coinPackSkus[i], OnPurchase);
			}
		}

		GUI.enabled = !removeAds;

		if(GUI.Button(new Rect(gridWidth * 10.0f, gridHeight * (4.0f + 3.0f * coinPackSkus.Length), gridWidth * 19.0f, gridHeight * 2.5f), "REMOVE ADS"))
		{
			Store.purchaseProduct(removeAdsSku, OnPurchase);
		}

		GUI.enabled = true;

		GUI.EndScrollView();
	}

	void OnPurchase(string sku, bool paid)
	{
		purchaseState = PurchaseState.Outcome;

		if(!paid)
		{
			outcome = "PURCHASE FAILED: NOT PAID";
			return;
		}

		if(sku == removeAdsSku)
		{
			removeAds = true;
			PlayerPrefs.SetInt(Strings.PKeyRemoveAds, 1);
		}
		else
		{
			PlayerPrefs.SetInt(Strings.PKeyCoins, Coins() + coinPackAmounts[Array.IndexOf(coinPackSkus, sku)]);
		}

		outcome = "PURCHASE COMPLETED";
	}
}
