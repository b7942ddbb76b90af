/*
 * Static lookups keyed by gem pack id: each pack's fetched price text and the gems it gives (50,
 * 150 or 400).
 */
using UnityEngine;
using System.Collections.Generic;

public class Store : MonoBehaviour {
	
	//filled by InAppPurchaseListener.PricesFetched
	public static Dictionary<string, string> tierPrices = new Dictionary<string, string>();
	
	//gems given by each pack
	public static Dictionary<string, int> tierQuantities = new Dictionary<string, int>(){
		{"YOUR_GEMS_TIER_1_ID", 50},
		{"YOUR_GEMS_TIER_2_ID", 150},
		{"YOUR_GEMS_TIER_3_ID", 400},
	};
}
