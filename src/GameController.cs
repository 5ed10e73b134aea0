/*
 * Runs one race as a stage machine. In INTRO a downward mouse drag enters PULLBACK, where the drag
 * length sets how far the player's vehicle is drawn back. Releasing launches the vehicle with a
 * proportional boost and starts the countdown in RACING. RACING ends in RESULTS once the clock is
 * empty and the player has stopped. Every frame it also turns presses into one-frame tap and swipe
 * values, checks each pair of tracked vehicles for collisions, plays warning beeps and fades the
 * crowd. The clock is kept as a deadline timestamp that AddTime pushes later, and HUD reads all of
 * this through Instance, which is set in Start.
 */
using UnityEngine;

/**********************
  GAME CONTROLLER
  Organizes and manages the game state.
 **********************/

public class GameController : MonoBehaviour 
{
    /// <summary>
    /// Stays null until Start runs on this object.
    /// </summary>
    public static GameController Instance = null; 

    // Time-related constants.
    public const float CHECKPOINT_TOPUP_INIT = 20f;	    // Initial amount of time to add to the counter after passing a Checkpoint. 
    /// <summary>
    /// Seconds on the clock at the moment the pullback is released.
    /// </summary>
    public const float INIT_TIME = 20; 
    public const float CHECKPOINT_TOPUP_DECREMENT = 1f; // Amount to decrement checkpointTopup after a checkpoint.
    public const float MIN_TIME_TOPUP = 5f;             // Minimum time topup at final checkpoint.
    public const float WARNING_TIME = 5f;      		    // Seconds left below which to sound beepers, etc.
    
    /// <summary>
    /// Used by IsInActiveArea; the squared form lets that check compare against a squared distance
    /// with no square root.
    /// </summary>
    public const float ACTIVE_AREA_RADIUS = 5;
    public const float ACTIVE_AREA_RADIUS_SQUARED = ACTIVE_AREA_RADIUS * ACTIVE_AREA_RADIUS;
    
    public const float PULLBACK_TIME = 3.2f;            // Time spent in the pullback stage.
    public const float MUSIC_VOL = 0.6f;
    public const float MAX_PULLBACK_DISTANCE = 0.8f;
    public const float NOSE_TO_WHEEL = 0.047f;

    public const float BARRIER_FLASH_FREQ = 1;

    /// <summary>
    /// Screen-pixel distance that separates a tap from a swipe in RACING; the squared form is
    /// compared with sqrMagnitude.
    /// </summary>
    public const float TAP_RADIUS = 10;
    public const float TAP_RADIUS_SQUARED = TAP_RADIUS * TAP_RADIUS;
    
    public const float VEHICLE_COLLISION_TIMEOUT = 0f;

    public const float ASD = 0f;

    public PullbackLine pullbackLine;
    public Material barrierLightMat;
    public Material speedBoostMat;

    /// <summary>
    /// Update switches on this; timeRemaining reads 0 while it is ordered before RACING.
    /// </summary>
    [System.NonSerialized]
    public EStage stage;
    [System.NonSerialized]
    public AudioSource crowdCheer;
    [System.NonSerialized]
    public int checkpointsReached;

    /// <summary>
    /// Smoothed pullback amount in 0..1 during PULLBACK; at launch it becomes the fraction of
    /// topSpeed used for the boost.
    /// </summary>
    [System.NonSerialized]
    public float normPullback;
    /// <summary>
    /// Time of launch; HUD starts the steering tutorial half a second after it.
    /// </summary>
    [System.NonSerialized]
    public float initBoostTime;
    /// <summary>
    /// Set back to 0 at the top of each Update; during RACING they become -1 or 1 for only the
    /// frame on which a swipe or tap is recognised.
    /// </summary>
    [System.NonSerialized]
    public int swipe, tap;

    /// <summary>
    /// Static, so the choice made with the debug keys survives the reload done by Quit(true).
    /// </summary>
    private static int currPlayerVehicleIndex;

