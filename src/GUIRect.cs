using UnityEngine;

/// <summary>
/// An object's rectangle within its parent, in pixels.
/// </summary>
public class GUIRect
{
	public Rect rect;

	public GUIRect(Rect rect)
	{
		this.rect = rect;
	}
}
