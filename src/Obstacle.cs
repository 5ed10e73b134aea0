using UnityEngine;

/// <summary>
/// A barrier, boost or pickup on a lane; a vehicle hits it once, and it comes back once it is out
/// of the player's active area, so each lap has it again.
/// </summary>
public class Obstacle : TrackItem
{
	public const float COLLISION_RADIUS = 0.1f;

	public EObstacle type;

	[System.NonSerialized]
	public bool hit;

	void Awake()
	{
		collisionRadius = COLLISION_RADIUS;
		collisionRadiusSquared = COLLISION_RADIUS * COLLISION_RADIUS;
	}

	public void Hit(Vehicle vehicle)
	{
		if (hit)
			return;

		SetHit(true);
		switch (type)
		{
			case EObstacle.Barrier:
				vehicle.HitBarrier();
				vehicle.Impact();
				break;

			case EObstacle.Boost:
				vehicle.Boost(true);
				break;

			case EObstacle.Pickups:
				vehicle.PickupCollected();
				break;
		}
	}

	void Update()
	{
		if (hit && !GameController.Instance.IsInActiveArea(transform.position))
			SetHit(false);
	}

	void SetHit(bool value)
	{
		hit = value;
		Renderer shown = renderer;
		if (shown != null)
			shown.enabled = !value;
	}
}
