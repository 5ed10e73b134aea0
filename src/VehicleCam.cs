/*
 * Chase camera that follows one Vehicle. On each unpaused frame, Update picks a mode, and the
 * matching GetCamProperties method fills targetPos, targetAngles, targetFOV and the ease times.
 * SmoothDamp then moves the transform and field of view toward those targets. The mode is chosen
 * here during RACING. In other stages camType keeps whatever it holds, and the intro hands over to
 * BEHIND by itself. SpeedBoost and HitBarrier record times that produce short camera nudges.
 * Vehicle reads Instance for AI banding, so Awake must run before AI cars update.
 */
using UnityEngine;

public enum ECamType
{
	INTRO,
	BEHIND,
	CHECKPOINT,
	CIRCLE,
	PULLBACK
}

public class VehicleCam : MonoBehaviour 
{
	// Constants
	const float CIRCLE_RADIUS = 0.19f;
	const float CIRCLE_TIME = 50f;
	const float CIRCLE_FOV = 70;
	const float CIRCLE_UP_1 = 0.02f;
	const float CIRCLE_UP_2 = 0.03f;
	const float CIRCLE_SWING_INTERVAL = 1f;
	/// <summary>
	/// In the intro, the orbit angle jumps by this much at each CIRCLE_SWING_INTERVAL.
	/// </summary>
	const float CIRCLE_SWING_ANGLE = 120f * Mathf.Deg2Rad;

	public const float INTRO_TIME = 3f;
	const int CIRCLE_NUM_SWINGS = 3;
	const float CIRCLE_START_ANGLE = 24f * Mathf.Deg2Rad;
	const float BARRIER_HIT_PAUSE = 1f;

	/// <summary>
	/// The behind camera's field of view runs from FOV_MIN to FOV_MAX with normalized speed, and
	/// uses FOV_BURNOUT during a burnout.
	/// </summary>
	static public float FOV_MIN = 50f;
	static public float FOV_MAX = 80f;
	static public float FOV_BURNOUT = 100f;
	static public float SPEED_BOOST_PAUSE = 1f;
	/// <summary>
	/// The checkpoint view is used only when time has run out, the target is slower than 1.3, and
	/// the player is within a distance of 1 of the next checkpoint.
	/// </summary>
	const float MAX_CHECKPOINT_CAM_SPEED = 1.3f;
	const float MAX_CHECKPOINT_CAM_DIST = 1f;
	const float MAX_CHECKPOINT_CAM_DIST_SQUARED = MAX_CHECKPOINT_CAM_DIST * MAX_CHECKPOINT_CAM_DIST;

	// Statics
	public static VehicleCam Instance;

	// External
	public Vehicle target;
	public Vector3 offset;
	public Vector3 offset_pulledBack;
	public float targetFOV;
	public float lookUpAngle;
	public Color fogCol;

	float easeTimePos = 0.2f;
	float easeTimeRot = 0.2f;
	public float fogStart = 1f;

	Vector3 targetPos;
	Vector3 targetAngles;

	Vector3 velPos = new Vector3();
	Vector3 velRot = new Vector3();

	float dollyVel;

	[System.NonSerialized]
	public ECamType camType;

	/// <summary>
	/// Negative infinity keeps both nudge offsets at 0 until the first boost or hit.
	/// </summary>
	float lastSpeedBoostTime = float.NegativeInfinity;
	float lastBarrierHitTime = float.NegativeInfinity;

	void Awake()
	{
		Instance = this;

		camera.fieldOfView = FOV_MIN;

		velRot = new Vector3();
	}

