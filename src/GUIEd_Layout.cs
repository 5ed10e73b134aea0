/*
 * Keeps one persistent GUI layout object alive across scene loads, builds a GUILayoutFacade for
 * it, loads localisation data and gathers the GUIEd_Screen children. At play time, Awake lets only
 * one instance survive: a later duplicate sends destroy signals and removes itself. Start copies
 * the inspector's screen and language values, then hands the layout to a GameSceneInitialise found
 * in the scene, or to its static InitialiseGUI if none is found. Refresh runs CreateLayout, which
 * creates the facade, loads the screen map, then the localisation, then the screen list, in that
 * order. The initialised signals are sent only on the first play-time Refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

#pragma warning disable 1591

[ExecuteInEditMode]
public class GUIEd_Layout : MonoBehaviour
{
    private const float REFRESH_AFTER_RESIZE_DELAY = 1f;

    /// <summary>
    /// Backing field for Instance; when it is null, the getter fills it with FindObjectOfType.
    /// </summary>
    private static GUIEd_Layout _instance;

    public GUIEd_Camera guiCamera;
    private GUILayoutFacade _layout;

    public FontPack[] fonts;

    public GUIEd_Styles styles;

    public bool runInEditor = true;

    /// <summary>
    /// Inspector value; UpdateNodeValues compares it with _currentScreen, the last value applied,
    /// and sets refresh when they differ.
    /// </summary>
    public int currentScreen;
    private int _currentScreen = 0;

    public string[] screenNames;

    /// <summary>
    /// Set to true by UpdateNodeValues when the language or the screen index changes.
    /// </summary>
    public bool refresh;
    
    public bool dirtyObject;

    public string currentLanguage = "EN_UK";

    private string _currentLanguage;

    public TextAsset localisation;
    
    public TextAsset screenLocalisationMap;
    /// <summary>
    /// Parsed from screenLocalisationMap and keyed by screen name; each value is a localisation
    /// root string.
    /// </summary>
    private JsonData _screenLocMap;

    public List<GUIEd_Screen> screens = new List<GUIEd_Screen>();

    public SignalSender onGUIInitialisedSignals;

    public SignalSender onGUIDestroyedSignals;

    //  RESIZE

    private float prevScreenWidth;
    private float prevScreenHeight;

    private float lastResizeTime = float.PositiveInfinity;
    
    //  INIT

    private bool _runtimeInitialised;

    #region singleton properties
    public static GUIEd_Layout Instance 
    {
        get 
        {
            if (_instance == null) 
            {
                _instance = FindObjectOfType(typeof(GUIEd_Layout)) as GUIEd_Layout;
            }

            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    #endregion

    void Awake()
    {
        // Runs on every Awake, including on a duplicate that is about to be destroyed.
        DumpFontPacks();

        // Only at play time; in the editor no duplicate is destroyed, and the last Awake to run
        // takes Instance.
        if (Application.isPlaying &&
            	Instance != null &&
            	Instance != this)
    	{
            if (onGUIDestroyedSignals != null)
    		{
    		    Debug.Log("GUI Facade: Sending Destroy Signals ...");
                // The signal carries the surviving instance, and it is sent before this duplicate
                // destroys itself.
                onGUIDestroyedSignals.SendSignals(Instance);
    		}
            
            Destroy(gameObject);
            return;
        }

    	Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // Syncing the private mirrors here keeps UpdateNodeValues from reporting a change on its
        // first call.
        _currentScreen = currentScreen;
        _currentLanguage = currentLanguage;

        if (Application.isPlaying)
        {
            // Initialise GUI Here
            GameSceneInitialise init = FindObjectOfType(typeof(GameSceneInitialise)) as GameSceneInitialise;
            if (init == null)
            {
                GameSceneInitialise.InitialiseGUI(this);
            }
            else
            {
                init.Initialise(this);
            }
        }
    }

    void Update()
    {
        if (_layout != null)
            _layout.Update();
    }

    public void MapScreenLocalisation(GUIEd_Screen screen)
    {
        if (_screenLocMap == null)
            return;
        
        // When the screen's name is a key in the map, its string replaces localisationRoot; for
        // example, a map entry with key Shop and value store sets the Shop screen's root to store.
        var locRoot = _screenLocMap.TryGet(screen.name);
        if (locRoot != null)
        {
            Debug.Log("Remapping screen " + screen.name + " localisation to [" + (string)locRoot + "]");
            screen.localisationRoot = (string)locRoot;
        }
    }

    private void DumpFontPacks()
    {
        Debug.Log("[GUIEd_Layout] Dumping " + fonts.Length.ToString() + " fonts...");
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i] != null)
            {
                Debug.Log("[GUIEd_Layout] fonts[" + i.ToString() + "]:");
                fonts[i].DumpFontSets();
            }
            else
            {
                Debug.Log("[GUIEd_Layout] fonts[" + i.ToString() + "]=null");
            }
        }
    }

    public void Refresh()
    {
        Debug.Log("GUIEd_Layout: Refresh");

        CreateLayout();

        // Because _runtimeInitialised stays true afterwards, later Refresh calls rebuild the
        // layout without signalling again.
        if (Application.isPlaying && !_runtimeInitialised)
        {
            if (onGUIInitialisedSignals != null)
    		{
    		    Debug.Log("GUI Facade: Sending Initialised Signals ...");
                onGUIInitialisedSignals.SendSignals(this);
    		}
            
            _runtimeInitialised = true;
        }
    }

    private void CreateLayout()
    {
        // Returning early leaves _layout as it was, so Update keeps driving any earlier facade.
        if (fonts == null || fonts.Length == 0)
        {
            Debug.LogError("Cannot create a ui layout facade with no fonts!");
            return;
        }
        
        Debug.Log("GUIEd_Layout: CreateLayout");

        // Binding is done before the facade is constructed.
        GameApplicationBinder.BindApplicationNeurons();

        _layout = new GUILayoutFacade(this);

        // We should only create location mapping on launch
        // and only add there after, create the layout should be 
        // totally reentrant

        if (Application.isPlaying)
            FlowFacade.AddLocationHandler(_layout);

        // Loading the map first means _screenLocMap is filled before RefreshScreenArrays
        // initialises the screens.
        LoadLocalisationScreenMap();
        LoadLocalisation();
    }

    private void LoadLocalisationScreenMap()
    {
        if (screenLocalisationMap != null)
            _screenLocMap = screenLocalisationMap.text.LoadJson();
    }

    private void LoadLocalisation()
    {
        Debug.Log("GUIEd_Layout: LoadLocalisation");
        if (localisation != null)
        {
            // The language comes from _currentLanguage, which Start copied from the inspector.
            LocalisationFacade.Instance.Initialise(_currentLanguage, localisation.text.LoadJson());
        }
        else
        {
            Debug.LogWarning("GUIEd_Layout: localisation TextAsset not set");
        }
        // This is called even when no localisation asset is set.
        _layout.OnLocalisationLoaded(true);

        RefreshScreenArrays();
        // The returned array is not used here.
        GetLanguages();
    }

    public void RefreshScreenArrays()
    {		
        screens.Clear();
        // Only direct children are scanned, and count advances only for children that have a
        // GUIEd_Screen, so the screens keep their sibling order with no gaps.
        GUIEd_Screen[] childScreens = new GUIEd_Screen[transform.childCount];

        int count = 0;

        for(int i = 0; i < transform.childCount; i++)
        {
            GUIEd_Screen screen = transform.GetChild(i).gameObject.GetComponent<GUIEd_Screen>();
            if (screen != null)
            {
                childScreens[count++] = screen;
            }
        }

        for (int i = 0; i < count; i++)
        {
            GUIEd_Screen screen = childScreens[i];
            
            screens.Add(screen);
            // Screens are initialised only at play time; in the editor they are only listed.
            if (Application.isPlaying)
                screen.Initialise();
        }
        
        // In the editor, this fills the names for the inspector and skips null layers with a
        // warning.
        if (Application.isPlaying == false)
        {
            if (screens.Count > 0)
            {
                int i = 0;
                screenNames = new string[screens.Count];                            
                foreach(GUIEd_Screen screen in screens)
                {
                    screenNames[i++] = screen.name;                
    
                    screen.layerNames.Clear();
                    foreach(GUIEd_Screen layer in screen.layers)
                    {
                        if (layer == null)
                        {
                            Debug.LogWarning(screen.name + " has null layer");
                            continue;
                        }
                        screen.layerNames.Add(layer.name);
                    }            
                }            
            }
            else
            {
                // A placeholder entry so the inspector's screen list is never empty.
                screenNames = new string[] { "no screens" };
            }
        }
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when _currentScreen is outside screens, for example when
    /// there are no screens.
    /// </summary>
    public GUIEd_Screen CurrentScreen { get { return screens[_currentScreen]; } }
    
    public string[] GetLanguages()
    {
        string[] availableLanguages = null;
        
        if (Facades<LocalisationFacade>.Instance != null)
        {
            availableLanguages = Facades<LocalisationFacade>.Instance.availableLanguages;
        }
                
        // A placeholder is returned while the facade is missing or has no languages yet.
        return availableLanguages ?? new string[] { "loading languages..." };
    }

    private void UpdateNodeValues()
    {
        if(this._currentLanguage != currentLanguage)
        {
            this._currentLanguage = currentLanguage;
            refresh = true;
        }

        if (this._currentScreen != currentScreen)
        {
            this._currentScreen = currentScreen;
            refresh = true;
        }

        // The outlines are refreshed on every call, whether or not a value changed.
        if (styles != null)
            styles.outlines.Refresh();
    }    
}
