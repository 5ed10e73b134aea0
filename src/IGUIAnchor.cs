/*
 * Declares anchor modes and the anchor contract a GUI object exposes: edge flags, axis flags,
 * aspect locking and one mode per axis.
 */
using LitJson;
using UnityEngine;

public enum AnchorMode
{
	Center,
	Stretch,
	Dock
}

public interface IGUIAnchor
{
	bool left { get; set; }
	bool top { get; set; }
	bool bottom { get; set; }
	bool right { get; set; }
	
	bool horizontal { get; set; }
	bool vertical { get; set; }
	
	float lockratio { get; set; }
	GUIAnchor.LockAspect lockaspect { get; set; }
	
	AnchorMode anchorModeH { get; set; }
	AnchorMode anchorModeV { get; set; }
}
