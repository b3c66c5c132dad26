// Stand-in for the Flurry analytics SDK, a plug-in script of the Unity project: each call writes one
// line to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAgent
{
    private static readonly FlurryAgent _instance = new FlurryAgent();

    public static FlurryAgent Instance
    {
        get { return _instance; }
    }

    public void onStartSession(string apiKey)
    {
        Debug.Log("Flurry: session started with " + apiKey);
    }

    public void logEvent(string eventName)
    {
        Debug.Log("Flurry: event " + eventName);
    }

    public void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.Log("Flurry: event " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
    }

    public void onEndSession()
    {
        Debug.Log("Flurry: session ended");
    }
}
