/*
 * Holds one closed racing line as a ring of nodes with two Bézier handles per node, and answers
 * position, heading and distance queries on it. GenerateTrack fills nodes, bezierControls and
 * length from TrackGenerator and drops the cached KD-tree, so it must run before any query. A
 * position is a node index plus a 0..1 progress toward the next node. IncSegDist and
 * GetNodeIndexAndSegProgress turn travelled distance into that form using straight node-to-node
 * lengths, and GetPos and GetAngles evaluate the curve there. Indices wrap, so the last node joins
 * back to the first.
 */
using UnityEngine;

public class Track : MonoBehaviour
{
	public const float WIDTH = 0.165f;

	public Color colour;
	public Transform[] startNodes;
	public int trackIndex;

	// generated
	[HideInInspector]
	public Vector3[] nodes;
	[HideInInspector]
	public Vector3[] bezierControls;
	[HideInInspector]
	public float length;

	private KDTree sortedNodes;
	
	public void GenerateTrack ()
	{
		TrackGenerator.Generate (startNodes, out nodes, out bezierControls, out length);
		// Clearing the cache makes GetClosestNodeIndex rebuild its KD-tree from the new nodes
		// rather than answer from the old ones.
		sortedNodes = null;
	}

	public int GetClosestNodeIndex (Vector3 pos)
	{
		if (sortedNodes == null)
			sortedNodes = KDTree.MakeFromPoints(nodes);

		return sortedNodes.FindNearest (pos);
	}

	public Vector3 GetPos (int nodeIndex, float normSegProgress)
	{
		// Handle 2i sits next to node i and handle 2i+1 next to node i+1, which is why they go in
		// as controlCurr and controlNext respectively.
		Vector3 pos = BezierCubic (normSegProgress
		                           , nodes [nodeIndex]
		                           , bezierControls [(nodeIndex * 2 + 1) % bezierControls.Length]
		                           , bezierControls [nodeIndex * 2]
		                           , nodes [(nodeIndex + 1) % nodes.Length]
		                           , false);
		// Height is linear between the two nodes rather than following the curve, so the handles
		// only shape the path in plan view.
		pos.y = Mathf.Lerp (nodes [nodeIndex].y, nodes [(nodeIndex + 1) % nodes.Length].y, normSegProgress);
		return pos;
	}

	public Vector3 GetAngles (int nodeIndex, float normSegProgress, float inc = 0)
	{
		int nodeIndex2 = nodeIndex;
		float normSegProgress2 = normSegProgress;
		IncSegDist (ref normSegProgress2, ref nodeIndex2, inc);
		Vector3 tangent = BezierTangent (normSegProgress2
		                                 , nodes [nodeIndex2]
		                                 , bezierControls [nodeIndex2 * 2]
		                                 , bezierControls [(nodeIndex2 * 2 + 1) % bezierControls.Length]
		                                 , nodes [(nodeIndex2 + 1) % nodes.Length]);
		// Pitch (x) is the tangent's rise against its horizontal length, negated; yaw (y) is
		// measured from +z toward +x, e.g. tangent (1,0,0) gives yaw 90 and pitch 0.
		return Vector3.right * Mathf.Atan2 (-tangent.y, Mathf.Sqrt (tangent.z * tangent.z + tangent.x * tangent.x)) * Mathf.Rad2Deg +
			Vector3.up * Mathf.Atan2 (tangent.x, tangent.z) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// This is chord length, not arc length, so every distance along the track is measured on
	/// straight lines between nodes.
	/// </summary>
	public float GetSegLength (int nodeIndex)
	{
		return MathHelper.Distance (nodes [MathHelper.Wrap (nodeIndex, 0, nodes.Length)],
		                            nodes [MathHelper.Wrap (nodeIndex + 1, 0, nodes.Length)]);
	}

	// Cubic Bézier Curves Reference: http://en.wikipedia.org/wiki/B%C3%A9zier_curve
	Vector3 BezierCubic (float t, Vector3 anchorCurr, Vector3 controlNext, Vector3 controlCurr, Vector3 anchorNext, bool ignoreY = false)
	{
		Vector3 p = Vector3.zero;
		float u = 1 - t;
		p += anchorCurr * u * u * u;
		p += controlCurr * t * 3 * u * u; 
		p += controlNext * 3 * t * t * u; 
		p += anchorNext * t * t * t;

		if (ignoreY)
			p.y = 0;

		return p;
	}
	
	Vector3 BezierTangent (float t, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		Vector3 A = d - 3 * c + 3 * b - a;
		Vector3 B = 3 * c - 6 * b + 3 * a;
		Vector3 C = 3 * b - 3 * a;
		Vector3 D = a;
		return 3 * A * t * t + 2 * B * t + C;
	}

	public void IncSegDist (ref float normProgress, ref int nodeIndex, float distance)
	{
		float dist = GetSegLength (nodeIndex);
		float percentUntilDist = dist * normProgress;
		// Clamping keeps the step inside this segment; e.g. length 2 at progress 0.5 (1 unit in)
		// with distance 1.5 clamps to 1, so progress becomes 1 and 0.5 is left for the next
		// segment.
		float inc = Mathf.Clamp (distance, -percentUntilDist, dist - percentUntilDist);
		normProgress += inc / dist;
		distance -= inc;
		
		// repeat until distance has been made
		if (distance != 0)
		{
			// The leftover starts at the near end of the neighbouring segment: progress 0 going
			// forward, 1 going backward.
			normProgress = distance > 0 ? 0 : 1;
			nodeIndex = MathHelper.Wrap (nodeIndex + (int) Mathf.Sign (distance), 0, nodes.Length);
			IncSegDist (ref normProgress, ref nodeIndex, distance);
		}
	}
	
	/// <summary>
	/// Walks segments from node 0 adding chord lengths; e.g. lengths 2 and 3 with dist 4 give node
	/// 1 at progress (4-2)/3 ≈ 0.67, and dist 0 or less gives node 0 at 0.
	/// </summary>
	public void GetNodeIndexAndSegProgress (float dist, out int nodeIndex, out float normSegProgress)
	{
		nodeIndex = 0;
		normSegProgress = 0;
		float accDist = 0;
		while (accDist < dist)
		{
			float curDist = GetSegLength (nodeIndex);
			if (accDist + curDist > dist)
			{
				normSegProgress = Mathf.InverseLerp (accDist, accDist + curDist, dist);
				break;
			}
			
			accDist += curDist;
			nodeIndex++;
		}
	}

	void _OnDrawGizmos ()
	{				
		if (nodes == null)
			return;

		for (int i = 0; i < nodes.Length; i++)
		{
			// Segments with neither end visible in the scene view are skipped.
			if (!EditorStuff.IsPointInSceneView (nodes [i]) && !EditorStuff.IsPointInSceneView (nodes [(i + 1) % nodes.Length]))
				continue;

			Gizmos.color = (i == 0) ? Color.yellow : Color.white;
			Gizmos.DrawSphere (nodes [i], 0.01f);
			
			bool first = false;
			Vector3 a = Vector3.zero, b = Vector3.zero;
			
			Gizmos.color = colour;
			// Samples the segment at steps of 0.2 and joins consecutive samples with lines; the
			// first node is marked yellow.
			for (float j = 0; j <= 1; j += 0.2f)
			{
				b = GetPos (i, j);
				if (first)
					Gizmos.DrawLine (a, b);

				a = b;
				first = true;
			}
		}
	}
}