    /// <summary>
    /// Holds the Time.time at which the clock reaches zero; timeRemaining subtracts the current
    /// time from it.
    /// </summary>
    private float timeRemainingStartTime;
    private float startTime;
    private bool _paused;
	private AudioSource engineIdleSound;
	private float targetCheerVol = 0;
    /// <summary>
    /// Seconds granted by the next default AddTime, dropping by CHECKPOINT_TOPUP_DECREMENT per call
    /// to no lower than MIN_TIME_TOPUP.
    /// </summary>
    private float timeTopup = CHECKPOINT_TOPUP_INIT;
    private int prevSeconds = -1;

    private float normPullbackVel;
    public bool onSecond;
    /// <summary>
    /// A y of negative infinity means no press is being tracked: start y minus current y is then
    /// negative infinity, so the INTRO drag test cannot pass.
    /// </summary>
    private Vector3 pullbackStartMousePos = Vector3.up * Mathf.NegativeInfinity;
    private Vector3 tapPos;
    /// <summary>
    /// True while the current RACING press can still become a tap or swipe; cleared once one is
    /// reported.
    /// </summary>
    private bool wasTapValid;

    /// <summary>
    /// Set in Start from the screen height. On a 1080-pixel screen a 540-pixel drag is full
    /// pullback, the top 108 pixels are the inactive border, and a 10.8-pixel drag starts the
    /// pullback.
    /// </summary>
    private float MAX_MOUSE_PULLBACK;
    private float INACTIVE_TOP_BORDER;
    private float NORM_MIN_DRAG_Y_DIST;

    /// <summary>
    /// Order stepped through by the debug vehicle-switch keys.
    /// </summary>
    private EVehicle[] vehicles = new EVehicle[]{ EVehicle.F1, EVehicle.Buggy, EVehicle.Truck };

    private Color barrierFlashCol = new Color(1f, 1f, 1f, 1f);
    
    /// <summary>
    /// The player vehicle is instantiated from PlayerData.playerVehicle, made non-AI, given to the
    /// camera and registered on tracks[2] before the camera snaps to it and the other track items
    /// are added.
    /// </summary>
    void Start ()
    {
        Instance = this;
        startTime = Time.time;
        MAX_MOUSE_PULLBACK = Screen.height*0.5f;
        INACTIVE_TOP_BORDER = Screen.height*0.1f;
        NORM_MIN_DRAG_Y_DIST = Screen.height*0.01f;
        Vehicle.player = GameResourceManager.Get<Vehicle>(PlayerData.playerVehicle);
        Vehicle.player.isAI = false;
        VehicleCam.Instance.target = Vehicle.player;
        TrackManager.Instance.AddTrackItem(Vehicle.player, 0, TrackManager.Instance.tracks[2]);
        VehicleCam.Instance.SnapToTarget();

        engineIdleSound = AudioFacade.Instance.PlaySound(Vehicle.player.idleLoop, Vehicle.player.transform, 1f, 0, true);
        crowdCheer = AudioFacade.Instance.PlaySound("crowd_cheering", null, 0f, 0f, true);

        TrackManager.Instance.AddTrackItems();

        // In Unity, -1 asks for the platform's default frame rate.
        Application.targetFrameRate = -1;

        pullbackLine.visible = false;
        // The line takes the player's x and y but the z of the first checkpoint.
        pullbackLine.transform.position = Vector3.right*Vehicle.player.transform.position.x + Vector3.up*Vehicle.player.transform.position.y + Vector3.forward*Checkpoint.checkpoints[0].transform.position.z;
    }

