/*
 * Holds shared game settings (mode, started flag, sound switch) and GUI and audio helpers.
 * DrawOutline draws text four times, shifted one pixel in each direction in the outline colour,
 * then once in place in the fill colour. PlaySound plays clips only while Sound is true.
 */
using UnityEngine;

public static class Common
{
    public static GameMode GameMode;
    public static bool Started = false;
    public static bool Sound = true;

    public static void DrawOutline(Rect position, string text, ref GUIStyle style, Color outColor, Color inColor)
    {
        DrawOutline(position, text, ref style, outColor, inColor, null);
    }

    public static void DrawOutline(Rect position, string text, ref GUIStyle style, Color outColor, Color inColor, Font font)
    {
        var old = style;

        if (font != null)
        {
            style.font = font;
        }

        style.normal.textColor = outColor;
        // E.g. starting at x 10 the labels go at x 9 and 11, then y-1 and y+1, before the final
        // label at the start point.
        position.x--;
        GUI.Label(position, text, style);
        position.x += 2;
        GUI.Label(position, text, style);
        position.x--;
        position.y--;
        GUI.Label(position, text, style);
        position.y += 2;
        GUI.Label(position, text, style);
        position.y--;
        style.normal.textColor = inColor;
        GUI.Label(position, text, style);
        style = old;
    }

    public static void PlaySound(AudioClip sound)
    {
        PlaySound(sound, Vector3.zero);
    }

    public static void PlaySound(AudioClip sound, Vector3 position)
    {
        if (Sound) AudioSource.PlayClipAtPoint(sound, position);
    }
}
