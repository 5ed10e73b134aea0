using UnityEngine;

/// <summary>
/// A behaviour that drives the GUIEd_Screen beside it.
/// </summary>
public class ScreenBase : MonoBehaviour
{
	public GUIEd_Screen screen
	{
		get
		{
			return GetComponent<GUIEd_Screen>();
		}
	}
}
