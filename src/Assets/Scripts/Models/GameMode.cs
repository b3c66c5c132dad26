/// <summary>
/// Names two game modes, Classic and NoBombs, with fixed underlying values 0 and 1.
/// </summary>
public enum GameMode
{
    Classic = 0,

    NoBombs = 1,
}
