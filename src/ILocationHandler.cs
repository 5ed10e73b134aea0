/*
 * Contract for location-change handlers. Each may rewrite the current location through ref and
 * exposes a priority.
 */
using System;
using LitJson;
using UnityEngine;
using DeepThought;

public interface ILocationHandler
{
	void ChangeLocation(String previous, ref String current, String linkName, JsonData linkData, JsonData currentLocationData);
	int locationChangePriority { get; }
}
