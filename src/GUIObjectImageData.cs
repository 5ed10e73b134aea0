using System;
using UnityEngine;

/// <summary>
/// The image a GUI object shows: one image of a TexturePack.
/// </summary>
[Serializable]
public class GUIObjectImageData
{
	public TexturePack texturePack;
	public string image;
	public float alphaInShader = 1f;

	/// <summary>
	/// The size of the image's region in its pack, or 1 by 1 without one.
	/// </summary>
	public Vector2 GetImageRegion()
	{
		if (texturePack != null)
		{
			foreach (TexturePack.PackImage packImage in texturePack.images)
			{
				if (packImage.name == image)
				{
					return new Vector2(packImage.region.width, packImage.region.height);
				}
			}
		}
		return Vector2.one;
	}
}
