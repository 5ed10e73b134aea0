/*
 * Instantiates a Resources prefab named by id's string form, then either parents it to toCopy at
 * zero local pose or copies toCopy's world pose; the generic overload returns a component from the
 * new object.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameResourceManager
{
	static Dictionary<string, GameObject> library = new Dictionary<string, GameObject>();

	public static GameObject Get(object id, Transform toCopy = null, bool isParent = false)
	{	
		// For an enum id such as EVehicle, ToString gives the member name.
		GameObject go = (GameObject)MonoBehaviour.Instantiate(Resources.Load(id.ToString()));
		if(toCopy)
		{
			if(isParent)
			{
				go.transform.parent = toCopy;
				go.transform.localPosition = Vector3.zero;
				go.transform.localEulerAngles = Vector3.zero;
			}
			else
			{
				go.transform.position = toCopy.transform.position;
				go.transform.rotation = toCopy.transform.rotation;
			}
		}
		return go;
	}

	public static TComponentOnObject Get<TComponentOnObject>(object id, Transform toCopy = null, bool isParent = false) where TComponentOnObject : Component
	{
		return Get(id, toCopy, isParent).GetComponent<TComponentOnObject>();
	}
}
