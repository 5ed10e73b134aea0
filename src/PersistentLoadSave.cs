/*
 * Declares a save-completion callback and a contract for objects that load and save themselves as
 * JSON.
 */
using LitJson;
using UnityEngine;

public delegate void OnSaveComplete(bool success);

public interface IPersistent
{
	void Load(JsonData data);
	JsonData Save();
	
	bool isGlobal { get; }
	string persistenceKey { get; }
	bool markedForSave { get; set; }
}
