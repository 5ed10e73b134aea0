/*
 * Places a GUI rectangle inside its parent's screen rectangle by its docking, size, aspect lock
 * and local offset, and lays out its text and slice parts there. screenBounds is recomputed on
 * every read by walking up the parent chain, so nothing is cached except the rectangle last laid
 * out. Init must run before text can localise against its screen, and it registers outline styles
 * once. Init, Activate and Deactivate recurse through child GUI objects. Setting guiText or textid
 * lays the text out again at once, refilling the reused sprite list.
 */
using System;
using UnityEngine;
using SRF;

/// <summary>
/// A rectangle of the GUI: placed in its parent's rectangle by its anchors, size, lock aspect and
/// local position (pixels, y up); shows an image and a text laid out with the layout's fonts.
/// </summary>
[ExecuteInEditMode]
public class GUIEd_Object : MonoBehaviour, IGUIObject
{
	public enum ChangeFlag
	{
		ImagePackIndex
	}

	/// <summary>
	/// Dirty while the public colour or thickness differs from the copy taken by ClearDirty; a new
	/// outline starts dirty, since black differs from the zero colour of the unset copy.
	/// </summary>
	[Serializable]
	public class TextOutline
	{
		public Color colour = Color.black;
		public float thickness = 1f;

		Color _colour;
		float _thickness;

		public bool IsDirty()
		{
			return colour != _colour || thickness != _thickness;
		}

		public void ClearDirty()
		{
			_colour = colour;
			_thickness = thickness;
		}
	}

	/// <summary>
	/// By default it docks top-left; Place gives left and top precedence when both ends of an axis
	/// are set.
	/// </summary>
	public bool left = true;
	public bool right;
	public bool top = true;
	public bool bottom;
	public AnchorMode anchorModeH = AnchorMode.Dock;
	public AnchorMode anchorModeV = AnchorMode.Dock;
	public float width = 100f;
	public float height = 100f;
	public GUIAnchor.LockAspect lockaspect;

	public float alpha = 1f;
	public Color gizmoColor = Color.white;
	public GUIObjectImageData imageData;
	public GUIObjectTextData textData;
	public string outlineStyle;
	public TextOutline[] outlines;

	[SerializeField]
	bool _visible = true;
	[SerializeField]
	string _guiText;
	[SerializeField]
	string _textid;

	/// <summary>
	/// The text as laid out, and its characters in screen pixels (y up).
	/// </summary>
	[NonSerialized]
	public string text;
	/// <summary>
	/// Cleared and refilled by RefreshText; BetterList keeps its storage on Clear.
	/// </summary>
	[NonSerialized]
	public BetterList<GUIFontSpriteData> sprites = new BetterList<GUIFontSpriteData>(16);

	GUIAnchor _anchor;
	IGUIObject _parent;
	GUIEd_Screen _screen;
	Camera _camera;
	bool _initialised;
	/// <summary>
	/// The local position at the first Init; ResetPos returns the object there.
	/// </summary>
	Vector3 _restPosition;
	/// <summary>
	/// The rectangle the text and slices were last laid out for.
	/// </summary>
	Rect _laidOutBounds;

	public IGUIAnchor anchor
	{
		get
		{
			if (_anchor == null)
			{
				_anchor = new GUIAnchor(this);
			}
			return _anchor;
		}
	}

	/// <summary>
	/// An explicitly set parent wins. Otherwise the transform parent is looked up on each read,
	/// preferring a GUIEd_Object to a GUIEd_Screen.
	/// </summary>
	public IGUIObject parent
	{
		get
		{
			if (_parent != null || transform.parent == null)
			{
				return _parent;
			}
			GUIEd_Object guiObject = transform.parent.GetComponent<GUIEd_Object>();
			if (guiObject != null)
			{
				return guiObject;
			}
			return transform.parent.GetComponent<GUIEd_Screen>();
		}
		set
		{
			_parent = value;
		}
	}

	public float depth
	{
		get
		{
			return transform.localPosition.z;
		}
	}

