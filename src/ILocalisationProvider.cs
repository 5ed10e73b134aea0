/*
 * Defines a lookup that returns the string stored at a path.
 */
using UnityEngine;
using LitJson;

public interface ILocalisationProvider
{
	string GetString(string path);
}
