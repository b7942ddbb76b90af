/*
 * Handles purchase outcomes from the native store. RemoveAds stores the removal flag.
 * PricesFetched parses a JSON map of product to price into Store.tierPrices, with readable
 * currency formatting. PurchaseCompleted adds the product's gem quantity, saves it, and updates
 * the UI when in the Game scene.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

public class InAppPurchaseListener : MonoBehaviour 
{
	public void RemoveAds ()
	{
		// Checked before the flag is written, so the sound plays only on the first removal, not on
		// a restore.
		if(!AdsManager.instance.AreAdsRemoved() && SoundManager.instance)
		{
			SoundManager.instance.playSound(SoundManager.instance.gemsSpendAudioClip, 0.8f, false);	
		}
		
		PlayerPrefs.SetString("AdsRemoved", "true");
		PlayerPrefs.Save();
		
		GameServices.TrackEvent("IAP", "AdsRemoved", null);
		Debug.Log("In App Purhcase: ads removed");
	}
	
	public void PricesFetched (string msg) 
	{
        Dictionary<string, object> o = Json.Deserialize(msg) as Dictionary<string, object>;
		
		Debug.Log("Sam: Prices fetched = " + msg);
		
        foreach (KeyValuePair<string, object> _var in o)
        {
			Debug.Log(_var.Key + " -> " + _var.Value.ToString());
			
			string price = _var.Value.ToString();
			bool symbol = false;
			
			// A known currency code becomes its symbol in place, so "0,99 EUR" becomes "0,99 €".
			// Other prices are handled below.
			if(price.Contains("USD"))
			{
				price = price.Replace("USD", "$");
				symbol = true;
			}
			else if(price.Contains("GBP"))
			{
				price = price.Replace("GBP", "£");
				symbol = true;
			}
			else if(price.Contains("EUR"))
			{
				price = price.Replace("EUR", "€");
				symbol = true;
			}
			else if(price.Contains("JPY"))
			{
				price = price.Replace("JPY", "¥");
				symbol = true;
			}
			
			// Inserts a space where digits and currency text meet. Example: "CHF1.99" stops at
			// index 3 and becomes "CHF 1.99", while "1.99CHF" stops at index 4 and becomes "1.99
			// CHF".
			if(!symbol)
			{
				// Check if the first character is a number
				if(charIsNumber(price[0]))
				{
					int i = 0;
					while(i < price.Length && charIsNumber(price[i]))
					{
						i++;
					}
					
					price = price.Insert(i, " ");
				}
				else // It's a currency
				{
					int i = 0;
					while(i < price.Length && charIsNumber(price[i]) == false)
					{
						i++;
					}
					price = price.Insert(i, " ");
				}
			}
			
			Store.tierPrices.Add(_var.Key, price);
        }	
	}
	
	/// <summary>
	/// Counts digits, separators and spaces as numeric, so a price's number part and its spacing
	/// stay together.
	/// </summary>
	private bool charIsNumber (char c)
	{
		if(c == '0' || c == '1' || c == '2' || c == '3' || c == '4' || c == '5' | c == '6' || c == '7' || c == '8' || c == '9' || c == '.' || c == ',' || c == ' ')
		{
			return true;	
		}
		
		return false;
	}
	
	public void PurchaseCompleted (string product)
	{
		Debug.Log("PURCHASE COMPLETED: " + product);
		
		// The product ID must be a key of Store.tierQuantities. The total is saved even outside
		// the Game scene.
		GameController.instance.totalGems += Store.tierQuantities[product];
			
		PlayerPrefs.SetInt("total gems", GameController.instance.totalGems);
		PlayerPrefs.Save();
		
		if(GameController.instance && Application.loadedLevelName == "Game")
		{
			GameController.instance.ui.gemCount.setValue(GameController.instance.totalGems);
			
			if(SoundManager.instance)
			{
				SoundManager.instance.playSound(SoundManager.instance.gemsSpendAudioClip, 0.8f, false);	
			}
		}
		
		GameServices.TrackEvent("Shop", "Purchase completed", product);
	}
}
