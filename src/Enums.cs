/*
 * Declares the game's enumerations. Vehicle and VehicleCam compare EStage by declaration order,
 * for example stage < RACING, so its member sequence matters.
 */
using UnityEngine;

public enum EStage
{
	INTRO,
	PULLBACK,
	RACING,
	RESULTS
}

public enum EObstacle
{
	Barrier,
	Boost,
	Pickups
}

public enum EVehicle
{
	F1,
	Buggy,
	Truck
}

public enum JoinDirection
{
	RIGHT,
	LEFT
}

public enum EShadowQuality
{
	None = 0,
	Blob = 5,
	Realtime = 10
}

public enum Fidelity
{
	High,
	Normal,
	Low,
	Count,
	None
}

public enum EStatisticsRule
{
	OVERRIDE_ALWAYS,
	INCREMENT,
	KEEP_HIGHEST,
	KEEP_LOWEST,
	MULTIPLY,
	KEEP_IF_DIRTY,
	NO_RULE
}
