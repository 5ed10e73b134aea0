using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

/// <summary>
/// Where the player is in the game's flow. Links lead from one location to another, as the flow
/// resource lists them; a link may load a level.
/// </summary>
public class FlowFacade
{
	static List<ILocationHandler> _handlers = new List<ILocationHandler>();

	public string location;

	JsonData _flow;

	public FlowFacade()
	{
		_flow = ((TextAsset)Resources.Load("flow")).text.LoadJson();
	}

	/// <summary>
	/// A handler replaces the one of its type that was added before.
	/// </summary>
	public static void AddLocationHandler(ILocationHandler handler)
	{
		_handlers.RemoveAll(h => h.GetType() == handler.GetType());
		_handlers.Add(handler);
	}

	public void FollowLink(string link)
	{
		JsonData linkData = _flow.TryGet(location).TryGet("links").TryGet(link);
		if (linkData == null)
		{
			Debug.LogWarning("FlowFacade: no link '" + link + "' from location '" + location + "'");
			return;
		}

		JsonData level = linkData.TryGet("level");
		if (level != null)
		{
			Application.LoadLevel((string)level);
		}

		ChangeLocation((string)linkData["location"], link, linkData);
	}

	/// <summary>
	/// Runs the handlers in locationChangePriority order; each may change the destination.
	/// </summary>
	public void ChangeLocation(string destination, string link, JsonData linkData)
	{
		string previous = location;
		foreach (ILocationHandler handler in _handlers.OrderBy(h => h.locationChangePriority).ToArray())
		{
			handler.ChangeLocation(previous, ref destination, link, linkData, _flow.TryGet(destination));
		}
		location = destination;
	}
}
