/*
 * Drives one racing vehicle each frame. Update picks a speed from burnout, acceleration or
 * deceleration, moves the vehicle along its track through Move, applies lane input, tests
 * obstacles on the same node, and keeps engine audio and burnout trails in step. A lane change
 * moves the vehicle onto the nearest node of the neighbouring track at once, and normXOffset then
 * eases the drawn position from the old lane to the new one. Each pickup raises a counter, and
 * reaching PICKUPS_PER_BURNOUT starts a timed burnout, which the burnout property works out from
 * lastBurnoutTime. AI speed is also scaled by a banding factor that depends on distance from the
 * camera.
 */
using UnityEngine;

public class Vehicle : TrackItem
{
	// Constants
	public const float COLLISION_RADIUS = 0.198f;
	public const float COLLISION_RADIUS_SQUARED = COLLISION_RADIUS * COLLISION_RADIUS;
	const float EASE_TIME_POS = 0.2f;
	const float EASE_TIME_ROT = 0.2f;
	/// <summary>
	/// Largest gap allowed between a node here and the closest node on the neighbouring track.
	/// IsThereALaneToMoveInto compares against the squared value (about 0.0300), so no square root
	/// is needed.
	/// </summary>
	const float MAX_TRACK_SWAP_DIST = 0.17325f;
	const float MAX_TRACK_SWAP_DIST_SQUARED = MAX_TRACK_SWAP_DIST * MAX_TRACK_SWAP_DIST;
	const float COLLISION_CHECK_INTERVAL = 0.1f;
	/// <summary>
	/// Speed added on top of topSpeed while a burnout runs, and the default extra speed for Boost.
	/// </summary>
	public const float BOOST = 0.5f;
	const float IMPACT_INTERVAL = 0.5f;
	/// <summary>
	/// Burnout length in seconds before burnoutTimeMultiplier scales it.
	/// </summary>
	const float BURNOUT_TIME = 5.0f;
	public const int PICKUPS_PER_BURNOUT = 20;
	const float TRAIL_FADE_TIME = 0.3f;
	/// <summary>
	/// Trails stay full size while burnout is 0.25 or more and shrink linearly below that. With a
	/// multiplier of 1, that is the last 1.25 seconds.
	/// </summary>
	const float BURNOUT_SHRINK_TIME = 0.25f;
	const float ENGINE_VOL = 0.6f;

	// Static attributes

	public static Vehicle player;

	// External attributes (overriden per implementation)				
	public float topSpeed_Human;
	public float topSpeed_AI;
	/// <summary>
	/// HitBarrier multiplies speed by this, so 0.7 keeps 70% of the current speed.
	/// </summary>
	public float barrierHitSpeedMultiplier = 0.7f;
	public float acceleration;
	public int size;
	/// <summary>
	/// Move treats this as a track distance, not seconds: normXOffset falls by distance /
	/// laneChangeTime. ChangeLane overwrites it with the Start value times timeMulti.
	/// </summary>
	public float laneChangeTime = 1.5f;
	public float burnoutTimeMultiplier = 1f;

	public Transform[] wheels;
	public Transform wheelTurnL, wheelTurnR;
	public Transform turn;

	public string idleLoop;
	public string drivingLoop;

	public Transform[] burnoutTrailContainers;
	public string burnoutTrailName;

	// Internal
	[System.NonSerialized]
	public bool isAI;
	[System.NonSerialized]
	public float speed;
	/// <summary>
	/// Impact compares against this. It starts at 0, so impacts in the first 0.5 s of game time are
	/// ignored.
	/// </summary>
	[System.NonSerialized]
	public float lastImpactTime;
	/// <summary>
	/// Starting at negative infinity makes timeSinceLastCollision infinite until a collision is
	/// recorded.
	/// </summary>
	[System.NonSerialized]
	public float lastCollisionTime = float.NegativeInfinity;
	/// <summary>
	/// Each is true for only the one frame in which burnout crosses to or from zero. Update sets
	/// them.
	/// </summary>
	[System.NonSerialized]
	public bool onBurnoutActivate, onBurnoutDeactivate;
	/// <summary>
	/// Negative infinity makes burnout read 0, because Clamp01 of negative infinity is 0.
	/// </summary>
	[System.NonSerialized]
	public float lastBurnoutTime = float.NegativeInfinity;
	/// <summary>
	/// Drawn offset in lane widths, from -1 to 1, that still separates the car from its new lane.
	/// ChangeLane sets it to -direction and refuses new changes until it is back at 0.
	/// </summary>
	[System.NonSerialized]
	public float normXOffset;
	[System.NonSerialized]
	public float wheelRot;
	[System.NonSerialized]
	public float topSpeed;