	void Update()
	{
		if(GameController.Instance.paused)
			return;

		if(GameController.Instance.stage == EStage.RACING)
		{
			// Compares squared distances, so no square root is needed.
			if(GameController.Instance.timeRemaining == 0f && target.speed < MAX_CHECKPOINT_CAM_SPEED && MathHelper.DistanceSquared(Vehicle.player.transform.position, Checkpoint.nextCheckpoint.transform.position) < MAX_CHECKPOINT_CAM_DIST_SQUARED)
				camType = ECamType.CHECKPOINT;
			else
				camType = ECamType.BEHIND;
		}

		switch(camType)
		{
		case ECamType.INTRO:
			GetCamProperties_Intro();
			break;

		case ECamType.PULLBACK:
			GetCamProperties_Pullback();
			break;
			
		case ECamType.BEHIND:
			GetCamProperties_Behind();
			break;
			
		case ECamType.CHECKPOINT:
			GetCamProperties_Checkpoint();
			break;
			
		case ECamType.CIRCLE:
			GetCamProperties_Circle();
			break;
		}
	
		// Lerp
		transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velPos, easeTimePos);
		// Each Euler axis is eased on its own. SmoothDampAngle takes the short way across the
		// 0/360 wrap.
		transform.eulerAngles = new Vector3(Mathf.SmoothDampAngle(transform.eulerAngles.x, targetAngles.x, ref velRot.x, easeTimeRot),
											Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngles.y, ref velRot.y, easeTimeRot),
											Mathf.SmoothDampAngle(transform.eulerAngles.z, targetAngles.z, ref velRot.z, easeTimeRot));

		camera.fieldOfView = Mathf.SmoothDamp(camera.fieldOfView, targetFOV, ref dollyVel, 0.2f);
	}

	void GetCamProperties_Intro()
	{
		// On the hand-off frame no new targets are set, so the previous targets are used for one
		// frame.
		if(GameController.Instance.runningTime >= INTRO_TIME)	// Transition to gameplay
		{
			camType = ECamType.BEHIND;
			return;
		}

		// Slow orbit of 2π per 50 s, plus a 120-degree jump every second, plus 24 degrees.
		// Example: at 1.5 s the angle is about 0.188 + 2.094 + 0.419 = 2.70 rad.
		float angle = GameController.Instance.runningTime * 2 * Mathf.PI / CIRCLE_TIME + (int)(GameController.Instance.runningTime / CIRCLE_SWING_INTERVAL) * CIRCLE_SWING_ANGLE + CIRCLE_START_ANGLE;

		// Orbits at radius 0.19 in the target's forward/right plane, 0.02 up, and looks at a point
		// 0.03 above the target.
		targetPos = target.transform.position + Vector3.up * CIRCLE_UP_1 + target.transform.forward * Mathf.Cos(angle) * CIRCLE_RADIUS + target.transform.right * Mathf.Sin(angle) * CIRCLE_RADIUS;
		targetAngles = Quaternion.LookRotation(target.transform.position + Vector3.up * CIRCLE_UP_2 - targetPos).eulerAngles;
		targetFOV = CIRCLE_FOV;
		easeTimePos = easeTimeRot = 0.1f;
	}
	void GetCamProperties_Pullback()
	{
		// Example: normPullback 0.5 scales the offset by 1.5 and gives a pitch of -37.5.
		// Subtracting it tilts the view 37.5 degrees downward.
		Vector3 pulledBackOffset = offset_pulledBack * Mathf.Lerp(1f, 2f, GameController.Instance.normPullback);
		float pitch = Mathf.Lerp(-40f, -35f, GameController.Instance.normPullback);

		// Only the z and y of the offset are used. The boost, hit and field-of-view terms match
		// the behind camera.
		targetPos = target.transform.position + target.transform.forward * (pulledBackOffset.z + normSpeedBoostOffset * -0.1f + normBarrierHitOffset * 0.1f + Mathf.InverseLerp(FOV_MIN, FOV_MAX, camera.fieldOfView) * 0.4f)
			+ Vector3.up * pulledBackOffset.y;
		targetAngles = target.transform.eulerAngles - Vector3.right * pitch;
		targetFOV = FOV_MIN;
		easeTimePos = easeTimeRot = 0.1f;

		if(HUD.Instance)
			HUD.Instance.mainHudVisible = true;
	}
	void GetCamProperties_Behind()
	{
		// Looks ahead along the track by 0.35 × speed, then backs off the same amount along the
		// forward direction at that point. On curves the camera therefore sits on the tangent of
		// the track ahead.
		float idealCamDist = 0.35f * target.speed;

		float normSegProgress = target.normSegProgress;
		int nodeIndex = target.nodeIndex;
		// Local copies are advanced here, so the target's own progress and node index stay
		// unchanged.
		target.track.IncSegDist(ref normSegProgress, ref nodeIndex, idealCamDist);

		Vector3 pos = target.track.GetPos (nodeIndex, normSegProgress);
		Vector3 ang = target.track.GetAngles(nodeIndex, normSegProgress);

		Vector3 fw = new Vector3(Mathf.Sin(ang.y * Mathf.Deg2Rad), Mathf.Sin(-ang.x * Mathf.Deg2Rad), Mathf.Cos(ang.y * Mathf.Deg2Rad));

		// A boost pulls the camera back by up to 0.1, a barrier hit pushes it forward by up to
		// 0.1, and a wider view adds up to 0.4 forward. Example: a field of view of 65 gives 0.5 ×
		// 0.4 = 0.2.
		targetPos = pos + fw * (-idealCamDist + offset.z + normSpeedBoostOffset * -0.1f + normBarrierHitOffset * 0.1f + Mathf.InverseLerp(FOV_MIN, FOV_MAX, camera.fieldOfView) * 0.4f)
			+ Vector3.up * offset.y;
		targetAngles = ang - Vector3.right * lookUpAngle;
		// Lerp clamps speed_norm, so above top speed the base value stays at 80. A boost can add
		// up to 20 on top.
		targetFOV = target.burnout > 0 ? FOV_BURNOUT : Mathf.Lerp(FOV_MIN, FOV_MAX, target.speed_norm) + normSpeedBoostOffset * 20f;
		easeTimePos = easeTimeRot = 0.2f;

		if(HUD.Instance)
			HUD.Instance.mainHudVisible = true;
	}
	/// <summary>
	/// Places the camera 0.5 along the checkpoint's negative right and 0.08 up, aimed at the
	/// midpoint between the checkpoint and the vehicle.
	/// </summary>
	void GetCamProperties_Checkpoint()
	{
		// Face away from Vehicle, looking down track at Vehicle
		targetPos = Checkpoint.nextCheckpoint.transform.position + -Checkpoint.nextCheckpoint.transform.right * 0.5f			// right
			+ Vector3.up * 0.08f;																		// up
		targetAngles = Quaternion.LookRotation(Vector3.Lerp(Checkpoint.nextCheckpoint.transform.position, target.transform.position, 0.5f) - targetPos).eulerAngles;
		targetFOV = 60f;
		easeTimePos = easeTimeRot = 0.2f;
	}
	void GetCamProperties_Circle()
	{
		// Same orbit as the intro without the swings, at the higher CIRCLE_UP_2 height.
		float angle = GameController.Instance.runningTime * 2 * Mathf.PI / CIRCLE_TIME + CIRCLE_START_ANGLE;
		
		targetPos = target.transform.position + Vector3.up * CIRCLE_UP_2 + target.transform.forward * Mathf.Cos(angle) * CIRCLE_RADIUS + target.transform.right * Mathf.Sin(angle) * CIRCLE_RADIUS;
		targetAngles = Quaternion.LookRotation(target.transform.position + Vector3.up * CIRCLE_UP_2 - targetPos).eulerAngles;
		targetFOV = CIRCLE_FOV;
		easeTimePos = easeTimeRot = 0.2f;
	}
	public bool IsPointInView(Vector3 point)
	{
		// z > 0 means the point is in front of the camera. The Rect test checks x and y inside the
		// 0 to 1 viewport.
		Vector3 anchorInView = camera.WorldToViewportPoint(point);
		return anchorInView.z > 0 && new Rect(0f, 0f, 1f, 1f).Contains(anchorInView);
	}
	public float DistanceInFront(Vector3 point)
	{
		// Signed distance along the view direction, negative for points behind the camera.
		return Vector3.Dot(transform.forward, point - transform.position);
	}

	public void SpeedBoost()
	{
		lastSpeedBoostTime = Time.time;
	}

	float normSpeedBoostOffset
	{
		get
		{
			// sin(π·√t) over one second: it rises to 1 at t = 0.25 and falls back to 0 at t = 1.
			return (Time.time - lastSpeedBoostTime <= SPEED_BOOST_PAUSE ? Mathf.Sin(Mathf.PI * Mathf.Sqrt((Time.time - lastSpeedBoostTime) / SPEED_BOOST_PAUSE)) : 0f);
		}
	}

	public void HitBarrier()
	{
		lastBarrierHitTime = Time.time;
	}

	float normBarrierHitOffset
	{
		get
		{
			// The same curve as the speed-boost offset, since Pow with 0.5 is a square root.
			return (Time.time - lastBarrierHitTime <= BARRIER_HIT_PAUSE ? Mathf.Sin(Mathf.PI * Mathf.Pow((Time.time - lastBarrierHitTime) / BARRIER_HIT_PAUSE, 0.5f)) : 0f);
		}
	}

	public void SnapToTarget()
	{
		// Update runs only to refresh the targets. When paused it returns early, and the previous
		// targets are used.
		Update ();
		transform.position = targetPos;
		transform.eulerAngles = targetAngles;
	}
}
