using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Class for the "Menu" scene
/// </summary>
public class Menu : MonoBehaviour
{
    /// <summary>
    /// Number of birds to create on the scene to optimize the game running.
    /// </summary>
    public int PrerenderBirdsQuantity = 12;

    /// <summary>
    /// Number of bombs to create on the scene to optimize the game running.
    /// </summary>
    public int PrerenderBombsQuantity = 4;

    public Texture ClassicModeTexture;  /// Texture of the "Classic" game mode button
    public Texture NoBombsModeTexture;  /// Texture of the "No bombs" game mode button
    public Texture NewGameTexture;  /// Texture of the "New Game" label

    private float _halfScreenW; /// Half of the screen width
    private int _buttonH;   /// Height of the button
    private float _newGameW;    /// Width of the "New Game" label
    private float _newGameH;    /// Height of the "New Game" label
    private float _newGameLeft; /// Left position of the "New Game" label
    private float _newGameTop;   /// Top position of the "New Game" label
    private float _delta;   /// Horizontal offset of the mode buttons from the screen center

    private float _classicLeft; /// Left position of the "Classic" button
    private float _buttonsTop;   /// Top position of the "Classic" and "No bombs" buttons
    private float _noBombsLeft; /// Left position of the "No Bombs" button
    private float _menuButtonLeft; /// Left position of the "Sound" button
    private float _menuButtonTop; /// Top position of the "Sound" button
    private float _menuButtonHeight; /// Height of the "Sound" button

    /// <summary>
    /// Skin for buttons (stored as a prefab)
    /// </summary>
    public GUISkin Skin;
    /// <summary>
    /// List of prefabs for pre-render objects (bird, bomb, bird explosion, bomb explosion, feathers)
    /// </summary>
    public GameObject[] PrerenderPrefabs;
    public Texture SoundButtonTexture;  /// Texture of the "Sound" button
    public Texture NoSoundButtonTexture;    /// Texture of the "No Sound" button
    public AudioClip ClickSound;    /// Sound while clicking on a button
    public GUITexture LoadingTexture;   /// Texture while the level is loading
    public Font Font;   /// Font for texts

    public AndroidJavaClass Jc;
    public AndroidJavaClass Ia;
    public AndroidJavaObject CurrentActivity;
    public AndroidJavaObject IaInstance;

    private float _lastBackTime;

    /// <summary>
    /// Current level loading object for async loading
    /// </summary>
    private AsyncOperation _async;

    private Rect _windowRect;   /// Size of the "exit" window
    private bool _confirmExit = false;  /// If this window is displayed

    /// <summary>
    /// Called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        _confirmExit = false;
        // Starting the back-key timer at load time means Back is ignored for the first 0.5 s after
        // the menu appears.
        _lastBackTime = Time.time;
        // flurry
        if (!Common.Started)
        {
            // This static flag survives scene reloads, so the analytics session starts once per
            // run even though this Awake runs every time the menu loads.
            Common.Started = true;
            var flurryKey = string.Empty;
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    flurryKey = "YOUR_FLURRY_IOS_API_KEY";
                    break;
                case RuntimePlatform.Android:
                    flurryKey = "YOUR_FLURRY_ANDROID_API_KEY";
                    break;
            }