	[System.NonSerialized]
	public float distanceTraveled;

	/// <summary>
	/// Kept as a float so that pickupProgress divides without integer truncation.
	/// </summary>
	[System.NonSerialized]
	public float numPickupsCollected;

	// Internal
	private float _initLaneChangeTime;
	/// <summary>
	/// Multiplier applied through speed_banded. It stays 1 for human cars and is recomputed each
	/// frame for AI cars.
	/// </summary>
	private float bandingMultiplier = 1f;
	AudioSource engineSound;
	TrailRenderer[] burnoutTrails;
	float initTrailWidth, initTrailTime;
	float deceleration;
	/// <summary>
	/// Burnout value from the previous frame, used to detect when burnout starts and ends.
	/// </summary>
	float prevBurnout;
	float enginePitchVel;

	// Methods

	void Start()
	{
		// Captured before any ChangeLane call rescales laneChangeTime, so that each timeMulti
		// scales the inspector value rather than a scaled one.
		_initLaneChangeTime = laneChangeTime;

		// The looping engine source is kept so Update can pause, resume and retune it. Pitch
		// starts at 0 below, which keeps it silent until the car moves.
		engineSound = AudioFacade.Instance.PlaySound(drivingLoop, transform, ENGINE_VOL, 0f, true);
		
		deceleration = 0.2f;
		// One trail is created per container and its width is zeroed. initTrailWidth and
		// initTrailTime keep the values of the last trail read, and Update scales every trail from
		// them.
		burnoutTrails = new TrailRenderer[burnoutTrailContainers.Length];
		for(int i = 0; i < burnoutTrailContainers.Length; i ++)
		{
			burnoutTrails[i] = GameResourceManager.Get<TrailRenderer>(burnoutTrailName, burnoutTrailContainers[i], true);
			initTrailWidth = burnoutTrails[i].startWidth;
			initTrailTime = burnoutTrails[i].time;
			burnoutTrails[i].startWidth = burnoutTrails[i].endWidth = 0f;
		}

		// isAI must already be set when Start runs, because topSpeed is fixed here.
		topSpeed = isAI ? topSpeed_AI: topSpeed_Human;

		collisionRadius = COLLISION_RADIUS;
		engineSound.pitch = 0f;
	}
	
