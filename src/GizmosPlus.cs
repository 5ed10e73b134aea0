/*
 * Helpers that build gizmo shapes from Gizmos.DrawLine segments: a flat arc around world Y, a flat
 * arrow, a rotated box, and a rectangle and circle in the XZ plane. Each call draws immediately
 * and keeps no state; drawCircle makes and destroys a temporary GameObject to step its direction.
 */
using UnityEngine;

public static class GizmosPlus
{
	public static void DrawArc(Vector3 center, Vector3 dir , float angle, float distance)
	{
		// Arc length is the share of the circumference covered by angle: distance 2 and angle 90
		// give about 3.14, so 12 segments of roughly 0.25 units, with at least 2.
		float arcLen = (distance * 2 * Mathf.PI) * (angle / 360);
		int nSegments = Mathf.Max((int)(arcLen / 0.25f), 2);

		// The sweep starts half the angle to one side of dir and each step turns angle/nSegments
		// about world Y, ending half the angle to the other side.
		Quaternion leftRayRotation = Quaternion.Euler(0,-angle/2f,0);
		Quaternion rightRayRotation = Quaternion.Euler(0,angle/nSegments,0);

		Vector3 leftRayDirection = dir * distance;
		leftRayDirection = leftRayRotation * leftRayDirection;

		for (int i = 0; i < nSegments; i++)
		{	
			Vector3 rightRayDirection = rightRayRotation * leftRayDirection;

			Gizmos.DrawLine(center + leftRayDirection, center + rightRayDirection);
			leftRayDirection = rightRayDirection;
		}
	}

	/// <summary>
	/// Forward and right are multiplied in as given, so their lengths scale the arrow; the shaft
	/// runs length minus headLen and the tip sits at length along forward.
	/// </summary>
	public static void DrawArrow(Vector3 position, Vector3 forward, Vector3 right,
                             float shaftWidth, float headWidth, float headLen, float length)
	{
	    Vector3 shaftLength = (length - headLen) * forward;
	    Vector3 endPoint = position + length * forward;
	   
	    Vector3 shaftSide = shaftWidth * right;
	    Vector3 headSide = headWidth * right;
	    
	    //shaft
	    Gizmos.DrawLine(position + shaftSide, position + shaftSide + shaftLength);
	    Gizmos.DrawLine(position - shaftSide, position - shaftSide + shaftLength);
	    // Closes the shaft's tail.
	    Gizmos.DrawLine(position - shaftSide, position + shaftSide);
	    
	    // Shoulders step out from shaft width to head width, then two lines meet at the tip.
	    Gizmos.DrawLine(position + shaftSide + shaftLength, position + headSide + shaftLength);
	    Gizmos.DrawLine(position - shaftSide + shaftLength, position - headSide + shaftLength);
	    Gizmos.DrawLine(position + headSide + shaftLength, endPoint);
	    Gizmos.DrawLine(position - headSide + shaftLength, endPoint);
	}

