/*
 * In-race HUD screen. Activation hides the main HUD, pause panel and tutorials, and Update stays
 * idle for 0.2 s. After that, each frame reads GameController.Instance and Vehicle.player to show
 * distance, personal best, remaining time as pips and a percentage, and pickup or burnout
 * progress. It also shakes the speedometer and plays timed pullback and steering tutorials. The
 * On…Pressed handlers route pause, menu and restart to GameController, open localised links, or
 * show the terms text, which OnGUI draws in a scroll view with a Back button.
 */
using UnityEngine;
using LitJson;

/**********************
  HEAD-UP DISPLAY
  Displays info during gameplay, and includes any other cooincidental non-gameplay elements (pause screen, tutorial)
 **********************/

public class HUD : ScreenBase 
{
	/// <summary>
	/// Set in Awake; GameController checks it before forwarding pause state.
	/// </summary>
	public static HUD Instance;

    const float TA_FADE_OUT_DELAY = 2f;
    const float TA_FADE_OUT_TIME = 0.2f;

    /// <summary>
    /// Remaining seconds that fill the gauge: 9 s shows half the pips and the text "050".
    /// </summary>
    const float SPEEDO_MAX_TIME = 18f;

    /// <summary>
    /// The shake circles 8 times a second with a radius of up to 20, dying away over 0.3 s.
    /// </summary>
    const float SPEEDO_SHAKE_SPEED = 8f;
    const float SPEEDO_SHAKE_DECAY_TIME = 0.3f;
    const float SPEEDO_SHAKE_MAGNITUDE = 20f;
    
    const float TUTORIAL_TIME = 1.5f;

    /// <summary>
    /// Y the main HUD is parked at while hidden.
    /// </summary>
    const float MAIN_HUD_HIDDEN_Y = 400;
    const float TUTORIAL_PULLBACK_DELAY = 4;

    /// <summary>
    /// Screen fractions for laying out the terms view.
    /// </summary>
    const float BUTTON_HEIGHT_DECIMAL = 0.1f;
    const float BUTTON_WIDTH_DECIMAL = 0.2f;
    const float BORDER = 0.05f;
    const float GAP_DECIMAL = 0.05f;

    public GUIEd_Object gui_speedo;
    public GUIEd_Object gui_speedoText;
    public GUIEd_Object gui_distance;
    public GUIEd_Object gui_distanceRecord;

    public GUIEd_Object gui_tutorial_steer;
    public GUIEd_Object gui_tutorial_steer_left;
    public GUIEd_Object gui_tutorial_steer_right;
    public GUIEd_Object gui_tutorial_steer_hand;
    public GUIEd_Object gui_tutorial_steer_pad;
    public GUIEd_Object gui_tutorial_steer_pad_left;
    public GUIEd_Object gui_tutorial_steer_pad_right;
        /// <summary>
        /// Static, so once the player changes lane the steering tutorial stays off across restarts.
        /// </summary>
        static bool showSteerTutorial = true;
    public GUIEd_Object gui_tutorial_pullback;
    public GUIEd_Object gui_tutorial_pullback_pointer;
    public GUIEd_Object gui_tutorial_pullback_pointer_active;
    public GUIEd_Object gui_tutorial_pullback_hand;
    public GUIEd_Object gui_tutorial_pullback_mouse;
    
    public GUIEd_Object gui_pausePanel;
    public GUIEd_Object gui_pickupMask;
    public GUIEd_Object gui_mainHud;
    public GUIEd_Object gui_recordHighlight;

    public GUIEd_Object[] gui_pauseLinks;

    public GUIEd_Object[] gui_pips;
    float timeAddTicker = 0;
    float pipProgVel = 0;
    Transform pickupMask;

    float lastTimeAddedTime = Mathf.NegativeInfinity;
    /// <summary>
    /// Negative infinity means there is no shake until ShakeSpeedo is called.
    /// </summary>
    float lastSpeedoShakeTime = Mathf.NegativeInfinity;

    float _pipProgress;
    bool _mainHudVisible;

    /// <summary>
    /// ready stays false from activation until Ready runs 0.2 s later.
    /// </summary>
    bool activated, ready;

