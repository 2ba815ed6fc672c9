// Stand-in for the Reporter log-viewer plugin (not the plugin): collects the app's log messages and
// writes the ones not shown yet when asked to draw.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    readonly List<string> messages = new List<string>();
    int shown;

    void OnEnable() { Application.logMessageReceived += Collect; }
    void OnDisable() { Application.logMessageReceived -= Collect; }
    void Collect(string condition, string stackTrace, LogType type) { messages.Add(type + ": " + condition); }

    public void OnGUIDraw()
    {
        for (; shown < messages.Count; shown++) System.Console.Error.WriteLine("reporter: " + messages[shown]);
    }
}
