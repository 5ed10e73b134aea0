using UnityEngine;

/// <summary>
/// A barrier, boost or pickup on a lane; a vehicle hits it once, and it comes back once it leaves
/// the player's active area, so each lap has it again.
/// </summary>
public class Obstacle : TrackItem
{
	public const float COLLISION_RADIUS = 0.1f;

	public EObstacle type;

	[System.NonSerialized]
	public bool hit;

	bool _wasInActiveArea;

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
		bool inActiveArea = GameController.Instance.IsInActiveArea(transform.position);
		if (hit && _wasInActiveArea && !inActiveArea)
			SetHit(false);
		_wasInActiveArea = inActiveArea;
	}

	void SetHit(bool value)
	{
		hit = value;
		Renderer shown = renderer;
		if (shown != null)
			shown.enabled = !value;
	}
}
