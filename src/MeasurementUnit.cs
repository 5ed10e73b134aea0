/*
 * Lists the units a measurement can use: pixels or percent.
 */
using DeepThought;
using LitJson;
using UnityEngine;

public enum MeasurementUnit
{
	Pixels,
	Percent
}
