/*
 * Runs the GUI layout built by GuiTest through frames and checks screen flow, localisation, layout
 * of objects, transitions and gizmos. Host.Frame advances the engine one frame. Flow.FollowLink
 * moves between screens, and the facades expose the current layout, screen and location. The
 * expected values below assume the 1024 by 768 screen set by EngineTest.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

public class GuiTests : GuiTest
{
	GUILayoutFacade Facade { get { return Facades<GUILayoutFacade>.Instance; } }
	FlowFacade Flow { get { return Facades<FlowFacade>.Instance; } }

	[Fact]
	public void GuiStartsOnItsFirstScreen()
	{
		// A single frame is enough to register the layout and show the first screen, HUD. The
		// other screens are initialised but stay hidden.
		Host.Frame();

		Assert.Same(layout, Facade.layout);
		Assert.Equal("HUD", Flow.location);
		Assert.Same(hud, Facade.currentScreen);
		Assert.True(hud.isActive);
		Assert.False(results.isActive);
		Assert.True(results.initialised && frontEnd.initialised);
		Assert.True(DeepThought.NeuronFactoryStore.has("kerning"));

		// The initialised signal is expected to reach the probe only by the second frame.
		Host.Frame();
		Assert.Equal(new[] { "GUI" }, probe.calls);
	}

	[Fact]
	public void ASecondLayoutAfterALevelLoadDestroysItself()
	{
		Host.Frame();
		GUIEd_Layout second = null;
		Host.RegisterLevel("Main", () =>
		{
			GUIEd_Screen a, b, c;
			second = BuildLayout(out a, out b, out c);
		});
		// The probe is put under the first layout so it is still there after the level load.
		probe.transform.parent = layout.transform;

		Host.LoadLevel("Main");

		// The second layout is expected to be destroyed, so its Unity object compares as false.
		// The first layout stays the instance, and the probe also receives the destroyed signal of
		// the second layout, also named GUI.
		Assert.False(second);
		Assert.Same(layout, GUIEd_Layout.Instance);
		Host.Frame();
		Assert.True(hud.isActive);
		Assert.Equal(new[] { "GUI", "other GUI" }, probe.calls);
	}

	[Fact]
	public void FontsLoadInTheLayoutsLanguage()
	{
		// The only font set now is French, so the log should show it chosen for FR_FR with no
		// missing-set message.
		layout.fonts[0].fontsets = new[] { new FontSet { name = "french", languages = new[] { "FR_FR" }, font = (TextAsset)Resources.Load("font") } };
		layout.currentLanguage = "FR_FR";

		string output = Printed(() => Host.Frame());

		Assert.Contains("Using Font Set french", output);
		Assert.DoesNotContain("could not find font set", output);
	}

	[Fact]
	public void ALayoutWithoutLocalisationOrScreenMapShowsTextIds()
	{
		layout.localisation = null;
		layout.screenLocalisationMap = null;

		string output = Printed(() => Host.Frame());

		Assert.Contains("localisation TextAsset not set", output);
		Assert.Same(hud, Facade.currentScreen);
		// With no localisation text, the id itself is shown: "TITLE", laid out as 5 sprites.
		Assert.Equal("TITLE", title.text);
		Assert.Equal(5, title.sprites.Count);
	}

	[Fact]
	public void TextsFollowTheScreenMapAndTheLanguage()
	{
		// "missing" has an id that the localisation text lacks. "nested" lies under it to check
		// that a deeper object still uses the screen's localisation root.
		GUIEd_Object missing = Object("missing", results.transform, 0, 0, 100, 20);
		missing.textid = "NOT_THERE";
		GUIEd_Object nested = Object("nested", missing.transform, 0, 0, 100, 20);
		nested.textid = "TITLE";
		Host.Frame();
		Flow.FollowLink("Results");

		Assert.Equal("RESULTS", results.localisationRoot);
		Assert.Equal("Results", title.text);
		Assert.Equal("Results", nested.text);
		// "Results" is 7 letters, so 7 sprites. The unknown id falls back to showing itself.
		Assert.Equal(7, title.sprites.Count);
		Assert.Equal("NOT_THERE", missing.text);
		Assert.Equal(new[] { "EN_UK", "FR_FR" }, layout.GetLanguages());

		layout.currentLanguage = "FR_FR";
		Host.Frame();

		Assert.Equal("Resultats", title.text);
		Assert.Equal("http://localhost/fr/cookies", LocalisationFacade.Instance.GetString("LINK_COOKIES"));
		// Changing the language is expected to be handled within the frame, leaving refresh false
		// and keeping the current screen.
		Assert.False(layout.refresh);
		Assert.Same(results, Facade.currentScreen);

		// Index 2 is the third screen built, FrontEnd.
		layout.currentScreen = 2;
		Host.Frame();
		Assert.Same(frontEnd, Facade.currentScreen);
	}

	[Fact]
	public void LinksMoveBetweenScreens()
	{
		List<string> activations = new List<string>();
		Host.Frame();
		results.onScreenActivated = (location, link, linkData) => activations.Add(link + ":" + (linkData != null));

		Flow.FollowLink("Results");
		Host.Frame();

		Assert.Equal("Results", Flow.location);
		Assert.True(results.isActive);
		Assert.False(hud.isActive);
		Assert.Same(results, Facade.currentScreen);
		// The activation callback sees the link name "Results" and link data that is not null.
		Assert.Equal(new[] { "Results:True" }, activations);

		// A link with no destination leaves the location and the active screen as they were.
		Flow.FollowLink("Nowhere");
		Assert.Equal("Results", Flow.location);
		Assert.True(results.isActive);
	}

	[Fact]
	public void ALinkWithALevelLoadsIt()
	{
		int builds = 0;
		Host.RegisterLevel("Game", () => builds++);
		Host.Frame();
		Flow.FollowLink("Results");

		// The Restart link is expected to load the Game level once and return the flow to HUD.
		Flow.FollowLink("Restart");
		Host.Frame();

		Assert.Equal(1, builds);
		Assert.Equal("HUD", Flow.location);
		Assert.True(hud.isActive);
	}

	class Redirect : ILocationHandler
	{
		public int priority;
		public string to;
		public List<string> seen;

		public void ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
		{
			seen.Add(priority + ":" + previous + ">" + current);
			if (to != null)
				current = to;
		}

		public int locationChangePriority { get { return priority; } }
	}

	class LateRedirect : Redirect
	{
	}

	[Fact]
	public void HandlersRunByPriorityAndMayChangeTheDestination()
	{
		List<string> seen = new List<string>();
		Host.Frame();
		FlowFacade.AddLocationHandler(new LateRedirect { priority = 5, seen = seen });
		FlowFacade.AddLocationHandler(new Redirect { priority = -1, to = "FrontEnd", seen = seen });

		Flow.FollowLink("Results");

		// The handler with priority -1 runs first and changes the destination to FrontEnd. The
		// priority 5 handler then sees the changed destination, not the original one.
		Assert.Equal(new[] { "-1:HUD>Results", "5:HUD>FrontEnd" }, seen);
		Assert.Equal("FrontEnd", Flow.location);
		Assert.True(frontEnd.isActive);
		Assert.False(results.isActive);
	}

	[Fact]
	public void ScreensTransitionInAndOutAndSelfControlledOnesCallThemselves()
	{
		results.transitionOnShow.enabled = true;
		results.transitionOnShow.start = new Vector2(50, 0);
		results.transitionOnShow.duration = 0.5f;
		results.transitionOnShow.easing = Easing.EaseType.InAndOut;
		results.transitionOnHide = new GUIEd_Screen.Transition { enabled = true, end = new Vector2(-50, 0), duration = 0.5f };
		int selfCalls = 0, selfDeactivations = 0;
		frontEnd.selfControlled = true;
		frontEnd.onScreenActivated = (location, link, linkData) => selfCalls++;
		frontEnd.onScreenDeactivated = () => selfDeactivations++;
		Host.Frame();

		Flow.FollowLink("Results");
		// Halfway through the 0.5 second show transition the screen is still off its rest
		// position. After 16 frames it has settled at x 0.
		Host.Frames(8);
		Assert.InRange(results.transform.position.x, 1f, 511f);
		Assert.InRange(title.screenBounds.x, 313f, 823f);
		Host.Frames(8);
		Assert.Equal(0f, results.transform.position.x);

		Flow.FollowLink("FrontEnd");
		// The self-controlled FrontEnd gets its activation call at once, when the link is
		// followed.
		Assert.Equal(1, selfCalls);
		Host.Frames(8);
		// Results stays active while sliding out, and is hidden and reset to x 0 only once the
		// hide transition ends.
		Assert.True(results.isActive);
		Assert.InRange(results.transform.position.x, -600f, -1f);
		Host.Frames(8);
		Assert.False(results.isActive);
		Assert.Equal(0f, results.transform.position.x);

		frontEnd.Deactivate();
		Assert.Equal(1, selfDeactivations);
	}

	[Fact]
	public void ARemovedScreenIsNotShown()
	{
		Host.Frame();
		results.RemoveFromLayout();

		Flow.FollowLink("Results");

		Assert.False(results.isActive);
		Assert.True(hud.isActive);
	}

	[Theory]
	[InlineData(AnchorMode.Dock, false, 10, 20)]
	[InlineData(AnchorMode.Dock, true, 914, 698)]
	[InlineData(AnchorMode.Center, false, 472, 379)]
	public void ObjectsArePlacedByTheirAnchors(AnchorMode mode, bool farSides, float x, float y)
	{
		// On the 1024 by 768 screen, docked top left at (10, -20) gives (10, 20) with y measured
		// downwards. Docked bottom right at (-10, 20) gives 1024 - 100 - 10 = 914 and 768 - 50 -
		// 20 = 698. Centred gives 512 - 50 + 10 = 472 and 384 - 25 + 20 = 379.
		GUIEd_Object item = Object("item", null, 10, -20, 100, 50, mode);
		item.left = item.top = !farSides;
		item.right = item.bottom = farSides;
		if (farSides)
			item.transform.localPosition = new Vector3(-10, 20, 0);

		Assert.Equal(new Rect(x, y, 100, 50), item.screenBounds);
	}

	[Fact]
	public void StretchFillsTheParentAndLockAspectFollowsTheImage()
	{
		GUIEd_Object parent = Object("parent", null, 100, -100, 400, 300);
		GUIEd_Object stretched = Object("stretched", parent.transform, 0, 0, 10, 50);
		stretched.anchorModeH = AnchorMode.Stretch;
		// Horizontal stretch takes the parent's x and width of 400 and keeps its own height of 50.
		Assert.Equal(new Rect(100, 100, 400, 50), stretched.screenBounds);
		Assert.Equal(new Rect(0, 0, 400, 50), stretched.bounds.rect);

		TexturePack pack = new TexturePack { images = new[] { new TexturePack.PackImage { name = "wide", region = new Rect(0, 0, 200, 100) } } };
		GUIEd_Object image = Object("image", parent.transform, 0, 0, 100, 100);
		image.SetTexturePackAsset(pack);
		image.imageData.image = "wide";
		// The image is 200 by 100. Locking horizontally keeps the width of 100 and halves the
		// height to 50, and locking vertically keeps the height of 100 and doubles the width to
		// 200.
		image.lockaspect = GUIAnchor.LockAspect.Horizontal;
		Assert.Equal(new Rect(100, 100, 100, 50), image.screenBounds);
		image.lockaspect = GUIAnchor.LockAspect.Vertical;
		Assert.Equal(new Rect(100, 100, 200, 100), image.screenBounds);

		Assert.Equal(Rect.MinMaxRect(100 / 1024f, 150 / 768f, 500 / 1024f, 100 / 768f), stretched.GetNormalizedScreenRect(ScreenSpace.BLOrigin));
	}

	[Fact]
	public void AHiddenParentHidesItsChildren()
	{
		GUIEd_Object parent = Object("parent", null, 0, 0, 400, 300);
		GUIEd_Object child = Object("child", parent.transform, 0, 0, 40, 30);

		parent.visible = false;
		Assert.False(child.visible);

		parent.visible = true;
		Assert.True(child.visible);
	}

	[Fact]
	public void ObjectsSlideAndResetTheirPosition()
	{
		Host.Frame();
		GUIEd_Object panel = Object("panel", hud.transform, 30, 0, 100, 100);
		panel.Init(null, hud);

		// The x argument of -1 leaves x at 30, while y moves towards 100 over 0.5 seconds. After 8
		// frames y is about 53.33, and after 16 it reaches 100.
		panel.Slide(Slider.SlideMode.To, -1, 100, 0.5f);
		Host.Frames(8);
		Assert.Equal(30f, panel.transform.localPosition.x);
		Assert.Equal(53.33f, panel.transform.localPosition.y, 2);
		Host.Frames(8);
		Assert.Equal(100f, panel.transform.localPosition.y);

		// ResetPos returns the panel to where it stood before the slide, (30, 0, 0).
		panel.ResetPos();
		Assert.Equal(new Vector3(30, 0, 0), panel.transform.localPosition);
	}

	[Fact]
	public void TextIsLaidOutInTheObject()
	{
		Host.Frame();
		GUIEd_Object label = Object("label", hud.transform, 10, -20, 60, 40);
		label.textData.alignment = GUIObjectTextData.Alignment.RIGHT;

		label.guiText = "AV";

		Assert.Equal(2, label.sprites.Count);
		Assert.Equal(new Vector2(51, -18), label.sprites[0]._worldCoOrds);

		// Moving the label 100 down is expected to move its text by the same amount on the next
		// frame.
		label.transform.localPosition = new Vector3(10, -120, 0);
		Host.Frame();
		Assert.Equal(new Vector2(51, -118), label.sprites[0]._worldCoOrds);
	}

	[Fact]
	public void ShownObjectsDrawTheirGizmos()
	{
		Object("panel", hud.transform, 0, 0, 100, 100);
		Host.Frame();
		Gizmos.Clear();

		Host.DrawGizmos(null);

		Assert.Equal(8, Gizmos.drawn.Count);
		// Gizmo coordinates put the screen centre at the origin. The panel's left edge is at -512
		// and, 100 wide, ends at -412, while 284 is 384 less the panel's height of 100.
		Assert.Equal(new Vector3(-512, 284, 0), Gizmos.drawn[4].from);
		Assert.Equal(new Vector3(-412, 284, 0), Gizmos.drawn[4].to);
	}
}