	/// <summary>
	/// Hidden where it or a GUI parent is hidden.
	/// </summary>
	public bool visible
	{
		get
		{
			// Only GUI object parents can hide it; a hidden or inactive screen above does not
			// change this value.
			GUIEd_Object guiParent = parent as GUIEd_Object;
			return _visible && (guiParent == null || guiParent.visible);
		}
		set
		{
			_visible = value;
		}
	}

	public string guiText
	{
		get
		{
			return _guiText;
		}
		// guiText takes precedence over textid whenever it is not empty.
		set
		{
			_guiText = value;
			RefreshText();
		}
	}

	public string textid
	{
		get
		{
			return _textid;
		}
		set
		{
			_textid = value;
			RefreshText();
		}
	}

	/// <summary>
	/// screenBounds relative to the parent's top-left corner: a parent at x = 100 and this at x =
	/// 110 gives x = 10.
	/// </summary>
	public GUIRect bounds
	{
		get
		{
			Rect rect = screenBounds;
			Rect parentRect = ParentRect();
			return new GUIRect(new Rect(rect.x - parentRect.x, rect.y - parentRect.y, rect.width, rect.height));
		}
	}

	Rect ParentRect()
	{
		IGUIObject p = parent;
		// With no GUI parent, the whole screen at the origin stands in as the parent.
		return p != null ? p.screenBounds : new Rect(0, 0, Screen.width, Screen.height);
	}

	/// <summary>
	/// Pixels with a top-left origin.
	/// </summary>
	public Rect screenBounds
	{
		get
		{
			Rect p = ParentRect();
			// Stretch takes the parent's size on that axis; since Place then centres a size equal
			// to the parent's, the rectangle fills it.
			float w = anchorModeH == AnchorMode.Stretch ? p.width : width;
			float h = anchorModeV == AnchorMode.Stretch ? p.height : height;
			float ratio = anchor.lockratio;

			// The ratio fixes one side from the other: Horizontal with w = 200 and ratio 2 gives h
			// = 100, while Width gives w = h · 2.
			switch (lockaspect)
			{
				case GUIAnchor.LockAspect.Horizontal:
					h = w / ratio;
					break;
				case GUIAnchor.LockAspect.Vertical:
					w = h / ratio;
					break;
				case GUIAnchor.LockAspect.Width:
					w = h * ratio;
					break;
				case GUIAnchor.LockAspect.Height:
					h = w * ratio;
					break;
			}

			Vector3 pos = transform.localPosition;
			// The local y points up but screen y points down, so pos.y is subtracted: docked top,
			// y = 10 raises the box 10 pixels above the parent's top.
			return new Rect(Place(anchorModeH, left, right, p.x, p.width, w) + pos.x,
				Place(anchorModeV, top, bottom, p.y, p.height, h) - pos.y, w, h);
		}
	}

	/// <summary>
	/// Docked to the start: the parent's start. Docked to the end: flush with the far side.
	/// Otherwise centred. For a parent spanning 0 to 800 and size 200, the end gives 600 and the
	/// centre 300.
	/// </summary>
	static float Place(AnchorMode mode, bool start, bool end, float parentStart, float parentSize, float size)
	{
		if (mode == AnchorMode.Dock && start)
		{
			return parentStart;
		}
		if (mode == AnchorMode.Dock && end)
		{
			return parentStart + parentSize - size;
		}
		return parentStart + (parentSize - size) * 0.5f;
	}

	public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
	{
		Rect rect = new Rect();
		NormalizeRect(screenBounds, ref rect, screenSpace);
		return rect;
	}

	public static void NormalizeRect(Rect source, ref Rect normalised, ScreenSpace screenSpace)
	{
		float w = Screen.width;
		float h = Screen.height;
		// Each edge is divided by the screen size: x = 400 on an 800-wide screen gives 0.5.
		normalised = Rect.MinMaxRect(source.xMin / w, source.yMin / h, source.xMax / w, source.yMax / h);

		if (screenSpace == ScreenSpace.BLOrigin)
		{
			float temp = normalised.yMin;
			normalised.yMin = normalised.yMax;
			normalised.yMax = temp;
		}
	}

	public Camera GuiCamera
	{
		get
		{
			return _camera;
		}
	}

