using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the race and runs a script from standard input, one command a line:
/// frames N, mouse X Y, down, up, key NAME, unkey NAME, click NAME, button LABEL.
/// </summary>
public static class Program
{
	const float FRAME_TIME = 1f / 30f;

	public static void Main(string[] args)
	{
		Levels.Start();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string argument = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
				case "frames":
					Host.Frames(int.Parse(argument), FRAME_TIME);
					Console.WriteLine(State());
					break;
				case "mouse":
					string[] xy = argument.Split(' ');
					Host.SetMouse(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					break;
				case "down":
					Host.SetMouseButton(0, true);
					break;
				case "up":
					Host.SetMouseButton(0, false);
					break;
				case "key":
					Host.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), argument), true);
					break;
				case "unkey":
					Host.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), argument), false);
					break;
				case "click":
					Click(argument);
					break;
				case "button":
					Host.PressButton(argument);
					Host.Frame(FRAME_TIME);
					break;
				case "":
					break;
				default:
					Console.WriteLine("unknown command: " + line);
					break;
			}
		}
	}

	/// <summary>
	/// Presses and releases mouse button 0 over the centre of the shown GUI object of that name.
	/// </summary>
	public static void Click(string name)
	{
		foreach (GameObject go in Host.Objects)
		{
			GUIEd_Object guiObject = go.GetComponent<GUIEd_Object>();
			if (guiObject != null && go.name == name && go.activeInHierarchy && guiObject.visible)
			{
				ClickAt(guiObject.screenBounds.center);
				return;
			}
		}
		Console.WriteLine("no GUI object shown named " + name);
	}

	/// <summary>
	/// Presses and releases mouse button 0 over the point (pixels, top-left origin), a frame each.
	/// </summary>
	public static void ClickAt(Vector2 point)
	{
		Host.SetMouse(point.x, UnityEngine.Screen.height - point.y);
		Host.SetMouseButton(0, true);
		Host.Frame(FRAME_TIME);
		Host.SetMouseButton(0, false);
		Host.Frame(FRAME_TIME);
	}

	public static string State()
	{
		GameController game = GameController.Instance;
		Vehicle player = Vehicle.player;
		if (game == null || player == null)
			return string.Format("t={0:0.00} location={1} (no race)", Time.time, Facades<FlowFacade>.Instance.location);

		HUD hud = HUD.Instance;
		return string.Format(CultureInfo.InvariantCulture,
			"t={0:0.00} stage={1} location={2} vehicle={3} distance={4:0.00} speed={5:0.00} lane={6} timeLeft={7:0.00} checkpoints={8} pickups={9} burnout={10:0.00} paused={11} cam={12} hud=[{13} | {14} | {15}]",
			Time.time, game.stage, Facades<FlowFacade>.Instance.location, PlayerData.playerVehicle, player.distanceTraveled,
			player.speed, player.track.trackIndex, game.timeRemaining, game.checkpointsReached, player.numPickupsCollected,
			player.burnout, game.paused, VehicleCam.Instance.camType,
			hud.gui_distance.guiText, hud.gui_distanceRecord.guiText, hud.gui_speedoText.guiText);
	}
}
