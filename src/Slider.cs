using UnityEngine;

/// <summary>
/// Moves its object's local position over time.
/// </summary>
public class Slider : MonoBehaviour
{
	public enum SlideMode
	{
		To
	}

	Vector3 _from;
	Vector3 _to;
	float _startTime;
	float _duration;

	/// <summary>
	/// Slides to (x, y) over the time; -1 leaves that axis where it is.
	/// </summary>
	public void Slide(SlideMode mode, float x, float y, float time)
	{
		_from = transform.localPosition;
		_to = new Vector3(x == -1 ? _from.x : x, y == -1 ? _from.y : y, _from.z);
		_startTime = Time.time;
		_duration = time;
		enabled = true;
	}

	void Update()
	{
		float t = _duration > 0f ? (Time.time - _startTime) / _duration : 1f;
		transform.localPosition = Vector3.Lerp(_from, _to, t);
		if (t >= 1f)
		{
			enabled = false;
		}
	}
}
