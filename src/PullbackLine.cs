using UnityEngine;

/// <summary>
/// The line drawn behind the car while it is pulled back: its length is its scale along z.
/// </summary>
public class PullbackLine : MonoBehaviour
{
	bool _visible = true;

	public bool visible
	{
		get
		{
			return _visible;
		}
		set
		{
			_visible = value;
			Renderer line = renderer;
			if (line != null)
				line.enabled = value;
		}
	}

	public float lineLength
	{
		get
		{
			return transform.localScale.z;
		}
		set
		{
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, value);
		}
	}
}
