using UnityEngine;

public static class Easing
{
	public enum EaseType
	{
		Linear,
		InAndOut,
		easeOutBack
	}

	/// <summary>
	/// The eased fraction of the way done at t of duration.
	/// </summary>
	static float Ease(EaseType type, float t, float duration)
	{
		float p = duration > 0f ? Mathf.Clamp01(t / duration) : 1f;

		switch (type)
		{
			case EaseType.InAndOut:
				return (1f - Mathf.Cos(p * Mathf.PI)) * 0.5f;

			case EaseType.easeOutBack:
				const float overshoot = 1.70158f;
				p -= 1f;
				return 1f + (overshoot + 1f) * p * p * p + overshoot * p * p;

			default:
				return p;
		}
	}

	public static Vector3 Ease(EaseType type, float t, float duration, Vector3 from, Vector3 to)
	{
		return from + (to - from) * Ease(type, t, duration);
	}

	/// <summary>
	/// Goes from 'from' to 'to' and back 'count' times over the duration.
	/// </summary>
	public static float Wave(EaseType type, float t, float duration, float from, float to, int count)
	{
		float wave = duration > 0f ? Mathf.Clamp01(t / duration) * count * 2f : 0f;
		float leg = wave % 2f;
		float p = leg <= 1f ? leg : 2f - leg;
		return from + (to - from) * Ease(type, p, 1f);
	}
}
