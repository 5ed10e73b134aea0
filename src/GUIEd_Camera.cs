/*
 * Sets up an orthographic camera that draws one GUI layer, and fades a fullscreen overlay object
 * for screen transitions. DoTransition starts a fade and locks GUI layout interaction, Update
 * advances it, runs the callback at the halfway point, and restores interaction when the fade
 * ends. A call made during a fade is queued and started by checkForNextTransition when the current
 * fade ends, with the overlay held opaque across the join. Refresh must run first, since it finds
 * the overlay object.
 */
using System.Linq;

using UnityEngine;

[ExecuteInEditMode]
public class GUIEd_Camera : MonoBehaviour
{
	public const float DEFAULT_SCREEN_TRANSITION_TIME = 0.3f;

	public bool autoPlane = true;
	public float orthoScale = 1f;
	public float depth = 10f;
	public Rect pixelRect = new Rect();
	public GUIEd_Screen overlay;
	public bool disableOverlayOnStart = false;
	public string mask = "GUI";

	System.Action     _onHalfwayThroughTransition;

    float _screenWidth;
    float _screenHeight;

    GUIEd_Object _overlay;
	float _transitionTime;
	bool _transitioning;
	bool _calledHalfwayCallback = false;
	bool _wasFromQueue = false;
	float _transitionDuration = 0.5f;

	bool wasInteractive;

	BetterFifo<TransitionInfo> _transitionQueue = new BetterFifo<TransitionInfo>(8);

    void Start()
    {
        Refresh();
    }

    public float Width { get { return _screenWidth; } }
    public float Height { get { return _screenHeight; } }

    public void Refresh()
    {
        Debug.Log("Refresh GUI Camera");
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;

        // Only the layer named by mask is rendered.
        camera.cullingMask = 1 << LayerMask.NameToLayer(mask);
        camera.orthographic = true;
		// This is half the screen height times orthoScale, so at orthoScale 1 one world unit is
		// one pixel: a screen 1080 pixels high gives a size of 540.
		camera.orthographicSize = _screenHeight * 0.5f * orthoScale;
		camera.depth = depth;
		camera.clearFlags = CameraClearFlags.Depth;
		camera.backgroundColor = Color.clear;
		camera.nearClipPlane = 0f;
		camera.farClipPlane = 102f;
		camera.rect = new Rect(0,0,1,1);
		camera.backgroundColor = Color.clear;
		// At z -1 with near 0 and far 102, the camera sees from z -1 to z 101.
		camera.transform.position = new Vector3(0f,0f,-1f);
		
		if (autoPlane)
		{
			camera.nearClipPlane = 0f;
			camera.farClipPlane = 102f;

			camera.rect = new Rect(0,0,1,1);
			camera.transform.position = new Vector3(0f,0f,-1f);
		}

        if (overlay != null)
        {
            overlay.selfControlled = true;
            overlay.Activate();
            // While _overlay is null, every transition runs its callback instantly instead of
            // fading.
            _overlay = overlay.GetGUIObject("fullscreen");

			if (Application.isPlaying && disableOverlayOnStart)
				DisableOverlay();
        }
    }

	public float transitionTime { get { return _transitionTime;} }

	void DisableOverlay()
	{
		if (_overlay != null)
		{
			_overlay.visible = false;
			if ( _overlay.imageData != null)
				_overlay.imageData.alphaInShader = 0f;
		}
	}

	public class TransitionInfo
	{
		public System.Action onHalfwayThroughTransition;
		public float duration = DEFAULT_SCREEN_TRANSITION_TIME;
	}

