/*
 * Base for GUI cases, building in code what a loaded scene would hold. The root is kept inactive
 * while the camera, font pack, layout and three hidden screens are added, then activated all at
 * once. Probe is the receiver of the layout's signals, and logs each sender's name so the order of
 * signals can be checked. The FlowFacade handler list is static and outlives each case, so it is
 * emptied before anything is built.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Records the signals it receives.
/// </summary>
public class Probe : MonoBehaviour
{
	/// <summary>
	/// One entry per signal, in the order received. OnOther adds an "other " prefix so the two
	/// signals can be told apart.
	/// </summary>
	public List<string> calls = new List<string>();

	void OnSignal(Component sender)
	{
		calls.Add(sender.name);
	}

	void OnOther(Component sender)
	{
		calls.Add("other " + sender.name);
	}
}

/// <summary>
/// A GUI as a scene holds it: a layout with its camera, the game's font and data, and screens
/// HUD, Results and FrontEnd built hidden. It starts with the first frame.
/// </summary>
public abstract class GuiTest : EngineTest
{
	protected GUIEd_Layout layout;
	protected GUIEd_Screen hud, results, frontEnd;
	protected GUIEd_Object title;
	protected Probe probe;

	protected GuiTest()
	{
		((List<ILocationHandler>)typeof(FlowFacade).GetField("_handlers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		probe = Make<Probe>("probe");
		layout = BuildLayout(out hud, out results, out frontEnd);
		// The title belongs to the Results screen and is centred on both axes. Its text id TITLE
		// is what the localisation cases look up.
		title = Object("title", results.transform, 0, 0, 400, 40, AnchorMode.Center);
		title.textid = "TITLE";
	}

	protected GUIEd_Layout BuildLayout(out GUIEd_Screen first, out GUIEd_Screen second, out GUIEd_Screen third)
	{
		GameObject root = new GameObject("GUI");
		// Everything added below, including the three screens, is in place before the root is
		// activated at the end.
		root.SetActive(false);
		GameObject cameraObject = new GameObject("GUI Camera");
		cameraObject.transform.parent = root.transform;
		cameraObject.AddComponent<Camera>();
		GUIEd_Camera guiCamera = cameraObject.AddComponent<GUIEd_Camera>();
		FontPack font = root.AddComponent<FontPack>();
		font.fontsets = new[] { new FontSet { name = "default", languages = new[] { "EN_UK" }, font = (TextAsset)Resources.Load("font") } };

		GUIEd_Layout built = root.AddComponent<GUIEd_Layout>();
		built.guiCamera = guiCamera;
		built.fonts = new[] { font };
		built.localisation = (TextAsset)Resources.Load("localisation");
		built.screenLocalisationMap = (TextAsset)Resources.Load("screenmap");
		// The initialised signal calls OnSignal and the destroyed signal calls OnOther on the
		// probe's GameObject.
		built.onGUIInitialisedSignals.receivers = new[] { new ReceiverItem(probe.gameObject, "OnSignal") };
		built.onGUIDestroyedSignals.receivers = new[] { new ReceiverItem(probe.gameObject, "OnOther") };
		first = Screen("HUD", root.transform);
		second = Screen("Results", root.transform);
		third = Screen("FrontEnd", root.transform);
		root.SetActive(true);
		return built;
	}

	/// <summary>
	/// Screens are created inactive under the root, and their later visibility is left to the
	/// layout.
	/// </summary>
	protected static GUIEd_Screen Screen(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = parent;
		return go.AddComponent<GUIEd_Screen>();
	}

	protected static GUIEd_Object Object(string name, Transform parent, float x, float y, float width, float height,
		AnchorMode mode = AnchorMode.Dock)
	{
		return Make<GUIEd_Object>(name, o =>
		{
			o.transform.localPosition = new Vector3(x, y, 0);
			o.width = width;
			o.height = height;
			o.anchorModeH = o.anchorModeV = mode;
		}, parent);
	}

	protected static void Click(Vector2 point)
	{
		Program.ClickAt(point);
	}
}
