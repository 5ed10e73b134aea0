using UnityEngine;

/// <summary>
/// The player's choices and records; personal bests are kept in PlayerPrefs.
/// </summary>
public static class PlayerData
{
	public static EVehicle playerVehicle = EVehicle.F1;

	public static float GetPersonalBest(EVehicle vehicle)
	{
		return PlayerPrefs.GetFloat("PersonalBest_" + vehicle, 0f);
	}

	/// <summary>
	/// Keeps the distance as the vehicle's personal best where it beats it.
	/// </summary>
	public static void SetPersonalBest(EVehicle vehicle, float distance)
	{
		if (distance > GetPersonalBest(vehicle))
			PlayerPrefs.SetFloat("PersonalBest_" + vehicle, distance);
	}
}
