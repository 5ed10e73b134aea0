using System;

/// <summary>
/// How a GUI object lays out its text.
/// </summary>
[Serializable]
public class GUIObjectTextData
{
	public enum Alignment
	{
		LEFT,
		CENTRE,
		RIGHT
	}

	public enum Anchor
	{
		TOP,
		CENTRE,
		BOTTOM
	}

	public int font;
	public float scale = 1f;
	public float lineHeightScale = 1f;
	public bool wordwrap = true;
	public Alignment alignment;
	public Anchor anchor;
}
