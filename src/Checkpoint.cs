using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A checkpoint across the track. The player's car passing the next one, on whatever lane, adds
/// time and counts it; the first, at the start line, comes round again with each lap.
/// </summary>
public class Checkpoint : MonoBehaviour
{
	const float PASS_RADIUS = 1f;
	const float PASS_RADIUS_SQUARED = PASS_RADIUS * PASS_RADIUS;

	public static List<Checkpoint> checkpoints = new List<Checkpoint>();

	public int order;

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

		// Passed once the car is near and past the checkpoint's plane.
		Vector3 position = Vehicle.player.transform.position;
		if (Vector3.Dot(transform.forward, position - transform.position) >= 0 && MathHelper.DistanceSquared(position, transform.position) < PASS_RADIUS_SQUARED)
		{
			game.checkpointsReached++;
			game.AddTime();
		}
	}
}