	void Update()
	{
		// Pitch eases toward half the speed. Volume is cut to 0 below a pitch of 0.01. This runs
		// before the stage check, so it also applies during INTRO and PULLBACK.
		engineSound.pitch = Mathf.SmoothDamp(engineSound.pitch, speed * 0.5f, ref enginePitchVel, 0.1f);
		engineSound.volume = engineSound.pitch > 0.01f ? ENGINE_VOL : 0f;

		// Stages are compared by declaration order, so the rest of Update runs in RACING and
		// RESULTS only.
		if(GameController.Instance.stage < EStage.RACING)
			return;
		
		if(isAI)
		{
			// Example: an AI car 3.83 ahead of the camera gets exp(-1), about 0.37, and one 1.5
			// behind gets exp(0.6), about 1.82. Cars far ahead slow down and cars behind catch up.
			// The factor is 1 outside RACING or while the player is in burnout.
			bandingMultiplier = GameController.Instance.stage != EStage.RACING || player.burnout > 0f ? 1f : Mathf.Exp((VehicleCam.Instance.DistanceInFront(transform.position) - 0.5f) * -0.3f);
		}

		// Burnout takes priority. Acceleration applies only at or below topSpeed, so a boosted
		// speed above it decays at 0.2/s. For example, an extra 0.5 takes 2.5 s to wear off.
		if(burnout > 0)
		{
			speed = topSpeed + BOOST;
		}
		else if(accelerate && speed <= topSpeed)
		{		
			speed += acceleration * Time.deltaTime;
			speed = Mathf.Clamp(speed, 0, topSpeed);
		}
		else
		{
			speed -= deceleration * Time.deltaTime;
			speed = Mathf.Max(speed, 0);
		}
		
		// The stored speed stays unbanded. Only the distance moved uses the banding factor.
		Move(speed_banded * Time.deltaTime);

		// ChangeLane refuses while normXOffset is non-zero, so a held key starts the next change
		// only after the current one finishes.
		if(changeLane != 0)
		{
			ChangeLane(changeLane);
		}

		// Only obstacles on this vehicle's current node index are tested.
		foreach(Obstacle obstacle in TrackManager.Instance.obstacles)
		{
			if(obstacle.nodeIndex == nodeIndex && IsCollidingWith(obstacle))
				obstacle.Hit(this);
		}

		if(GameController.Instance.paused)
		{
			if(engineSound.isPlaying)
			engineSound.Pause();
		}
		else
		{
			if(!engineSound.isPlaying)
			engineSound.Play();
		}

		// Both edge flags must be computed before prevBurnout is overwritten on the next line.
		onBurnoutActivate = prevBurnout == 0 && burnout > 0;
		onBurnoutDeactivate = prevBurnout > 0 && burnout == 0;

		prevBurnout = burnout;

		if(onBurnoutActivate)
		{
			if(isHuman)
			AudioFacade.Instance.PlaySound ("SpeedBoost", null, 0.8f, 0.1f);
			
			foreach(TrailRenderer trail in burnoutTrails)
				trail.enabled = true;
		}

		if(onBurnoutDeactivate)
		{
			foreach(TrailRenderer trail in burnoutTrails)
				trail.enabled = false;
		}

		if(burnout > 0)
		{
			foreach(TrailRenderer trail in burnoutTrails)
			{
				// Example: burnout 0.1 gives mul 0.4, so trail time and width drop to 40% of their
				// initial values.
				float mul = Mathf.Clamp01(burnout / BURNOUT_SHRINK_TIME);
				trail.time = initTrailTime * mul;
				trail.endWidth = trail.startWidth = initTrailWidth * mul;
			}
		}
	}

	/// <summary>
	/// AI cars keep accelerating through RESULTS. The human car accelerates only while racing with
	/// time left, and coasts down once the timer reaches zero.
	/// </summary>
	private bool accelerate
	{
		get
		{
			if(isAI)
				return GameController.Instance.stage >= EStage.RACING;
			else
				return GameController.Instance.stage == EStage.RACING && GameController.Instance.timeRemaining > 0;
		}
	}

	/// <summary>
	/// normXOffset moves toward 0 by distance / laneChangeTime, and Clamp01 stops it at 0 without
	/// crossing. Example: -1 with laneChangeTime 1.5 and a step of 0.15 becomes -0.9.
	/// </summary>
	public override void Move(float distance)
	{
		distanceTraveled += distance;
		
		// Update normalised x offset
		if(normXOffset > 0)
			normXOffset = Mathf.Clamp01(normXOffset - distance / laneChangeTime);
		if(normXOffset < 0)
			normXOffset = -Mathf.Clamp01(-normXOffset - distance / laneChangeTime);
		
		// The sideways shift is added after base.Move has placed the car on the track, so it is
		// added to that fresh position rather than lost.
		base.Move(distance);
		
		// Position on current piece of track
		transform.position += transform.right * Track.WIDTH * LaneOffsetCurve(normXOffset);
		// Dividing by laneChangeTime makes quicker lane changes tilt more. With 1.5, the peak body
		// yaw is about 6.7 degrees.
		turn.transform.localEulerAngles = Vector3.up * BodyYawCurve(normXOffset) * 10f / laneChangeTime;
		
		wheelTurnL.localEulerAngles = Vector3.up * WheelSteerCurve(normXOffset) * 10f / laneChangeTime;
		wheelTurnR.localEulerAngles = Vector3.up * WheelSteerCurve(normXOffset) * 10f / laneChangeTime;

		// Wheel rotation
		wheelRot += distance * 2000f;
		foreach(Transform wheel in wheels)
			wheel.localEulerAngles = Vector3.right * wheelRot;
	}