	public GUIObjectImageData GetImageData()
	{
		return imageData;
	}

	public void SetTexturePackAsset(TexturePack pack)
	{
		imageData.texturePack = pack;
	}

	/// <summary>
	/// The camera and screen are stored on every call; the rest position and the outline
	/// registration are taken only on the first.
	/// </summary>
	public void Init(Camera camera, GUIEd_Screen screen)
	{
		_camera = camera;
		_screen = screen;

		if (!_initialised)
		{
			_restPosition = transform.localPosition;
			_initialised = true;

			// The facade is read without a null check, so GUILayoutFacade must be registered
			// before the first Init.
			GUIEd_Styles styles = Facades<GUILayoutFacade>.Instance.layout.styles;
			if (styles != null && !string.IsNullOrEmpty(outlineStyle))
			{
				styles.outlines.RegisterObject(outlineStyle, this);
			}
		}

		GUIEd_Slice slice = GetComponent<GUIEd_Slice>();
		if (slice != null)
		{
			slice.Init();
			OnChange(ChangeFlag.ImagePackIndex);
		}

		RefreshText();

		foreach (GUIEd_Object guiObject in Children())
		{
			guiObject.Init(camera, screen);
		}
	}

	public void Activate()
	{
		RefreshText();
		foreach (GUIEd_Object guiObject in Children())
		{
			guiObject.Activate();
		}
	}

	/// <summary>
	/// Stops any slide on this object and its GUI children.
	/// </summary>
	public void Deactivate()
	{
		Slider slider = GetComponent<Slider>();
		if (slider != null)
		{
			slider.enabled = false;
		}
		foreach (GUIEd_Object guiObject in Children())
		{
			guiObject.Deactivate();
		}
	}

	/// <summary>
	/// Direct children only; a child transform without a GUIEd_Object stops the recursion, and GUI
	/// objects below it are skipped.
	/// </summary>
	System.Collections.Generic.IEnumerable<GUIEd_Object> Children()
	{
		foreach (Transform child in transform)
		{
			GUIEd_Object guiObject = child.GetComponent<GUIEd_Object>();
			if (guiObject != null)
			{
				yield return guiObject;
			}
		}
	}

	/// <summary>
	/// Lays out the text and the slice parts again where the rectangle moved or changed size.
	/// </summary>
	void UpdateNodeValues()
	{
		Rect rect = screenBounds;
		// The first call lays out unless the rectangle is empty, since the stored rectangle starts
		// as an all-zero Rect.
		if (rect != _laidOutBounds)
		{
			_laidOutBounds = rect;
			OnChange(ChangeFlag.ImagePackIndex);
			RefreshText();
		}
	}

	/// <summary>
	/// Deactivating first disables any Slider, so a running slide cannot move the object after it
	/// is put back.
	/// </summary>
	public void ResetPos()
	{
		Deactivate();
		transform.localPosition = _restPosition;
	}

	public void Slide(Slider.SlideMode mode, float x, float y, float time)
	{
		Slider slider = GetComponent<Slider>();
		if (slider == null)
		{
			// Added on first use and reused after that.
			slider = gameObject.AddComponent<Slider>();
		}
		slider.Slide(mode, x, y, time);
	}

	/// <summary>
	/// Lays out guiText, or else textid as its screen's localisation gives it, in the rectangle.
	/// </summary>
	public void RefreshText()
	{
		text = !string.IsNullOrEmpty(_guiText) ? _guiText : Localise(_textid);
		// Cleared before the early return, so an empty text or an unusable font leaves no old
		// glyphs behind.
		sprites.Clear();

		GUILayoutFacade gui = Facades<GUILayoutFacade>.Instance;
		if (string.IsNullOrEmpty(text) || gui == null || textData.font < 0 || textData.font >= gui.fonts.Length)
		{
			return;
		}

		GUIFont font = gui.fonts[textData.font];
		// The text's own scale times the font set's scale.
		float scale = textData.scale * font._pFontSetScale;
		Rect rect = screenBounds;
		float distToTop, distToBottom, distToCentre;
		font.CreateSpriteList(text, scale, ref sprites);
		font.SeparateSpriteListIntoLines(ref sprites, rect.width, scale, textData.lineHeightScale, textData.wordwrap);
		// Sprites are in y-up pixels, so the top-left rectangle's y is negated: y = 50 becomes
		// -50.
		font.FormatSpriteBlock(sprites, new Rect(rect.x, -rect.y, rect.width, rect.height), textData.alignment, textData.anchor,
			scale, textData.lineHeightScale, out distToTop, out distToBottom, out distToCentre);
	}

