using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A checkpoint at a distance along the track. Passing the next one adds time and counts it; the
/// first, at the start line, comes round again with each lap.
/// </summary>
public class Checkpoint : MonoBehaviour
{
	public static List<Checkpoint> checkpoints = new List<Checkpoint>();

	public int order;
	public float distance;

	/// <summary>
	/// The next one the player has not passed.
	/// </summary>
	public static Checkpoint nextCheckpoint
	{
		get
		{
			return checkpoints[NextIndex % checkpoints.Count];
		}
	}

	static int NextIndex
	{
		get
		{
			return GameController.Instance.checkpointsReached + 1;
		}
	}

	void OnEnable()
	{
		checkpoints.Add(this);
		checkpoints.Sort((a, b) => a.order.CompareTo(b.order));
	}

	void OnDisable()
	{
		checkpoints.Remove(this);
	}

	void Update()
	{
		GameController game = GameController.Instance;
		if (game == null || game.stage != EStage.RACING || nextCheckpoint != this)
		{
			return;
		}

		float lap = NextIndex / checkpoints.Count;
		if (Vehicle.player.distanceTraveled >= lap * Vehicle.player.track.length + distance)
		{
			game.checkpointsReached++;
			game.AddTime();
		}
	}
}