    string backButtonText = "Back";
    Rect buttonRect = new Rect(1, 1, 1, 1);
    Rect scrollAreaRect = new Rect(1, 1, 1, 1);
    Rect backgroundRect = new Rect(1, 1, 1, 1);
    GUIStyle buttonStyle = new GUIStyle();
    GUIStyle bodyTextStyle = new GUIStyle();
    Vector2 scrollPosition = Vector2.zero;
    bool doShowTAC;
    string tacBodyText;
    Texture2D blackTexture;

    /// <summary>
    /// Styles and rects are sized from the screen here only. Font size is width / 56, so 1120
    /// pixels wide gives 20. The background border uses the width for both axes.
    /// </summary>
    void Awake()
    {
        Instance = this;
        screen.onScreenActivated = OnScreenActivated;
        screen.onScreenDeactivated = OnScreenDeactivated;
        pickupMask = gui_pickupMask.transform.Find("pickupReveal/image anchor/image");

        bodyTextStyle.wordWrap = true;
        bodyTextStyle.normal.textColor = Color.white;
        bodyTextStyle.fontSize = Mathf.RoundToInt((1f/56f)*Screen.width);
        bodyTextStyle.alignment = TextAnchor.UpperLeft;

        buttonStyle.fontSize = 11;
        buttonStyle.alignment = TextAnchor.MiddleCenter;
        buttonStyle.wordWrap = false;
        buttonStyle.normal.textColor = Color.white;

        blackTexture = new Texture2D(1, 1);
        blackTexture.SetPixel(0, 0, new Color(0, 0, 0, 0.8f));
        blackTexture.Apply();

        tacBodyText = ((TextAsset)Resources.Load("TAC")).text;

        backgroundRect.x = Screen.width*BORDER;
        backgroundRect.y = Screen.width*BORDER;
        backgroundRect.width = Screen.width - 2*(Screen.width*BORDER);
        backgroundRect.height = Screen.height - 2*(Screen.width*BORDER);

        buttonRect.width = Screen.width*BUTTON_WIDTH_DECIMAL;
        buttonRect.x = (Screen.width - buttonRect.width)*0.5f;
        buttonRect.height = Screen.height*BUTTON_HEIGHT_DECIMAL;
        // The back button's bottom edge sits a tenth of the screen above the bottom.
        buttonRect.y = Screen.height - Screen.height*0.1f - buttonRect.height;

        scrollAreaRect.x = Screen.width*0.1f;
        scrollAreaRect.width = Screen.width - Screen.width*0.1f*2;
        scrollAreaRect.y = Screen.height*0.1f;
        scrollAreaRect.height = Screen.height - (buttonRect.height + Screen.height*0.25f);
    }

    void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
    {
        ready = false;
        _mainHudVisible = false;
        gui_mainHud.ResetPos();
        // _mainHudVisible is false at this point, so setting mainHudVisible true later slides the
        // HUD in.
        gui_mainHud.transform.position = Vector3.up * MAIN_HUD_HIDDEN_Y;
        // CancelInvoke on deactivation drops this if the screen leaves first.
        Invoke("Ready", 0.2f);
        gui_pausePanel.visible = false;
        pickupMask.localScale = new Vector3(0, 1, 1);

        gui_tutorial_pullback.visible = false;
        gui_tutorial_steer.visible = false;
    }

    void OnScreenDeactivated()
    {
        CancelInvoke();
    }

    void Ready()
    {
        ready = true;
    }