	string Localise(string id)
	{
		LocalisationFacade localisation = Facades<LocalisationFacade>.Instance;
		if (string.IsNullOrEmpty(id) || localisation == null)
		{
			return id;
		}

		string root = _screen != null ? _screen.localisationRoot : string.Empty;
		// The id is prefixed by the screen's localisationRoot, e.g. "HUD" and "TITLE" give
		// "HUD/TITLE"; a null lookup, a missing facade or an empty id yield the id itself.
		return localisation.GetString(string.IsNullOrEmpty(root) ? id : root + "/" + id) ?? id;
	}

	public void RefreshOutlines()
	{
		// Copies the named style's outlines into new TextOutline objects, so later edits to these
		// do not reach the style.
		GUIEd_Styles.OutlineList list = Facades<GUILayoutFacade>.Instance.layout.styles.outlines[outlineStyle];
		outlines = new TextOutline[list.OutlineCount];
		for (int i = 0; i < outlines.Length; i++)
		{
			outlines[i] = new TextOutline();
			outlines[i].colour = list[i].colour;
			outlines[i].thickness = list[i].thickness;
		}
	}

	/// <summary>
	/// Lays out the parts of the slice beside it: nine (Slice_9) or three (Horizontal_3) from the
	/// border, a fraction of the shorter side. A flipped part has a negative size on that axis; an
	/// inactive one is empty.
	/// </summary>
	public void OnChange(ChangeFlag flag)
	{
		GUIEd_Slice slice = GetComponent<GUIEd_Slice>();
		if (flag != ChangeFlag.ImagePackIndex || slice == null)
		{
			return;
		}

		Rect r = screenBounds;
		// The border is a fraction of the shorter side. A 200×100 rectangle with border 0.1 gives
		// b = 10, columns at x, x + 10 and x + 190, and widths 10, 180 and 10.
		float b = slice.border * Mathf.Min(r.width, r.height);
		float[] xs = { r.x, r.x + b, r.xMax - b };
		float[] ws = { b, r.width - 2 * b, b };
		float[] ys = { r.y, r.y + b, r.yMax - b };
		float[] hs = { b, r.height - 2 * b, b };
		bool nine = slice._sliceType == GUIEd_Slice.SliceType.Slice_9;

		for (int i = 0; i < (nine ? 9 : 3); i++)
		{
			// Nine parts go row by row, i / 3 being the row; three parts all take the full height.
			int row = nine ? i / 3 : -1;
			Rect part = new Rect(xs[i % 3], nine ? ys[row] : r.y, ws[i % 3], nine ? hs[row] : r.height);
			if (slice.FlipHoriz(i))
			{
				// A flipped part starts at its far edge with a negative size, so it covers the
				// same area mirrored.
				part = new Rect(part.xMax, part.y, -part.width, part.height);
			}
			if (slice.FlipVert(i))
			{
				part = new Rect(part.x, part.yMax, part.width, -part.height);
			}
			slice.SetRect(i, slice.Active(i) ? part : new Rect());
		}
	}

	void OnDrawGizmos()
	{
		if (Facades<GUILayoutFacade>.Instance == null || !visible)
		{
			return;
		}

		// Drawn as a text gizmo when it has text, otherwise as a box.
		GUIEd_Screen.DrawGizmos(GuiCamera, GetNormalizedScreenRect(ScreenSpace.TLOrigin), gizmoColor,
			string.IsNullOrEmpty(text) ? GUIEd_Screen.EditorDrawStyle.Box : GUIEd_Screen.EditorDrawStyle.Text);
	}
}