	public static void DrawBoundingBox(Vector3 position, Quaternion rotation, Bounds _bounds)
	{
		// Corners are rotated about the local origin before position is added, so an off-center
		// bounds center swings around position too.
		Vector3 v3FrontTopLeft     = rotation * new Vector3(_bounds.min.x, _bounds.max.y, _bounds.min.z) + position; // Front top left corner
		Vector3 v3FrontTopRight    = rotation * new Vector3(_bounds.min.x, _bounds.max.y, _bounds.max.z) + position; // Front top right corner
		Vector3 v3BackTopRight     = rotation * new Vector3(_bounds.max.x, _bounds.max.y, _bounds.max.z) + position; // Back top right corner
		Vector3 v3BackTopLeft      = rotation * new Vector3(_bounds.max.x, _bounds.max.y, _bounds.min.z) + position; // Back top left corner
		
		Vector3 v3FrontBottomLeft  = rotation * new Vector3(_bounds.min.x, _bounds.min.y, _bounds.min.z) + position; // Front Bottom left corner
		Vector3 v3FrontBottomRight = rotation * new Vector3(_bounds.min.x, _bounds.min.y, _bounds.max.z) + position; // Front Bottom right corner
		Vector3 v3BackBottomRight  = rotation * new Vector3(_bounds.max.x, _bounds.min.y, _bounds.max.z) + position; // Back Bottom right corner
		Vector3 v3BackBottomLeft   = rotation * new Vector3(_bounds.max.x, _bounds.min.y, _bounds.min.z) + position; // Back Bottom left corner
		
		// Twelve edges: top ring, bottom ring, then the four verticals.
		Gizmos.DrawLine(v3FrontTopLeft, v3FrontTopRight);
		Gizmos.DrawLine(v3FrontTopRight, v3BackTopRight);
		Gizmos.DrawLine(v3BackTopRight, v3BackTopLeft);
		Gizmos.DrawLine(v3BackTopLeft, v3FrontTopLeft);
		
		Gizmos.DrawLine(v3FrontBottomLeft, v3FrontBottomRight);
		Gizmos.DrawLine(v3FrontBottomRight, v3BackBottomRight);
		Gizmos.DrawLine(v3BackBottomRight, v3BackBottomLeft);
		Gizmos.DrawLine(v3BackBottomLeft, v3FrontBottomLeft);
		
		Gizmos.DrawLine(v3FrontTopLeft, v3FrontBottomLeft);
		Gizmos.DrawLine(v3FrontTopRight, v3FrontBottomRight);
		Gizmos.DrawLine(v3BackTopRight, v3BackBottomRight);
		Gizmos.DrawLine(v3BackTopLeft, v3BackBottomLeft);
	}

	/// <summary>
	/// Rect x and y map to world x and z; start supplies only the height.
	/// </summary>
	public static void drawRect (Vector3 start, Rect rectToDraw)
	{
		Vector3 t_position = start;
		Vector3 t_prevPosition = start;
		t_prevPosition.x = rectToDraw.x; 
		t_prevPosition.z = rectToDraw.y; 
		t_position.x = rectToDraw.x + rectToDraw.width; 
		t_position.z = rectToDraw.y;

		// top
		Gizmos.DrawLine(t_prevPosition, t_position);
		t_prevPosition = t_position;
		
		// right
		t_position.z = rectToDraw.y + rectToDraw.height;
		Gizmos.DrawLine(t_prevPosition, t_position);
		t_prevPosition = t_position;
		
		// bottom
		t_position.x = rectToDraw.x;
		Gizmos.DrawLine(t_prevPosition, t_position);
		t_prevPosition = t_position;
		
		// left (close the loop by going to the first position)
		t_position.z = rectToDraw.y;
		Gizmos.DrawLine(t_prevPosition, t_position);
	}

	public static void drawCircle (Vector3 center, float radius, int numSegments = 30)
	{
		// A new GameObject has identity rotation, so forward starts along world +Z.
		Transform temp = (new GameObject()).transform;
		temp.position = center;

		Vector3 firstPos = center + temp.forward * radius;
		Vector3 prevPos = firstPos;
		Vector3 temp_EA = Vector3.zero;

		for (int i = 0; i < numSegments; i++)
		{
		  temp_EA = temp.eulerAngles;
		  // Each step adds 360/numSegments degrees of yaw: the default 30 steps 12 degrees, and
		  // the last point returns to firstPos; numSegments 0 draws nothing.
		  temp_EA.y += 360f / numSegments;
		  temp.eulerAngles = temp_EA;
		  
		  Vector3 pos = center + temp.forward * radius;
		  Gizmos.DrawLine(prevPos, pos);
		  prevPos = pos;
		}

		// DestroyImmediate removes the helper object at once, so it does not stay in the scene.
		MonoBehaviour.DestroyImmediate(temp.gameObject);
	}
}
