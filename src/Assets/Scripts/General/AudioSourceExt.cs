/*
 * Plays an AudioSource only while the Common.Sound setting is on.
 */
using UnityEngine;

public static class AudioSourceExt
{
    public static void PlayIfShould(this AudioSource audioSource)
    {
        if (Common.Sound) audioSource.Play();
    }
}
