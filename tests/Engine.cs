using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, with no facades.
/// </summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		Host.Reset();
		Host.SetScreen(1024, 768);
		Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LaneRacerTests", System.Guid.NewGuid().ToString());
		Facades<GUILayoutFacade>.Instance = null;
		Facades<LocalisationFacade>.Instance = null;
		Facades<FlowFacade>.Instance = null;
		GUIEd_Layout.Instance = null;
	}

	/// <summary>
	/// What the action printed to standard output.
	/// </summary>
	protected static string Printed(System.Action action)
	{
		System.IO.StringWriter output = new System.IO.StringWriter();
		System.IO.TextWriter console = System.Console.Out;
		System.Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			System.Console.SetOut(console);
		}
		return output.ToString();
	}

	/// <summary>
	/// A GameObject built inactive, its fields set, then activated, as a scene load does.
	/// </summary>
	protected static T Make<T>(string name, System.Action<T> set = null, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent;
		T component = go.AddComponent<T>();
		if (set != null)
			set(component);
		go.SetActive(true);
		return component;
	}
}
