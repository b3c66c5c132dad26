// Stand-in for the iTween tweening library, a plug-in script of the Unity project: MoveTo, Stop and
// Hash as the game calls them. A tween is a component on its object that moves it a little each frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInOutElastic,
    }

    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private float _start;
    private bool _ignoreTimeScale;

    private float Now
    {
        get { return _ignoreTimeScale ? Time.realtimeSinceStartup : Time.time; }
    }

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>Moves the object to "position" over "time" seconds, in real time with "ignoretimescale".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._from = target.transform.position;
        tween._to = (Vector3)args["position"];
        tween._time = Convert.ToSingle(args["time"]);
        tween._ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
        tween._start = tween.Now;
    }

    public static void Stop(GameObject target)
    {
        iTween tween;
        while ((tween = target.GetComponent<iTween>()) != null)
        {
            Destroy(tween);
        }
    }

    private void Update()
    {
        var t = Math.Min((Now - _start) / _time, 1);
        transform.position = _from + (_to - _from) * EaseInOutElastic(t);
        if (t >= 1)
        {
            Destroy(this);
        }
    }

    private static float EaseInOutElastic(float t)
    {
        const float period = 0.45f;
        if (t <= 0 || t >= 1) return t;
        t = 2 * t - 1;
        var wave = (float)Math.Sin((t - period / 4) * 2 * Math.PI / period);
        return t < 0
            ? -0.5f * (float)Math.Pow(2, 10 * t) * wave
            : 0.5f * (float)Math.Pow(2, -10 * t) * wave + 1;
    }
}
