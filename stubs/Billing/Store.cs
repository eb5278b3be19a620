// Stand-in for the app store's in-app billing: every purchase is answered unpaid unless a test pays it.
using System;
using UnityEngine;

public static class Store
{
	static string paidSku;

	// A test's own call: the next purchase of this product is answered paid.
	public static void PayNext(string sku)
	{
		paidSku = sku;
	}

	public static void purchaseProduct(string sku, Action<string, bool> answer)
	{
		bool paid = sku == paidSku;
		paidSku = null;
		Debug.Log("Store: " + sku + (paid ? " paid" : " not paid"));
		answer(sku, paid);
	}
}
