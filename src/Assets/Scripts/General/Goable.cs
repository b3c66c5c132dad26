/*
 * Base for launched objects; Go starts flight toward a crash point.
 */
using UnityEngine;

public abstract class Goable : MonoBehaviour
{
    public abstract void Go(float crashX, float crashY, float flyTime, float distanceToScreen);
}
