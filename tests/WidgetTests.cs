/*
 * Checks the GUI widgets on the layout that GuiTest builds: buttons, touches, screen signals,
 * radio groups, drag areas, clips, nine-slice frames, outline styles and camera transitions.
 * Buttons built by the Button helper send their release signals to the shared probe. Its call list
 * begins with "GUI" before any input, and each test compares the whole list. Mouse and touch
 * positions given from the top are flipped to the engine's bottom-based y on a 768-pixel-high
 * screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WidgetTests : GuiTest
{
	GUIEd_Object Button(string name, float x, float y, string handler = "OnSignal")
	{
		// The object spans x 100 to 200 and y 100 to 140 from the top at the coordinates used
		// below, so a click at (150, 120) lands inside it.
		GUIEd_Object button = Object(name, hud.transform, x, y, 100, 40);
		button.gameObject.AddComponent<GUIEd_Input>().onReleaseSignals.receivers = new[] { new ReceiverItem(probe.gameObject, handler) };
		return button;
	}

	static Touch Finger(TouchPhase phase, float x, float y)
	{
		// Touch y counts from the bottom, so the top-based y is subtracted from the screen height.
		return new Touch { fingerId = 3, phase = phase, position = new Vector2(x, UnityEngine.Screen.height - y) };
	}

	[Fact]
	public void AButtonSendsItsSignalsOnRelease()
	{
		GUIEd_Object button = Button("ok", 100, -100);
		Host.Frame();

		Click(new Vector2(150, 120));

		Assert.Equal(new[] { "GUI", "ok" }, probe.calls);
	}

	[Fact]
	public void AButtonIgnoresInputHiddenNotInteractiveOrOutside()
	{
		GUIEd_Object button = Button("ok", 100, -100);
		Host.Frame();

		button.visible = false;
		Click(new Vector2(150, 120));
		button.visible = true;
		Facades<GUILayoutFacade>.Instance.isInteractive = false;
		Click(new Vector2(150, 120));
		Facades<GUILayoutFacade>.Instance.isInteractive = true;
		// The press starts outside the button at (10, 700) and is released over it. That must not
		// press it, any more than the hidden or non-interactive clicks above.
		Host.SetMouse(10, 700);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouse(150, 768 - 120);
		Host.SetMouseButton(0, false);
		Host.Frame();

		Assert.Equal(new[] { "GUI" }, probe.calls);
	}

	[Fact]
	public void ATouchThatEndsOverAButtonPressesIt()
	{
		Button("ok", 100, -100);
		Host.Frame();

		Host.SetTouches(Finger(TouchPhase.Began, 150, 120));
		Host.Frame();
		// A touch that ends far away at (400, 400) presses nothing. Only the second touch, which
		// ends within the button, does.
		Host.SetTouches(Finger(TouchPhase.Ended, 400, 400));
		Host.Frame();
		Host.SetTouches(Finger(TouchPhase.Began, 150, 120));
		Host.Frame();
		Host.SetTouches(Finger(TouchPhase.Ended, 160, 125));
		Host.Frame();

		Assert.Equal(new[] { "GUI", "ok" }, probe.calls);
	}

	[Fact]
	public void ScreensSendSignalsWhenShownAndHidden()
	{
		SendSignalsOnGUIEvent signals = results.gameObject.AddComponent<SendSignalsOnGUIEvent>();
		signals.onScreenActivatedSignals.receivers = new[] { new ReceiverItem(probe.gameObject, "OnSignal") };
		signals.onScreenDeactivatedSignals.receivers = new[] { new ReceiverItem(probe.gameObject, "OnOther") };
		Host.Frame();

		Facades<FlowFacade>.Instance.FollowLink("Results");
		Facades<FlowFacade>.Instance.FollowLink("FrontEnd");

		// Showing Results sends the activated signal. Following the link to FrontEnd then hides
		// Results and sends the deactivated one.
		Assert.Equal(new[] { "GUI", "Results", "other Results" }, probe.calls);
	}

	[Fact]
	public void ARadioGroupSelectsOneButton()
	{
		GUIEd_Object on0 = Button("on0", 0, 0), off0 = Button("off0", 0, -50), on1 = Button("on1", 200, 0), off1 = Button("off1", 200, -50);
		GUIEd_Radio radio = Make<GUIEd_Radio>("radio", r =>
		{
			r._buttons = new[] { new GUIEd_Radio.RadioButton { on = on0, off = off0 }, new GUIEd_Radio.RadioButton { on = on1, off = off1 } };
			foreach (GUIEd_Radio.RadioButton button in r._buttons)
				button.selectSignals = new SignalSender { receivers = new[] { new ReceiverItem(probe.gameObject, "OnSignal") } };
		}, hud.transform);
		Host.Frame();

		Click(off1.screenBounds.center);

		// Clicking button 1's off image selects button 1: its on image shows and its off image
		// hides, while button 0 shows the opposite.
		Assert.Equal(new[] { false, true, true, false }, new[] { on0.visible, off0.visible, on1.visible, off1.visible });
		Assert.Equal(new[] { "GUI", "radio" }, probe.calls);

		radio.Select(0);
		Assert.Equal(new[] { true, false, false, true }, new[] { on0.visible, off0.visible, on1.visible, off1.visible });
	}

	[Fact]
	public void ADragAreaReportsItsMotion()
	{
		GUIEd_Object area = Object("area", hud.transform, 0, 0, 200, 200);
		GUIEd_DragArea drag = area.gameObject.AddComponent<GUIEd_DragArea>();
		List<string> motion = new List<string>();
		drag.onStartMotion = () => motion.Add("start");
		drag.onEndMotion = (velocity, delta) => motion.Add("end " + velocity + " " + delta);
		Host.Frame();

		Host.SetMouse(50, 768 - 50);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouse(80, 768 - 20);
		Host.Frame();
		Assert.True(drag.isActive);
		Host.SetMouseButton(0, false);
		Host.Frame();

		// Once onFixedUpdateMotion is set, the touch drag reports a velocity of (10, -10). The
		// mouse drag before it reported (0, 0), and both deltas are in top-based pixels.
		drag.onFixedUpdateMotion = () => { };
		Host.SetMouse(100, 768 - 100);
		Host.SetTouches(Finger(TouchPhase.Began, 100, 100));
		Host.Frame();
		Host.SetMouse(110, 768 - 90);
		Host.SetTouches(Finger(TouchPhase.Moved, 110, 90));
		Host.Frame();
		Host.SetTouches();
		Host.Frame();

		Assert.Equal(new[] { "start", "end (0.0, 0.0) (30.0, 30.0)", "start", "end (10.0, -10.0) (10.0, 10.0)" }, motion);
	}

	[Fact]
	public void AClipGivesItsObjectsRectangle()
	{
		GUIEd_Clip clip = Make<GUIEd_Clip>("clip");
		Assert.Equal(0, clip.ClipObjectID());
		// With no clip object the ID is 0 and the rectangle covers the whole screen, from -1 to 1.
		Assert.Equal(new Vector4(-1, 1, 1, -1), clip.ClipObjectScreenRect());

		Host.Frame();
		clip.clipObject = Object("window", null, 256, -192, 512, 384);

		Assert.Equal(clip.clipObject.gameObject.GetInstanceID(), clip.ClipObjectID());
		// A 512 × 384 window centred on a 1024 × 768 screen gives half the range on each side.
		Assert.Equal(new Vector4(-0.5f, 0.5f, 0.5f, -0.5f), clip.ClipObjectScreenRect());
	}

	[Fact]
	public void ASliceLaysOutItsParts()
	{
		GUIEd_Object frame = Object("frame", hud.transform, 0, 0, 100, 60);
		GUIEd_Slice slice = frame.gameObject.AddComponent<GUIEd_Slice>();
		slice._sliceType = GUIEd_Slice.SliceType.Slice_9;
		TexturePack pack = new TexturePack { images = new TexturePack.PackImage[9] };
		for (int i = 0; i < 9; i++)
		{
			pack.images[i] = new TexturePack.PackImage { name = "part" + i };
			slice.GetPackImage(i).index = i;
		}
		slice.texturePack = pack;
		slice._packImage2.flip = GUIEd_Slice.PackImage.Flip.Horizontal;
		slice._packImage5.active = false;
		Host.Frame();

		Assert.Same(pack, frame.imageData.texturePack);
		Assert.Equal("part7", slice.GetTexturePackImage(7));
		// On the 100 × 60 frame the corners are 15 square, and the centre takes the 70 × 30 that
		// remains.
		Assert.Equal(new Rect(0, 0, 15, 15), slice.GetRect(0));
		Assert.Equal(new Rect(15, 15, 70, 30), slice.GetRect(4));
		Assert.Equal(new Rect(85, 45, 15, 15), slice.GetRect(8));
		// The horizontal flip shows as a rectangle starting at the right edge with a width of -15.
		Assert.Equal(new Rect(100, 0, -15, 15), slice.GetRect(2));
		Assert.Equal(new Rect(), slice.GetRect(5));

		slice.border = 0.5f;
		slice._packImage5.active = true;
		Host.Frame();
		Assert.Equal(new Rect(0, 0, 30, 30), slice.GetRect(0));
		// A border of 0.5 makes 30-pixel corners. On a 60-pixel height this leaves the
		// middle-right part 0 high.
		Assert.Equal(new Rect(70, 30, 30, 0), slice.GetRect(5));

		frame.width = 400;
		Host.Frame();
		Assert.Equal(new Rect(370, 30, 30, 30), slice.GetRect(8));

		Gizmos.Clear();
		Host.DrawGizmos(null, frame.gameObject);
		// Each of the nine parts adds four lines, and eight more lines are expected on top.
		Assert.Equal(4 * 9 + 8, Gizmos.drawn.Count);
	}

	[Fact]
	public void ADirtyOutlineRefreshesItsObjects()
	{
		GUIEd_Styles styles = Make<GUIEd_Styles>("styles", s => s.outlines.AddFromArray("shadow", new[] { new GUIEd_Object.TextOutline() }), layout.transform);
		layout.styles = styles;
		GUIEd_Object label = Object("label", hud.transform, 0, 0, 100, 40);
		label.outlineStyle = "shadow";
		Host.Frame();
		// Two frames pass before the style's black outline shows on the label.
		Host.Frame();
		Assert.Equal(Color.black, label.outlines[0].colour);

		// A change made on the label itself stays. Changing the shared style then overwrites it on
		// the next frame.
		label.outlines[0].colour = Color.green;
		Host.Frame();
		Assert.Equal(Color.green, label.outlines[0].colour);

		styles.outlines["shadow"][0].colour = Color.red;
		Host.Frame();
		Assert.Equal(Color.red, label.outlines[0].colour);
	}

	GUIEd_Object Overlay()
	{
		GUIEd_Screen overlay = Screen("Overlay", layout.transform);
		// The overlay has one full-screen stretched object, which the transitions fade in and out.
		GUIEd_Object fullscreen = Object("fullscreen", overlay.transform, 0, 0, 0, 0, AnchorMode.Stretch);
		layout.guiCamera.overlay = overlay;
		return fullscreen;
	}

	[Fact]
	public void ACameraTransitionFadesAndCallsBackHalfway()
	{
		GUIEd_Object fullscreen = Overlay();
		Host.Frame();
		GUILayoutFacade gui = Facades<GUILayoutFacade>.Instance;
		List<float> calls = new List<float>();
		hud.gameObject.AddComponent<ScreenBase>();

		layout.guiCamera.DoTransition(() => calls.Add(Time.time), 0.3f);
		Assert.False(gui.isInteractive);
		Assert.True(fullscreen.visible);
		Host.Frames(3);
		// Part way through the fade-in the alpha lies between 0.1 and 0.9. The callback runs once,
		// when the alpha reaches 1.
		Assert.InRange(fullscreen.imageData.alphaInShader, 0.1f, 0.9f);
		Host.Frames(2);
		Assert.Single(calls);
		Assert.Equal(1f, fullscreen.imageData.alphaInShader);
		Host.Frames(5);

		Assert.Single(calls);
		Assert.True(gui.isInteractive);
		Assert.False(fullscreen.visible);
	}

	[Fact]
	public void TransitionsAskedForDuringOneWaitTheirTurn()
	{
		GUIEd_Object fullscreen = Overlay();
		Host.Frame();
		List<string> calls = new List<string>();

		layout.guiCamera.DoTransition(() => calls.Add("first"), 0.2f);
		// The second request waits. After the first transition, the overlay stays up and input
		// stays off until the second callback has run.
		layout.guiCamera.DoTransition(() => calls.Add("second"), 0.2f);
		Host.Frames(7);
		Assert.Equal(new[] { "first" }, calls);
		Assert.True(fullscreen.visible);
		Assert.Equal(1f, fullscreen.imageData.alphaInShader);
		Assert.False(Facades<GUILayoutFacade>.Instance.isInteractive);

		Host.Frames(7);
		Assert.Equal(new[] { "first", "second" }, calls);
		Assert.False(fullscreen.visible);
		Assert.True(Facades<GUILayoutFacade>.Instance.isInteractive);
	}

	[Fact]
	public void WithoutAnOverlayTheCallbackRunsAtOnce()
	{
		Host.Frame();
		int calls = 0;

		// With no overlay set, the callback runs within the call and input stays on.
		layout.guiCamera.DoTransition(() => calls++);

		Assert.Equal(1, calls);
		Assert.True(Facades<GUILayoutFacade>.Instance.isInteractive);
	}

	[Fact]
	public void TheOverlayCanStartHidden()
	{
		GUIEd_Object fullscreen = Overlay();
		layout.guiCamera.disableOverlayOnStart = true;

		Host.Frame();

		Assert.False(fullscreen.visible);
		Assert.Equal(0f, fullscreen.imageData.alphaInShader);
		// The orthographic size is 384, half the 768-pixel screen height.
		Assert.Equal(384f, layout.guiCamera.camera.orthographicSize);
	}
}
