/*
 * Checks small engine-side helpers by building each on a fresh object with Make and running
 * frames: the timed destroyer, the FPS counter, the follow camera, the tweener, the gizmo drawing
 * helpers and the resource manager's copying. The gizmo tests read Gizmos.drawn and clear it
 * between shapes, so each count covers one call.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilsTests : EngineTest
{
	[Fact]
	public void TimedDestroyerShrinksThenDestroys()
	{
		// With a time of 0.5 the object keeps full scale for 15 frames, is shrinking by frame 18,
		// and is gone by frame 24.
		TimedDestroyer destroyer = Make<TimedDestroyer>("shrinking", d => { d.startTimerOnAwake = true; d.time = 0.5f; d.doShrink = true; });
		GameObject go = destroyer.gameObject;

		Host.Frames(15);
		Assert.True(go);
		Assert.Equal(1f, go.transform.localScale.x, 3);

		Host.Frames(3);
		Assert.True(go);
		Assert.True(go.transform.localScale.x < 1f);

		Host.Frames(6);
		Assert.False(go);
	}

	[Fact]
	public void TimedDestroyerWaitsToBeStarted()
	{
		// Without startTimerOnAwake nothing happens until startTimer is called. After that call,
		// 0.2 s destroys the object within seven frames.
		TimedDestroyer destroyer = Make<TimedDestroyer>("waiting");
		Host.Frames(30);
		Assert.True(destroyer);

		destroyer.startTimer(0.2f);
		Host.Frames(7);
		Assert.False(destroyer);
	}

	[Fact]
	public void FPSCounterReportsFramesAndNotesEachSecond()
	{
		GUIEd_Object text = Make<GUIEd_Object>("fps text");
		FPSCounter counter = Make<FPSCounter>("fps", c => c.textGuiObject = text);

		// Extras show in brackets after the frame count in the next report only. Extras added
		// while the counter is disabled are dropped.
		FPSCounter.AddExtra("a");
		FPSCounter.AddExtra("b");
		Host.Frames(5, 0.25f);
		Assert.Equal("5 [a, b]", text.textid);

		Host.Frames(5, 0.25f);
		Assert.Equal("5", text.textid);

		counter.enabled = false;
		FPSCounter.AddExtra("dropped");
		counter.enabled = true;
		Host.Frames(5, 0.25f);
		Assert.Equal("5", text.textid);
	}

	[Fact]
	public void FollowCamSnapsThenFollows()
	{
		Transform target = new GameObject("target").transform;
		target.position = new Vector3(0, 0, 10);
		target.eulerAngles = new Vector3(0, 90, 0);
		FollowCam cam = Make<FollowCam>("cam", c => { c.target = target; c.positionOffset = new Vector3(0, 1, -2); });

		Host.Frame();
		// The offset (0, 1, -2) is turned by the target's 90-degree yaw to (-2, 1, 0), so the
		// camera sits at (-2, 1, 10) and looks along (2, -1, 0) to the target.
		Assert.Equal(new Vector3(-2, 1, 10), cam.transform.position);
		Assert.Equal(new Vector3(2, -1, 0).normalized, cam.transform.forward);

		target.position = new Vector3(0, 0, 20);
		Host.Frame();
		float z = cam.transform.position.z;
		// A single frame only moves the camera part of the way. Sixty more frames settle it at the
		// new offset.
		Assert.InRange(z, 10.1f, 19.9f);
		Host.Frames(60);
		Assert.Equal(new Vector3(-2, 1, 20), cam.transform.position);
	}

	[Fact]
	public void TweenerTweensToItsOffsetsAndResets()
	{
		Tweener tweener = Make<Tweener>("tween", t =>
		{
			t.transform.localPosition = new Vector3(1, 0, 0);
			t.posOffset = new Vector3(0, 2, 0);
			t.posTime = 1f;
			t.anglesOffset = new Vector3(0, 90, 0);
			t.anglesTime = 0.5f;
			t.playOnAwake = true;
		});

		Host.Frames(15);
		// Halfway through posTime the position is halfway, at (1, 1, 0), and the shorter angle
		// tween has finished.
		Assert.Equal(new Vector3(1, 1, 0), tweener.transform.localPosition);
		Assert.Equal(90f, tweener.transform.localEulerAngles.y, 2);

		Host.Frames(30);
		Assert.Equal(new Vector3(1, 2, 0), tweener.transform.localPosition);

		// Reset returns both the position and the angle to where the tweens started.
		tweener.Reset();
		Host.Frames(5);
		Assert.Equal(new Vector3(1, 0, 0), tweener.transform.localPosition);
		Assert.Equal(0f, tweener.transform.localEulerAngles.y, 2);
	}

	[Fact]
	public void GizmoHelpersDrawTheirShapes()
	{
		GizmosPlus.DrawArrow(Vector3.zero, Vector3.forward, Vector3.right, 0.1f, 0.3f, 0.5f, 2f);
		Assert.Equal(7, Gizmos.drawn.Count);
		Assert.Equal(new Vector3(0, 0, 2), Gizmos.drawn[5].to);

		Gizmos.Clear();
		GizmosPlus.DrawArc(Vector3.zero, Vector3.forward, 90, 4);
		Assert.Equal(25, Gizmos.drawn.Count);
		// The arc has radius 4 and spans 90 degrees centred on forward, so its ends lie at (±4 sin
		// 45°, 0, 4 cos 45°), which is ±2.828.
		Assert.Equal(new Vector3(-2.828f, 0, 2.828f), Round(Gizmos.drawn[0].from));
		Assert.Equal(new Vector3(2.828f, 0, 2.828f), Round(Gizmos.drawn[24].to));

		Gizmos.Clear();
		int objects = Host.Objects.Count();
		GizmosPlus.drawCircle(Vector3.zero, 1f);
		Assert.Equal(30, Gizmos.drawn.Count);
		Assert.Equal(Vector3.forward, Gizmos.drawn[29].to);
		// Drawing a circle must create no scene objects.
		Assert.Equal(objects, Host.Objects.Count());

		Gizmos.Clear();
		GizmosPlus.DrawBoundingBox(Vector3.up, Quaternion.identity, new Bounds(Vector3.zero, Vector3.one));
		GizmosPlus.drawRect(Vector3.up, new Rect(0, 0, 2, 1));
		Assert.Equal(16, Gizmos.drawn.Count);
		Assert.Equal(new Vector3(2, 1, 1), Gizmos.drawn[13].to);
	}

	/// <summary>
	/// Rounds to three decimals so that the arc's end points compare exactly.
	/// </summary>
	static Vector3 Round(Vector3 v)
	{
		return new Vector3(Mathf.Round(v.x * 1000) / 1000, Mathf.Round(v.y * 1000) / 1000, Mathf.Round(v.z * 1000) / 1000);
	}

	[Fact]
	public void GizmoPassDrawsBoxesVerticesAndBridgeNodes()
	{
		GameObject box = new GameObject("box");
		box.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(2, 2, 2) } };
		box.AddComponent<MeshRenderer>();
		box.AddComponent<simpleBoundingBox>();
		VertexDrawer drawer = Make<VertexDrawer>("vertices", v => { v.sphereRadius = 0.5f; v.onlyWhileSelected = false; });
		drawer.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(0, 0, 5), new Vector3(0, 0, -5) } };
		Transform bridge = new GameObject("bridge").transform;
		bridge.position = new Vector3(3, 0, 0);
		Make<TrackManager>("tracks", m => m.bridgeNodes = new[] { bridge });
		Camera camera = new GameObject("scene camera").AddComponent<Camera>();

		Host.DrawGizmos(camera);

		string[] drawn = Gizmos.drawn.Select(s => s.kind + s.from).ToArray();
		// The expected order is the box's sphere and cube at its mesh centre (1, 1, 1), then the
		// vertex sphere, then the bridge node.
		Assert.Equal(new[] { "sphere(1.0, 1.0, 1.0)", "cube(1.0, 1.0, 1.0)", "sphere(0.0, 0.0, 5.0)", "sphere(3.0, 0.0, 0.0)" }, drawn);
	}

	[Fact]
	public void ResourceManagerCopiesAtAPoseOrUnderAParent()
	{
		GameObject prefab = new GameObject("Thing");
		Host.RegisterAsset("Thing", prefab);
		prefab.AddComponent<TimedDestroyer>().time = 3f;
		Transform place = new GameObject("place").transform;
		place.position = new Vector3(1, 2, 3);
		place.eulerAngles = new Vector3(0, 90, 0);

		TimedDestroyer atPose = GameResourceManager.Get<TimedDestroyer>("Thing", place);
		// Passing true parents the copy under place with a zero local position. Without it, the
		// copy takes place's pose and has no parent.
		TimedDestroyer underParent = GameResourceManager.Get<TimedDestroyer>("Thing", place, true);

		Assert.Equal(3f, atPose.time);
		Assert.NotSame(prefab, atPose.gameObject);
		Assert.Equal(place.position, atPose.transform.position);
		Assert.Null(atPose.transform.parent);
		Assert.Same(place, underParent.transform.parent);
		Assert.Equal(Vector3.zero, underParent.transform.localPosition);
		Assert.Equal(place.rotation.eulerAngles, underParent.transform.eulerAngles);
	}
}
