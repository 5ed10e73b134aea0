using UnityEngine;

/// <summary>
/// Starts the GUI of a scene: refreshes the layout and enters its first screen through the flow.
/// </summary>
public class GameSceneInitialise : MonoBehaviour
{
	public static void InitialiseGUI(GUIEd_Layout layout)
	{
		layout.Refresh();
		Facades<FlowFacade>.Instance.ChangeLocation(layout.CurrentScreen.name, null, null);
	}

	public void Initialise(GUIEd_Layout layout)
	{
		InitialiseGUI(layout);
	}
}
