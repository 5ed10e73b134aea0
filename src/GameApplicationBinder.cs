/// <summary>
/// Registers the application's facades and the font's node names.
/// </summary>
public static class GameApplicationBinder
{
	public static void BindApplicationNeurons()
	{
		if (Facades<LocalisationFacade>.Instance == null)
		{
			Facades<LocalisationFacade>.Instance = new LocalisationFacade();
		}

		if (Facades<FlowFacade>.Instance == null)
		{
			Facades<FlowFacade>.Instance = new FlowFacade();
		}

		SRF.GUIFont.StaticInitialise();
	}
}
