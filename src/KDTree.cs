/*
 * Builds a k-d tree over a shared points array and finds the index of the point nearest a
 * position. Each node takes the median of an index slice sorted on x, y or z by depth, so the
 * points array itself is never reordered. The search descends the near side first and visits the
 * far side only while its split plane could hold a nearer point.
 */
using UnityEngine;

/// <summary>
/// A k-d tree over points, for the nearest point to a position.
/// </summary>
public class KDTree
{
	KDTree _lower, _higher;
	int _pointIndex;
	int _axis;
	Vector3[] _points;

	public static KDTree MakeFromPoints(Vector3[] points)
	{
		int[] indices = new int[points.Length];
		for (int i = 0; i < indices.Length; i++)
			indices[i] = i;
		// An empty array makes Make return null, so no tree is built.
		return Make(points, indices, 0, indices.Length, 0);
	}

	static KDTree Make(Vector3[] points, int[] indices, int start, int end, int depth)
	{
		if (start >= end)
			return null;

		int axis = depth % 3;
		System.Array.Sort(indices, start, end - start, new AxisComparer(points, axis));
		// For start 0 and end 5 this is 2, leaving indices 0..1 for the lower child and 3..4 for
		// the higher; the median itself is in neither.
		int middle = (start + end) / 2;

		KDTree node = new KDTree();
		node._points = points;
		node._axis = axis;
		node._pointIndex = indices[middle];
		node._lower = Make(points, indices, start, middle, depth + 1);
		node._higher = Make(points, indices, middle + 1, end, depth + 1);
		return node;
	}

	class AxisComparer : System.Collections.Generic.IComparer<int>
	{
		Vector3[] _points;
		int _axis;

		public AxisComparer(Vector3[] points, int axis)
		{
			_points = points;
			_axis = axis;
		}

		public int Compare(int a, int b)
		{
			return Axis(_points[a], _axis).CompareTo(Axis(_points[b], _axis));
		}
	}

	static float Axis(Vector3 v, int axis)
	{
		return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
	}

	/// <summary>
	/// The index of the point nearest to the position.
	/// </summary>
	public int FindNearest(Vector3 position)
	{
		int best = _pointIndex;
		float bestDistSqr = float.MaxValue;
		Search(position, ref best, ref bestDistSqr);
		return best;
	}

	void Search(Vector3 position, ref int best, ref float bestDistSqr)
	{
		float distSqr = MathHelper.DistanceSquared(position, _points[_pointIndex]);
		if (distSqr < bestDistSqr)
		{
			bestDistSqr = distSqr;
			best = _pointIndex;
		}

		float delta = Axis(position, _axis) - Axis(_points[_pointIndex], _axis);
		KDTree near = delta < 0 ? _lower : _higher;
		KDTree far = delta < 0 ? _higher : _lower;

		if (near != null)
			near.Search(position, ref best, ref bestDistSqr);
		if (far != null && delta * delta < bestDistSqr)
			far.Search(position, ref best, ref bestDistSqr);
	}
}