            // On other platforms the key stays empty and no session is started.
            if (!string.IsNullOrEmpty(flurryKey))
            {
                FlurryAgent.Instance.onStartSession(flurryKey);
            }
        }

        //Hide the loading texture
        LoadingTexture.guiTexture.enabled = false;
        // set the window position
        this._windowRect = new Rect((Screen.width - 430) / 2f, (Screen.height - 120) / 2f, 430, 120);
        if (Application.platform == RuntimePlatform.Android)
        {
            // Attaches this thread to the Java VM before any AndroidJavaClass calls are made.
            AndroidJNI.AttachCurrentThread();
            this.Jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            this.CurrentActivity = this.Jc.GetStatic<AndroidJavaObject>("currentActivity");
            this.Ia = new AndroidJavaClass("com.inneractive.InneractiveAdPlugin");
            this.Ia.CallStatic("requestInneractiveAd",
                               new object[] { this.CurrentActivity, "YOUR_INNERACTIVE_APP_ID" });
            this.IaInstance = this.Ia.CallStatic<AndroidJavaObject>("getInneractiveAdInstance",
                                                                    new object[] { });
        }
        else
        {
            // IaInstance is only assigned on Android, so clearing the flag here stops OnGUI from
            // calling into a null ad object.
            _once = false;
        }

        //Calculate coordinates
        _halfScreenW = Screen.width / 2f;
        // Worked example for 1280x720: button 216, label 108 high and 486 wide, label left at
        // (1280-486)/2 = 397.
        _buttonH = Convert.ToInt32(0.3f * Screen.height);

        _newGameH = _buttonH * 0.5f;
        _newGameW = _newGameH * 4.5f;
        _newGameLeft = (Screen.width - _newGameW) / 2;
        _newGameTop = 0.08f * Screen.height;

        _delta = Screen.width * 0.2f;
        // Both buttons are _buttonH wide. With 1280 px, Classic spans 168..384 and No Bombs starts
        // at 896, mirroring each other 256 px from the centre at 640.
        _classicLeft = _halfScreenW - _buttonH - _delta;
        _noBombsLeft = _halfScreenW + _delta;
        _buttonsTop = Screen.height * 0.25f;

        _menuButtonHeight = 1.5f * _buttonH;
        _menuButtonLeft = 0f;
        // With a 720 px height the button is 324 high and its top is at 477, so a quarter of it
        // lies below the screen edge.
        _menuButtonTop = Screen.height - 0.75f * _menuButtonHeight;

        //Find prefabs on the scene and instantiate in case of their absence
        foreach (GameObject prerenderPrefab in PrerenderPrefabs)
        {
            // Unity appends "(Clone)" to instantiated copies, and these persist across scenes. The
            // check keeps a return to the menu from creating a second set.
            if (GameObject.Find(string.Format("{0}(Clone)", prerenderPrefab.name)) == null)
            {
                switch (prerenderPrefab.tag)
                {
                    case Constants.Tags.Bird:
                        for (var birdIndex = 0; birdIndex < PrerenderBirdsQuantity; birdIndex += 1)
                        {
                            DontDestroyOnLoad(Instantiate(prerenderPrefab, new Vector3(0, -5, 0), Quaternion.identity));
                        }
                        break;
                    case Constants.Tags.Bomb:
                        var bombs = GameObject.FindGameObjectsWithTag(Constants.Tags.Bomb);
                        // Bombs are topped up from the current tagged count to the quantity. Birds
                        // are created in full only when no clone is found.
                        for (var bombsIndex = bombs.Length; bombsIndex < PrerenderBombsQuantity; bombsIndex += 1)
                        {
                            DontDestroyOnLoad(Instantiate(prerenderPrefab, new Vector3(0, -5, 0), Quaternion.identity));
                        }
                        break;
                }
            }
        }

        //Set GUITexture size
        GameObject.Find("Background").guiTexture.pixelInset = new Rect(-_halfScreenW, 0, Screen.width, Screen.width / 1.5f);

        if (PlayerPrefs.HasKey(Constants.PlayerPrefs.Sound))
        {
            // Stored as 0 or 1, and any non-zero value reads as true. Without the key,
            // Common.Sound keeps its current value.
            Common.Sound = Convert.ToBoolean(PlayerPrefs.GetInt(Constants.PlayerPrefs.Sound));
        }
    }

    void Update()
    {
        // GetKey stays true every frame while Back is held. The 0.5 s gap stops the dialog
        // toggling on every frame.
        if (Application.platform == RuntimePlatform.Android && Time.time - this._lastBackTime > 0.5f && Input.GetKey(KeyCode.Escape))
        {
            this._lastBackTime = Time.time;
            this._confirmExit = !this._confirmExit;
        }
    }

    bool _once = true;

    /// <summary>
    /// OnGUI is called for rendering and handling GUI events
    /// </summary>
    void OnGUI()
    {
        // Once loading starts, nothing is drawn, so a mode button cannot be pressed twice.
        if (LoadingTexture.guiTexture.enabled) return;

        if (_confirmExit)
        {
            // GUI.Window returns the possibly dragged rect. Returning here hides the menu buttons
            // while the dialog is open.
            _windowRect = GUI.Window(0, this._windowRect, this.ExitDialog, "Cut the Birds 3D");
            GUI.FocusWindow(0);
            return;
        }

        // Configures and shows the ad once, on the first frame the menu is actually drawn.
        if (_once)
        {
            _once = false;
            IaInstance.Call("setAdType", new object[] { 0 });
            IaInstance.Call("setPosition", new object[] { 0, 0 });
            IaInstance.Call("setRefreshInterval", new object[] { 60 });
            IaInstance.Call("displayAd", new object[] { });
        }

        //Connect the skin
        GUI.skin = Skin;

        GUI.DrawTexture(new Rect(_newGameLeft, _newGameTop, _newGameW, _newGameH), NewGameTexture);   //Add the "New Game" label

        //Handle the event of pressing the "Classic" button
        if (GUI.Button(new Rect(_classicLeft, _buttonsTop, _buttonH, _buttonH), ClassicModeTexture))
        {
            Common.PlaySound(ClickSound);
            Common.GameMode = GameMode.Classic;                //Setup the game mode
            LoadingTexture.guiTexture.enabled = true;   //Show loading label
            Application.LoadLevelAsync(Constants.Scenes.Level);     //Open the "Level" scene
        }

        //Handle the event of pressing the "No bomb" button
        if (GUI.Button(new Rect(_noBombsLeft, _buttonsTop, _buttonH, _buttonH), NoBombsModeTexture))
        {
            Common.PlaySound(ClickSound);
            Common.GameMode = GameMode.NoBombs;             //Setup the game mode
            LoadingTexture.guiTexture.enabled = true;   //Show loading label
            Application.LoadLevel(Constants.Scenes.Level);    //Open the "Level" scene
        }

        //Handle the "Sound" button
        if (Common.Sound)
        {
            if (GUI.Button(new Rect(_menuButtonLeft, _menuButtonTop, _menuButtonHeight, _menuButtonHeight), SoundButtonTexture))
            {
                PlayerPrefs.SetInt(Constants.PlayerPrefs.Sound, 0);
                Common.Sound = false;
            }
        }
        else
        {
            if (GUI.Button(new Rect(_menuButtonLeft, _menuButtonTop, _menuButtonHeight, _menuButtonHeight), NoSoundButtonTexture))
            {
                PlayerPrefs.SetInt(Constants.PlayerPrefs.Sound, 1);
                Common.Sound = true;
                // The click plays only after sound is turned on. Muting plays no click.
                Common.PlaySound(ClickSound);
            }
        }
    }

    private void ExitDialog(int id)
    {
        // GUIStyle is a reference type, so these assignments change the active skin's label and
        // button styles themselves.
        GUIStyle currentStyle = GUI.skin.label;
        currentStyle.font = Font;
        currentStyle.normal.textColor = Color.white;
        GUI.Label(new Rect(30, 25, 400, 40), "Are you sure you want to exit?", currentStyle);

        currentStyle = GUI.skin.button;
        currentStyle.font = Font;
        // Buttons sit inside the 430x120 window: 20..200 and 230..410 horizontally.
        if (GUI.Button(new Rect(20, 68, 180, 40), "Yes"))
        {
            Application.Quit();
        }
        if (GUI.Button(new Rect(230, 68, 180, 40), "No"))
        {
            this._confirmExit = false;
        }
    }

    private void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit: Menu");
        // Closes the session opened in Awake.
        FlurryAgent.Instance.onEndSession();
    }
}
