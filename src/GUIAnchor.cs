/* Anchoring (as defined in GEO)
 *  An object can be anchored to the left, right, top or bottom of its parent container.
 *  It can bhe anchored to any combination of sides of the parent container.
 *  An object's width and height can be locked such that the width defines the height or vice versa
 *  either by a simple ratio or using the aspect ratio of the object's image region.
 */

using UnityEngine;

public class GUIAnchor : IGUIAnchor
{
	public enum LockAspect {
		None = 0,
		Horizontal,
		Vertical,
		Width,
		Height,
		Slice_TL,
		Slice_TC,
		Slice_TR,
		Slice_CL,
		Slice_CC,
		Slice_CR,
		Slice_BL,
		Slice_BC,
		Slice_BR
	}
	
	private GUIEd_Object _o;
	
	
	public GUIAnchor(GUIEd_Object o)
	{
		_o = o;
	}
	
	// set any side to false to not anchor to that side
	public bool left
	{
		get {
			return _o.left;
		}
		set {
			_o.left = value;
		}
	}
	
	public bool top
	{
		get {
			return _o.top;
		}
		set {
			_o.top = value;
		}
	}
	
	public bool right
	{
		get {
			return _o.right;
		}
		set {
			_o.right = value;
		}
	}
	
	public bool bottom
	{
		get {
			return _o.bottom;
		}
		set {
			_o.bottom = value;
		}
	}
	
	public bool horizontal
	{
		get {
			return _o.left && _o.right;
		}
		set {
			_o.left = _o.right = value;
		}
	}
	
	public bool vertical
	{
		get {
			return _o.top && _o.bottom;
		}
		set {
			_o.top = _o.bottom = value;
		}
	}
	
	/// <summary>
	/// This is not a settable, it is automatically calculated. This is left here to not break old scripts.
	/// </summary>
	public float lockratio
	{
		get {
			float r = 1.0f;
			
			GUIObjectImageData d = _o.GetImageData();
			
			switch (lockaspect) {
				case LockAspect.Horizontal:
					if (d!=null){		
						Vector2 wh = d.GetImageRegion();
						r = wh.x / wh.y;		
					}
					break;
					
				case LockAspect.Vertical:
					if (d!=null){		
						Vector2 wh = d.GetImageRegion();
						r = wh.y / wh.x;		
					}
					break;
					
				case LockAspect.Width:
					r = _o.width;
					break;
					
				case LockAspect.Height:
					r = _o.height;
					break;
				default:
					break;
			}
			return r;
		}
		set { 
				Debug.LogWarning("Cannot set lock ratio any more, it is automatically calculated");
		}
	}
	
	public LockAspect lockaspect 
	{
		get {
			return _o.lockaspect;
		}
		set {
			_o.lockaspect = value;
		}
	}
	
	public AnchorMode anchorModeH {
		get { return _o.anchorModeH; }
		set { _o.anchorModeH = value; }
	}
	
	public AnchorMode anchorModeV {
		get { return _o.anchorModeV; }
		set { _o.anchorModeV = value; }
	}
}
