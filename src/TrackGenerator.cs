/*
 * Builds a track's node ring by walking along a track mesh, then derives Bézier handles and total
 * length for Track. GetNodes thins the mesh vertices, adds bridge node positions, seeds the path
 * with the start nodes and repeatedly probes ahead, accepting the midpoint between the two nearest
 * remaining vertices as the next node. GetControlPoints then turns the finished ring into two
 * handles per node. GetTwoClosestVertsToPoint hands its query point to Comparison through the
 * posToCompare field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackGenerator : MonoBehaviour
{
	/// <summary>
	/// All work happens here and leaves through out parameters, with Generate as the public entry;
	/// length adds the closing segment from the last node back to the first.
	/// </summary>
	private TrackGenerator (Transform[] startNodes, out Vector3[] nodes, out Vector3[] bezierControls, out float length)
	{
		nodes = GetNodes (startNodes);
		bezierControls = GetControlPoints (nodes);

		length = 0;
		for (int i = 0; i < nodes.Length; i++)
			length += MathHelper.Distance (nodes [i], nodes [(i + 1) % nodes.Length]);
	}

	public static void Generate (Transform[] startNodes, out Vector3[] nodes, out Vector3[] bezierControls, out float length)
	{
		new TrackGenerator (startNodes, out nodes, out bezierControls, out length);
	}

	Vector3[] GetNodes (Transform[] startNodes)
	{
		// NODE GENERATION

		List<Vector3> verts = new List<Vector3> ();
		foreach (Vector3 vert in mesh.vertices) {
			// Vertices are compared after scaling, so a position shared by several mesh vertices
			// is kept once.
			if (verts.Contains (vert * meshScale))
				continue;
			
			bool removeThis = false;
			foreach (Vector3 otherVert in mesh.vertices) {
				// A vertex is dropped when a higher vertex lies within 0.05 world units
				// (0.05/meshScale in mesh space), keeping the topmost of each close cluster.
				if (otherVert == vert || otherVert.y <= vert.y || MathHelper.Distance (vert, otherVert) >= 0.05f / meshScale)
					continue;
				
				removeThis = true;
				break;
			}
			
			if (removeThis)
				continue;

			verts.Add (vert * meshScale);
		}

		for (int i = 0; i < TrackManager.Instance.bridgeNodes.Length; i ++)
			verts.Add (TrackManager.Instance.bridgeNodes [i].position);

		List<Vector3> nodesLeftover = new List<Vector3> (verts);
		// nodesLeftover is the pool candidates come from; clearing it around the last start node
		// stops the walk from choosing that spot again.
		RemoveNodesNearTo(nodesLeftover, startNodes [startNodes.Length - 1].position);
		float dist = 0;
		Vector3 curNodeLeft = startNodes [startNodes.Length - 1].position;

		List<Vector3> nodes = new List<Vector3> ();
		// At least two start nodes are needed, since each step reads the last two nodes to get the
		// current heading.
		for (int i = 0; i < startNodes.Length; i ++)
			nodes.Add (startNodes [i].position);

		int count = 0;
		while (true)
		{
			// Caps the walk at about a thousand probes in case the ring never closes.
			if (count ++ > 999)
			{
				Debug.LogError ("timed out");
				break;
			}
			
			Vector3 curNode = nodes [nodes.Count - 1];
			Vector3 prevNode = nodes [nodes.Count - 2];
			
			// we want the two closest verts to the curNode
			Vector3 leftClosest, rightClosest;
			// The two nearest distinct vertices from the full set, at least 0.1 apart; the line
			// between them sets the probe direction below.
			GetTwoClosestVertsToPoint (verts, curNode, out leftClosest, out rightClosest);
			
			// determine which direction should be added
			float leftClosestAngle = Mathf.Atan2 (leftClosest.z - prevNode.z, leftClosest.x - prevNode.x);
			float rightClosestAngle = Mathf.Atan2 (rightClosest.z - prevNode.z, rightClosest.x - prevNode.x);
			float curAngle = Mathf.Atan2 (curNode.z - prevNode.z, curNode.x - prevNode.x);
			float deltaAngle1 = curAngle - leftClosestAngle;
			float deltaAngle2 = curAngle - rightClosestAngle;
			// Each difference is folded into [-π, π]; e.g. curAngle 3.0 and leftClosestAngle -3.0
			// give 6.0, folded to about -0.28.
			if (deltaAngle1 > Mathf.PI)
				deltaAngle1 -= 2 * Mathf.PI;
			if (deltaAngle1 < -Mathf.PI)
				deltaAngle1 += 2 * Mathf.PI;
			if (deltaAngle2 > Mathf.PI)
				deltaAngle2 -= 2 * Mathf.PI;
			if (deltaAngle2 < -Mathf.PI)
				deltaAngle2 += 2 * Mathf.PI;
			
			// add the node
			float newNodeAngle = Mathf.Atan2 (rightClosest.z - leftClosest.z, rightClosest.x - leftClosest.x) + Mathf.PI / 2
				+ ((deltaAngle1 > deltaAngle2) ? Mathf.PI : 0);
			Vector3 newNodeDir = new Vector3 (Mathf.Cos (newNodeAngle), 0, Mathf.Sin (newNodeAngle));
			
			// The probe reaches 0.1 further on each rejected try and resets to 0 once a node is
			// accepted.
			dist += 0.1f;
			Vector3 newNode = curNode + newNodeDir * dist;
			curNodeLeft = newNode;
			
			// The loop ends once a probe comes within 1 unit of the first node and more than two
			// nodes exist.
			if (MathHelper.Distance(newNode, nodes [0]) < 1 && nodes.Count > 2)
				break;
			
			Vector3 newLeftClosest, newRightClosest;
			GetTwoClosestVertsToPoint (nodesLeftover, newNode, out newLeftClosest, out newRightClosest);
			Vector3 newMidPoint = (newLeftClosest + newRightClosest) / 2;
			newNode.y = newMidPoint.y;
			float newNodeAngle2 = Mathf.Atan2 (newMidPoint.z - curNode.z, newMidPoint.x - curNode.x);
			float deltaAngle3 = newNodeAngle2 - curAngle;
			if (deltaAngle3 > Mathf.PI)
				deltaAngle3 -= 2 * Mathf.PI;
			if (deltaAngle3 < -Mathf.PI)
				deltaAngle3 += 2 * Mathf.PI;
			deltaAngle3 *= Mathf.Rad2Deg;

			// Accepts only a candidate that turns less than 45° from the heading, whose two
			// vertices are within 0.2 of each other and both within 0.4 of the probe, and that
			// differs from the current node.
			if (Mathf.Abs (deltaAngle3) < 45
				&& (MathHelper.Distance (newLeftClosest, newRightClosest) < 0.2f
					&& MathHelper.Distance (newNode, newLeftClosest) < 0.4f
					&& MathHelper.Distance (newNode, newRightClosest) < 0.4f)
				&& newMidPoint != curNode)
			{
				// Removing the vertices used keeps later probes from snapping back to this point.
				RemoveNodesNearTo(nodesLeftover, newMidPoint);
				nodes.Add (newMidPoint);
				dist = 0;
			}
		}
		
		return nodes.ToArray ();
	}

	Vector3[] GetControlPoints (Vector3[] nodes)
	{
		List<Vector3> controlPoints = new List<Vector3> ();
		for (int i = 0; i < nodes.Length; i ++)
		{
			// The tangent at each node points from its previous neighbour to its next one, and
			// wrapping closes the ring.
			Vector3 p0 = nodes [MathHelper.Wrap (i - 1, 0, nodes.Length)];
			Vector3 p1 = nodes [MathHelper.Wrap (i, 0, nodes.Length)];
			Vector3 p2 = nodes [MathHelper.Wrap (i + 1, 0, nodes.Length)];
			Vector3 p3 = nodes [MathHelper.Wrap (i + 2, 0, nodes.Length)];
			
			// calculate tangents
			Vector3 t1 = (p2 - p0).normalized;
			Vector3 t2 = (p3 - p1).normalized;
			
			// Each handle is a third of the chord from its node; e.g. collinear nodes at (3,0,0)
			// and (6,0,0) get handles (4,0,0) and (5,0,0), with index 2i nearest node i and 2i+1
			// nearest node i+1.
			controlPoints.Add (p1 + t1 * MathHelper.Distance (p1, p2) / 3);
			controlPoints.Add (p2 - t2 * MathHelper.Distance (p1, p2) / 3);
		}

		return controlPoints.ToArray ();
	}

	void RemoveNodesNearTo (List<Vector3> nodes, Vector3 pos)
	{
		// Iterates backwards so RemoveAt doesn't shift entries not yet checked.
		for (int i = nodes.Count - 1; i >= 0; i --)
		{
			if (MathHelper.Distance (nodes [i], pos) < 0.1)
				nodes.RemoveAt (i);
		}
	}

	Vector3 posToCompare;
	void GetTwoClosestVertsToPoint (ICollection<Vector3> trackNodes, Vector3 pos, out Vector3 a, out Vector3 b, float scale = 1)
	{
		// The sort's comparison takes only the two points being compared, so the query point
		// reaches Comparison through this field.
		posToCompare = pos / scale;

		List<Vector3> list = new List<Vector3> (trackNodes);
		list.Sort (Comparison);
		a = list [0];
		b = list [1];
		// b becomes the first vertex more than 0.1 from the nearest one, or stays the second
		// nearest if none is; the collection needs at least two entries.
		for (int i = 1; i < list.Count; i ++)
		{
			if (MathHelper.Distance (list [i], a) <= 0.1 / scale)
				continue;

			b = list [i];
			break;
		}

		a *= scale;
		b *= scale;
	}

	int Comparison (Vector3 x, Vector3 y)
	{
		float xprog = MathHelper.Distance (x, posToCompare);
		float yprog = MathHelper.Distance (y, posToCompare);

		if (xprog < yprog)
			return -1;
		else if (xprog > yprog)
			return 1;
		else
			return 0;
	}

	Mesh mesh
	{
		get {
			return TrackManager.Instance.trackMeshFilter.sharedMesh;
		}
	}

	float meshScale
	{
		get {
			// Only the x component of lossyScale is used, as one scale for all axes.
			return TrackManager.Instance.trackMeshFilter.transform.lossyScale.x;
		}
	}
}
