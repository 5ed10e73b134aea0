/*
 * Declares an online-status callback delegate and the asset kinds handled.
 */
using UnityEngine;
using LitJson;

public delegate void OnInternetRequest(bool isOnline);

public enum AssetType
{
	TEXT,
	IMAGE,
	VIDEO,
	ITEM_BUNDLE,
	LEVEL_BUNDLE
}