    void Update () 
    {
        // Cleared every frame so readers only ever see a tap or swipe on the frame it happened.
        swipe = tap = 0;
        switch(stage)
        {
            case EStage.INTRO:
                targetCheerVol = 1;
                if(Input.GetMouseButtonDown(0))
                {
                    // A press that starts inside the top border is recorded as if it began on the
                    // border line, so the drag is measured from there.
                    pullbackStartMousePos = new Vector3(Input.mousePosition.x, Mathf.Min(Input.mousePosition.y, Screen.height - INACTIVE_TOP_BORDER), Input.mousePosition.z);
                }
                if(Input.GetMouseButtonUp(0))
                {
                    pullbackStartMousePos = Vector3.up * Mathf.NegativeInfinity;
                }

                // The button does not need to be released: dragging down further than
                // NORM_MIN_DRAG_Y_DIST from the press point switches to PULLBACK.
                if(pullbackStartMousePos.y - Input.mousePosition.y > NORM_MIN_DRAG_Y_DIST)
                {
                    stage = EStage.PULLBACK;
                    VehicleCam.Instance.camType = ECamType.PULLBACK;
                }
                break;

            case EStage.PULLBACK:
                targetCheerVol = 0f;
                // The drag is divided by MAX_MOUSE_PULLBACK, clamped to 0..1, shaped by
                // pullbackFunction and eased over about 0.1 s. A quarter-screen drag gives 0.5,
                // whose target is sin(0.25π), about 0.71.
                normPullback = Mathf.SmoothDamp(normPullback, pullbackFunction(Mathf.Clamp01((pullbackStartMousePos.y - Input.mousePosition.y)/ MAX_MOUSE_PULLBACK)), ref normPullbackVel, 0.1f);

                pullbackLine.visible = true;
                pullbackLine.lineLength = normPullback * MAX_PULLBACK_DISTANCE + NOSE_TO_WHEEL;

                Vehicle.player.wheelRot = 0;

                // The vehicle is reset with SetPos and then moved back by the current pullback
                // every frame, so the offset is recomputed each frame rather than added up.
                Vehicle.player.SetPos(0, null);
                Vehicle.player.Move(-normPullback * MAX_PULLBACK_DISTANCE);

                // On release, a pullback of 0.5 launches at half topSpeed and sets the clock to
                // INIT_TIME seconds from now.
                if(!Input.GetMouseButton(0))
                {
                    Vehicle.player.distanceTraveled = -normPullback * MAX_PULLBACK_DISTANCE;
                    Vehicle.player.Boost(true, Vehicle.player.topSpeed * normPullback);
                    timeRemainingStartTime = Time.time + INIT_TIME;
                    stage = EStage.RACING;
                    engineIdleSound.Stop();
                    AudioFacade.Instance.StartMusic("IngameLoop1", 0, true, MUSIC_VOL);
                    pullbackLine.visible = false;
                    VehicleCam.Instance.camType = ECamType.BEHIND;
                    initBoostTime = Time.time;
                }
                break;

            case EStage.RACING:
                // A press released near where it began is a tap on that half of the screen; a
                // horizontal drag past TAP_RADIUS is a swipe, once per drag. Presses that begin in
                // the top border, where the HUD's buttons are, or while paused, do neither.
                if(Input.GetMouseButtonDown(0))
                {
                    tapPos = Input.mousePosition;
                    wasTapValid = tapPos.y < Screen.height - INACTIVE_TOP_BORDER;
                }
                // Pausing during a press cancels it for good, because wasTapValid is only set
                // again by a new press.
                wasTapValid &= !paused;
                if(wasTapValid)
                {
                    Vector3 drag = Input.mousePosition - tapPos;
                    if(!Input.GetMouseButton(0))
                    {
                        wasTapValid = false;
                        // A release within TAP_RADIUS of the press counts as a tap. On a 1920-wide
                        // screen, a press at x = 500 gives -1 and one at x = 1500 gives 1.
                        if(drag.sqrMagnitude <= TAP_RADIUS_SQUARED)
                            tap = tapPos.x < Screen.width * 0.5f ? -1 : 1;
                    }
                    else if(Mathf.Abs(drag.x) > TAP_RADIUS)
                    {
                        // While the button is still held, a horizontal move past TAP_RADIUS
                        // reports a swipe and ends the press, so the later release yields no tap.
                        wasTapValid = false;
                        swipe = (int)Mathf.Sign(drag.x);
                    }
                }
                if(Vehicle.player.onBurnoutActivate)
                {
                    AudioFacade.Instance.SetMusicVol(0f, 0f, 0.5f);
                }
                if(Vehicle.player.onBurnoutDeactivate)
                {
                    AudioFacade.Instance.SetMusicVol(1f, 0.5f);
                }
                // Music is silenced as soon as the clock reads zero, but RESULTS waits until the
                // player's speed is also zero, so the vehicle can coast on.
                if(timeRemaining == 0)
                {
                    AudioFacade.Instance.SetMusicVol(0f);
                }
                // The distance travelled is handed to PlayerData.SetPersonalBest before the
                // Results link is followed.
                if(timeRemaining <= 0 && Vehicle.player.speed == 0)
                {
                    stage = EStage.RESULTS;
                    PlayerData.SetPersonalBest(PlayerData.playerVehicle, Vehicle.player.distanceTraveled);
                    VehicleCam.Instance.camType = ECamType.CIRCLE;
				    AudioFacade.Instance.StartMusic("IngameLoop1", 1f, true, MUSIC_VOL);
				    Facades<FlowFacade>.Instance.FollowLink("Results");
                }
                break;

            case EStage.RESULTS:
                targetCheerVol = 1f;
                break;
        }

        // While keypad 4 and 2 are both held: Q and E restart with the previous or next vehicle,
        // Escape quits to the front end, and Z empties the clock and zeroes the player's speed so
        // the RESULTS check can pass.
        if(Input.GetKey(KeyCode.Keypad4) && Input.GetKey(KeyCode.Keypad2))
        {
            if(Input.GetKeyDown(KeyCode.Q))
            {
                currPlayerVehicleIndex = MathHelper.Wrap(currPlayerVehicleIndex - 1, 0, vehicles.Length);
                PlayerData.playerVehicle = vehicles[currPlayerVehicleIndex];
                Quit(true);
            }
            if(Input.GetKeyDown(KeyCode.E))
            {
                currPlayerVehicleIndex = MathHelper.Wrap(currPlayerVehicleIndex + 1, 0, vehicles.Length);
                PlayerData.playerVehicle = vehicles[currPlayerVehicleIndex];
                Quit(true);
            }
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                Quit(false);
            }
            if(Input.GetKeyDown(KeyCode.Z))
            {
                timeRemainingStartTime = Time.time;
                Vehicle.player.lastBurnoutTime = Mathf.NegativeInfinity;
                Vehicle.player.speed = 0;
            }      
        }

