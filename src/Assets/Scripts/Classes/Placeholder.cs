/// <summary>
/// An empty internal class with a public constructor that does nothing and holds no state.
/// </summary>
internal class Placeholder
{
    public Placeholder()
    {
    }
}
