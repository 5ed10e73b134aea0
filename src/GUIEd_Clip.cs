/*
 * Turns a linked GUI object's screen bounds into a clip rectangle in normalized device
 * coordinates, ordered left, top, right, bottom.
 */
using UnityEngine;

public class GUIEd_Clip : MonoBehaviour
{	
	public GUIEd_Object clipObject;
	
	public int ClipObjectID()
	{
		if (clipObject == null)
			return (0);
		
		return(clipObject.gameObject.GetInstanceID());
	}
	
	public Vector4 ClipObjectScreenRect()
	{
		if (clipObject == null)
		{
			Debug.LogWarning("Clip " + name + " has no clipObject and won't clip");
			// This spans the full -1 to 1 range, so nothing gets clipped.
			return (new Vector4(-1,1,1,-1));
		}
		
		GUILayoutFacade theGUILayout = Facades<GUILayoutFacade>.Instance;
		
		Rect rect = clipObject.screenBounds;
		
		float ax = rect.x / theGUILayout.ScreenWidth;
		float ay = rect.y / theGUILayout.ScreenHeight;
		
		float aw = rect.width / theGUILayout.ScreenWidth;
		float ah = rect.height / theGUILayout.ScreenHeight;
		
		// Y is flipped because the bounds grow downward: on an 800x600 screen, a rect at (200,150)
		// sized 400x300 gives (-0.5,0.5,0.5,-0.5).
		Vector4 vrect = new Vector4 (
			ax*2-1,
			(0.5f-ay)*2,
			(ax+aw)*2-1,
			(0.5f-ay-ah)*2);
			
		return (vrect);
	}
}
