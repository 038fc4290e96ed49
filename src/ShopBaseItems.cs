/*
 * Builds the upgrade grids for the shop. Each base id that has upgrades becomes a chain: the base
 * id followed by its upgrades. Every stack group whose id is in that chain is then redrawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SIS;

public class ShopBaseItems : MonoBehaviour {

	[SerializeField]
	List<string> baseItemsId;

	[SerializeField]
	private RectTransform stackContainer;

	void Start ()
	{
		SetItemsWithUpgrades();
	}

	public void SetItemsWithUpgrades()
	{
		for(int i = 0; i < baseItemsId.Count; i++)
		{
			List<string> item = IAPManager.GetIAPUpgrades(baseItemsId[i]);

			if(item.Count > 0)
			{
				// Putting the base first gives upgrades positions from 1. For base A with upgrades
				// B and C, the list is [A, B, C] and Count is 3.
				item.Insert(0, baseItemsId[i]);
				ActivateStackGroupUI(item);
			}
		}
	}

	private void ActivateStackGroupUI(List<string> list)
	{
		foreach (Transform child in stackContainer)
		{
			ShopStackGroup groupUI = child.GetComponent<ShopStackGroup>();

			if(groupUI != null)
			{
				string id = groupUI.WhatIsMyId();

				if(list.Contains(id))
				{
					// IndexOf returns -1 if the current upgrade is not in the chain.
					int upgradeNumber = list.IndexOf(IAPManager.GetCurrentUpgrade(id));
					bool itemPurchase = DBManager.isPurchased(id);

					groupUI.ClearGrid();
					groupUI.DrawGrid(list.Count, upgradeNumber, itemPurchase);
				}
			}
			else
            {
                Debug.LogError("Fatal Error: No ShopStackGroup Found!");
                // The loop stops at the first child that lacks a ShopStackGroup, so later children
                // are skipped.
                break;
			}
		}
    }
}