	public void DoTransition(System.Action onHalfwayThroughTransition, float duration = DEFAULT_SCREEN_TRANSITION_TIME)
	{
		// A fade is already running, so this call is queued with its duration and starts after the
		// current fade ends.
		if (_transitioning)
		{
			//Resolve the issue with regular and fade transitions coinciding.
			TransitionInfo newInfo = new TransitionInfo();
			newInfo.onHalfwayThroughTransition = onHalfwayThroughTransition;
			newInfo.duration = duration;
			_transitionQueue.PushBack(newInfo);
			return;
		}

		// With no overlay or a non-positive duration, the callback runs at once instead of fading.
		if (_overlay == null || duration <= 0f)
		{
			if (onHalfwayThroughTransition != null)
			{
				Debug.Log("Screen Transition: Calling callback instantly!");
				onHalfwayThroughTransition();
			}

			if(_transitionQueue.Count > 0)
				// Check to see if there are other transitions in the queue before disabling the overlay.
				checkForNextTransition();
			else if(_overlay != null)
				_overlay.visible = false;

			return;
		}
		
		// Saved so the end of the fade can restore the interactivity that was in place before it.
		wasInteractive = Facades<GUILayoutFacade>.Instance.isInteractive;
		
		//Lock GUI layout
		Facades<GUILayoutFacade>.Instance.isInteractive = false;
		
		_transitionTime = 0f;
		_transitionDuration = duration;
		_transitioning = true;
		_overlay.visible = true;
		// A queued fade starts opaque, because the fade before it left the overlay at alpha 1.
		_overlay.imageData.alphaInShader = _wasFromQueue ? 1f : 0f;
		_calledHalfwayCallback = false;
		_onHalfwayThroughTransition = onHalfwayThroughTransition;
	}

	void Update()
	{
		if (!_transitioning) return;
		float alpha = 1f;

		_transitionTime += Time.deltaTime;

		if (_transitionTime < _transitionDuration)
		{
			//Wave it? Looks cooler.
			float ratio = _transitionTime / _transitionDuration;
			alpha = Easing.Wave(Easing.EaseType.InAndOut, _transitionTime, _transitionDuration, 0f, 1f, 1);

			// Full opacity is held in the second half when another fade is waiting, and in the
			// first half of a queued fade, so chained fades stay covered.
			if((ratio > 0.5f && _transitionQueue.Count > 0) ||
			   (ratio < 0.5f && _wasFromQueue))
			    alpha = 1f;

			//If we have a callback and have reached the point in the animation where its time to callback.
			if (_onHalfwayThroughTransition != null && !_calledHalfwayCallback && ratio >= 0.5f)
			{
				alpha = 1f;
				_overlay.imageData.alphaInShader = alpha;
				Debug.Log("Screen Transition: Calling callback halfway!");

				//Unlock GUI Layout
                Facades<GUILayoutFacade>.Instance.isInteractive = wasInteractive;
				_onHalfwayThroughTransition();
				wasInteractive = Facades<GUILayoutFacade>.Instance.isInteractive;

				//Lock GUI layout 
                Facades<GUILayoutFacade>.Instance.isInteractive = false;
				_calledHalfwayCallback = true;
			}
			_overlay.imageData.alphaInShader = alpha;
		}
		else
		{
			if(_transitionQueue.Count <= 0)
				_overlay.visible = false;

			// Make sure the overlay is faded out if there is a queued transition.
			_overlay.imageData.alphaInShader = _transitionQueue.Count > 0 ? 1f : 0f;

			_transitioning = false;

			// Restore interactions
            Facades<GUILayoutFacade>.Instance.isInteractive = wasInteractive;

			// If one frame's deltaTime ran past the whole duration, the halfway point was never
			// reached, so the callback runs here instead.
			if (!_calledHalfwayCallback && _onHalfwayThroughTransition != null)
			{
				Debug.Log ("Screen Transition: Calling calback at end!");
				_onHalfwayThroughTransition();
                _calledHalfwayCallback = true;
			}

			_onHalfwayThroughTransition = null;
			_wasFromQueue = false;

			// _transitioning is already false here, so a popped entry starts at once instead of
			// being queued again.
			checkForNextTransition();
		}
	}

	void onHalfway()
	{
	}

	void checkForNextTransition() 
	{
		if(_transitionQueue.Count <= 0)
			return;

		TransitionInfo info = _transitionQueue.PopFront();
		_wasFromQueue = true;
		DoTransition(info.onHalfwayThroughTransition, info.duration);
	}

	// Sanity checks.
	void OnDestroy()
	{
		if (_transitioning) 
		{
			Debug.LogError ("GUIEd_Camera destroyed during a transition!");
		}
	}
	
	void OnDisable()
	{
		if (_transitioning)
		{
			Debug.LogError ("GUIEd_Camera disabled during a transition!");
		}
	}
}
