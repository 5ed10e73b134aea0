using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// The game's texts in the current language, by path ("SCREEN/ID").
/// </summary>
public class LocalisationFacade : ILocalisationProvider
{
	public string language;

	JsonData _data;

	public static LocalisationFacade Instance
	{
		get
		{
			return Facades<LocalisationFacade>.Instance;
		}
	}

	public void Initialise(string language, JsonData data)
	{
		this.language = language;
		_data = data;
	}

	public string[] availableLanguages
	{
		get
		{
			if (_data == null || !_data.IsObject)
			{
				return null;
			}
			return new List<string>(_data.Keys).ToArray();
		}
	}

	/// <summary>
	/// The text at the path, or null (with a warning) where there is none.
	/// </summary>
	public string GetString(string path)
	{
		JsonData node = _data.TryGet(language);
		foreach (string part in path.Split('/'))
		{
			node = node.TryGet(part);
		}

		if (node == null || !node.IsString)
		{
			Debug.LogWarning("LocalisationFacade: no text for '" + path + "' in " + language);
			return null;
		}
		return (string)node;
	}
}
