using System;
using UnityEngine;

/// <summary>
/// A texture atlas: named regions of one texture.
/// </summary>
public class TexturePack : ScriptableObject
{
	[Serializable]
	public class PackImage
	{
		public string name;
		public Rect region;
	}

	public Texture2D texture;
	public PackImage[] images = new PackImage[0];

	public string[] GetNames()
	{
		string[] names = new string[images.Length];
		for (int i = 0; i < images.Length; i++)
		{
			names[i] = images[i].name;
		}
		return names;
	}
}