        // onSecond is true on frames where the rounded-up remaining time changes. The beep test
        // also needs the time to have fallen, so a rise from AddTime is silent. Beeps sound on
        // dropping below 6, 5, 4, 3, 2 and 1 seconds, and BarrierHit plays at zero.
        onSecond = Mathf.CeilToInt(timeRemaining) != prevSeconds;
        if(onSecond && timeRemaining < WARNING_TIME + 1 && timeRemaining < prevSeconds)
        {
            if(timeRemaining == 0)
            {
                AudioFacade.Instance.PlaySound("BarrierHit");
            }
            else
            {
                AudioFacade.Instance.PlaySound("beep3");
            }
        }
        prevSeconds = Mathf.CeilToInt(Instance.timeRemaining);
        if(crowdCheer.volume != targetCheerVol)
        {
            // The volume moves toward the target at one unit per second, clamped to 0..1.
            // Time.deltaTime is 0 while paused, so the fade halts then.
            crowdCheer.volume = Mathf.Clamp01(crowdCheer.volume + Mathf.Sign(targetCheerVol - crowdCheer.volume) * Time.deltaTime);
        }
        // Starting j at i + 1 checks each unordered pair once.
        for(int i=0; i<TrackManager.Instance.vehicles.Count; i++)
        {
            for(int j=i+1; j<TrackManager.Instance.vehicles.Count; j++)
            {
                CheckVehicleCollision(TrackManager.Instance.vehicles[i], TrackManager.Instance.vehicles[j]);
            }
        }

