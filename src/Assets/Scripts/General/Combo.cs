/*
 * Holds a combo label's screen position, count and fading alpha; Update reuses the object for the
 * next combo.
 */
using UnityEngine;

public class Combo
{
    private const float DeltaAlpha = 0.003f;

    public Combo(Vector3 position, int quantity, float startTime)
    {
        Quantity = quantity;
        // Places the label 30 left of and 20 above the given position.
        X = position.x - 30;
        Y = position.y + 20;
        StartTime = startTime;
        Alpha = 1;
    }

    public float Alpha { get; private set; }

    public int Quantity { get; private set; }

    public float X { get; set; }
    public float Y { get; set; }

    public string Text
    {
        get { return string.Format("Combo {0}", Quantity); }
    }

    public float StartTime { get; set; }

    /// <summary>
    /// Returns the current alpha, then lowers it by 0.003; starting from 1 it reaches zero after
    /// about 333 calls.
    /// </summary>
    public float GetAlphaAndReduce()
    {
        var alpha = Alpha;
        Alpha -= DeltaAlpha;
        return alpha;
    }

    public void Update(Vector3 position, int quantity, float startTime)
    {
        X = position.x - 30;
        Y = position.y + 20;
        Quantity = quantity;
        StartTime = startTime;
        Alpha = 1;
    }
}
