/*
 * Defines resource-set bit flags, where ALL = FRONT_END | GAME = 3, and an enum that mirrors them.
 */
using UnityEngine;

public static class ResourceSetFlags
{
	public const int FRONT_END = 1 << 0;
	public const int GAME = 1 << 1;
	public const int ALL = FRONT_END | GAME;
};

public enum ResourceSet
{
	FrontEnd = ResourceSetFlags.FRONT_END,
	Game = ResourceSetFlags.GAME,
	All = ResourceSetFlags.ALL
}
