/*
 * Declares screen origin choices and the GUI object contract: parent, anchor, bounds, depth and a
 * normalized screen rect.
 */
using UnityEngine;
using LitJson;

public enum ScreenSpace
{
	TLOrigin,
	BLOrigin
}

public interface IGUIObject
{
	IGUIObject parent { get; set; }
	IGUIAnchor anchor { get; }
	GUIRect bounds { get; }
	Rect screenBounds { get; }
	
	float depth { get; }
	
	Rect GetNormalizedScreenRect(ScreenSpace screenSpace);
}
