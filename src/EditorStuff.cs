using UnityEngine;

public static class EditorStuff
{
	/// <summary>
	/// Whether the point projects inside the view of the camera drawing the gizmos; true without one.
	/// </summary>
	public static bool IsPointInSceneView(Vector3 point)
	{
		Camera camera = Camera.current;
		if (camera == null)
		{
			return true;
		}

		Vector3 view = camera.WorldToViewportPoint(point);
		return view.z > 0 && view.x >= 0 && view.x <= 1 && view.y >= 0 && view.y <= 1;
	}
}