    void Update()
    {
        if(!ready)
            return;

        // Clamped at 0 because distanceTraveled is negative after a pullback launch.
        gui_distance.guiText = Mathf.Max(Vehicle.player.distanceTraveled, 0).ToString("000.00");
        gui_distanceRecord.guiText = Vehicle.player.distanceTraveled > PlayerData.GetPersonalBest(PlayerData.playerVehicle) ? Vehicle.player.distanceTraveled.ToString("000.00") : PlayerData.GetPersonalBest(PlayerData.playerVehicle).ToString("000.00");
        pipProgress = GameController.Instance.timeRemaining / SPEEDO_MAX_TIME;

        pickupMask.localScale = new Vector3(Vehicle.player.burnout > 0 ? Vehicle.player.burnout : Vehicle.player.pickupProgress, 1, 1);
        gui_speedoText.guiText = Mathf.Round(100*Mathf.Clamp01(GameController.Instance.timeRemaining / SPEEDO_MAX_TIME)).ToString("000");

        // In the last six seconds the pips blank for a quarter second out of every half second: at
        // 3.1 s, 6.2 % 1 is 0.2, so they hide.
        if(GameController.Instance.timeRemaining < GameController.WARNING_TIME + 1 && GameController.Instance.timeRemaining > 0 && (GameController.Instance.timeRemaining*2)%1 < 0.5f)
        {
            pipProgress = 0;
        }

        if(normSpeedoShake > 0)
        {
            gui_speedo.transform.position = Vector3.up*Mathf.Cos(Time.time * Mathf.PI * 2 * SPEEDO_SHAKE_SPEED) * normSpeedoShake * SPEEDO_SHAKE_MAGNITUDE + Vector3.right*Mathf.Sin(Time.time * Mathf.PI * 2 * SPEEDO_SHAKE_SPEED) * normSpeedoShake * SPEEDO_SHAKE_MAGNITUDE;
        }
        
        // After 4 s in INTRO, each 1.5 s is one tutorial cycle.
        if(GameController.Instance.runningTime > TUTORIAL_PULLBACK_DELAY && GameController.Instance.stage == EStage.INTRO)
        {
            gui_tutorial_pullback.visible = true;
            UpdateTutorial_Pullback((GameController.Instance.runningTime - TUTORIAL_PULLBACK_DELAY)/TUTORIAL_TIME);
        }
        else
        {
            gui_tutorial_pullback.visible = false;
        }

        // Starts half a second after launch and stops for good once the player changes lane.
        if(showSteerTutorial && GameController.Instance.stage == EStage.RACING && Time.time - GameController.Instance.initBoostTime > 0.5f)
        {
            gui_tutorial_steer.visible = true;
            UpdateTutorial_Steer((Time.time - GameController.Instance.initBoostTime - 0.5f)/TUTORIAL_TIME);
        }
        else
        {
            gui_tutorial_steer.visible = false;
        }

        // Flashes only while beating a best that is above zero, using MathHelper.Wrap01 of
        // -Time.time * 2.
        gui_recordHighlight.alpha = Vehicle.player.distanceTraveled > PlayerData.GetPersonalBest(PlayerData.playerVehicle) && PlayerData.GetPersonalBest(PlayerData.playerVehicle) > 0 ? MathHelper.Wrap01(-Time.time * 2) : 0;
    }

    /// <summary>
    /// Each cycle the pointer rests at the top for a quarter, eases down half the screen over the
    /// middle half, then rests at the bottom. (1 - sin(2πt)) / 2 runs from 0 at a quarter to 1 at
    /// three quarters, so both ends join up.
    /// </summary>
    void UpdateTutorial_Pullback(float t)
    {
        float mouseNorm;
        if(t%1 < 0.25f)
        {
            mouseNorm = 0;
        }
        else if(t%1 < 0.75f)
        {
            mouseNorm = (1f - Mathf.Sin(t*Mathf.PI*2))*0.5f;
        }
        else
        {
            mouseNorm = 1;
        }
        gui_tutorial_pullback_pointer.transform.position = Vector3.down*mouseNorm*Screen.height*0.5f;
        // Peaks at 1.5 mid-cycle and is 0 at each cycle boundary.
        float mouseAlpha = Mathf.Sin((t%1)*Mathf.PI)*1.5f;
        gui_tutorial_pullback_hand.visible = false;
        gui_tutorial_pullback_mouse.alpha = mouseAlpha;

        gui_tutorial_pullback_pointer_active.visible = t%1 > 0.25f && t%1 < 0.75f;
    }

    void UpdateTutorial_Steer(float t)
    {
        // The left and right arrows take opposite signs, so they swap each half cycle.
        float leftArrowAlpha = Mathf.Sin(t*Mathf.PI*2)*2;
        gui_tutorial_steer_left.alpha = leftArrowAlpha;
        gui_tutorial_steer_right.alpha = -leftArrowAlpha;
        
        gui_tutorial_steer_hand.visible = false;
        // The left pad shows in the first quarter of a cycle, and the right pad in the quarter
        // starting at its half.
        gui_tutorial_steer_pad_left.visible = t%1 < 0.25f;
        gui_tutorial_steer_pad_right.visible = (t+0.5f)%1 < 0.25f;

        if(Vehicle.player.changeLane != 0)
        {
            gui_tutorial_steer.visible = false;
            showSteerTutorial = false;
        }
    }