	/// <summary>
	/// Returns true only when a change actually starts. The track and node switch immediately, and
	/// the visual ease follows in Move.
	/// </summary>
	public bool ChangeLane(int direction, float timeMulti = 1f)
	{
		if(normXOffset != 0f)	// Lane change already going on
			return false;

		if(!IsThereALaneToMoveInto(direction) )
			return false;

		if(direction == 0)
			return false;
		
		// timeMulti scales the value captured in Start, so repeated calls do not compound.
		laneChangeTime = _initLaneChangeTime * timeMulti;

		Track newTrack = TrackManager.Instance.tracks[track.trackIndex + direction];

		// Find closest nodeIndex of current position and swap to new track
		Vector3 pos = track.nodes[MathHelper.Wrap(nodeIndex, 0, track.nodes.Length)];
		int newNodeIndex = newTrack.GetClosestNodeIndex(pos);
		track = newTrack;
		nodeIndex = newNodeIndex;
		// Starts the drawn offset at the old lane, for example -1 when moving right.
		normXOffset -= direction;

		// The chance of a skid is half the normalized speed, so 50% at top speed. Range(1,7) on
		// ints picks a sound from 1 to 6.
		if(Random.value < speed_norm * 0.5f)
			AudioFacade.Instance.PlaySound("Skid" + UnityEngine.Random.Range(1,7), transform, 1f, 0.2f);
		
		return true;
	}

	/// <summary>
	/// At an edge the car tries to move inward first. If that starts a change, normXOffset becomes
	/// non-zero and the random attempt below is refused.
	/// </summary>
	public void ChangeLane_AI(float timeMulti = 1f)
	{
		if(track.trackIndex == 0)
		{
			ChangeLane(1, timeMulti);
		}

		if(track.trackIndex == TrackManager.Instance.tracks.Length - 1)
		{
			ChangeLane(-1, timeMulti);
		}

		// Picks a random side and falls back to the opposite side when no lane is there.
		// ChangeLane can still reject the fallback.
		int dir = Random.value < 0.5f ? -1 : 1;
		ChangeLane(IsThereALaneToMoveInto(dir) ? dir : -dir, timeMulti);
	}

	/// <summary>
	/// Requires an in-range neighbouring track index. Both the current node and the next node must
	/// each have a node on that track within MAX_TRACK_SWAP_DIST.
	/// </summary>
	public bool IsThereALaneToMoveInto(int direction)
	{
		if(direction == 0)
			return false;

		// if nothing there
		if((track.trackIndex + direction < 0) || (track.trackIndex + direction > (TrackManager.Instance.tracks.Length - 1)))
			return false;

		Track newTrack = TrackManager.Instance.tracks[track.trackIndex + direction];

		
		// Find closest nodeIndex of current position and swap to new track
		Vector3 oldPos = track.nodes[MathHelper.Wrap(nodeIndex, 0, track.nodes.Length)];
		Vector3 newPos = track.nodes[MathHelper.Wrap(nodeIndex + 1, 0, track.nodes.Length)];
		int oldNodeIndex = newTrack.GetClosestNodeIndex(oldPos);
		int newNodeIndex = newTrack.GetClosestNodeIndex(newPos);
		
		// Example: a gap of 0.2 gives 0.04, which is above the limit of about 0.0300, so the
		// change is refused.
		if(MathHelper.DistanceSquared(oldPos, newTrack.nodes[oldNodeIndex]) > MAX_TRACK_SWAP_DIST_SQUARED || MathHelper.DistanceSquared(newPos, newTrack.nodes[newNodeIndex]) > MAX_TRACK_SWAP_DIST_SQUARED)
			return false;

		return true;
	}

	/// <summary>
	/// Example: a speed of 2 becomes 1.4. Sound, speedo shake and camera kick happen for the human
	/// car only.
	/// </summary>
	public void HitBarrier()
	{
		speed *= barrierHitSpeedMultiplier;
		
		if(isHuman)
		{
			AudioFacade.Instance.DipMusic(0f, 0.5f, 0.5f);
			AudioFacade.Instance.PlaySound ("BarrierHit");
			
			if(HUD.Instance)
			HUD.Instance.ShakeSpeedo();
			
			VehicleCam.Instance.HitBarrier();
		}
	}

	/// <summary>
	/// Adds boost but caps the result at topSpeed + boost. Example: with topSpeed 2, speed 1.8
	/// becomes 2.3, while 2.4 is capped at 2.5.
	/// </summary>
	public void Boost(bool playSound = false, float boost = BOOST)
	{
		speed = Mathf.Min(speed + boost, topSpeed + boost);

		if(playSound && isHuman)
			AudioFacade.Instance.PlaySound ("SpeedBoost", null, 0.8f, 0.1f);
		
		if(isHuman)
		VehicleCam.Instance.SpeedBoost();
	}

