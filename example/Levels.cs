/*
 * Builds the host-side race from code. Three vehicle prefabs, an obstacle and a burnout trail are
 * registered with Host as assets, then the two level builders are registered and both levels are
 * loaded. Each builder creates its root inactive, adds components whose fields are filled through
 * Add's callback, and activates the root last. BuildMain makes the persistent GUI: a camera, a
 * font, the layout and three screens, one of which is the HUD. BuildGame makes three concentric
 * lanes, a ring mesh, the camera, the controller and checkpoints. Track geometry is cached in
 * static arrays, so only the first Game build generates it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's part of the race: the two levels as a scene load builds them (objects inactive,
/// fields set, then activated), the prefabs, and the start.
/// </summary>
public static class Levels
{
	/// <summary>
	/// The centre lane's radius; the other lanes and the mesh edges are offset from it in whole or
	/// half Track.WIDTH steps.
	/// </summary>
	public const float TRACK_RADIUS = 19f;
	const float VERTEX_SPACING = 0.3f;
	/// <summary>
	/// Points per ring, so that neighbours lie about VERTEX_SPACING apart: 2π·19/0.3 ≈ 397.9, which
	/// rounds to 398.
	/// </summary>
	static readonly int STEPS = Mathf.RoundToInt(2 * Mathf.PI * TRACK_RADIUS / VERTEX_SPACING);
	/// <summary>
	/// Distances along the centre track (index 1) at which BuildGame places checkpoints, in order;
	/// the one at 0 sits at the start.
	/// </summary>
	static readonly float[] CHECKPOINT_DISTANCES = { 0f, 20f, 40f, 60f, 80f, 100f };
	/// <summary>
	/// One entry per track, kept across builds: [0] is its nodes and [1] its Bézier controls; an
	/// entry stays null until that track has been generated once.
	/// </summary>
	static Vector3[][][] bakedTracks = new Vector3[3][][];
	/// <summary>
	/// Track lengths that match the entries of bakedTracks.
	/// </summary>
	static float[] bakedLengths = new float[3];

	/// <summary>
	/// Registers the prefabs and the levels, then loads Main and Game.
	/// </summary>
	public static void Start()
	{
		RegisterPrefabs();
		Host.RegisterLevel("Main", BuildMain);
		Host.RegisterLevel("Game", BuildGame);
		// Main loads before Game, so the GUI with its HUD is built before the race objects.
		Host.LoadLevel("Main");
		Host.LoadLevel("Game");
	}

	/// <summary>
	/// Adds the component and runs set on it before returning, so callers fill its fields while its
	/// object may still be inactive; with a null set the component is only added.
	/// </summary>
	static T Add<T>(GameObject go, System.Action<T> set = null) where T : Component
	{
		T component = go.AddComponent<T>();
		if (set != null)
			set(component);
		return component;
	}

	/// <summary>
	/// The default new Vector3() is the zero vector, so a child with no position sits at its
	/// parent's origin.
	/// </summary>
	static GameObject Child(string name, Transform parent, Vector3 localPosition = new Vector3())
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	// PREFABS

	static void RegisterPrefabs()
	{
		// The arguments are the human and AI top speeds, the acceleration and the size; the F1 has
		// the highest speeds and the Truck the largest size.
		Vehicle("F1", 2.0f, 1.8f, 1.2f, 1);
		Vehicle("Buggy", 1.8f, 1.6f, 1.0f, 2);
		Vehicle("Truck", 1.6f, 1.4f, 0.8f, 3);

		GameObject obstacle = new GameObject("Obstacle");
		Host.RegisterAsset("Obstacle", obstacle);
		Add<MeshRenderer>(obstacle);
		Add<Obstacle>(obstacle);

		GameObject trail = new GameObject("BurnoutTrail");
		Host.RegisterAsset("BurnoutTrail", trail);
		// The trail is registered disabled.
		Add<TrailRenderer>(trail, t => { t.startWidth = 0.02f; t.time = 0.3f; t.enabled = false; });
	}

	/// <summary>
	/// Registers a prefab whose "turn" child carries four wheels and two trail containers. Sound
	/// names derive from name: "F1" gives the loops "F1_idle" and "F1_engine".
	/// </summary>
	static void Vehicle(string name, float topSpeedHuman, float topSpeedAI, float acceleration, int size)
	{
		GameObject go = new GameObject(name);
		Host.RegisterAsset(name, go);
		Transform turn = Child("turn", go.transform).transform;
		List<Transform> wheels = new List<Transform>();
		foreach (string wheel in new[] { "wheel FL", "wheel FR", "wheel BL", "wheel BR" })
			wheels.Add(Child(wheel, turn).transform);
		Transform[] trails = { Child("trail L", turn.transform).transform, Child("trail R", turn.transform).transform };

		Add<Vehicle>(go, v =>
		{
			v.topSpeed_Human = topSpeedHuman;
			v.topSpeed_AI = topSpeedAI;
			v.acceleration = acceleration;
			v.size = size;
			v.turn = turn;
			v.wheels = wheels.ToArray();
			// The first two wheels, FL and FR, are the ones given as turning wheels.
			v.wheelTurnL = wheels[0];
			v.wheelTurnR = wheels[1];
			v.idleLoop = name + "_idle";
			v.drivingLoop = name + "_engine";
			v.burnoutTrailContainers = trails;
			v.burnoutTrailName = "BurnoutTrail";
		});
	}

	// MAIN: the GUI, which persists

	static void BuildMain()
	{
		GameObject root = new GameObject("GUI");
		// Kept inactive until every component and screen below it is set up; in Unity, components
		// on inactive objects get Awake and OnEnable only on activation, when their fields are
		// already filled.
		root.SetActive(false);

		GameObject cameraObject = Child("GUI Camera", root.transform);
		Add<Camera>(cameraObject);
		GUIEd_Camera guiCamera = Add<GUIEd_Camera>(cameraObject);

		FontPack font = Add<FontPack>(Child("Font", root.transform), f => f.fontsets = new[] { new FontSet
		{
			name = "default",
			languages = new[] { "EN_UK", "FR_FR" },
			font = (TextAsset)Resources.Load("font"),
			textures = new Texture2D[0]
		} });

		// The layout on the root refers to the camera and the font built just above.
		Add<GUIEd_Layout>(root, l =>
		{
			l.guiCamera = guiCamera;
			l.fonts = new[] { font };
			l.localisation = (TextAsset)Resources.Load("localisation");
			l.screenLocalisationMap = (TextAsset)Resources.Load("screenmap");
		});

		// All three screens come from Screen and so start inactive under the root; Results and
		// FrontEnd each hold only a centred 400×40 title with textid TITLE.
		BuildHud(Screen("HUD", root.transform));
		Gui("title", Screen("Results", root.transform).transform, 0, 0, 400, 40, AnchorMode.Center).textid = "TITLE";
		Gui("title", Screen("FrontEnd", root.transform).transform, 0, 0, 400, 40, AnchorMode.Center).textid = "TITLE";

		root.SetActive(true);
	}

	/// <summary>
	/// The child is deactivated before GUIEd_Screen is added, so the screen stays off even after
	/// its root is activated.
	/// </summary>
	static GUIEd_Screen Screen(string name, Transform parent)
	{
		GameObject go = Child(name, parent);
		go.SetActive(false);
		return Add<GUIEd_Screen>(go);
	}

	/// <summary>
	/// x and y become the local position in pixels; by GUIEd_Object.screenBounds, x moves right and
	/// y moves up from the docked edge. right docks to the right instead of the left and bottom to
	/// the bottom instead of the top; e.g. x = -10 docked right puts the right edge 10 pixels in
	/// from the parent's.
	/// </summary>
	static GUIEd_Object Gui(string name, Transform parent, float x, float y, float width, float height,
		AnchorMode mode = AnchorMode.Dock, bool right = false, bool bottom = false)
	{
		return Add<GUIEd_Object>(Child(name, parent, new Vector3(x, y, 0)), o =>
		{
			o.width = width;
			o.height = height;
			o.anchorModeH = o.anchorModeV = mode;
			o.left = !right;
			o.right = right;
			o.top = !bottom;
			o.bottom = bottom;
		});
	}

	/// <summary>
	/// A 120×40 box docked top-left and labelled with its own name; its GUIEd_Input sends a release
	/// to handler on receiver.
	/// </summary>
	static GUIEd_Object Button(string name, Transform parent, float x, float y, GameObject receiver, string handler)
	{
		GUIEd_Object button = Gui(name, parent, x, y, 120, 40);
		button.guiText = name;
		Add<GUIEd_Input>(button.gameObject, i => i.onReleaseSignals.receivers = new[] { new ReceiverItem(receiver, handler) });
		return button;
	}

	static void BuildHud(GUIEd_Screen screen)
	{
		Transform t = screen.transform;
		GameObject hudObject = screen.gameObject;

		// Stretch on both axes makes it fill the HUD screen; the HUD elements below are placed
		// inside it.
		GUIEd_Object mainHud = Gui("mainHud", t, 0, 0, 0, 0, AnchorMode.Stretch);
		// Docked bottom-left, so y = 10 lifts it 10 pixels above the bottom edge.
		GUIEd_Object speedo = Gui("speedo", mainHud.transform, 10, 10, 200, 100, AnchorMode.Dock, false, true);
		GUIEd_Object speedoText = Gui("speedoText", speedo.transform, 0, 0, 100, 40, AnchorMode.Center);
		List<GUIEd_Object> pips = new List<GUIEd_Object>();
		for (int i = 0; i < 5; i++)
			pips.Add(Gui("pip" + i, speedo.transform, 10 + i * 36, -70, 30, 20));
		// Docked to the top right; (-10, -10) keeps it 10 pixels in from the right edge and 10
		// pixels down from the top.
		GUIEd_Object distance = Gui("distance", mainHud.transform, -10, -10, 200, 40, AnchorMode.Dock, true);
		GUIEd_Object distanceRecord = Gui("distanceRecord", mainHud.transform, -10, -60, 200, 40, AnchorMode.Dock, true);
		GUIEd_Object recordHighlight = Gui("recordHighlight", distanceRecord.transform, 0, 0, 0, 0, AnchorMode.Stretch);
		GUIEd_Object pickupMask = Gui("pickupMask", mainHud.transform, 0, 10, 300, 30, AnchorMode.Center, false, true);
		Child("image", Child("image anchor", Child("pickupReveal", pickupMask.transform).transform).transform);

		GUIEd_Object steer = Gui("tutorial_steer", t, 0, 0, 400, 200, AnchorMode.Center);
		GUIEd_Object pullback = Gui("tutorial_pullback", t, 0, 0, 400, 200, AnchorMode.Center);
		GUIEd_Object pointer = Gui("pointer", pullback.transform, 0, 0, 40, 40, AnchorMode.Center);

		GUIEd_Object pausePanel = Gui("pausePanel", t, 0, 0, 400, 300, AnchorMode.Center);
		string[] links = { "Menu", "Restart", "Terms", "Cookies", "Privacy" };
		List<GUIEd_Object> pauseLinks = new List<GUIEd_Object>();
		for (int i = 0; i < links.Length; i++)
			pauseLinks.Add(Button(links[i], pausePanel.transform, 140, -20 - i * 55, hudObject, "On" + links[i] + "Pressed"));
		Button("Pause", t, 10, -10, hudObject, "OnPausePressed");

		// The tutorial's left, right, hand, pad and pointer children are created inside this
		// callback as the fields are filled.
		Add<HUD>(hudObject, h =>
		{
			h.gui_mainHud = mainHud;
			h.gui_speedo = speedo;
			h.gui_speedoText = speedoText;
			h.gui_pips = pips.ToArray();
			h.gui_distance = distance;
			h.gui_distanceRecord = distanceRecord;
			h.gui_recordHighlight = recordHighlight;
			h.gui_pickupMask = pickupMask;
			h.gui_tutorial_steer = steer;
			h.gui_tutorial_steer_left = Gui("left", steer.transform, 0, 0, 60, 60);
			h.gui_tutorial_steer_right = Gui("right", steer.transform, 0, 0, 60, 60, AnchorMode.Dock, true);
			h.gui_tutorial_steer_hand = Gui("hand", steer.transform, 0, 0, 60, 60, AnchorMode.Center);
			h.gui_tutorial_steer_pad = Gui("pad", steer.transform, 0, 0, 200, 60, AnchorMode.Center, false, true);
			h.gui_tutorial_steer_pad_left = Gui("pad left", h.gui_tutorial_steer_pad.transform, 0, 0, 60, 60);
			h.gui_tutorial_steer_pad_right = Gui("pad right", h.gui_tutorial_steer_pad.transform, 0, 0, 60, 60, AnchorMode.Dock, true);
			h.gui_tutorial_pullback = pullback;
			h.gui_tutorial_pullback_pointer = pointer;
			h.gui_tutorial_pullback_pointer_active = Gui("active", pointer.transform, 0, 0, 40, 40, AnchorMode.Stretch);
			h.gui_tutorial_pullback_hand = Gui("hand", pullback.transform, 0, 0, 60, 60, AnchorMode.Center);
			h.gui_tutorial_pullback_mouse = Gui("mouse", pullback.transform, 0, 0, 60, 60, AnchorMode.Center);
			h.gui_pausePanel = pausePanel;
			h.gui_pauseLinks = pauseLinks.ToArray();
		});
	}

	// GAME: the race

	static void BuildGame()
	{
		GameObject level = new GameObject("Game");
		level.SetActive(false);

		GameObject meshObject = Child("Track Mesh", level.transform);
		MeshFilter filter = Add<MeshFilter>(meshObject, f => f.sharedMesh = TrackMesh());
		Add<MeshRenderer>(meshObject);

		Track[] tracks = new Track[3];
		for (int i = 0; i < tracks.Length; i++)
		{
			// For i = 0, 1 and 2, the radius is one Track.WIDTH inside TRACK_RADIUS, at it, and
			// one width outside, so track 1 is the centre lane.
			float radius = TRACK_RADIUS + (i - 1) * global::Track.WIDTH;
			Transform trackObject = Child("Track " + i, level.transform).transform;
			int index = i;
			tracks[i] = Add<Track>(trackObject.gameObject, track =>
			{
				track.trackIndex = index;
				track.colour = Color.white;
				// Start nodes at steps 0 and 4: the angle 4·2π/398 ≈ 0.063 rad is about 1.2 units
				// of arc, four spacings, at radius 19.
				track.startNodes = new[]
				{
					Child("start 0", trackObject, LanePoint(radius, 0)).transform,
					Child("start 1", trackObject, LanePoint(radius, 4)).transform
				};
			});
		}

		Add<TrackManager>(level, m =>
		{
			m.trackMeshFilter = filter;
			m.bridgeNodes = new Transform[0];
			m.tracks = tracks;
		});

		PullbackLine line = Add<PullbackLine>(Child("Pullback Line", level.transform));
		Add<MeshRenderer>(line.gameObject);

		GameObject cameraObject = Child("Vehicle Camera", level.transform);
		Add<Camera>(cameraObject);
		Add<VehicleCam>(cameraObject, c =>
		{
			c.offset = new Vector3(0, 0.12f, -0.3f);
			c.offset_pulledBack = new Vector3(0, 0.15f, -0.25f);
			c.lookUpAngle = 10f;
			c.targetFOV = VehicleCam.FOV_MIN;
		});

		Add<GameController>(Child("Game Controller", level.transform).gameObject, g =>
		{
			g.pullbackLine = line;
			g.barrierLightMat = new Material();
			g.speedBoostMat = new Material();
		});

		// The level is activated before the tracks get geometry; the checkpoints are then added as
		// active children.
		level.SetActive(true);

		// The editor's bake: the first build generates the tracks, later builds load what it saved.
		for (int i = 0; i < tracks.Length; i++)
		{
			// The first build generates each track and stores its arrays. Every build then assigns
			// the stored arrays, so later builds skip GenerateTrack and their tracks hold the same
			// array objects as the first.
			if (bakedTracks[i] == null)
			{
				tracks[i].GenerateTrack();
				bakedTracks[i] = new[] { tracks[i].nodes, tracks[i].bezierControls };
				bakedLengths[i] = tracks[i].length;
			}
			tracks[i].nodes = bakedTracks[i][0];
			tracks[i].bezierControls = bakedTracks[i][1];
			tracks[i].length = bakedLengths[i];
		}

		for (int i = 0; i < CHECKPOINT_DISTANCES.Length; i++)
		{
			int nodeIndex;
			float progress;
			// Turns a distance into a node index and a fraction of that segment on the centre
			// track; the checkpoint takes its position and angles from them.
			tracks[1].GetNodeIndexAndSegProgress(CHECKPOINT_DISTANCES[i], out nodeIndex, out progress);
			GameObject checkpoint = Child("Checkpoint " + i, level.transform, tracks[1].GetPos(nodeIndex, progress));
			checkpoint.transform.eulerAngles = tracks[1].GetAngles(nodeIndex, progress);
			int order = i;
			// Each checkpoint is deactivated while order is set and then reactivated, so its
			// OnEnable adds it to Checkpoint.checkpoints and re-sorts the list using the order
			// just given.
			checkpoint.SetActive(false);
			Add<Checkpoint>(checkpoint, c => c.order = order);
			checkpoint.SetActive(true);
		}
	}

	/// <summary>
	/// A point on a flat circle of that radius, step/STEPS of a full turn round from +x towards +z;
	/// step STEPS lands back on step 0.
	/// </summary>
	static Vector3 LanePoint(float radius, int step)
	{
		float angle = step * 2 * Mathf.PI / STEPS;
		return new Vector3(radius * Mathf.Cos(angle), 0, radius * Mathf.Sin(angle));
	}

	/// <summary>
	/// A flat ring road: rings of lane-edge vertices a lane width apart.
	/// </summary>
	static Mesh TrackMesh()
	{
		List<Vector3> vertices = new List<Vector3>();
		for (int edge = 0; edge < 4; edge++)
		{
			// Edges at -1.5, -0.5, 0.5 and 1.5 widths bound the three lanes centred on the track
			// radii; this gives 4 × 398 = 1592 vertices, one ring after another.
			float radius = TRACK_RADIUS + (edge - 1.5f) * global::Track.WIDTH;
			for (int step = 0; step < STEPS; step++)
				vertices.Add(LanePoint(radius, step));
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		return mesh;
	}
}