    /// <summary>
    /// Remaining time less timeAddTicker, floored at 0.
    /// </summary>
    public float timeRemaining_TimeAddTicker
    {
        get
        {
            return Mathf.Max(GameController.Instance.timeRemaining - timeAddTicker, 0);
        }
    }

    /// <summary>
    /// Write-only; the GameController.paused setter drives it.
    /// </summary>
    public bool paused
    {
        set
        {
            gui_pausePanel.visible = value;
        }
    }

    public void ShakeSpeedo()
    {
        lastSpeedoShakeTime = Time.time;
    }

    /// <summary>
    /// 1 right after ShakeSpeedo, falling as sqrt(1 - elapsed / 0.3) to 0. At 0.15 s it is about
    /// 0.71, and with no shake yet the elapsed time is infinite, which gives 0.
    /// </summary>
    float normSpeedoShake
    {
        get
        {
            return Mathf.Sqrt(1 - Mathf.Clamp01((Time.time - lastSpeedoShakeTime)/SPEEDO_SHAKE_DECAY_TIME));
        }
    }

    /// <summary>
    /// Shows pip i when i &lt; ceil(value × count). With 10 pips, 0.45 shows 5, 0 shows none, and
    /// anything over 1 shows all.
    /// </summary>
    float pipProgress
    {
        set
        {
            _pipProgress = value;
            for(int i=0; i<gui_pips.Length; i++)
                gui_pips[i].visible = i < Mathf.Ceil(value*gui_pips.Length);
        }
        get
        {
            return _pipProgress;
        }
    }

    /// <summary>
    /// Setting the same value again does nothing; otherwise the HUD slides to y 0 or to
    /// MAIN_HUD_HIDDEN_Y.
    /// </summary>
    public bool mainHudVisible
    {
        set
        {
            if(value == _mainHudVisible)
                return;

            _mainHudVisible = value;
            if(value)
            {
                
                gui_mainHud.Slide(Slider.SlideMode.To, -1, 0, 0.1f);
            }
            else
            {
                gui_mainHud.Slide(Slider.SlideMode.To, -1, MAIN_HUD_HIDDEN_Y, 0.1f);
            }
        }
        get
        {
            return _mainHudVisible;
        }
    }

    /// <summary>
    /// The scrollbar widths on the active GUI.skin are set each frame before drawing.
    /// </summary>
    public void OnGUI()
    {
        if(doShowTAC)
        {
            GUI.skin.verticalScrollbar.fixedWidth = Screen.width*0.05f;
            GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width*0.05f;
            GUI.skin.verticalScrollbarDownButton.fixedWidth = Screen.width*0.05f;
            GUI.skin.verticalScrollbarUpButton.fixedWidth = Screen.width*0.05f;

            GUI.DrawTexture(backgroundRect, blackTexture);

            GUILayout.BeginArea(scrollAreaRect);
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, bodyTextStyle);
            GUILayout.Box(tacBodyText, bodyTextStyle);
            GUILayout.EndScrollView();
            GUILayout.EndArea();

            GUI.skin.button.fontSize = bodyTextStyle.fontSize;
            if(GUI.Button(buttonRect, backButtonText))
            {
                HideTAC();
            }
        }
    }

    public void HideTAC()
    {
        doShowTAC = false;
    }

    /// <summary>
    /// Toggling through GameController also changes timeScale and music, not just the panel.
    /// </summary>
    void OnPausePressed()
    {
        GameController.Instance.paused = !GameController.Instance.paused;
    }

    /// <summary>
    /// Quit with no argument goes to the front end.
    /// </summary>
    void OnMenuPressed()
    {
        GameController.Instance.Quit();
    }

    void OnRestartPressed()
    {
        GameController.Instance.Quit(true);
    }

    void OnCookiesPressed()
    {
        Application.OpenURL(Facades<LocalisationFacade>.Instance.GetString("LINK_COOKIES"));
    }

    void OnTermsPressed()
    {
        doShowTAC = true;
    }

    void OnPrivacyPressed()
    {
        Application.OpenURL(Facades<LocalisationFacade>.Instance.GetString("LINK_PRIVACY_POLICY"));
    }
}
