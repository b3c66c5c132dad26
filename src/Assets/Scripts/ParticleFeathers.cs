/*
 * Tints every colour key of the attached legacy particle animator with one colour, fades alpha in
 * and out across the keys, then starts emission.
 */
using UnityEngine;

public class ParticleFeathers : MonoBehaviour
{
    public void Go(Color color)
    {
        var pa = GetComponent<ParticleAnimator>();
        var c = pa.colorAnimation;
        for (var i = 0; i < c.Length; i += 1)
        {
            c[i] = color;
        }
        // Alpha rises from 0.6, holds at 1, then drops to 0.2; at least five keys are needed.
        c[0].a = .6f;
        c[1].a = 1;
        c[2].a = 1;
        c[3].a = 1;
        c[4].a = .2f;
        pa.colorAnimation = c;

        particleEmitter.emit = true;
    }
}
