/*
 * Describes one font with its languages, font data asset, scale and textures, and looks up
 * textures by name: first in the serialized array, then in a runtime cache that AddTexture grows.
 */
using UnityEngine;
using System;

[Serializable]
public class FontSet
{
	public string name;
	public string[] languages;
	public TextAsset font;
	public Texture2D[] textures;
	/// <summary>
	/// The cache isn't saved with the asset, so it starts empty on each load.
	/// </summary>
	[NonSerialized]
	public Texture2D[] cachedTextures;
	public float scale = 1f;

	static Texture2D FindTexture(Texture2D[] textureArray, string name)
	{
		if (textureArray != null)
		{
			foreach (Texture2D tex in textureArray)
			{
				if (tex != null && tex.name == name)
				{
					return tex;
				}
			}
		}
		return null;
	}

	public Texture2D FindTexture(string name)
	{
		Texture2D tex = FindTexture(textures, name);
		if (tex == null)
		{
			tex = FindTexture(cachedTextures, name);
		}
		return tex;
	}

	public void AddTexture(Texture2D newTexture)
	{
		// Each call grows the cache by exactly one slot, copying the old entries, and never checks
		// for an existing texture with the same name.
		int size = cachedTextures != null ? cachedTextures.Length : 0;
		Texture2D[] array = new Texture2D[size + 1];
		if (size > 0) Array.Copy(cachedTextures, array, size);
		array[size] = newTexture;
		cachedTextures = array;
	}
}
