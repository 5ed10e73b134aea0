/*
 * Distance, wrapping, range and random-choice helpers.
 */
using System;
using UnityEngine;

public static class MathHelper
{
	public static float Distance(Vector3 a, Vector3 b)
	{
		return Mathf.Sqrt(DistanceSquared(a, b));
	}

	public static float DistanceSquared(Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude;
	}

	/// <summary>
	/// Wraps v into [min, maxExclusive): Wrap(-1, 0, 3) gives 2, Wrap(3, 0, 3) gives 0.
	/// </summary>
	public static int Wrap(int v, int min, int maxExclusive)
	{
		int range = maxExclusive - min;
		// C#'s % keeps the sign of v - min, so adding range before the second % lands in [0,
		// range): -1 % 3 + 3 = 2.
		return ((v - min) % range + range) % range + min;
	}

	public static float Wrap01(float v)
	{
		return v - Mathf.Floor(v);
	}

	public static bool IsInClosedRange(float v, float min, float max)
	{
		return v >= min && v <= max;
	}

	public static T Choose<T>(T[] items)
	{
		// The int form of Random.Range excludes its upper bound, so every index can come up.
		return items[UnityEngine.Random.Range(0, items.Length)];
	}

	public static TEnum Choose<TEnum>() where TEnum : struct
	{
		return Choose((TEnum[])Enum.GetValues(typeof(TEnum)));
	}
}
