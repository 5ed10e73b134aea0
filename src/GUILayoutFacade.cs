using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using SRF;

/// <summary>
/// The GUI as the game sees it: the layout's screens and fonts, which screen is shown and
/// whether input is taken. Shows the screen named like each new location.
/// </summary>
public class GUILayoutFacade : ILocationHandler
{
	public GUIEd_Layout layout;
	public bool isInteractive = true;
	public bool isRefreshing;
	public GUIEd_Screen currentScreen;
	public GUIFont[] fonts;

	List<GUIEd_Screen> _screens = new List<GUIEd_Screen>();
	int _screenIndex;

	public GUILayoutFacade(GUIEd_Layout layout)
	{
		this.layout = layout;
		_screenIndex = layout.currentScreen;

		// The fonts load in OnLocalisationLoaded, once the layout's language is known.
		fonts = new GUIFont[layout.fonts.Length];
		for (int i = 0; i < fonts.Length; i++)
		{
			fonts[i] = new GUIFont(layout.fonts[i]);
		}

		// A layout refreshed again keeps its screens and state.
		GUILayoutFacade previous = Facades<GUILayoutFacade>.Instance;
		if (previous != null && previous.layout == layout)
		{
			_screens = previous._screens;
			currentScreen = previous.currentScreen;
			isInteractive = previous.isInteractive;
		}

		Facades<GUILayoutFacade>.Instance = this;
	}

	public float ScreenWidth
	{
		get
		{
			return Screen.width;
		}
	}

	public float ScreenHeight
	{
		get
		{
			return Screen.height;
		}
	}

	public int locationChangePriority
	{
		get
		{
			return 0;
		}
	}

	public void AddScreen(GUIEd_Screen screen)
	{
		if (!_screens.Contains(screen))
		{
			_screens.Add(screen);
		}
	}

	public void RemoveScreen(GUIEd_Screen screen)
	{
		_screens.Remove(screen);
		if (currentScreen == screen)
		{
			currentScreen = null;
		}
	}

	public void Update()
	{
		layout.gameObject.BroadcastMessage("UpdateNodeValues", SendMessageOptions.DontRequireReceiver);

		if (layout.refresh)
		{
			layout.refresh = false;
			// A refresh for another language keeps the shown screen; a new screen index shows that screen.
			GUIEd_Screen shown = currentScreen == null || layout.currentScreen != _screenIndex ? layout.CurrentScreen : currentScreen;
			layout.Refresh();

			GUILayoutFacade refreshed = Facades<GUILayoutFacade>.Instance;
			refreshed.isRefreshing = true;
			Facades<FlowFacade>.Instance.ChangeLocation(shown.name, null, null);
			refreshed.isRefreshing = false;
		}
	}

	/// <summary>
	/// Loads the fonts again where the language changed, and lays out every text again.
	/// </summary>
	public void OnLocalisationLoaded(bool languageChanged)
	{
		if (languageChanged)
		{
			foreach (GUIFont font in fonts)
			{
				font.LoadAndInitialise();
			}
		}

		foreach (GUIEd_Object guiObject in layout.GetComponentsInChildren<GUIEd_Object>(true))
		{
			guiObject.RefreshText();
		}
	}

	public void ChangeLocation(String previous, ref String current, String linkName, JsonData linkData, JsonData currentLocationData)
	{
		GUIEd_Screen next = null;
		foreach (GUIEd_Screen screen in _screens)
		{
			if (screen != null && screen.name == current)
			{
				next = screen;
				break;
			}
		}

		if (next == null)
		{
			Debug.LogWarning("GUILayoutFacade: no screen for location " + current);
			return;
		}

		if (currentScreen != null)
		{
			currentScreen.Deactivate();
		}

		currentScreen = next;
		next.Activate();

		if (!next.selfControlled && next.onScreenActivated != null)
		{
			next.onScreenActivated(currentLocationData, linkName, linkData);
		}
	}
}
