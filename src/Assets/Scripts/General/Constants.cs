// ReSharper disable InconsistentNaming
// ReSharper disable ConvertToConstant.Global
public class Constants
{
    /// <summary>
    /// Tag strings matched against tags set on scene objects; a mismatch breaks tag lookups such as
    /// FindGameObjectWithTag.
    /// </summary>
    public class Tags
    {
        public const string Bird = "bird";
        public const string Bomb = "bomb";
        public const string MainCamera = "MainCamera";
        public const string Light = "light";
        public const string CrashScreen = "screen";
        public const string SpriteManager = "SpriteManager";
        public const string GlassCrash = "crash";
    }

    public class Scenes
    {
        /// <summary>
        /// Scene names; they must match the scenes in the build.
        /// </summary>
        public const string Menu = "Menu";
        public const string Level = "Level";
    }

    /// <summary>
    /// Keys under which values are stored in Unity's PlayerPrefs.
    /// </summary>
    public class PlayerPrefs
    {
        public const string CurrentScore = "CurrentScore";
        public const string Sound = "Sound";
        /// <summary>
        /// Appends Common.GameMode, so each game mode keeps its own high score.
        /// </summary>
        public static string HighScore { get { return string.Format("HighScore{0}", Common.GameMode); } }
    }

    public class Birds
    {
        public const string OrangeBird = "Bird";
        public const string VioletBird = "VioletBird";
        public const string BlueBird = "BlueBird";
        public const string GreenBird = "GreenBird";
        public const string RedBird = "RedBird";
        public const string YellowBird = "YellowBird";
    }

    public class FlurryEvents
    {
        public const string NewGame = "New Game";
        public const string Paused = "Paused";
        public const string GameLost = "Game Lost";
    }
}
