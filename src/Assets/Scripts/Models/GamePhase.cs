/// <summary>
/// Lists three game phases, Play, Pause and GameOver, with explicit values 0 to 2.
/// </summary>
public enum GamePhase
{
    Play = 0,

    Pause = 1,

    GameOver = 2,
}
