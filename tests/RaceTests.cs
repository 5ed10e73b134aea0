/*
 * Drives full races through the simulated engine host and checks steering, speeds, obstacles,
 * checkpoints, the HUD, pausing and the track geometry. The constructor puts every test at the
 * same start: the F1 car, the level loaded and ten frames run. The static helpers turn gestures
 * into host input: PullBack and Launch make the mouse drag, Keys holds or releases keys, and
 * EndRace holds a key chord for one frame. ClearTrack, Behind, Ahead and Beside place the car, a
 * checkpoint approach, obstacles or an AI car, so each test can control what happens next. Most
 * tests call Launch then ClearTrack, so later frames meet only what the test adds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The race as the example builds and starts it.
/// </summary>
public class RaceTests : EngineTest
{
	public RaceTests()
	{
		// Set before Levels.Start so that the race builds with the F1. The HUD test reads the F1
		// personal best by name, which depends on this choice.
		PlayerData.playerVehicle = EVehicle.F1;
		// Sets a private static flag on HUD through reflection so that the steer tutorial can
		// show. TheHudShowsDistanceRecordSpeedoAndTutorials expects it to be visible after launch.
		typeof(HUD).GetField("showSteerTutorial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
		Levels.Start();
		Host.Frames(10);
	}

	static GameController Game { get { return GameController.Instance; } }
	static Vehicle Player { get { return Vehicle.player; } }
	static HUD Hud { get { return HUD.Instance; } }

	/// <summary>
	/// Holds the mouse at (512, 400) and drags it to (512, 100), a 300-pixel pull at scale 1.
	/// Twenty frames then run with the button still held, so the game stays in its pullback stage
	/// until the caller releases.
	/// </summary>
	static void PullBack(float screenScale = 1f)
	{
		Host.SetMouse(512 * screenScale, 400 * screenScale);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouse(512 * screenScale, 100 * screenScale);
		Host.Frames(20);
	}

	static void Launch()
	{
		PullBack();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	/// <summary>
	/// Only the obstacle list is emptied. Cars and checkpoints stay, and the checkpoint tests rely
	/// on that.
	/// </summary>
	static void ClearTrack()
	{
		TrackManager.Instance.obstacles.Clear();
	}

	/// <summary>
	/// Puts the car at the lane node nearest the checkpoint, then moves it back 0.3 so the next
	/// frames carry it across.
	/// </summary>
	static void Behind(Checkpoint checkpoint, Track lane)
	{
		Player.SetPos(lane.GetClosestNodeIndex(checkpoint.transform.position), 0f, lane);
		Player.Move(-0.3f);
	}

	/// <summary>
	/// Keypad4, Keypad2 and Z together end the race. Keys are released a frame later so that the
	/// chord takes effect only once.
	/// </summary>
	static void EndRace()
	{
		Keys(true, KeyCode.Keypad4, KeyCode.Keypad2, KeyCode.Z);
		Host.Frame();
		Keys(false, KeyCode.Keypad4, KeyCode.Keypad2, KeyCode.Z);
		Host.Frame();
	}

	/// <summary>
	/// Places the obstacle by distance on the player's own lane, measured from where the car is
	/// now.
	/// </summary>
	static Obstacle Ahead(EObstacle type, float distance)
	{
		Obstacle obstacle = GameResourceManager.Get<Obstacle>("Obstacle");
		obstacle.type = type;
		TrackManager.Instance.AddTrackItem(obstacle, Player.distanceTraveled + distance, Player.track, false);
		return obstacle;
	}

	static void Click(string name)
	{
		Program.Click(name);
	}

	static void Keys(bool down, params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
			Host.SetKey(key, down);
	}

	[Fact]
	public void PullingBackAndReleasingLaunchesTheCar()
	{
		PullBack();

		Assert.Equal(EStage.PULLBACK, Game.stage);
		Assert.Equal(ECamType.PULLBACK, VehicleCam.Instance.camType);
		Assert.True(Game.pullbackLine.visible);
		// The line length is a fraction and is not in pixels.
		// ThePullIsMeasuredOnTheScreenAsTheRaceStarts depends on that.
		Assert.InRange(Game.pullbackLine.lineLength, 0.5f, 0.85f);

		Host.SetMouseButton(0, false);
		Host.Frame();

		Assert.Equal(EStage.RACING, Game.stage);
		Assert.False(Game.pullbackLine.visible);
		Assert.InRange(Player.speed, 1.5f, 2.5f);
		// A new race starts with 20 seconds, checked to one decimal place.
		Assert.Equal(20f, Game.timeRemaining, 1);
		Assert.Equal(ECamType.BEHIND, VehicleCam.Instance.camType);
		Assert.Contains(Host.Objects, go => go.name == "Sound IngameLoop1" && go.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void ThePullIsMeasuredOnTheScreenAsTheRaceStarts()
	{
		Host.LoadLevel("Game");
		Host.SetScreen(512, 384);
		Host.Frames(10);

		// A half-size drag on a half-size screen still gives a long pull line, so the pull is
		// measured against the screen size and not in raw pixels.
		PullBack(0.5f);

		Assert.InRange(Game.pullbackLine.lineLength, 0.7f, 0.85f);
	}

	[Fact]
	public void TheCarReachesTopSpeedAndChangesLanesWhereThereIsOne()
	{
		Launch();
		ClearTrack();
		// Ninety frames are enough to reach top speed 2 on the cleared track. The car starts on
		// lane 2.
		Host.Frames(90);
		Assert.Equal(2f, Player.speed);
		Assert.Equal(2, Player.track.trackIndex);

		// Holding D leaves the car on lane 2, since no lane lies that way.
		Keys(true, KeyCode.D);
		Host.Frame();
		Assert.Equal(2, Player.track.trackIndex);
		Keys(false, KeyCode.D);

		Keys(true, KeyCode.LeftArrow);
		Host.Frame();
		Assert.Equal(1, Player.track.trackIndex);
		// Holding the key for 30 frames moves the car on to lane 0, so a held key keeps changing
		// lanes.
		Host.Frames(30);
		Assert.Equal(0, Player.track.trackIndex);
		Keys(false, KeyCode.LeftArrow);

		Vehicle ai = TrackManager.Instance.vehicles.First(v => v.isAI);
		Assert.NotEqual(ai.speed, ai.speed_banded);
	}

	static void RunUntilHit(Obstacle obstacle)
	{
		// Gives up after 30 frames, and the assert then fails with the obstacle still not hit.
		for (int i = 0; i < 30 && !obstacle.hit; i++)
			Host.Frame();
		Assert.True(obstacle.hit);
	}

	[Fact]
	public void ObstaclesSlowBoostAndFillTheBurnout()
	{
		Launch();
		ClearTrack();
		Host.Frames(60);

		RunUntilHit(Ahead(EObstacle.Barrier, 0.3f));
		// A barrier takes the speed from 2 down to 1.4.
		Assert.Equal(1.4f, Player.speed, 3);
		Host.Frame();
		// The speedo is checked one frame after the hit, when the HUD has moved it from the
		// origin.
		Assert.NotEqual(Vector3.zero, Hud.gui_speedo.transform.position);

		Host.Frames(30);
		RunUntilHit(Ahead(EObstacle.Boost, 0.3f));
		Assert.Equal(Player.topSpeed + Vehicle.BOOST, Player.speed, 3);

		// One pickup short of a burnout, so the next pickup starts one. The count resets to 0,
		// burnout is above 0.9, and the boosted speed is kept.
		Player.numPickupsCollected = Vehicle.PICKUPS_PER_BURNOUT - 1;
		Ahead(EObstacle.Pickups, 0.3f);
		Host.Frames(10);
		Assert.Equal(0, Player.numPickupsCollected);
		Assert.True(Player.burnout > 0.9f);
		Assert.Equal(Player.topSpeed + Vehicle.BOOST, Player.speed);
	}

	[Fact]
	public void CheckpointsAddLessTimeEachAndTheRaceEndsWhenTimeRunsOut()
	{
		Launch();
		ClearTrack();
		float start = Game.timeRemaining;

		Behind(Checkpoint.checkpoints[1], Player.track);
		Host.Frames(10);
		Assert.Equal(1, Game.checkpointsReached);
		// The range is the first top-up of 20, less the frame time that ran in between. The second
		// range, 38 to 38.5, fits 20 + 19, less that time again, in line with the falling top-ups
		// in TimeTopUpsFallToAFloor.
		Assert.InRange(Game.timeRemaining - start, 19.5f, 20f);

		Behind(Checkpoint.checkpoints[2], Player.track);
		Host.Frames(10);
		Assert.Equal(2, Game.checkpointsReached);
		Assert.InRange(Game.timeRemaining - start, 38f, 38.5f);
		Assert.Same(Checkpoint.checkpoints[3], Checkpoint.nextCheckpoint);

		EndRace();

		Assert.Equal(EStage.RESULTS, Game.stage);
		Assert.Equal("Results", Facades<FlowFacade>.Instance.location);
		Assert.True(Facades<GUILayoutFacade>.Instance.currentScreen.name == "Results");
		Host.Frame();
		Assert.Equal(ECamType.CIRCLE, VehicleCam.Instance.camType);
	}

	[Fact]
	public void ACheckpointCountsWhereItStandsOnAnyLane()
	{
		Launch();
		ClearTrack();
		// The car is put on lane 0 while the checkpoint is reached through its position. A count
		// on the first frame would be too early, so the test checks 0 first and 1 after ten
		// frames.
		Behind(Checkpoint.checkpoints[1], TrackManager.Instance.tracks[0]);

		Host.Frame();
		Assert.Equal(0, Game.checkpointsReached);
		Host.Frames(10);
		Assert.Equal(1, Game.checkpointsReached);
	}

	[Fact]
	public void AnObstacleComesBackOnceOutOfTheActiveArea()
	{
		Launch();
		ClearTrack();
		Host.Frames(30);
		Obstacle pickup = Ahead(EObstacle.Pickups, 0.3f);
		RunUntilHit(pickup);
		// A hit pickup hides its renderer. Thirty frames later it is reset to unhit and visible,
		// once it has left the active area.
		Assert.False(pickup.renderer.enabled);

		Host.Frames(30);
		Assert.False(pickup.hit);
		Assert.True(pickup.renderer.enabled);

		// Moves the car back just behind the restored pickup. The camera is snapped to it before
		// running on, and a second collection brings the count to 2.
		Player.SetPos(pickup.nodeIndex, pickup.normSegProgress);
		Player.Move(-0.3f);
		VehicleCam.Instance.SnapToTarget();
		RunUntilHit(pickup);
		Assert.Equal(2, Player.numPickupsCollected);
	}

	[Fact]
	public void AnObstacleOutsideTheActiveAreaActsOnceOnACar()
	{
		Launch();
		ClearTrack();
		Host.Frames(30);
		Vehicle ai = Beside(Player, 8f);
		ai.numPickupsCollected = 0;
		// The pickup is placed 8.15 ahead, just beyond the AI car at 8. It is outside the active
		// area but still hits that car, and it counts exactly once.
		Obstacle pickup = Ahead(EObstacle.Pickups, 8.15f);

		Host.Frames(40);

		Assert.False(Game.IsInActiveArea(pickup.transform.position));
		Assert.True(pickup.hit);
		Assert.Equal(1, ai.numPickupsCollected);
	}

	[Fact]
	public void AnEndedRaceKeepsItsDistanceAsTheBestWhereItBeatsIt()
	{
		Launch();
		ClearTrack();
		Host.Frames(30);
		float distance = Player.distanceTraveled;

		EndRace();
		Assert.Equal(distance, PlayerData.GetPersonalBest(EVehicle.F1));

		// A second ending with a shorter distance of 1 must leave the stored best unchanged.
		Game.stage = EStage.RACING;
		Player.distanceTraveled = 1f;
		Host.Frame();
		Assert.Equal(EStage.RESULTS, Game.stage);
		Assert.Equal(distance, PlayerData.GetPersonalBest(EVehicle.F1));
	}

	[Fact]
	public void TapsAndSwipesSteerOutsideTheTopBorderAndThePause()
	{
		Launch();
		ClearTrack();
		Host.Frames(30);

		Host.SetMouse(600, 300);
		Host.SetMouseButton(0, true);
		Host.Frame();
		// A 20-pixel leftward drag changes the lane from 2 to 1. Dragging on to 400 in the same
		// press does not change it again.
		Host.SetMouse(580, 300);
		Host.Frame();
		Assert.Equal(1, Player.track.trackIndex);
		Host.SetMouse(400, 300);
		Host.Frames(30);
		Host.SetMouseButton(0, false);
		Host.Frame();
		Assert.Equal(1, Player.track.trackIndex);

		// A tap at y 8 lies in the top border, and a tap while paused is ignored. Neither changes
		// the lane, and only the later tap on the right side moves the car to lane 2.
		Program.ClickAt(new Vector2(900, 8));
		Game.paused = true;
		Program.ClickAt(new Vector2(900, 400));
		Game.paused = false;
		Host.Frames(2);
		Assert.Equal(1, Player.track.trackIndex);

		Program.ClickAt(new Vector2(900, 400));
		Assert.Equal(2, Player.track.trackIndex);
	}

	[Fact]
	public void TimeTopUpsFallToAFloor()
	{
		Launch();
		float before = Game.timeRemaining;

		for (int i = 0; i < 20; i++)
			Game.AddTime();

		// Rebuilds the expected total: 20, 19, 18 and so on down, with each top-up no lower than
		// MIN_TIME_TOPUP.
		float added = 0;
		for (int i = 0; i < 20; i++)
			added += Mathf.Max(20f - i, GameController.MIN_TIME_TOPUP);
		Assert.Equal(before + added, Game.timeRemaining, 1);
	}

	[Fact]
	public void ACarThatRunsIntoAnotherIsPushedBackAndSlowed()
	{
		Launch();
		ClearTrack();
		Host.Frames(30);
		Vehicle ai = TrackManager.Instance.vehicles.First(v => v.isAI);
		// Puts the AI car 0.1 ahead on the same lane at speed 1. The player's last impact time is
		// moved back so that no recent impact is on record.
		ai.SetPos(Player.nodeIndex, Player.normSegProgress, Player.track);
		ai.Move(0.1f);
		ai.speed = 1f;
		Player.lastImpactTime = -10f;

		Host.Frame();

		// The banded speed must end at least 0.2 under the AI car's. The 1e-4 allows for float
		// rounding.
		Assert.True(Player.speed_banded <= ai.speed_banded - 0.2f + 1e-4f);
		Assert.True(MathHelper.Distance(Player.transform.position, ai.transform.position) > 0.19f);
		Assert.True(Player.lastImpactTime > 0);
	}

	[Fact]
	public void TheHudShowsDistanceRecordSpeedoAndTutorials()
	{
		// Stores a best of 50 for the F1, which the HUD shows as "050.00".
		PlayerPrefs.SetFloat("PersonalBest_F1", 50f);
		Assert.Equal(new Vector3(0, 400, 0), Hud.gui_mainHud.transform.position);
		Host.Frames(120);
		Assert.True(Hud.gui_tutorial_pullback.visible);

		Launch();
		ClearTrack();
		Host.Frames(30);

		Assert.InRange(float.Parse(Hud.gui_distance.guiText, System.Globalization.CultureInfo.InvariantCulture), Player.distanceTraveled - 0.1f, Player.distanceTraveled);
		Assert.Equal("050.00", Hud.gui_distanceRecord.guiText);
		// The speedo shows the remaining time against 18, as a percentage padded to three digits.
		// For example, 19 s clamps to 1 and shows "100", and 9 s shows "050".
		Assert.Equal(Mathf.Round(100 * Mathf.Clamp01(Game.timeRemaining / 18f)).ToString("000"), Hud.gui_speedoText.guiText);
		Assert.Equal(5, Hud.gui_pips.Count(p => p.visible));
		Assert.False(Hud.gui_tutorial_pullback.visible);
		Assert.True(Hud.gui_tutorial_steer.visible);
		Assert.Equal(Vector3.zero, Hud.gui_mainHud.transform.position);

		// Five pickups must set the reveal image's x scale to 0.25.
		Player.numPickupsCollected = 5;
		Host.Frame();
		Assert.Equal(0.25f, Hud.gui_pickupMask.transform.Find("pickupReveal/image anchor/image").localScale.x);
	}

	[Fact]
	public void PauseStopsTimeAndItsPanelLeadsOn()
	{
		Launch();
		Click("Pause");
		Assert.True(Game.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Hud.gui_pausePanel.visible);

		Click("Terms");
		Host.Frame();
		Assert.Contains("Back", GUI.shown);
		Assert.Contains(GUI.shown, text => text.StartsWith("Terms and Conditions"));
		Host.PressButton("Back");
		Host.Frames(2);
		Assert.DoesNotContain("Back", GUI.shown);

		string output = Printed(() => { Click("Cookies"); Click("Privacy"); });
		Assert.Contains("OpenURL: http://localhost/cookies", output);
		Assert.Contains("OpenURL: http://localhost/privacy", output);

		Click("Menu");
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal("FrontEnd", Facades<FlowFacade>.Instance.location);
		// The old controller is destroyed, so the engine's object check is false. The time scale
		// goes back to 1.
		Assert.False(GameController.Instance);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void RestartStartsTheRaceAgain()
	{
		Launch();
		GameController first = Game;
		Click("Pause");

		Click("Restart");
		Host.Frames(10);

		// Restart destroys the running controller and builds a new one at INTRO with the pause
		// cleared.
		Assert.False(first);
		Assert.Equal(EStage.INTRO, Game.stage);
		Assert.Equal("HUD", Facades<FlowFacade>.Instance.location);
		Assert.False(Game.paused);
		Assert.False(Hud.gui_pausePanel.visible);
	}

	[Fact]
	public void DebugKeysSwitchTheVehicleOrQuit()
	{
		Keys(true, KeyCode.Keypad4, KeyCode.Keypad2, KeyCode.E);
		Host.Frame();
		Keys(false, KeyCode.E);
		Host.Frames(2);
		EVehicle next = PlayerData.playerVehicle;
		Assert.NotEqual(EVehicle.F1, next);
		// The player object is named after the new vehicle value with "(Clone)" added.
		Assert.Equal(next + "(Clone)", Player.name);

		Keys(true, KeyCode.Escape);
		Host.Frame();
		Keys(false, KeyCode.Keypad4, KeyCode.Keypad2, KeyCode.Escape);
		Assert.Equal("FrontEnd", Facades<FlowFacade>.Instance.location);
	}

	[Fact]
	public void TheCameraFollowsTheStages()
	{
		Assert.Equal(ECamType.INTRO, VehicleCam.Instance.camType);
		Host.Frames(90);
		Assert.Equal(ECamType.BEHIND, VehicleCam.Instance.camType);

		Launch();
		ClearTrack();
		// After the end-race chord and a frame with speed set to 1, the stage stays at RACING and
		// the camera switches to its checkpoint view.
		Player.SetPos(19.5f, Player.track);
		Keys(true, KeyCode.Keypad4, KeyCode.Keypad2, KeyCode.Z);
		Host.Frame();
		Keys(false, KeyCode.Keypad4, KeyCode.Keypad2, KeyCode.Z);
		Player.speed = 1f;
		Host.Frame();

		Assert.Equal(ECamType.CHECKPOINT, VehicleCam.Instance.camType);
		Assert.Equal(EStage.RACING, Game.stage);
	}

	[Fact]
	public void TracksAreGeneratedFromTheMesh()
	{
		TrackManager manager = TrackManager.Instance;
		Track inner = manager.tracks[0];
		Assert.InRange(inner.length, 113f, 120f);
		// GetPos(node, progress) runs from a node at 0 to the next node at 1.
		Assert.Equal(inner.nodes[5], inner.GetPos(5, 0));
		Assert.Equal(inner.nodes[6], inner.GetPos(5, 1));

		// A point on the negative z axis at the inner lane's radius. The brute-force nearest node
		// has to match GetClosestNodeIndex and GetClosestTrack, and the heading there is 90
		// degrees.
		Vector3 point = new Vector3(0, 0, -(Levels.TRACK_RADIUS - global::Track.WIDTH));
		int nearest = Enumerable.Range(0, inner.nodes.Length).OrderBy(i => MathHelper.Distance(inner.nodes[i], point)).First();
		Assert.Equal(nearest, inner.GetClosestNodeIndex(point));

		int nodeIndex;
		Assert.Same(inner, manager.GetClosestTrack(point, out nodeIndex));
		Assert.Equal(nearest, nodeIndex);
		Assert.Equal(90f, inner.GetAngles(nearest, 0.5f).y, 0);
	}

	[Fact]
	public void PickupsDuringABurnoutExtendItUpToItsFullLength()
	{
		Launch();
		Player.numPickupsCollected = Vehicle.PICKUPS_PER_BURNOUT - 1;
		Player.PickupCollected();
		float started = Player.lastBurnoutTime;

		// A pickup right after the burnout starts leaves its start time alone. Thirty frames
		// later, another pickup moves the start on by 0.2, and the count stays at 0.
		Player.PickupCollected();
		Assert.Equal(started, Player.lastBurnoutTime);

		Host.Frames(30);
		Player.PickupCollected();
		Assert.Equal(started + 0.2f, Player.lastBurnoutTime, 4);
		Assert.Equal(0, Player.numPickupsCollected);
	}

	static Vehicle Beside(Vehicle vehicle, float ahead)
	{
		Vehicle ai = TrackManager.Instance.vehicles.First(v => v.isAI);
		ai.SetPos(vehicle.nodeIndex, vehicle.normSegProgress, vehicle.track);
		ai.Move(ahead);
		return ai;
	}

	[Fact]
	public void ABurningCarPushesOthersAside()
	{
		Launch();
		ClearTrack();
		Host.Frames(30);
		Vehicle ai = Beside(Player, 0.1f);
		// Setting the burnout time to now makes the player burn. The AI car 0.1 ahead is pushed to
		// another lane in the same frame.
		Player.lastBurnoutTime = Time.time;

		Host.Frame();

		Assert.NotEqual(Player.track, ai.track);
		Assert.Equal(Time.time, ai.lastCollisionTime);
	}

	[Fact]
	public void ACarChangingLanesMovesASmallerOneAside()
	{
		Launch();
		ClearTrack();
		Host.Frames(30);
		Vehicle ai = Beside(Player, 0.1f);
		// Both cars move down one lane. The bigger player, at offset 0.5, then pushes the size-1
		// AI car on down to lane 0.
		ai.ChangeLane(-1);
		Player.size = 3;
		ai.size = 1;

		Player.ChangeLane(-1);
		Player.normXOffset = 0.5f;
		ai.normXOffset = 0f;
		Host.Frame();

		Assert.Equal(1, Player.track.trackIndex);
		Assert.Equal(0, ai.track.trackIndex);
		Assert.Equal(Time.time, ai.lastCollisionTime);
	}

	[Fact]
	public void MovingAlongATrackCrossesNodesBothWays()
	{
		Track track = TrackManager.Instance.tracks[1];
		int node = track.nodes.Length - 1;
		float progress = 0.5f;

		// Starting halfway along the last segment, this goes half that segment plus a quarter of
		// segment 0. The position wraps to node 0 at 0.25, and going back half of segment 0
		// returns to the last node past its midpoint.
		track.IncSegDist(ref progress, ref node, track.GetSegLength(node) * 0.5f + track.GetSegLength(0) * 0.25f);
		Assert.Equal(0, node);
		Assert.Equal(0.25f, progress, 3);

		track.IncSegDist(ref progress, ref node, -track.GetSegLength(0) * 0.5f);
		Assert.Equal(track.nodes.Length - 1, node);
		Assert.True(progress > 0.5f && progress < 1f);
	}
}
