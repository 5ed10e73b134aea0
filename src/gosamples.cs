/*
 * Holds three GUI components. The first is a full-screen container that shows and hides its direct
 * child GUI objects, with optional slide transitions. The second tracks nine texture-pack images
 * for a sliced GUI object. The third stores named lists of text outlines. A screen becomes usable
 * through Initialise, which, once the layout facade reports a non-zero size, runs Refresh to Init
 * each child and registers the screen with the facade. Activate and Deactivate then toggle the
 * game object, cascade to the children and start transitions that LateUpdate advances each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

[ExecuteInEditMode]
public class GUIEd_Screen : MonoBehaviour, IGUIObject
{
	public enum EditorDrawStyle
    {
        Box,
        BoxCross,
        Text,
        Screen,
        Ellipse,
    }	
	
	Camera _guiCamera;										
						
	public bool overlay = false;
	public bool modal = false;
	public bool solo = false;							
	/// <summary>
	/// When set, Activate and Deactivate always toggle the game object and raise the activated or
	/// deactivated callbacks themselves, and Refresh leaves the screen's active state as it is.
	/// </summary>
	public bool selfControlled = false;
	
	public List<GUIEd_Screen> layers;

	/// <summary>
	/// While _transitioning is true, LateUpdate eases the position from _transitionStartPos toward
	/// _transitionEndPos until _transitionEndTime. _transition records which of the two settings is
	/// running, so the end step knows whether to hide the screen.
	/// </summary>
	bool _transitioning;
	float _transitionEndTime;
	Vector3 _transitionStartPos;
	Vector3 _transitionEndPos;
	Transition _transition;
	/// <summary>
	/// start and end are percentages of the layout screen size, so start (100, 0) on a 1024-wide
	/// screen begins the slide 1024 units to the right. always runs the slide even when the
	/// visibility did not change.
	/// </summary>
	[Serializable]
	public class Transition
	{
	    public bool enabled;
	    public bool always;
	    public float duration;
	    public Vector2 start = Vector2.zero;
	    public Vector2 end = Vector2.zero;
	    public Easing.EaseType easing = Easing.EaseType.easeOutBack;
	}	
	public Transition transitionOnShow;
	public Transition transitionOnHide;

	public Action onScreenDeactivated;
	public Action onRefresh;
	public Action<JsonData, string, JsonData> onScreenActivated;
	public Action<JsonData, string, JsonData> onLayerActivated;

	public bool isInteractive = true;
	
	public string localisationRoot = string.Empty;
	public List<string> layerNames = new List<string>();

	public bool dontDestroyOnLoad = true;
		
	Rect _rect;
	Rect _screenBoundsNormalised;
	GameObject _gameObject;
	
	bool _initialised = false;
	
	public bool initialised
	{
		get
		{
			return _initialised;
		}
	}
	
	void Awake()
	{
		// The localisation mapping is skipped when no GUILayoutFacade instance exists.
		GUILayoutFacade gui = Facades<GUILayoutFacade>.Instance;
		if (gui != null)
		{
			gui.layout.MapScreenLocalisation(this);
		}
	}
	
	void Start()
	{	
		// The screen rect is read from the transform position, so the screen starts at the origin.
		transform.position = Vector3.zero;
		
		// One anchor instance is shared by every screen and is created by the first Start, so
		// anchor returns null before any screen has started.
		if (s_anchor == null)
		{
			s_anchor = new GUIScreenAnchor();
		}
		
		// Only in play mode, since this component also runs in the editor.
		if (dontDestroyOnLoad && Application.isPlaying)
		{
			DontDestroyOnLoad(this);
		}
	}
	
	void LateUpdate()
	{
		if (Application.isPlaying && _transitioning)
		{
			UpdateTransition();	
		}
	}
	
	void OnDestroy()
	{
		Debug.LogWarning("Screen " + gameObject.name + " was destroyed!");
	}
	
	public bool isActive
	{
		get
		{
			return gameObject.activeInHierarchy;
		}
	}
	
	public void Activate()
	{
		// A screen shown again while it slides out ends the slide first.
		if (_transitioning && _transition == transitionOnHide)
		{
			_transitionEndTime = Time.time;
			UpdateTransition();
		}

		// The state before any change decides both whether to toggle the object and whether the
		// show slide runs.
		bool wasActive = isActive;
		bool isRefreshing = Facades<GUILayoutFacade>.Instance.isRefreshing;
		
		SendSignalsOnGUIEvent sendSignals = GetComponent<SendSignalsOnGUIEvent>();
		if (sendSignals != null)
		{
			sendSignals.SendOnScreenActivated(wasActive);
		}

		// An already active screen is left as it is, unless it is selfControlled or the layout is
		// refreshing, so its children are not activated again.
		if(!wasActive || selfControlled || isRefreshing)
		{
			gameObject.SetActive(true);
			RefreshEnableChange(true);
		}
		
		// The show slide runs when the screen was hidden, or on every call if always is set, but
		// never during a layout refresh.
		if (transitionOnShow.enabled)
		{
			if (transitionOnShow.always || !wasActive)
			{
				if (!isRefreshing)
				{
					StartTransition(transitionOnShow);
				}
			}			
		}
		
		if (selfControlled && onScreenActivated != null)
		{
			onScreenActivated(null, null, null);
		}
	}
	
	public void Deactivate()
	{
		bool wasActive = isActive;
		bool isRefreshing = Facades<GUILayoutFacade>.Instance.isRefreshing;
	
		SendSignalsOnGUIEvent sendSignals = GetComponent<SendSignalsOnGUIEvent>();
		if (sendSignals != null)
		{
			sendSignals.SendOnScreenDeactivated(wasActive);
		}
	
		// The children are deactivated, and a non-selfControlled screen reports deactivation,
		// before the game object itself is hidden.
		if (wasActive || selfControlled || isRefreshing)
		{
		    RefreshEnableChange(false);
		    gameObject.SetActive(false);
		}
		
		// The hide slide runs when the screen was visible, or on every call if always is set, but
		// not during a refresh.
		if (transitionOnHide.enabled)
		{
			if (transitionOnHide.always || wasActive)
			{
				if (!isRefreshing)
				{
					// The screen stays shown while it slides out; UpdateTransition hides it at the end.
					gameObject.SetActive(true);
					StartTransition(transitionOnHide);
				}
			}
		}
	
		if(selfControlled && onScreenDeactivated != null)
		{
			onScreenDeactivated();
		}
	}
	
	void StartTransition(Transition transition)
	{
		// In edit mode nothing moves and _transitioning stays false.
		if (!Application.isPlaying)
		{
			return;
		}
		
		GUILayoutFacade gui = Facades<GUILayoutFacade>.Instance;
		// Example: start (0, -100) on a 768-high screen gives a start position of (0, -768, 0).
		_transitionStartPos = new Vector3(transition.start.x * 0.01f * gui.ScreenWidth, transition.start.y * 0.01f * gui.ScreenHeight, 0.0f);
		_transitionEndPos = new Vector3(transition.end.x * 0.01f * gui.ScreenWidth, transition.end.y * 0.01f * gui.ScreenHeight, 0.0f);
		// The end time is absolute, in Time.time seconds.
		_transitionEndTime = transition.duration + Time.time;
		_transition = transition;

		_transitioning = true;
	}
	
	void UpdateTransition()
	{
		// When time is up the position snaps to the end. A hide slide then resets to the origin
		// and deactivates the screen, which is also how Activate cuts a running hide short by
		// setting the end time to now.
		if (_transitionEndTime <= Time.time)
		{
			transform.position = _transitionEndPos;
			_transitioning = false;
			if (_transition == transitionOnHide)
			{
				transform.position = Vector3.zero;
				gameObject.SetActive(false);
			}
			return;
		}
		// The elapsed time is duration minus the time left. Example: duration 0.5, end time 10.5
		// and now 10.2 give an elapsed time of 0.2.
		transform.position = Easing.Ease(_transition.easing, _transition.duration - _transitionEndTime + Time.time, _transition.duration, _transitionStartPos, _transitionEndPos);
	}
	
	/// <summary>
	/// Works only in play mode. The foreach over the transform reaches direct children only,
	/// calling Activate or Deactivate on each child that has a GUIEd_Object.
	/// </summary>
	void RefreshEnableChange(bool value)
	{
	    if (Application.isPlaying)
	    {
    		foreach(Transform child in transform)
    		{
    			GUIEd_Object guiObject = child.GetComponent<GUIEd_Object>();
    			if (guiObject != null)
    			{
    				if (value)
    				{
    					guiObject.Activate();
    				}
    				else
    				{
    					guiObject.Deactivate();
    				}
    			}
    		}
    		
    		if (Application.isPlaying)
    	    {
        		// LateUpdate only runs while the component is enabled, and it is what drives
        		// transitions.
        		enabled = true;
    		
        		// The true argument includes inactive objects, so every GUIEd_Input anywhere below
        		// the screen, not just in direct children, gets PostInit on each show and hide.
        		GUIEd_Input[] guiInputs = GetComponentsInChildren<GUIEd_Input>(true);
        		if (guiInputs != null && guiInputs.Length > 0)
        		{
        			foreach(GUIEd_Input guiInput in guiInputs)
        			{
        				guiInput.PostInit();
        			}
        		}
    		
        		// Non-selfControlled screens report deactivation here; selfControlled ones do it
        		// in Deactivate instead.
        		if (!value && !selfControlled && onScreenDeactivated != null)
        		{
        		    onScreenDeactivated();
        		}
    	    }
    	}
	}
	
	public void Initialise()
	{
		// Repeated calls do nothing once initialisation has succeeded.
		if (_initialised)
		{
			return;
		}
		GUILayoutFacade gui = Facades<GUILayoutFacade>.Instance;
		// If the facade is missing or reports a zero width or height, the method returns without
		// setting _initialised, so a later call tries again.
		if(gui != null && gui.ScreenHeight != 0 && gui.ScreenWidth != 0)
		{
			Refresh();
			gui.AddScreen(this);
			_initialised = true;
			return;
		}
	}
	
	public Camera GuiCamera
	{
		get
		{
			return Facades<GUILayoutFacade>.Instance.layout.guiCamera.camera;
		}
	}
	
	public GUIEd_Object GetGUIObject(string path)
	{
		// Find takes a slash-separated path relative to this screen. The result is null if no
		// child matches or the child has no GUIEd_Object.
		Transform child = transform.Find(path);
		if (child == null)
		{
			return null;
		}
		return child.gameObject.GetComponent<GUIEd_Object>();
	}
	
	public void Refresh()
	{
	    // Rebuilds the children: resets the position, runs Init on each direct child with the GUI
	    // camera and this screen, invokes onRefresh, then in play mode hides a non-selfControlled
	    // screen until Activate.
	    transform.position = Vector3.zero;
		Camera cam = GuiCamera;
		for (int i=0, l=transform.GetChildCount(); i<l; i++)
		{
			Transform child = transform.GetChild(i);
			GUIEd_Object guiObject = child.GetComponent<GUIEd_Object>();
			if (guiObject != null)
			{
				guiObject.Init(cam, this);
			}
		}
		
		if (onRefresh != null)
		{
			onRefresh();
		}
		
		if (Application.isPlaying && !selfControlled)
		{
			gameObject.SetActive(false);
		}
	}
	
	public void RemoveFromLayout()
	{
		Facades<GUILayoutFacade>.Instance.RemoveScreen(this);
	}
	
	/// <summary>
	/// A screen is the root of its hierarchy: parent returns the screen itself and the setter only
	/// logs.
	/// </summary>
	public IGUIObject parent
	{
	    get
	    {
	        return this;
	    }
	    
		set
		{
			Debug.Log("Cannot set a screen's parent");
		}
	}
	
	/// <summary>
	/// A fixed anchor: left and top true, the other edges false, both modes Center, lock ratio 1
	/// and no aspect lock. Every setter discards its value.
	/// </summary>
	internal class GUIScreenAnchor : IGUIAnchor
	{
		public bool left
		{
			get
			{
				return true;
			}
			set
			{
				
			}	
		}
		
		public bool top
		{
			get
			{
				return true;
			}
			set
			{
				
			}	
		}
		
		public bool bottom
		{
			get
			{
				return false;
			}
			set
			{
				
			}	
		}
		
		public bool right
		{
			get
			{
				return false;
			}
			set
			{
				
			}	
		}
		
		public bool horizontal
		{
			get
			{
				return false;
			}
			set
			{
				
			}	
		}
		
		public bool vertical
		{
			get
			{
				return false;
			}
			set
			{
				
			}	
		}
		
		public float lockratio
		{
			get
			{
				return 1;
			}
			set
			{
				
			}
		}
		
		public GUIAnchor.LockAspect lockaspect
		{
			get
			{
				return GUIAnchor.LockAspect.None;
			}
			set
			{
				
			}	
		}
		
		public AnchorMode anchorModeH
		{
		    get
			{
				return AnchorMode.Center;
			}
			set
			{
				
			}	
		}
		
		public AnchorMode anchorModeV
		{
		    get
			{
				return AnchorMode.Center;
			}
			set
			{
				
			}	
		}
	}

	static GUIScreenAnchor s_anchor;
	
	public IGUIAnchor anchor
	{
		get
		{
			return s_anchor;
		}
	}
	
	/// <summary>
	/// Always null; callers use screenBounds instead.
	/// </summary>
	public GUIRect bounds
	{
		
		get
		{
			Debug.LogWarning("Screen Dock has no local bounds, use screenBounds instead.");
			return null;
		}
	}
	
	public Rect screenBounds
	{
	    get
	    {
			return GetScreenRect();
	    }
	}
	
	public float depth
	{
	    get
	    {
	        return 0.0f;
	    }
	}
	
	/// <summary>
	/// y is negated because the transform's y points up while the rect's y points down. The size is
	/// always the full layout screen. Example: a position of (0, -200) during a slide gives y =
	/// 200.
	/// </summary>
	Rect GetScreenRect()
	{
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
				
		_rect.x = transform.position.x;
		_rect.y = -transform.position.y;
		_rect.width = layout.ScreenWidth;
		_rect.height = layout.ScreenHeight;
		
		return _rect;
	}
	
	/// <summary>
	/// Divides by the screen size, so a screen at rest gives (0, 0) to (1, 1), and one slid right
	/// by half a width gives xMin 0.5 and xMax 1.5. BLOrigin swaps the yMin and yMax values.
	/// </summary>
	public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
	{
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		
		Rect rect = GetScreenRect();
		
		_screenBoundsNormalised.xMin = rect.xMin / layout.ScreenWidth;
		_screenBoundsNormalised.yMin = rect.yMin / layout.ScreenHeight;
		
		_screenBoundsNormalised.xMax = rect.xMax / layout.ScreenWidth;
		_screenBoundsNormalised.yMax = rect.yMax / layout.ScreenHeight;
		
		if (screenSpace == ScreenSpace.BLOrigin)
		{
			float temp = _screenBoundsNormalised.yMin;
			_screenBoundsNormalised.yMin = _screenBoundsNormalised.yMax;
			_screenBoundsNormalised.yMax = temp;
		}
		
		return _screenBoundsNormalised;
	}
	
	
	void OnDrawGizmos()
	{
		// Gizmos need the facade for the camera and the screen size.
		if (Facades<GUILayoutFacade>.Instance == null)
		{
			return;
		}
		
		DrawGizmos(
			GuiCamera,
			GetNormalizedScreenRect(ScreenSpace.TLOrigin),
			Color.red,
			GUIEd_Screen.EditorDrawStyle.Screen
		);
	}
	
	/// <summary>
	/// Maps a normalised top-left-origin rect onto the camera's orthographic view, treated as
	/// centred on the world origin. Example: orthographicSize 384 and aspect 4/3 give a view of
	/// 1024 by 768. The rect (0.5, 0, 0.5, 1) then becomes x 0, y -384, width 512, height 768. A
	/// null camera yields an empty rect.
	/// </summary>
	public static Rect GetWorldSpaceRectFromCamera(Camera camera, Rect rect)
	{
		if (camera == null)
		{
			return Rect.MinMaxRect(0, 0, 0, 0);
		}
		
		float height = camera.orthographicSize * 2;
        float width = height * camera.aspect;
		
		Vector2 pos = new Vector2(width * -0.5f, height * 0.5f);
		
		rect.x = pos.x + rect.x * width;
		rect.y = pos.y - rect.y * height;
		width *= rect.width;
		height *= rect.height;
		rect.Set(rect.x, rect.y - height, width, height);
		
		return rect;
	}
	
	public static void DrawGizmos(Camera camera, Rect bounds, Color color, EditorDrawStyle drawStyle, params object[] extraData)
	{	
        if (camera == null)
        {
            return;
        }
		
		// Text outlines are drawn fainter than the other styles.
		if (drawStyle == EditorDrawStyle.Text)
		{
			color.a *= 0.5f;
		}
		else
		{
			color.a *= 0.75f;
		}
		
		Rect rect = GetWorldSpaceRectFromCamera(camera, bounds);
		
		Gizmos.color = color;
		
		Vector3 tl;
		Vector3 br;
		Vector3 tr;
		Vector3 bl;
		
		// The Screen style pulls the xMax and yMin edges in by one world unit.
		if (drawStyle == EditorDrawStyle.Screen)
		{
			tl = new Vector3(rect.xMin, rect.yMin + 1, 0.0f);
			br = new Vector3(rect.xMax - 1, rect.yMax, 0.0f);
			tr = new Vector3(rect.xMax - 1, rect.yMin + 1, 0.0f);
			bl = new Vector3(rect.xMin, rect.yMax, 0.0f);
		}
		else
		{
			tl = new Vector3(rect.xMin, rect.yMin, 0.0f);
			br = new Vector3(rect.xMax, rect.yMax, 0.0f);
			tr = new Vector3(rect.xMax, rect.yMin, 0.0f);
			bl = new Vector3(rect.xMin, rect.yMax, 0.0f);
		}
		
		if (drawStyle == EditorDrawStyle.Ellipse)
		{
			Gizmos.color = Color.green;
			
			// extraData[0] must be a boxed float. It gives a percentage of the half-extents, so 50
			// draws an ellipse half the size of the box.
			float innerExtentRatio = (float)extraData[0] / 100f;
			
			Vector3 x = tr - tl;
			Vector3 y = bl - tl;		
			
			float xLength = x.magnitude;
			float yLength = y.magnitude;
			
			Vector3 xAxis = new Vector3(xLength * 0.5f, 0.0f, 0.0f);
			Vector3 yAxis = new Vector3(0.0f, yLength * 0.5f, 0.0f);
			
			Vector3 center = tl + xAxis + yAxis;
			
			// Steps of 10 degrees from 10 to 360 draw 36 segments, and the last one closes back on
			// the 0-degree point.
			int segs = 10;
			
			xAxis *= innerExtentRatio;
			yAxis *= innerExtentRatio;
			
			Vector3 pos_last = Mathf.Cos(0)*xAxis + Mathf.Sin(0)*yAxis + center;
			Vector3 pos;
			
			for (int i = segs; i <= 360; i += segs) 
			{
		        float a = Mathf.PI * ( (float)i / 180);
		        pos = Mathf.Cos(a)*xAxis + Mathf.Sin(a)*yAxis + center;
		        Gizmos.DrawLine(pos_last, pos);
				pos_last = pos;
			}
		}
		else
		{
			Gizmos.DrawLine(tl, tr);		
			Gizmos.DrawLine(tr, br);		
			Gizmos.DrawLine(br, bl);		
			Gizmos.DrawLine(bl, tl);		
			
			if (drawStyle == EditorDrawStyle.BoxCross)
			{
				color.a *= 0.5f;
				Gizmos.color = color;
				Vector3 centre = (tl + br) * 0.5f;
				// The cross is a fixed 9-unit half-size X in world units, at the box centre, with
				// its alpha halved again.
				Vector3 crossHalf = new Vector3(9.0f, 9.0f, 0.0f);
				Vector3 crossStart = centre - crossHalf;
				Vector3 crossEnd = centre + crossHalf;
				Gizmos.DrawLine(crossStart, crossEnd);
				crossStart.x += crossHalf.x * 2;
				crossEnd.x -= crossHalf.x * 2;
				Gizmos.DrawLine(crossStart, crossEnd);
			}
		}
	}
	
	public void FollowLink(string link)
	{
		Debug.Log("GUIEd_Screen.FollowLink " + link);
		// Navigation is handed to the FlowFacade.
		Facades<FlowFacade>.Instance.FollowLink(link);
	}
}

/// <summary>
/// Tracks nine pack images, slots 0 to 8, for the GUIEd_Object on the same game object. Inspector
/// edits are found by comparing each public field with a private copy taken at Init.
/// </summary>
[RequireComponent(typeof(GUIEd_Object))]
[ExecuteInEditMode]
public class GUIEd_Slice : MonoBehaviour 
{
	GUIEd_Object _guiObject;
	
	public TexturePack texturePack;
	TexturePack _texturePack;
	
	[Serializable]
	public class PackImage
	{
		public enum Flip
		{
			Horizontal,
			Vertical,
			Both,
			None
		}
		
		/// <summary>
		/// index is a float and is truncated when it is used to pick a pack name.
		/// </summary>
		public float index;
		
		public string image;
		
		public Flip flip = Flip.None;
		public bool active = true;
		
		float _index;
		string _image;
		Flip _flip;
		bool _active;

		Rect _rect;
		public Rect _pRect
		{
			get
			{
				return _rect;
			}
		
			set
			{
				_rect = value;
			}
		}
		
		/// <summary>
		/// Field initialisers run before this body, so each copy starts equal to its field: image
		/// null, flip None, active true. Poll therefore reports nothing until a field is edited.
		/// </summary>
		public PackImage()
		{
			_index = index;
			_image = image;
			_flip = flip;
			_active = active;
		}
		
		/// <summary>
		/// An image name is filled from the pack only when it is empty. Example: index 2.7 with
		/// three names gives names[2]. The warning is logged every time the name was empty, even
		/// when a name was then found.
		/// </summary>
		public void Set(TexturePack pack)
        {					
			_index = index;
			
			if (pack != null)
			{
				if (image == null || image == string.Empty)
				{
					string[] names = pack.GetNames();
					if (index >= 0 && index < names.Length)
					{
						image = names[(int)index];
					}
					UnityEngine.Debug.LogWarning("index is " + index + " names len is " + names.Length + " image is " + image);
				}				
			}
			
			_image = image;				
			
			_flip = flip;
			_active = active;
        }
		
		/// <summary>
		/// Each differing field raises an ImagePackIndex change and updates its copy, so one poll
		/// can raise up to three changes.
		/// </summary>
		public void Poll(GUIEd_Object guiObject)
        {
			if (_image != image)
			{
				_image = image;
				guiObject.OnChange(GUIEd_Object.ChangeFlag.ImagePackIndex);
			}
			if (_flip != flip)
			{
				_flip = flip;
				guiObject.OnChange(GUIEd_Object.ChangeFlag.ImagePackIndex);
			}
			if (_active != active)
			{
				_active = active;
				guiObject.OnChange(GUIEd_Object.ChangeFlag.ImagePackIndex);
			}
        }
		
		/// <summary>
		/// Normalises the stored rect and draws it as a box gizmo.
		/// </summary>
		public void Draw(Camera cam, Color col)
		{
			Rect rect = _rect;
			
			GUIEd_Object.NormalizeRect(_rect, ref rect, ScreenSpace.TLOrigin);
			
			GUIEd_Screen.DrawGizmos(cam, rect, col, GUIEd_Screen.EditorDrawStyle.Box);
		}
		
	}
	
	public enum SliceType
	{
		Horizontal_3,
		Slice_9
	}
	
	public PackImage _packImage0, _packImage1,_packImage2,_packImage3,_packImage4,_packImage5,_packImage6,_packImage7,_packImage8;
	
	public SliceType _sliceType;
	
	public float _border;
	public float border = 0.25f;
	
	public GUIEd_Object _pGuiObject
	{
		get
		{
			return _guiObject;
		}
	}
	
	/// <summary>
	/// Only 0 to 8 return an image. Any other index gives null, and the accessors below use the
	/// result without checking it.
	/// </summary>
	public PackImage GetPackImage(int index) {
		switch (index) {
		    default: return null;
			case 0: return _packImage0;
			case 1: return _packImage1;
			case 2: return _packImage2;
			case 3: return _packImage3;
			case 4: return _packImage4;
			case 5: return _packImage5;
			case 6: return _packImage6;
			case 7: return _packImage7;
			case 8: return _packImage8;
		}
	}
	
	void Awake()
	{
		// get GUI object
		_guiObject = gameObject.GetComponent<GUIEd_Object>();	
	}
	
	/// <summary>
	/// If Init runs before Awake has fetched the GUI object, the object is fetched here.
	/// </summary>
	public void Init()
	{
		// set the texture pack
		if (texturePack != null)
		{
			if (_guiObject == null)
			{
				_guiObject = gameObject.GetComponent<GUIEd_Object>();	
			}
            _guiObject.SetTexturePackAsset(texturePack);
		}
		
		SetImageProperties();		
	}
	
	private void SetImageProperties()
	{
		// Copies the pack and border values, so PollImageProperties finds no change straight after
		// Init.
		_texturePack = texturePack;
		
		_packImage0.Set(texturePack); 
		_packImage1.Set(texturePack); 
		_packImage2.Set(texturePack); 
		_packImage3.Set(texturePack); 
		_packImage4.Set(texturePack); 
		_packImage5.Set(texturePack); 
		_packImage6.Set(texturePack); 
		_packImage7.Set(texturePack); 
		_packImage8.Set(texturePack); 
		
		_border = border;
	}
	
	private void PollImageProperties()
	{
		// A new pack is pushed to the GUI object before the change is flagged.
		if (_texturePack != texturePack)
		{
			_texturePack = texturePack;
			_guiObject.SetTexturePackAsset(texturePack);
			_guiObject.OnChange(GUIEd_Object.ChangeFlag.ImagePackIndex);
		}
		
		if (_border != border)
		{
			_border = border;
			_guiObject.OnChange(GUIEd_Object.ChangeFlag.ImagePackIndex);
		}
		
		// poll each packImage
		_packImage0.Poll(_guiObject);
		_packImage1.Poll(_guiObject);
		_packImage2.Poll(_guiObject);
		_packImage3.Poll(_guiObject);
		_packImage4.Poll(_guiObject);
		_packImage5.Poll(_guiObject);
		_packImage6.Poll(_guiObject);
		_packImage7.Poll(_guiObject);
		_packImage8.Poll(_guiObject);
	}
	
	public void UpdateNodeValues()
	{
		// Hidden slices skip polling. Their copies stay old, so edits made while hidden are still
		// seen at the first visible poll.
		if (!_guiObject.visible) return;
		
		PollImageProperties();
	}
	

	
    public string GetTexturePackImage(int index) {
		PackImage pi = GetPackImage(index);
		
        // An empty name is resolved from the pack stored by Init. If no pack was stored, the name
        // is returned still empty.
        if (pi.image == null || pi.image == string.Empty)
		{
            if (_texturePack == null)
            {
                UnityEngine.Debug.LogWarning("Texture pack is null for slice " + gameObject.name, this);
            }
            else
            {
                 pi.Set(_texturePack); 
            }
		}
		return pi.image;
    }
	
    public PackImage.Flip Flip(int index) {
		return GetPackImage(index).flip;	
	}
	
	public bool FlipHoriz(int index) {
		return (GetPackImage(index).flip == PackImage.Flip.Horizontal || GetPackImage(index).flip == PackImage.Flip.Both);		
	}
	public bool FlipVert(int index) {
		return (GetPackImage(index).flip == PackImage.Flip.Vertical || GetPackImage(index).flip == PackImage.Flip.Both);		
	}
	
    public bool Active(int index) {
		return GetPackImage(index).active;
    }
	
	public void SetRect(int index, Rect rect)
	{
		GetPackImage(index)._pRect = rect;
    }
	
    public Rect GetRect(int index) {
		return GetPackImage(index)._pRect;
    }   
	
	void OnDrawGizmosSelected()
	{
		// All nine slot rects are outlined faintly, at alpha 0.2.
		Color col = _guiObject.gizmoColor;
		col.a = 0.2f;
		
		_packImage0.Draw(_guiObject.GuiCamera, col);
		_packImage1.Draw(_guiObject.GuiCamera, col);
		_packImage2.Draw(_guiObject.GuiCamera, col);
		_packImage3.Draw(_guiObject.GuiCamera, col);
		
		_packImage4.Draw(_guiObject.GuiCamera, col);
		_packImage5.Draw(_guiObject.GuiCamera, col);
		_packImage6.Draw(_guiObject.GuiCamera, col);
		_packImage7.Draw(_guiObject.GuiCamera, col);
		
		_packImage8.Draw(_guiObject.GuiCamera, col);
	}
}
/// <summary>
/// Holds named lists of text outlines. GUI objects register with a list by name and are told to
/// refresh their outlines when any outline in that list reports dirty.
/// </summary>
public class GUIEd_Styles : MonoBehaviour 
{
	public interface IOutlineList
	{
		GUIEd_Object.TextOutline GetOutline(int index);
		
		int OutlineCount
		{
			get;
		}
	}
	
	[Serializable]
	public class OutlineList : IOutlineList
	{
		public string name;

		[SerializeField]
		List<GUIEd_Object.TextOutline> _values;
		
		/// <summary>
		/// This field is not serialised, so registrations last only for the life of this instance.
		/// </summary>
		List<GUIEd_Object> _registeredObjects;
		
		public OutlineList()
		{
			_values = new List<GUIEd_Object.TextOutline>();
		}
		
		/// <summary>
		/// The array is copied into a new list, replacing the old one.
		/// </summary>
		public void SetList(GUIEd_Object.TextOutline[] outlineArray)
		{
			_values = new List<GUIEd_Object.TextOutline>(outlineArray);
		}
		
		/// <summary>
		/// Unlike GetOutline, the indexer throws for an index out of range instead of returning
		/// null.
		/// </summary>
		public GUIEd_Object.TextOutline this[int index]
		{
			get
			{
				return _values[index];
			}
			
		}
		
		public GUIEd_Object.TextOutline GetOutline(int index)
		{
			if (index < 0 || index >= _values.Count)
			{
				return null;
			}
			return _values[index];
		}
		
		public void RegisterObject(GUIEd_Object guiObject)
		{
			if (_registeredObjects == null)
			{
				_registeredObjects = new List<GUIEd_Object>();
			}
			
			// Registering the same object twice has no effect.
			if (_registeredObjects.Contains(guiObject) == false)
			{
				_registeredObjects.Add(guiObject);
			}
		}
		
		public void DeregisterObject(GUIEd_Object guiObject)
		{
			if (_registeredObjects == null)
			{
				return;
			}
			
			if (_registeredObjects.Contains(guiObject))
			{
				_registeredObjects.Remove(guiObject);
			}
		}
		
		/// <summary>
		/// Every dirty outline has its flag cleared. Each registered object then refreshes once,
		/// however many outlines were dirty.
		/// </summary>
		public void Refresh()
		{
			bool anyDirty = false;
			for(int i=0; i<_values.Count; i++)
			{
				if (_values[i].IsDirty())
				{
					anyDirty = true;
					_values[i].ClearDirty();
				}
			}
			
			if (anyDirty && _registeredObjects != null)
			{
				foreach(GUIEd_Object registeredObject in _registeredObjects)
				{
					registeredObject.RefreshOutlines();
				}
			}
		}
		
		public int OutlineCount
		{
			get
			{
				return _values.Count;
			}
		}
	}
	
	[Serializable]
	public class OutlineDictionary 
	{
		[SerializeField]
		List<OutlineList> list;
		/// <summary>
		/// A name lookup built only in play mode.
		/// </summary>
		Dictionary<string, OutlineList> _dict;
		
		public void Initialise()
		{
			if (_dict != null)
			{
				return;
			}
			
			_dict = new Dictionary<string, OutlineList>();
			for(int i=0; i<list.Count; i++)
			{
				// Dictionary.Add throws if two lists share a name.
				_dict.Add(list[i].name, list[i]);
			}
		}
		
		public OutlineList this [string name]
		{
			get
			{
				// this should only be used at run-time
				if (Application.isPlaying)
				{
					// The lookup is built once, so lists added later through AddFromArray are
					// found only by the editor scan.
					Initialise();
					
					OutlineList value;
					if (_dict.TryGetValue(name, out value))
					{
						return value;
					}
					return null;
				}
				else
				{
					// editor
					for(int i=0; i<list.Count; i++)
					{
						if (list[i].name == name)
						{
							return list[i];
						}
					}
					return null;
				}
			}
		}
		
		public bool Contains(string name)
		{
			// this should only be used at run-time
			if (Application.isPlaying)
			{
				Initialise();
				return _dict.ContainsKey(name);
			}
			else
			{
				// editor
				for(int i=0; i<list.Count; i++)
				{
					if (list[i].name == name)
					{
						return true;
					}
				}
				return false;
			}
		}
			

		public void AddFromArray(string name, GUIEd_Object.TextOutline[] outlineArray)
		{
			OutlineList outlineList = new OutlineList();
			outlineList.name = name;
			outlineList.SetList(outlineArray);
			list.Add(outlineList);
		}
		
		/// <summary>
		/// A name with no matching list is ignored.
		/// </summary>
		public void RegisterObject(string name, GUIEd_Object guiObject)
		{
			if (Application.isPlaying == false)
			{
				OutlineList outlineList = this[name];
				if (outlineList != null)
				{
					outlineList.RegisterObject(guiObject);
				}
			}
			else
			{
				Initialise();
				if (_dict.ContainsKey(name))
				{
					_dict[name].RegisterObject(guiObject);
				}
			}
		}
		
		public void DeregisterObject(string name, GUIEd_Object guiObject)
		{
			if (Application.isPlaying == false)
			{
				OutlineList outlineList = this[name];
				if (outlineList != null)
				{
					outlineList.DeregisterObject(guiObject);
				}
			}
			else
			{
				Initialise();
				if (_dict.ContainsKey(name))
				{
					_dict[name].DeregisterObject(guiObject);
				}
			}
		}
		
		/// <summary>
		/// Walks the serialised list directly, in both play mode and the editor.
		/// </summary>
		public void Refresh()
		{
			foreach(OutlineList outlineList in list)
			{
				outlineList.Refresh();
			}
		}
	}
	
	public OutlineDictionary outlines;
	
	void Start()
	{
		if (Application.isPlaying)
		{
			// Builds the lookup up front rather than on first access.
			outlines.Initialise();
		}
	}
}
