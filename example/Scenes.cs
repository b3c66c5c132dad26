// The Unity player's part that the scene files would do: builds the Menu and Level scenes and their
// prefabs in code, with blank placeholder art (empty objects with a name and the sizes the code reads),
// and registers them with the player by name.
using System.Linq;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Prefab templates, built once by BuildPrefabs and reused by every later Menu or Level build.
    /// </summary>
    private static GameObject[] _birds;
    private static GameObject _bomb;
    private static GameObject _explosion;
    private static GameObject _feathers;
    private static GameObject _glassCrash;

    /// <summary>
    /// Ties each scene name to the method that creates its objects; Program calls this before
    /// Player.Start.
    /// </summary>
    public static void Register()
    {
        Player.Register(Constants.Scenes.Menu, BuildMenu);
        Player.Register(Constants.Scenes.Level, BuildLevel);
    }

    private static void BuildMenu()
    {
        // Needed first: PrerenderPrefabs below concatenates _birds, and a null array there would
        // throw.
        BuildPrefabs();
        // An empty pixelInset gives this GUITexture a zero-size screen rect at viewport x 0.5.
        Gui("Background", new Vector3(0.5f, 0, 0), new Rect());
        var menu = new GameObject("Menu").AddComponent<Menu>();
        // Centred on the screen: on 800 x 480 the rect starts at (0.5*800-100, 0.5*480-25) = (300,
        // 215) and is 200 by 50 pixels.
        menu.LoadingTexture = Gui("Loading", new Vector3(0.5f, 0.5f, 0), new Rect(-100, -25, 200, 50)).guiTexture;
        // Six birds, then the bomb, explosion and feathers; the glass crash template is left out
        // here.
        menu.PrerenderPrefabs = _birds.Concat(new[] { _bomb, _explosion, _feathers }).ToArray();
        menu.Skin = new GUISkin();
        menu.Font = new Font { name = "Font" };
        menu.ClickSound = Clip("Click");
        menu.NewGameTexture = Art("NewGame");
        menu.ClassicModeTexture = Art("Classic");
        menu.NoBombsModeTexture = Art("NoBombs");
        menu.SoundButtonTexture = Art("Sound");
        menu.NoSoundButtonTexture = Art("NoSound");
    }

    /// <summary>
    /// The camera looks toward -z from (0, 9, 22); the glass is 6 in front of it, where the corner rays of
    /// Main.Awake meet it; birds start from the background at z = 0.5, and their arcs stay in view.
    /// </summary>
    private static void BuildLevel()
    {
        // Same templates as the menu uses; a second build returns at once from BuildPrefabs.
        BuildPrefabs();
        var camera = new GameObject("Main Camera") { tag = Constants.Tags.MainCamera };
        camera.transform.position = new Vector3(0, 9, 22);
        // A half turn about y: forward = rotation * (0,0,1) comes out as (0,0,-1).
        camera.transform.rotation = Quaternion.Euler(0, 180, 0);
        camera.AddComponent<Camera>();

        var light = new GameObject("Light") { tag = Constants.Tags.Light };
        light.AddComponent<Light>();

        var glass = new GameObject("Screen") { tag = Constants.Tags.CrashScreen };
        // Centred level with the camera at y 9; the scale makes it 14 wide, 9 high and only 0.2
        // deep along the view.
        glass.transform.position = new Vector3(0, 9, 16);
        glass.transform.localScale = new Vector3(14, 9, 0.2f);
        glass.AddComponent<BoxCollider>().isTrigger = true;
        var userScreen = glass.AddComponent<UserScreen>();
        userScreen.GlassCrashPrefab = _glassCrash;
        userScreen.CrashScreenSound = Clip("GlassCrack");

        new GameObject("background").transform.position = new Vector3(0, 0, 0.5f);

        var smashingGlass = new GameObject("SmashingGlass");
        smashingGlass.transform.position = new Vector3(0, 9, -20);
        // The clip carries only a name and a 1 s length.
        smashingGlass.AddComponent<Animation>().clip = new AnimationClip { name = "Smash", length = 1 };
        smashingGlass.AddComponent<SmashingGlass>();

        var ads = Gui("Ads", new Vector3(), new Rect());
        var adsManager = ads.AddComponent<AdsManager>();
        // Shown at the bottom centre of the viewport and hidden one full screen height below it.
        adsManager.Position = new Vector3(0.5f, 0, 0);
        adsManager.HiddenPosition = new Vector3(0.5f, -1, 0);
        adsManager.PixelInserMul = new Vector2(-0.5f, 0);
        adsManager.GifToPngPage = "http://gif2png/gif2png.php"; // reached through HTTP_PROXY, as the ad networks are

        var main = camera.AddComponent<Main>();
        main.BirdPrefabs = _birds;
        main.BombPrefab = _bomb;
        main.ExplosionPrefab = _explosion;
        main.FeatherPrefab = _feathers;
        // Cursor gets an empty object, with only its Transform.
        main.Cursor = new GameObject("Cursor");
        // Starts above the screen: viewport y 1.5 on a 480-pixel screen puts the rect's bottom at
        // 720 - 50 = 670 pixels.
        main.GameOverObject = Gui("GameOver", new Vector3(0.5f, 1.5f, 0), new Rect(-200, -50, 400, 100));
        main.SmashingGlass = smashingGlass;
        main.AdsManager = ads;
        main.Skin = new GUISkin();
        main.ComboFont = new Font { name = "ComboFont" };
        main.ClickSound = Clip("Click");
        main.HitSound = Clip("Hit");
        main.SliceSound = Clip("Slice");
        main.ContinueButtonTexture = Art("Continue");
        main.LifeTexture = Art("Life");
        main.LifeRedTexture = Art("LifeRed");
        main.MenuButtonTexture = Art("Menu");
        main.NoSoundButtonTexture = Art("NoSound");
        main.PauseButtonTexture = Art("Pause");
        main.PausedBoxTexture = Art("Paused");
        main.ReplayButtonTexture = Art("Replay");
        main.SoundButtonTexture = Art("Sound");
    }

    private static void BuildPrefabs()
    {
        // _bomb is assigned only after the birds are built, so it marks a finished build; a second
        // scene load reuses the same templates.
        if (_bomb != null) return;
        // The array order sets the order of BirdPrefabs and of PrerenderPrefabs.
        _birds = new[]
        {
            Constants.Birds.OrangeBird, Constants.Birds.VioletBird, Constants.Birds.BlueBird,
            Constants.Birds.GreenBird, Constants.Birds.RedBird, Constants.Birds.YellowBird,
        }.Select(BirdPrefab).ToArray();

        _bomb = Thrown("Bomb", Constants.Tags.Bomb, 0.5f);
        _bomb.AddComponent<Bomb>();

        _explosion = new GameObject("Explosion");
        _explosion.AddComponent<AudioSource>().clip = Clip("Explosion");

        _feathers = new GameObject("Feathers");
        _feathers.AddComponent<ParticleAnimator>();
        _feathers.AddComponent<ParticleEmitter>();
        _feathers.AddComponent<ParticleFeathers>();

        _glassCrash = new GameObject("GlassCrash") { tag = Constants.Tags.GlassCrash };
        _glassCrash.AddComponent<Renderer>();
        _glassCrash.AddComponent<GlassCrash>().Materials = new[] { new Material { name = "Crack1" }, new Material { name = "Crack2" } };

        // Every template, glass crash included, goes to Player.Prefab once.
        foreach (var prefab in _birds.Concat(new[] { _bomb, _explosion, _feathers, _glassCrash })) Player.Prefab(prefab);
    }

    private static GameObject BirdPrefab(string name)
    {
        // Birds get a larger collider than the bomb: radius 0.8 against 0.5.
        var bird = Thrown(name, Constants.Tags.Bird, 0.8f);
        bird.AddComponent<Animation>().clip = new AnimationClip { name = "fly", length = 1 };
        bird.AddComponent<Bird>();
        var trail = new GameObject("BirdTrail");
        trail.AddComponent<TrailRenderer>();
        // Made a child so that GameObject.Clone copies it with each bird instance, keeping the
        // name "BirdTrail".
        trail.transform.parent = bird.transform;
        return bird;
    }

    /// <summary>An object at rest until the game throws it: kinematic, with a sphere collider and a sound.</summary>
    private static GameObject Thrown(string name, string tag, float radius)
    {
        var thrown = new GameObject(name) { tag = tag };
        var body = thrown.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        thrown.AddComponent<SphereCollider>().radius = radius;
        // The clip name is the object name plus "Sound", so "Bomb" gives "BombSound".
        thrown.AddComponent<AudioSource>().clip = Clip(name + "Sound");
        return thrown;
    }

    /// <summary>
    /// Makes a GUITexture object whose texture shares its name; position is in viewport units and
    /// pixelInset in pixels, as GUITexture.ScreenRect combines them.
    /// </summary>
    private static GameObject Gui(string name, Vector3 position, Rect pixelInset)
    {
        var gui = new GameObject(name);
        gui.transform.position = position;
        var texture = gui.AddComponent<GUITexture>();
        texture.texture = Art(name);
        texture.pixelInset = pixelInset;
        return gui;
    }

    /// <summary>
    /// Blank 64 x 64 texture carrying only a name.
    /// </summary>
    private static Texture2D Art(string name)
    {
        return new Texture2D { name = name, width = 64, height = 64 };
    }

    /// <summary>
    /// Silent clip named for the sound, half a second long.
    /// </summary>
    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name, length = 0.5f };
    }
}
