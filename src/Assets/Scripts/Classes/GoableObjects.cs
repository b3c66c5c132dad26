/// <summary>
/// Enumerates the two goable object kinds, Bird and Bomb, numbered zero and one.
/// </summary>
public enum GoableObjects
{
    Bird,
    Bomb,
}
