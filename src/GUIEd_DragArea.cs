/*
 * Tracks one drag over a GUI object's screen bounds, from either the mouse or a single touch, and
 * reports it through start, per-frame, fixed-step and end callbacks. Mouse and touch handling
 * share the start, current and previous positions, which are kept with a top-left origin. While a
 * touch is tracked, mouse handling leaves those positions alone.
 */
using UnityEngine;

public class GUIEd_DragArea : MonoBehaviour 
{
	public System.Action onStartMotion;
	public System.Action onUpdateMotion;
	public System.Action onFixedUpdateMotion;
	public System.Action<Vector2, Vector2> onEndMotion;

	private GUIEd_Object _gui;

	private Vector2 _currentPosition = Vector2.zero;
	private Vector2 _startPosition = Vector2.zero;
	private Vector2 _previousPosition = Vector2.zero;
	private bool _mouseDown = false;
	public GUIEd_Object scrollParent;

	private int _fingerId = -1;

	public GUIEd_Object gui { get { return _gui; } }

	void Awake()
	{
		// A GUIEd_Object is required on the same GameObject, or the next line throws.
		_gui = this.gameObject.GetComponent<GUIEd_Object>();
		_gui.gizmoColor = Color.cyan;
	}

	void Update () 
	{
		ProcessInput(_gui.screenBounds);
	}

	void FixedUpdate () 
	{
		if (onFixedUpdateMotion != null)
		{
			onFixedUpdateMotion();
		}
	}

	void ProcessInput(Rect? nullableBounds)
	{
		// When the object has no screen bounds this frame, the frame is skipped, including
		// onUpdateMotion.
		if (nullableBounds == null) return;
		var bounds = (Rect)nullableBounds;

		// Handle mouse events
		ProcessMouse(bounds);

		// Handle touch events
		ProcessTouches(bounds);

		if (onUpdateMotion != null)
		{
			onUpdateMotion();
		}
	}

	void ProcessMouse(Rect bounds)
	{
		// A tracked touch keeps the positions to itself, so its end reports its own last movement.
		if (_fingerId == -1)
		{
			_previousPosition = _currentPosition;
			_currentPosition = new Vector2(Input.mousePosition.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - Input.mousePosition.y);
		}

		if (_mouseDown)
		{
			if (Input.GetMouseButtonUp(0))
			{
				_mouseDown = false;

				if (onEndMotion != null)
				{
					// Without a fixed-step handler the end reports zero movement; otherwise it
					// reports the last frame's movement with y flipped upward.
					if (onFixedUpdateMotion == null)
						onEndMotion(Vector2.zero, delta);
					else
					{
						Vector2 ep = (_currentPosition - _previousPosition);
						ep.y = -ep.y;
						onEndMotion(ep, delta);
					}
				}
			}
		}
		else if (Input.GetMouseButtonDown(0))
		{
			// A press only starts a drag inside the bounds, but the release ends it wherever it
			// happens.
			if (bounds.Contains(_currentPosition))
			{
				_previousPosition = _startPosition = _currentPosition;
				_mouseDown = true;

				if (onStartMotion != null)
				{
					onStartMotion();
				}
			}
		}
	}

	void ProcessTouches(Rect bounds)
	{
		Touch? newTouch = null;

		// find first touch if we don't have one
		if (_fingerId == -1)
		{
			newTouch = null;
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				{
					if (bounds.Contains(GetTouchPosition(touch)))
					{
						newTouch = touch;
						break;
					}
				}
			}

			if (newTouch != null)
			{
				_currentPosition = GetTouchPosition((Touch)newTouch);
				_previousPosition = _startPosition = _currentPosition;
				_fingerId =  ((Touch)newTouch).fingerId;
				if (onStartMotion != null)
				{
					onStartMotion();
				}
			}
		}
		else
		{
			// look for the existing touch
			newTouch = null;
			foreach (Touch touch in Input.touches)
			{
				if (touch.fingerId == _fingerId)
				{
					if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
					{
						newTouch = touch;
						break;
					}
					else
					{
						// An ended or canceled touch leaves _fingerId set, so the drag ends on a
						// later frame, once that finger no longer appears in Input.touches.
						return;
					}
				}
			}

			if (newTouch != null)
			{
				_previousPosition = _currentPosition;
				_currentPosition = GetTouchPosition((Touch)newTouch);
			}
			else
			{
				_fingerId = -1;

				// This reports the last frame's movement in top-left-origin coordinates, without
				// the y flip the mouse path applies.
				if (onEndMotion != null)
					onEndMotion(_currentPosition - _previousPosition, delta);
			}
		}
	}

	Vector2 GetTouchPosition(Touch touch)
	{
		return new Vector2(touch.position.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - touch.position.y);
	}

	/// <summary>
	/// This is true only for mouse drags, not for a tracked touch.
	/// </summary>
	public bool isActive { get { return _mouseDown; } }

	public Vector2 delta 
	{ 			
		get 
		{ 
			// Total travel with y pointing up: a start of (100,200) and a current position of
			// (130,150) give (30,50).
			Vector3 d = _currentPosition - _startPosition;
			d.y *= -1f;
			return d;
		}
	}

	public Vector2 position { get { return _currentPosition; } }
}