	/// <summary>
	/// Can exceed 1 after a boost or during a burnout.
	/// </summary>
	public float speed_norm
	{
		get {return speed / topSpeed;}
	}
	/// <summary>
	/// The setter divides by the factor, so assigning a banded speed stores the matching unbanded
	/// speed.
	/// </summary>
	public float speed_banded
	{
		get {return speed * bandingMultiplier;} 
		set {speed = value / bandingMultiplier;}
	}

	// Gets called when the player hits into somehing (a barrier or another vehicle)
	public void Impact()
	{
		// Throttled to one crash sound every 0.5 s. Range(1,5) on ints picks a sound from 1 to 4.
		if(Time.time - lastImpactTime < IMPACT_INTERVAL)
			return;
		
		lastImpactTime = Time.time;
		AudioFacade.Instance.PlaySound ("Crash" + Random.Range(1, 5), transform, 1.0f, 0.1f);
	}

	/// <summary>
	/// Input is read for the human car during RACING only. Right is checked first, so holding both
	/// directions gives 1.
	/// </summary>
	public int changeLane
	{
		get
		{
			if(isAI || GameController.Instance.stage != EStage.RACING)
				return 0;

			if(GameController.Instance.swipe == 1 || GameController.Instance.tap == 1 || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
				return 1;			
			if(GameController.Instance.swipe == -1 || GameController.Instance.tap == -1 || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
				return -1;

			return 0;
		}
	}

	/// <summary>
	/// During a burnout each pickup extends it by 0.2 s, capped at a full duration. Otherwise the
	/// counter counts up, and reaching exactly 20 starts a burnout and resets it to 0.
	/// </summary>
	public void PickupCollected()
	{
		if(burnout > 0)
		{
			// Example: 1 s into a burnout, lastBurnoutTime is now - 1 and becomes now - 0.8, which
			// adds back 0.2 s.
			lastBurnoutTime = Mathf.Min(lastBurnoutTime + 0.2f, Time.time);
			return; // cant collect pickups while doing burnout
		}

		numPickupsCollected ++;
		if(numPickupsCollected == PICKUPS_PER_BURNOUT)
		{
			Burnout();
			numPickupsCollected = 0;
		}
	}
	/// <summary>
	/// Example: 5 pickups give 5 / 20 = 0.25.
	/// </summary>
	public float pickupProgress
	{
		get {return numPickupsCollected / PICKUPS_PER_BURNOUT;}
	}

	private void Burnout()
	{
		lastBurnoutTime = Time.time;
	}
	/// <summary>
	/// Fraction of the burnout still left. Example: with a multiplier of 1, 2 s after it starts, (5
	/// - 2) / 5 = 0.6.
	/// </summary>
	public float burnout
	{
		get {return Mathf.Clamp01((lastBurnoutTime + BURNOUT_TIME * burnoutTimeMultiplier - Time.time) / (BURNOUT_TIME*burnoutTimeMultiplier));}
	}

	public bool isHuman
	{
		get {return !isAI;}
	}

	public float timeSinceLastCollision
	{
		get {return Time.time - lastCollisionTime;}
	}

	/// <summary>
	/// Cosine ease that keeps the sign: LaneOffsetCurve(0) = 0 and LaneOffsetCurve(±1) = ±1.
	/// </summary>
	float LaneOffsetCurve(float t)
	{
		// Example: t = 0.5 gives 0.5 and t = 0.25 gives about 0.146, so the sideways shift starts
		// and ends slowly.
		t = Mathf.Clamp(t, -1f, 1f);
		return (1 - Mathf.Cos(t * Mathf.PI)) * 0.5f * Mathf.Sign(t);
	}
	/// <summary>
	/// Zero at 0 and at ±1, with the largest magnitude at ±0.5 and the sign opposite to t. Example:
	/// t = -0.5 gives 1.
	/// </summary>
	float BodyYawCurve(float t)
	{
		t = Mathf.Clamp(t, -1f, 1f);
		return -Mathf.Sin(t * Mathf.PI);
	}
	/// <summary>
	/// A full sine over each half of the range. Example: t = 0.25 gives 1 and t = 0.75 gives -1, so
	/// the wheels steer and then counter-steer.
	/// </summary>
	float WheelSteerCurve(float t)
	{
		t = Mathf.Clamp(t, -1f, 1f);
		return Mathf.Sin(t * Mathf.PI * 2);
	}
}
