/*
 * Runs one round of the bird game. Awake measures the playfield by raycasting from two screen
 * corners, sizes the GUI from the screen height, sets wave timing for the game mode and starts the
 * GroupGenerator coroutine. Each wave, GroupGenerator gets bird and bomb counts from GetBirdsCount
 * and GetBombsCount and launches them in random order through GenerateObject, which reuses pooled
 * objects before instantiating new ones. Update turns touches and mouse presses into screen points
 * for CheckTheHit, which scores birds, tracks combos and ends the game when a bomb is hit. OnGUI
 * draws the HUD, pause menu or game-over screen according to _gamePhase, and the spawning loop and
 * input handling also check that field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Main : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Seconds a combo label stays in _combos before OnGUI removes it.
    /// </summary>
    private const float TimeToShowComboMessage = 1;

    private const float LegOffset = 0.7f; // Высота ноги птички от земли

    /// <summary>
    /// CheckForCombo measures the span from the oldest logged hit to the newest against this value,
    /// not the gap between neighbouring hits.
    /// </summary>
    private const float TimeForCombo = 1; // Время после хита, пока не обнулится счётчик комбо

    private const int StartBombQuantity = 2;

    /// <summary>
    /// Base bomb chance in Classic mode from wave 8 on. GetBombsCount adds 0.05 per full ten waves
    /// with integer division, so wave 25 gives 0.3 + 2 * 0.05 = 0.4.
    /// </summary>
    private const float StartBombProbability = 0.3f;

    /// <summary>
    /// Cap on that chance, first reached at wave 80: 0.3 + 8 * 0.05 = 0.7.
    /// </summary>
    private const float MaxBombProbability = 0.7f;

    #endregion

    #region Fields

    /// <summary>
    /// Used only when the bird pool is empty; one prefab is picked at random. GetFeatherColor
    /// matches clone names against Constants.Birds after stripping "(Clone)".
    /// </summary>
    public GameObject[] BirdPrefabs;

    /// <summary>
    /// Бомба
    /// </summary>
    public GameObject BombPrefab;

    /// <summary>
    /// Звук клика
    /// </summary>
    public AudioClip ClickSound;

    /// <summary>
    /// Шрифт combo
    /// </summary>
    public Font ComboFont;

    /// <summary>
    /// Текстура продолжить
    /// </summary>
    public Texture ContinueButtonTexture;

    /// <summary>
    /// Объект курсора
    /// </summary>
    public GameObject Cursor;

    /// <summary>
    /// Взрыв
    /// </summary>
    public GameObject ExplosionPrefab;

    /// <summary>
    /// Партикл перьев
    /// </summary>
    public GameObject FeatherPrefab;

    /// <summary>
    /// Объект Game Over
    /// </summary>
    public GameObject GameOverObject;

    /// <summary>
    /// Объект менеджера рекламных вставок
    /// </summary>
    public GameObject AdsManager;

    /// <summary>
    /// Звук попадания
    /// </summary>
    public AudioClip HitSound;

    /// <summary>
    /// Текстура жизни
    /// </summary>
    public Texture LifeRedTexture;

    /// <summary>
    /// Текстура жизни
    /// </summary>
    public Texture LifeTexture;

    /// <summary>
    /// Текстура кнопки меню
    /// </summary>
    public Texture MenuButtonTexture;

    /// <summary>
    /// Текстура отключения звуков
    /// </summary>
    public Texture NoSoundButtonTexture;

    /// <summary>
    /// Текстура паузы
    /// </summary>
    public Texture PauseButtonTexture;

    /// <summary>
    /// Текстура меню паузы
    /// </summary>
    public Texture PausedBoxTexture;

    /// <summary>
    /// Текстура повторения игры
    /// </summary>
    public Texture ReplayButtonTexture;

    /// <summary>
    /// Скин
    /// </summary>
    public GUISkin Skin;

    /// <summary>
    /// Звук нарезания
    /// </summary>
    public AudioClip SliceSound;

    /// <summary>
    /// Разбивание стекла
    /// </summary>
    public GameObject SmashingGlass;

    /// <summary>
    /// Текстура включения звуков
    /// </summary>
    public Texture SoundButtonTexture;
    #endregion
    #region Private Fields

    /// <summary>
    /// Combo labels on screen. CheckTheHit adds a new label or updates the last one, and OnGUI
    /// drifts, fades and removes them.
    /// </summary>
    private readonly List<Combo> _combos = new List<Combo>();

    /// <summary>
    /// Half-width of the background plane at its own depth. GenerateObject picks start x within
    /// plus or minus this value.
    /// </summary>
    private float _backgroundHalfWidth;

    /// <summary>
    /// Птицы
    /// </summary>
    private List<GameObject> _birds;

    /// <summary>
    /// Бомбы
    /// </summary>
    private List<GameObject> _bombs;

    /// <summary>
    /// Дистанция.
    /// </summary>
    private float _distanceToScreen;

    /// <summary>
    /// Количество падений
    /// </summary>
    private int _falls;

    /// <summary>
    /// Фаза игры
    /// </summary>
    private GamePhase _gamePhase;

    /// <summary>
    /// Список "хитов". Логируем, чтобы вычислять комбинации.
    /// </summary>
    private List<float> _hits;

    /// <summary>
    /// Limits the slice sound to once per third of its clip length.
    /// </summary>
    private float _lastSliceSoundTime;
    private Vector2 _lastTouch;

    /// <summary>
    /// Количество жизней
    /// </summary>
    private int _lifes;

    /// <summary>
    /// Объект света
    /// </summary>
    private GameObject _light;

    /// <summary>
    /// Set in Awake: the bottom-left screen corner gives _maxCrashX and _minCrashY, and the
    /// top-right corner gives _minCrashX and _maxCrashY.
    /// </summary>
    private float _maxCrashX;

    private float _maxCrashY;

    private float _minCrashX;

    private float _minCrashY;

    /// <summary>
    /// Новый комбо
    /// </summary>
    private bool _newCombo;

    /// <summary>
    /// Текущий счёт
    /// </summary>
    private int _score;

    /// <summary>
    /// Волна
    /// </summary>
    private int _wave;

    /// <summary>
    /// Задержка следующей волны
    /// </summary>
    private float _waveDelay;

    #endregion

    #region Public Fields

    /// <summary>
    /// Отступ снизу.
    /// </summary>
    public float PaddingBottom = 1;

    /// <summary>
    /// Отступ слева.
    /// </summary>
    public float PaddingLeft = 1;

    /// <summary>
    /// Отступ справа.
    /// </summary>
    public float PaddingRight = 1;

    /// <summary>
    /// Отступ сверху.
    /// </summary>
    public float PaddingTop = 2;

    #endregion

    #region Private Properties

    #region Visual

    /// <summary>
    /// Base GUI unit, 12.5% of screen height, from which most rectangles are derived. At a screen
    /// height of 720 it is 90 px, which gives _buttonW 360 and a menu button of 180.
    /// </summary>
    private int _buttonH;
    private int _buttonW;

    private float _continueTop;

    /// <summary>
    /// Лучший счёт
    /// </summary>
    private int _highScore;

    private float _lifesHeight;

    private float _lifesTop;

    /// <summary>
    /// Upper bound for random bird counts after wave 7. It is exclusive in Random.Range and grows
    /// by wave / 7.
    /// </summary>
    private int _maxBirdsCount;

    private int _menuButtonHeight;

    private int _menuButtonLeft;

    private int _menuButtonTop;

    /// <summary>
    /// Lower bound for random bird counts after wave 7. It grows by wave / 15.
    /// </summary>
    private int _minBirdsCount;

    private int _pauseTop;

    private float _pausedLeft;

    private float _pausedReplayLeft;

    private float _pausedTop;

    private float _replayGOTop;

    private float _replayGOleft;

    private float _scoreGOLeft;

    private float _scoreGOTop;

    private float _scoreHeight;

    private int _scoreHeightGO;

    private int _scoreLeft;

    private float _scoreWidth;

    private float _scoreWidthGO;
    /// <summary>
    /// Passed to Goable.Go with every launch. Awake sets it to 3 in both modes.
    /// </summary>
    private float _timeToCrash = 3f;

    #endregion

    #endregion

    #region Function Definitions

    private void Awake()
    {
        Application.targetFrameRate = 30;

        // Logs the start of a game with the current mode as a parameter.
        FlurryAgent.Instance.logEvent(Constants.FlurryEvents.NewGame, new Dictionary<string, string>
        {
            { "mode", Common.GameMode.ToString() }
        });

        _buttonH = Convert.ToInt32(0.125f * Screen.height);
        _buttonW = 4 * _buttonH;

        _menuButtonHeight = 2 * _buttonH;
        _menuButtonLeft = Screen.width - _menuButtonHeight;
        _menuButtonTop = Screen.height - _menuButtonHeight;

        _scoreHeight = 0.7f * _buttonH;
        _lifesTop = 0.3f * _buttonH;
        _lifesHeight = 0.6f * _buttonH;

        _scoreLeft = 20;

        _pauseTop = Screen.height - _buttonH;

        _scoreWidth = 2 * _buttonW;

        _pausedLeft = (Screen.width - _buttonW) / 2f;
        _pausedTop = Screen.height * 0.27f;

        _continueTop = Screen.height * 0.44f;

        // Right edge of the paused box minus one button width, so Replay lines up with the box's
        // right side while Continue sits at its left edge.
        _pausedReplayLeft = (Screen.width + _buttonW) / 2f - _buttonH;

        _scoreHeightGO = Convert.ToInt32(0.15f * Screen.height);
        _scoreWidthGO = 3.5f * _scoreHeightGO;

        _scoreGOLeft = (Screen.width - _scoreWidthGO) / 2;
        _scoreGOTop = Screen.height * 0.33f;

        _replayGOleft = (Screen.width - _scoreHeightGO) / 2f;

        _gamePhase = GamePhase.Play;

        _light = GameObject.FindGameObjectWithTag(Constants.Tags.Light);

        // Requires a collider under the bottom-left corner; hits[0] supplies that corner of the
        // crash bounds.
        var ray = camera.ScreenPointToRay(new Vector3(0, 0));
        var hits = Physics.RaycastAll(ray.origin, ray.direction, camera.far);
        _maxCrashX = hits[0].point.x;
        _minCrashY = hits[0].point.y;

        ray = camera.ScreenPointToRay(new Vector3(Screen.width, Screen.height));
        hits = Physics.RaycastAll(ray.origin, ray.direction, camera.far);
        _minCrashX = hits[0].point.x;
        _maxCrashY = hits[0].point.y;

        var background = GameObject.Find("background");
        var screen = GameObject.FindGameObjectWithTag(Constants.Tags.CrashScreen);

        // Stretches the crash screen to the measured height and to twice _maxCrashX in width,
        // centred on x = 0.
        var scale = screen.transform.localScale;
        scale.y = _maxCrashY - _minCrashY;
        scale.x = 2 * _maxCrashX;
        screen.transform.localScale = scale;

        // Uses similar triangles to project the screen half-width back to the background's depth.
        // With camera z -10, screen z 0, background z 20 and _maxCrashX 5, the result is 30 * 5 /
        // 10 = 15.
        _backgroundHalfWidth = (camera.transform.position.z - background.transform.position.z) * _maxCrashX / (camera.transform.position.z - screen.transform.position.z);
        // Depth gap between the crash screen and the background, handed to every Goable.Go call.
        _distanceToScreen = screen.transform.position.z - background.transform.position.z;

        _lifes = 5;
        _falls = 0;
        _wave = 1;

        // Classic mode uses longer waits between waves and 1 to 6 random birds. The other mode
        // waits 1.2 s and uses 3 to 7, before the per-wave growth.
        if (Common.GameMode == GameMode.Classic)
        {
            _timeToCrash = 3f;
            _waveDelay = 2.5f;
            _minBirdsCount = 1;
            _maxBirdsCount = 7;
        }
        else
        {
            _timeToCrash = 3f;
            _waveDelay = 1.2f;
            _minBirdsCount = 3;
            _maxBirdsCount = 8;
        }
        _newCombo = true;
        _hits = new List<float>();
        _score = 0;

        // Time.timeScale survives scene loads. Calling Continue here restores normal time and
        // light after a replay started from the pause menu.
        Continue();

        _birds = new List<GameObject>();
        _bombs = new List<GameObject>();

        // Birds and bombs already in the scene form the launch pools. DontDestroyOnLoad keeps them
        // across reloads, so the next Awake finds them again by tag.
        foreach (var bird in GameObject.FindGameObjectsWithTag(Constants.Tags.Bird))
        {
            DontDestroyOnLoad(bird);
            _birds.Add(bird);
        }

        foreach (var bomb in GameObject.FindGameObjectsWithTag(Constants.Tags.Bomb))
        {
            DontDestroyOnLoad(bomb);
            _bombs.Add(bomb);
        }

        // _highScore stays 0 without a saved value, and OnGUI hides the "Best" line in that case.
        if (PlayerPrefs.HasKey(Constants.PlayerPrefs.HighScore))
        {
            _highScore = PlayerPrefs.GetInt(Constants.PlayerPrefs.HighScore);
        }

        // Starts the only spawning coroutine; it ends once the phase leaves Play.
        LaunchGroupGenerator();
    }

    /// <summary>
    /// Вывод информации
    /// </summary>
    private void OnGUI()
    {
        // A fresh GUIStyle is built on every OnGUI call and is passed by ref to each DrawOutline
        // call below.
        GUI.skin = Skin;

        var statusStyle = new GUIStyle();

        switch (_gamePhase)
        {
            case GamePhase.Play:
                // Life icons run from the right edge leftward, icon i at Screen.width -
                // _scoreHeight * i. With _lifes 5 and _falls 2, icons 1–2 are red and icons 3–5
                // use the normal texture.
                for (var i = 1; i <= Math.Min(_falls, _lifes); i++)
                {
                    GUI.DrawTexture(new Rect(Screen.width - _scoreHeight * i, _lifesTop, _lifesHeight, _lifesHeight), LifeRedTexture);
                }
                for (var i = _falls + 1; i <= _lifes; i++)
                {
                    GUI.DrawTexture(new Rect(Screen.width - _scoreHeight * i, _lifesTop, _lifesHeight, _lifesHeight), LifeTexture);
                }

                if (GUI.Button(new Rect(0, _pauseTop, _buttonH, _buttonH), PauseButtonTexture))
                {
                    Common.PlaySound(ClickSound);
                    Pause();
                }

                Common.DrawOutline(new Rect(_scoreLeft, 0, _buttonW, _scoreHeight),
                    string.Format("Score: {0}", _score), ref statusStyle, Color.gray, Color.white);

                if (_highScore > 0)
                {
                    Common.DrawOutline(new Rect(_scoreLeft, _scoreHeight, _scoreWidth, _scoreHeight),
                        string.Format("Best: {0}", _highScore), ref statusStyle, Color.gray, Color.red);
                }

                if (_combos.Count > 0)
                {
                    var index = 0;
                    // index advances only when a label is kept. RemoveAt shifts the next label
                    // into the same index, so no label is skipped.
                    while (index < _combos.Count)
                    {
                        var combo = _combos[index];
                        if (Time.time - combo.StartTime < TimeToShowComboMessage)
                        {
                            // Clamps X so a label _buttonW wide stays fully on screen.
                            if (combo.X < 0)
                            {
                                combo.X = 0;
                            }
                            else if (combo.X > Screen.width - _buttonW)
                            {
                                combo.X = (Screen.width - _buttonW);
                            }
                            // combo.Y is in input coordinates with the origin at the bottom, so
                            // Screen.height - Y converts it to GUI coordinates with the origin at
                            // the top.
                            Common.DrawOutline(new Rect(combo.X, Screen.height - combo.Y, _buttonW, _buttonH),
                                combo.Text, ref statusStyle, new Color(0.03f, 0.03f, 0.03f, combo.Alpha), new Color(1, 0.83137254901960789f, 0, combo.GetAlphaAndReduce()), ComboFont);

                            // The label drifts upward by half a pixel per OnGUI call. Unity calls
                            // OnGUI once per GUI event, so this can happen more than once per
                            // frame.
                            combo.Y += 0.5f;
                            index++;
                        }
                        else
                        {
                            _combos.RemoveAt(index);
                        }
                    }
                }

                break;

            case GamePhase.Pause:
                GUI.DrawTexture(new Rect(_pausedLeft, _pausedTop, _buttonW, _buttonH), PausedBoxTexture);

                if (GUI.Button(new Rect(_pausedLeft, _continueTop, _buttonH, _buttonH), ContinueButtonTexture))
                {
                    Common.PlaySound(ClickSound);
                    Continue();
                }

                if (GUI.Button(new Rect(_pausedReplayLeft, _continueTop, _buttonH, _buttonH), ReplayButtonTexture))
                {
                    Common.PlaySound(ClickSound);
                    // Pooled birds and bombs survive the reload, so they are parked or stopped
                    // before the level loads again.
                    DestroyByTag(Constants.Tags.Bomb);
                    DestroyByTag(Constants.Tags.Bird);
                    Application.LoadLevel(Constants.Scenes.Level);
                }

                if (GUI.Button(new Rect(_menuButtonLeft, _menuButtonTop, _menuButtonHeight, _menuButtonHeight), MenuButtonTexture))
                {
                    Common.PlaySound(ClickSound);
                    BackToMenu();
                }

                // The sound toggle is saved to PlayerPrefs. The click plays only when turning
                // sound on, after Common.Sound is set.
                if (Common.Sound)
                {
                    if (GUI.Button(new Rect(0, _menuButtonTop, _menuButtonHeight, _menuButtonHeight), SoundButtonTexture))
                    {
                        PlayerPrefs.SetInt(Constants.PlayerPrefs.Sound, 0);
                        Common.Sound = false;
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(0, _menuButtonTop, _menuButtonHeight, _menuButtonHeight), NoSoundButtonTexture))
                    {
                        PlayerPrefs.SetInt(Constants.PlayerPrefs.Sound, 1);
                        Common.Sound = true;
                        Common.PlaySound(ClickSound);
                    }
                }

                break;

            case GamePhase.GameOver:
                // The game-over UI waits until Update has dimmed the light below 0.2. From
                // Continue's 0.5 at 0.2 per second, that takes about 1.5 s.
                if (_light.light.intensity < 0.2f)
                {
                    statusStyle.alignment = TextAnchor.MiddleCenter;
                    Common.DrawOutline(new Rect(_scoreGOLeft, _scoreGOTop, _scoreWidthGO, _scoreHeightGO),
                        string.Format("Score: {0}", _score), ref statusStyle, Color.white, Color.red);

                    _replayGOTop = Screen.height * 0.5f;
                    // No DestroyByTag call here, because the DestroyObjects coroutine already
                    // handled birds and bombs when the game ended.
                    if (GUI.Button(new Rect(_replayGOleft, _replayGOTop, _scoreHeightGO, _scoreHeightGO), ReplayButtonTexture))
                    {
                        if (AdsManager != null)
                        {
                            AdsManager.GetComponent<AdsManager>().Hide();
                        }
                        Common.PlaySound(ClickSound);
                        Application.LoadLevel(Constants.Scenes.Level);
                    }

                    if (GUI.Button(new Rect(_menuButtonLeft, _menuButtonTop, _menuButtonHeight, _menuButtonHeight), MenuButtonTexture))
                    {
                        Common.PlaySound(ClickSound);
                        Application.LoadLevel(Constants.Scenes.Menu);
                    }
                }
                break;
        }

        // Escape (Android's back key) returns to the menu in every phase.
        if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
        {
            BackToMenu();
        }
    }

    private void BackToMenu()
    {
        // Birds and bombs are persistent, so they are parked and stopped before the menu scene
        // loads.
        DestroyByTag(Constants.Tags.Bomb);
        DestroyByTag(Constants.Tags.Bird);
        Application.LoadLevel(Constants.Scenes.Menu);
    }

    private void Continue()
    {
        // Also called from Awake to set the starting phase, light and time scale.
        _gamePhase = GamePhase.Play;
        var light = GameObject.FindGameObjectWithTag(Constants.Tags.Light);
        light.light.intensity = 0.5f;
        Time.timeScale = 1;

        if (AdsManager != null)
        {
            AdsManager.GetComponent<AdsManager>().Hide();
        }
    }

    #endregion

    #region Private Methods

    private void Pause()
    {
        _gamePhase = GamePhase.Pause;
        var light = GameObject.FindGameObjectWithTag(Constants.Tags.Light);
        light.light.intensity = 0.15f;
        // Scaled time nearly stops. The WaitForSeconds calls in GroupGenerator and DefferedAdd,
        // and the Shake timer, hardly advance until Continue sets timeScale back to 1.
        Time.timeScale = 0.0000001f;

        FlurryAgent.Instance.logEvent(Constants.FlurryEvents.Paused);
        if (AdsManager != null)
        {
            AdsManager.GetComponent<AdsManager>().Show();
        }
    }

    /// <summary>
    /// Корутина активации группового генератора фигур.
    /// </summary>
    private IEnumerator GroupGenerator()
    {
        // One-second grace period before the first wave.
        yield return new WaitForSeconds(1);

        // Checked once per wave; any phase other than Play ends the coroutine here.
        while (_gamePhase == GamePhase.Play)
        {
            var objects = new ArrayList();

            objects.AddRange(GetBirdsCount());
            objects.AddRange(GetBombsCount());

            // Waves with more than 6 objects space launches 0.2 s apart instead of 0.1 s.
            var withDelay = objects.Count > 6;
            for (var i = 0; i < objects.Count;)
            {
                if (_gamePhase != GamePhase.Play)
                {
                    break;
                }

                // i never increments. Each pass removes one random entry, so the loop ends when
                // the list is empty and objects launch in shuffled order.
                var index = UnityEngine.Random.Range(0, objects.Count);
                GenerateObject((GoableObjects)objects[index]);
                objects.RemoveAt(index);

                yield return new WaitForSeconds(withDelay ? 0.2f : 0.1f);
            }


            Debug.Log(_wave);
            if (_gamePhase == GamePhase.Play)
            { 
                // Delay shrinks per full ten waves with integer division. In Classic at wave 25 it
                // is 2.5 - 2 * 0.2 = 2.1 s. The 0.5 s floor is reached at wave 100 in Classic and
                // at wave 70 in the other mode (1.2 - 7 * 0.1).
                yield return new WaitForSeconds(Math.Max(_waveDelay - (_wave / 10 * ((Common.GameMode == GameMode.Classic) ? 0.2f : 0.1f)), 0.5f));
            }

            // Incremented even when the phase has changed, just before the loop exits.
            _wave++;

        }
    }

    private ICollection GetBirdsCount()
    {
        int birdQuantity;
        ArrayList arrayList = new ArrayList();

        // Waves 1–7 are scripted; wave 5 has no birds and is the single-bomb wave in Classic.
        if (_wave == 1)
        {
            birdQuantity = 1;
        }
        else if (_wave == 2)
        {
            birdQuantity = 1;  
        }
        else if (_wave == 3)
        {
            birdQuantity = 2;
        }
        else if (_wave == 4)
        {
            birdQuantity = 2;
            if (Common.GameMode == GameMode.NoBombs)
            {
                // In NoBombs mode this increment plus the one in GroupGenerator moves wave 4
                // straight to 6, skipping the birdless wave 5.
                _wave++;
            }
        }
        else if (_wave == 5)
        {
            birdQuantity = 0;
        } 
        else if (_wave == 6)
        {
            birdQuantity = 1;
        } 
        else if (_wave == 7)
        {
            birdQuantity = 7;
        }
        else 
        {
            // The integer Range excludes its max. At Classic wave 30 the bounds are 1 + 2 and 7 +
            // 4, giving 3 to 10 birds.
            birdQuantity = UnityEngine.Random.Range(_minBirdsCount + _wave/15, _maxBirdsCount + _wave/7);
        }

        for (var i = 0; i < birdQuantity; i++)
        {
            arrayList.Add(GoableObjects.Bird);
        }
        

        return arrayList;
    }

    private ICollection GetBombsCount()
    {
        int bombQuantity;
        ArrayList arrayList = new ArrayList();

        // Every mode other than Classic gets no bombs at all.
        if (Common.GameMode == GameMode.Classic)
        {
            if (_wave < 5 || _wave == 7)
            {
                bombQuantity = 0;
            }
            else if (_wave == 5 || _wave == 6)
            {
                bombQuantity = 1;
            }
            else
            {
                float chance = UnityEngine.Random.Range(0f, 1f);

                float bombProbability = Math.Min(StartBombProbability + _wave / 10 * 0.05f, MaxBombProbability);

                // At most one roll decides whether bombs appear. The integer Range excludes its
                // max, so waves 8–14 give 1 bomb and wave 30 gives 1 to 3.
                bombQuantity = chance >= bombProbability ? 0 : UnityEngine.Random.Range(1, 2 + _wave / 15);
            }
        }
        else
        {
            bombQuantity = 0;
        }

        for (var i = 0; i < bombQuantity; i++)
        {
            arrayList.Add(GoableObjects.Bomb);
        }

        return arrayList;
    }

    /// <summary>
    /// Подготовить и запустить побочную фигуру
    /// </summary>
    /// <param name="obj"></param>
    private void GenerateObject(GoableObjects obj)
    {
        // Start x spans the background width, while the end x is picked on the other side of x = 0
        // within the crash bounds minus padding. For example, x = 4 gives an end x between
        // _minCrashX + PaddingRight and 0.
        GameObject objectToGo;
        var x = UnityEngine.Random.Range(-_backgroundHalfWidth, _backgroundHalfWidth); // Создаём случайную позицию по горизонтали в соответствии с размерами сцены
        var y = UnityEngine.Random.Range(_minCrashY + PaddingBottom, _maxCrashY - PaddingTop); // Создаём случайную позицию по вертикали в соответствии с размерами сцены

        // Проводим вычисления таким образом, чтобы фигуры всегда летели на сторону камеры.
        var xEnd = (x > 0) ? UnityEngine.Random.Range(_minCrashX + PaddingRight, 0) : UnityEngine.Random.Range(0, _maxCrashX - PaddingLeft);

        if (obj == GoableObjects.Bird)
        {
            if (_birds.Count > 0) // Если есть фигуры, летающие в далеке, запускаем одну из них
            {
                // A pooled bird leaves _birds here and returns only through KillTheBird and
                // DefferedAdd. Newly instantiated birds join the pool the same way once killed.
                var index = UnityEngine.Random.Range(0, _birds.Count);
                objectToGo = _birds[index];
                _birds.RemoveAt(index);
                objectToGo.transform.position = new Vector3(x, 0, 0.5f);
            }
            else
            {
                var birdPrefab = BirdPrefabs[UnityEngine.Random.Range(0, BirdPrefabs.Length)];
                objectToGo = (GameObject)Instantiate(birdPrefab, new Vector3(x, 0f, 0.5f), Quaternion.identity);
            }
        }
        else
        {
            if (_bombs.Count > 0) // Если есть фигуры, летающие в далеке, запускаем одну из них
            {
                // The oldest bomb is taken and appended again, so the list keeps its size and
                // bombs are reused in rotation. Bombs start at depth 5, birds at 0.5.
                objectToGo = _bombs[0];
                _bombs.RemoveAt(0);
                objectToGo.transform.position = new Vector3(x, 0, 5f);

                _bombs.Add(objectToGo);
            }
            else
            {
                objectToGo = (GameObject)Instantiate(BombPrefab, new Vector3(x, 0f, 5f), Quaternion.identity);
            }
        }

        // Hands the object its end x, a random y within the crash bounds, the flight time and the
        // screen-to-background depth.
        objectToGo.GetComponent<Goable>().Go(xEnd, y, _timeToCrash, _distanceToScreen);
    }

    private void LaunchGroupGenerator()
    {
        StartCoroutine(GroupGenerator());
    }

    /// <summary>
    /// Вызывается каждый фрейм. Проверяем, кликнул пользователь по экрану или нет
    /// </summary>
    private void Update()
    {
        if (_gamePhase == GamePhase.Play)
        {
            if (Input.touchCount > 0)
            {
                // Every active touch is handled, so several fingers can slice at once.
                var count = Input.touchCount;

                for (int i = 0; i < count; i++)
                {
                    var touch = Input.GetTouch(i);
                    var deltaPosition = touch.deltaPosition.magnitude;

                    if (touch.phase == TouchPhase.Began ||
                        touch.phase == TouchPhase.Moved)
                    {
                        if (deltaPosition > 10)
                        {
                            // Only fast strokes over 35 px play the slice sound, and at most once
                            // per third of its clip.
                            if (deltaPosition > 35 && (_lastSliceSoundTime + SliceSound.length / 3f) <= Time.time)
                            {
                                _lastSliceSoundTime = Time.time;
                                Common.PlaySound(SliceSound);
                            }

                            var stepCount = Convert.ToInt32(Math.Ceiling(deltaPosition / 10d));
                            for (var j = 1; j < stepCount; j++)
                            {
                                var x = touch.position.x - j * touch.deltaPosition.x / stepCount;
                                var y = touch.position.y - j * touch.deltaPosition.y / stepCount;
                                CheckTheHit(new Vector3(x, y));
                            }

                        }
                        CheckTheHit(touch.position);
                    }
                }
            }
            else
            {
                // Holds count, not clicks, so a held mouse button tests the cursor point every
                // frame with no interpolation.
                if (Input.GetButton("Fire1"))
                {
                    // Регистрируем попадание
                    CheckTheHit(Input.mousePosition);
                }
            }
        }
        else if (_gamePhase == GamePhase.GameOver)
        {
            // Fades the light after game over; OnGUI shows the game-over screen once the intensity
            // drops below 0.2.
            _light.light.intensity -= 0.2f * Time.deltaTime;
        }
    }

    /// <summary>
    /// Jitters this GameObject, which carries the camera used for raycasts, within a sphere of
    /// shakeDistance each frame for shakeTime seconds of scaled time, then restores its position.
    /// </summary>
    private IEnumerator Shake(float shakeTime, float shakeDistance)
    {
        float startTime = Time.time;
        Vector3 neutralPos = transform.position;

        while (Time.time < startTime + shakeTime)
        {
            transform.position = neutralPos + UnityEngine.Random.insideUnitSphere * shakeDistance;
            yield return 0;
        }

        transform.position = neutralPos;
    }

    /// <summary>
    /// Проверка, попал пользователь "по целям" или нет.
    /// </summary>
    /// <param name="position"></param>
    private void CheckTheHit(Vector3 position)
    {
        if (_gamePhase != GamePhase.Play)
        {
            return;
        }

        var ray = camera.ScreenPointToRay(position);

        // Index 0 serves only as the cursor point and the loop below starts at 1, so a target is
        // handled only when the ray crosses at least two colliders.
        var hits = new List<RaycastHit>(Physics.RaycastAll(ray.origin, ray.direction, camera.far));

        if (hits.Count < 1)
        {
            return;
        }

        var cursorPosition = hits[0].point;
        Cursor.transform.position = cursorPosition;

        // When the ray crosses a bird, every bomb hit is dropped, so a swipe through a bird and a
        // bomb together counts only the bird.
        if (hits.Count > 2)
        {
            var existsBirds = hits.Any(raycastHit => raycastHit.collider.gameObject.tag == Constants.Tags.Bird);
            if (existsBirds)
            {
                for (var i = 0; i < hits.Count; i++)
                {
                    if (hits[i].collider.gameObject.tag == Constants.Tags.Bomb)
                    {
                        hits.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        if (hits.Count > 1)
        {
            for (var i = 1; i < hits.Count; i++)
            {
                var raycastHit = hits[i];

                switch (raycastHit.collider.gameObject.tag)
                {
                    case Constants.Tags.Bomb:
                        // Setting the phase first stops input and spawning at their next check.
                        // Parking the birds and bombs is deferred to DestroyObjects.
                        _gamePhase = GamePhase.GameOver;
                        StartCoroutine(DestroyObjects());

                        ((GameObject)Instantiate(ExplosionPrefab, raycastHit.point, Quaternion.identity)).audio.PlayIfShould();

                        StartCoroutine(Shake(1.5f, 0.7f));

                        GameOver();

                        break;

                    case Constants.Tags.Bird:
                        var bird = raycastHit.collider.gameObject;

                        RunFeathers(bird);

                        KillTheBird(bird);

                        if (Common.Sound)
                        {
                            AudioSource.PlayClipAtPoint(HitSound, hits[i].point);
                        }

                        _score++;

                        _hits.Add(Time.time);

                        // CheckForCombo returns the number of hits in the current one-second run
                        // when there are three or more, otherwise 0.
                        var combo = CheckForCombo();

                        if (combo > 0) // комбо!
                        {
                            // A combo of 3 adds 4 extra points; the next hit in the same run gives
                            // a combo of 4 and adds 6 more.
                            _score += 2 * (combo - 1); // каждая "хлопушка" в комбо дает по 2 дополнительных очка.
                            // The first combo hit in a run creates a label. Later ones update the
                            // newest label, and a hit with no combo re-arms creation.
                            if (_newCombo)
                            {
                                _combos.Add(new Combo(position, combo, Time.time));
                                _newCombo = false;
                            }
                            else if (_combos.Count > 0)
                            {
                                _combos[_combos.Count - 1].Update(position, combo, Time.time);
                            }
                        }
                        else
                        {
                            _newCombo = true;
                        }
                        break;

                    default:
                        // Any other tagged collider crossed past index 0 is destroyed outright.
                        Destroy(hits[i].collider.gameObject);
                        break;
                }
            }
        }
    }

    public void RunFeathers(GameObject obj)
    {
        if (FeatherPrefab != null)
        {
            Color featherColor = GetFeatherColor(obj);

            GameObject feathers = (GameObject)Instantiate(FeatherPrefab, obj.transform.position, Quaternion.identity);

            feathers.GetComponent<ParticleFeathers>().Go(featherColor);
        }
    }

    private Color GetFeatherColor(GameObject o)
    {
        // Instance names carry "(Clone)", which is stripped so they match the prefab names.
        // Unknown names fall back to white feathers.
        switch (o.name.Replace("(Clone)", string.Empty))
        {
            case Constants.Birds.OrangeBird:
                return new Color(1, 0.7254902f, 0.1372549f);
            case Constants.Birds.VioletBird:
                return new Color(0.5764706f, 0f, 0.7882353f);
            case Constants.Birds.BlueBird:
                return new Color(0.90588236f, 0.9490196f, 0.9764706f);
            case Constants.Birds.GreenBird:
                return new Color(0.35686275f, 0.88235295f, 0.14901961f);
            case Constants.Birds.RedBird:
                return new Color(0.9411765f, 0.039215688f, 0);
            case Constants.Birds.YellowBird:
                return new Color(0.9647059f, 0.8509804f, 0.4654378f);
            default:
                return Color.white;
        }
    }

    public void KillTheBird(GameObject obj)
    {
        // Parks the bird at (0, -5, 0) with physics frozen, rather than destroying it, so it can
        // be relaunched later.
        obj.transform.position = new Vector3(0, -5, 0);
        obj.rigidbody.useGravity = false;
        obj.rigidbody.isKinematic = true;
        var trail = obj.transform.Find("BirdTrail").GetComponent<TrailRenderer>();
        // Trail time set to 0 and the renderer disabled to clear the streak left by the jump to
        // the parking spot.
        trail.time = 0;
        trail.enabled = false;

        obj.animation.Stop();

        StartCoroutine(DefferedAdd(obj));
    }

    private IEnumerator DefferedAdd(GameObject o)
    {
        // The bird becomes launchable again only after one physics step and 1.5 s of scaled time.
        yield return new WaitForFixedUpdate();
        yield return new WaitForSeconds(1.5f);
        _birds.Add(o);
    }

    private int CheckForCombo()
    {
        // Expects at least one entry; the caller appends before calling. Hits at 10.0, 10.4 and
        // 10.8 give 3. A hit at 11.3 spans 1.3 s, so the list shrinks to [11.3] and 0 is returned.
        if (_hits[_hits.Count - 1] - _hits[0] > TimeForCombo) // Проверяем, уложились ли в заданное время
        {
            _hits.RemoveRange(0, _hits.Count - 1);
            return 0;
        }
        return _hits.Count > 2 ? _hits.Count : 0;
    }

    /// <summary>
    /// Уничтожаем все объекты с определённым тэгом
    /// </summary>
    /// <param name="tagString"></param>
    private void DestroyByTag(string tagString)
    {
        var objects = GameObject.FindGameObjectsWithTag(tagString);

        foreach (var o in objects)
        {
            // Only tags other than Bird and Bomb are destroyed; birds are parked through
            // KillTheBird and bombs are stopped.
            switch (tagString)
            {
                case Constants.Tags.Bird:
                    KillTheBird(o);
                    break;
                case Constants.Tags.Bomb:
                    o.GetComponent<Bomb>().StopBomb();
                    break;
                default:
                    Destroy(o);
                    break;
            }
        }
    }

    /// <summary>
    /// Регистратор падения объекта
    /// </summary>
    public void IncFalls()
    {
        _falls++;
        // The equality check fires once, on the fall that uses up the last life. With 5 lives, the
        // fifth fall ends the game.
        if (_falls == _lifes)
        {
            _gamePhase = GamePhase.GameOver;
            StartCoroutine(DestroyObjects());
            GameOver();
        }
    }

    private void GameOver()
    {
        // Убираем все бомбы при окончании игры
        var crashObjects = GameObject.FindGameObjectsWithTag(Constants.Tags.GlassCrash);
        // Objects tagged GlassCrash are removed here; birds and bombs are handled by
        // DestroyObjects.
        foreach (var co in crashObjects)
        {
            Destroy(co);
        }

        SmashingGlass.GetComponent<SmashingGlass>().Animate();

        // The final score is saved under CurrentScore regardless of whether it is a record.
        PlayerPrefs.SetInt(Constants.PlayerPrefs.CurrentScore, _score);
        PlayerPrefs.Save();

        // Moves the game-over object into view over 3 seconds with elastic easing.
        iTween.MoveTo(GameOverObject, iTween.Hash("position", new Vector3(0.5f, 0.8f, 0),
                              "time", 3,
                              "easetype", iTween.EaseType.easeInOutElastic));

        var highScore = 0;
        if (PlayerPrefs.HasKey(Constants.PlayerPrefs.HighScore))
        {
            highScore = PlayerPrefs.GetInt(Constants.PlayerPrefs.HighScore);
        }

        // Only a strictly greater score replaces the saved best.
        if (_score > highScore)
        {
            PlayerPrefs.SetInt(Constants.PlayerPrefs.HighScore, _score);
            PlayerPrefs.Save();
        }

        FlurryAgent.Instance.logEvent(Constants.FlurryEvents.GameLost);

        if (AdsManager != null)
        {
            AdsManager.GetComponent<AdsManager>().Show();
        }

    }

    private IEnumerator DestroyObjects()
    {
        // Waits for the next physics step and the end of that frame, so parking runs after the
        // current CheckTheHit loop has finished.
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();

        DestroyByTag(Constants.Tags.Bomb);
        DestroyByTag(Constants.Tags.Bird);

    }

    #endregion

    private void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit: Main");
        // Ends the analytics session when the application quits.
        FlurryAgent.Instance.onEndSession();
    }
}
