using UnityEngine;

/// <summary>
/// A button: a press and release (mouse button 0 or a touch) over the object's rectangle, while
/// it is visible and the layout is interactive, sends onReleaseSignals.
/// </summary>
[RequireComponent(typeof(GUIEd_Object))]
public class GUIEd_Input : MonoBehaviour
{
	public SignalSender onReleaseSignals;

	GUIEd_Object _guiObject;
	bool _mouseDown;
	int _fingerId = -1;

	void Awake()
	{
		PostInit();
	}

	/// <summary>
	/// Forgets a press begun before its screen was shown or hidden.
	/// </summary>
	public void PostInit()
	{
		_guiObject = GetComponent<GUIEd_Object>();
		_mouseDown = false;
		_fingerId = -1;
	}

	void Update()
	{
		GUILayoutFacade gui = Facades<GUILayoutFacade>.Instance;
		if (gui == null || !gui.isInteractive || !_guiObject.visible)
		{
			PostInit();
			return;
		}

		Rect bounds = _guiObject.screenBounds;
		Vector2 mouse = new Vector2(Input.mousePosition.x, gui.ScreenHeight - Input.mousePosition.y);
		if (Input.GetMouseButtonDown(0))
		{
			_mouseDown = bounds.Contains(mouse);
		}
		if (Input.GetMouseButtonUp(0) && _mouseDown)
		{
			_mouseDown = false;
			if (bounds.Contains(mouse))
			{
				onReleaseSignals.SendSignals(_guiObject);
			}
		}

		foreach (Touch touch in Input.touches)
		{
			Vector2 position = new Vector2(touch.position.x, gui.ScreenHeight - touch.position.y);
			if (touch.phase == TouchPhase.Began && bounds.Contains(position))
			{
				_fingerId = touch.fingerId;
			}
			else if (touch.fingerId == _fingerId && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
			{
				_fingerId = -1;
				if (touch.phase == TouchPhase.Ended && bounds.Contains(position))
				{
					onReleaseSignals.SendSignals(_guiObject);
				}
			}
		}
	}
}