        // Alpha swings between 0 and 0.8, BARRIER_FLASH_FREQ times a second.
        barrierFlashCol.a = (1 + Mathf.Sin(Time.time * Mathf.PI * 2f * BARRIER_FLASH_FREQ)) * 0.4f;
        barrierLightMat.SetColor("_TintColor", barrierFlashCol);
        // The x offset steps through 0, 0.25, 0.5 and 0.75, ten steps a second.
        speedBoostMat.mainTextureOffset = Vector2.right * (Mathf.FloorToInt((Time.time * 10) % 4)/4f) + Vector2.up*Mathf.FloorToInt(Time.time%1f);
    }

    /// <summary>
    /// Quarter-sine ease from 0..1 onto 0..1: steep at first and flat near full pullback, so t =
    /// 0.5 gives about 0.71.
    /// </summary>
    float pullbackFunction(float t)
    {
        return Mathf.Sin(t*0.5f*Mathf.PI);
    }

    /// <summary>
    /// With no argument, timeTopup is used. timeTopup shrinks on every call, so successive
    /// checkpoints give 20, 19, 18 and so on down to 5. If the clock is already at zero, the
    /// deadline is restarted from now so the added time is not lost to time already elapsed.
    /// </summary>
    public void AddTime(float time = -1)
    {
        if(time == -1)
        {
            time = timeTopup;
        }
        if(timeRemaining == 0f)
        {
            timeRemainingStartTime = Time.time;
        }
        timeRemainingStartTime += time;
        timeTopup = Mathf.Max(timeTopup - CHECKPOINT_TOPUP_DECREMENT, MIN_TIME_TOPUP);
    }

    public float timeRemaining
    {
        get
        {
            // Relies on EStage's ordering, and the deadline never shows as negative.
            return stage < EStage.RACING ? 0 : Mathf.Max(timeRemainingStartTime - Time.time, 0);
        }
    }

    /// <summary>
    /// True when pos is within ACTIVE_AREA_RADIUS of the player and the camera's DistanceInFront
    /// for it is above -1.
    /// </summary>
    public bool IsInActiveArea(Vector3 pos)
    {
        return MathHelper.DistanceSquared(pos, Vehicle.player.transform.position) < ACTIVE_AREA_RADIUS_SQUARED && VehicleCam.Instance.DistanceInFront(pos) > -1;
    }

    /// <summary>
    /// Seconds since Start, measured in Time.time, so it stops while paused; HUD uses it to delay
    /// the pullback tutorial.
    /// </summary>
    public float runningTime
    {
        get
        {
            return Time.time - startTime;
        }
    }

    /// <summary>
    /// Setting the same value again does nothing. A timeScale of 0 freezes Time.time, and with it
    /// the deadline-based clock, while paused.
    /// </summary>
    public bool paused
    {
        set
        {
            if(value == paused)
                return;

            _paused = value;
            if(HUD.Instance)
            {
                HUD.Instance.paused = value;
            }
            Time.timeScale = value ? 0 : 1;
            if(value)
            {
                AudioFacade.Instance.SetMusicVol(0.5f, 0f, 0.5f);
            }
            else
            {
                AudioFacade.Instance.SetMusicVol(1, 0.5f, 0);
            }
        }
        get
        {
            return _paused;
        }
    }

    /// <summary>
    /// Unpausing first restores timeScale to 1 before the restart or scene change.
    /// </summary>
    public void Quit(bool restart = false)
    {
        paused = false;
        AudioFacade.Instance.StopMusic(0);
        crowdCheer.Stop();
        if(restart)
        {
            Facades<FlowFacade>.Instance.FollowLink("Restart");
        }
        else
        {
            Application.LoadLevel("Main");
            Facades<FlowFacade>.Instance.FollowLink("FrontEnd");
        }
    }

    /// <summary>
    /// Divides by CHECKPOINT_TOPUP_INIT, so 10 s reads 0.5; it can go above 1.
    /// </summary>
    public float normTimeRemaining
    {
        get
        {
            return timeRemaining / CHECKPOINT_TOPUP_INIT;
        }
    }

    /// <summary>
    /// Pairs on different tracks, or pairs where both have a non-zero normXOffset, are skipped. The
    /// vehicle in front is chosen by the sign of vehicle1's offset along vehicle2's forward. An AI
    /// closing fast from one to two radii behind changes lane early. Inside one radius, a burnout
    /// shoves the other aside, a lane-changer at least as large pushes or stops the other, and
    /// otherwise the rear vehicle is set back and slowed.
    /// </summary>
    private void CheckVehicleCollision(Vehicle vehicle1, Vehicle vehicle2)
    {

        if(vehicle1.timeSinceLastCollision < VEHICLE_COLLISION_TIMEOUT || vehicle2.timeSinceLastCollision < VEHICLE_COLLISION_TIMEOUT || vehicle1.track != vehicle2.track || 
            (Mathf.Abs(vehicle1.normXOffset) > 0f && Mathf.Abs(vehicle2.normXOffset) > 0) )
            return;

        float distance = MathHelper.Distance(vehicle1.transform.position, vehicle2.transform.position);
        float dot = Vector3.Dot(vehicle2.transform.forward, vehicle1.transform.position - vehicle2.transform.position);
        Vehicle inFront = dot > 0 ? vehicle1 : vehicle2;
        Vehicle behind = inFront == vehicle1 ? vehicle2 : vehicle1;

        // The closing rate is the speed difference divided by distance. For example, a difference
        // of 1 at distance 1.5 gives about 0.67, which is over 0.5, so the AI gets
        // ChangeLane_AI(4.5).
        if(behind.isAI && MathHelper.IsInClosedRange(distance, Vehicle.COLLISION_RADIUS, 2*Vehicle.COLLISION_RADIUS) && (behind.speed_banded - inFront.speed_banded) / distance > 0.5f)
        {
            behind.ChangeLane_AI(distance*3);
        }
        else if(distance <= Vehicle.COLLISION_RADIUS)
        {
            Vehicle burningVehicle = vehicle1.burnout > 0 ? vehicle1 : (vehicle2.burnout > 0) ? vehicle2 : null;
            if(burningVehicle)
            {
                Vehicle other = (burningVehicle == vehicle1 ? vehicle2 : vehicle1);
                other.ChangeLane_AI(0.5f);
                other.lastCollisionTime = Time.time;
            }
            else
            {
                // When neither vehicle has a lateral offset, switchingLanes is null and the code
                // falls through to the rear-end handling below.
                Vehicle switchingLanes = Mathf.Abs(vehicle1.normXOffset) > 0 ? vehicle1 : (Mathf.Abs(vehicle2.normXOffset) > 0) ? vehicle2 : null;
                Vehicle stationary = (switchingLanes == vehicle1 ? vehicle2 : vehicle1);

                if(switchingLanes && switchingLanes.size >= stationary.size)
                {
                    // The stationary vehicle is pushed opposite the sign of the lane-changer's
                    // normXOffset. If it has no lane there and is AI, it is stopped instead.
                    if(stationary.IsThereALaneToMoveInto(switchingLanes.normXOffset > 0 ? -1 : 1))
                    {
                        stationary.ChangeLane(switchingLanes.normXOffset > 0 ? -1 : 1, 1f);
                        stationary.lastCollisionTime = Time.time;
                        return;
                    }
                    if(stationary.isAI)
                    {
                        stationary.speed_banded = 0;
                        stationary.lastCollisionTime = Time.time;
                        return;
                    }
                }

                // The rear vehicle is placed at the front vehicle's node and progress, then moved
                // back one collision radius, and capped to 0.2 below the front vehicle's banded
                // speed.
                behind.SetPos(inFront.nodeIndex, inFront.normSegProgress);
                behind.Move(-Vehicle.COLLISION_RADIUS * (switchingLanes ? 1 : 1));
                behind.speed_banded = Mathf.Min(behind.speed_banded, inFront.speed_banded - 0.2f);
                behind.Impact();
                behind.lastCollisionTime = Time.time;
            }
        }
    }
}
