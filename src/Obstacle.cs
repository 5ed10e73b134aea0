using UnityEngine;

/// <summary>
/// A barrier, boost or pickup on a lane; a vehicle hits it once.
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

		hit = true;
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

		Renderer shown = renderer;
		if (shown != null)
			shown.enabled = false;
	}
}
