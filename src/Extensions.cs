using System;
using DeepThought;
using LitJson;

public static class Extensions
{
	/// <summary>
	/// The parsed JSON, or null when the text does not parse.
	/// </summary>
	public static JsonData LoadJson(this string text)
	{
		if (string.IsNullOrEmpty(text))
			return null;

		try
		{
			return JsonMapper.ToObject(text);
		}
		catch (Exception)
		{
			return null;
		}
	}

	public static JsonData TryGet(this JsonData data, string key)
	{
		if (data == null || !data.IsObject || !data.ContainsKey(key))
			return null;

		return data[key];
	}

	public static Neuron FirstChildOfType(Neuron parent, string type)
	{
		return parent == null ? null : parent.tryGetChild(type);
	}
}
