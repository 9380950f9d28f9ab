using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test's session with the game: scene 0 loaded as the host loads it, in a folder of its own, the
/// host's frame loop, and the log it printed.
/// </summary>
public class Play : IDisposable
{
    public const float FrameTime = 1f / 60f;

    public readonly List<string> Log = new List<string>();
    private readonly string m_folder;

    public Play()
    {
        m_folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        StandInEngine.EchoLog = false;
        Application.logMessageReceived += OnLog;
        SceneZero.Load(m_folder);
    }

    /// <summary>Quits and starts the game again on the same device (its saved files stay).</summary>
    public void Restart()
    {
        SceneZero.Load(m_folder);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        StandInEngine.Reset();
        if (Directory.Exists(m_folder))
        {
            Directory.Delete(m_folder, true);
        }
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(type == LogType.Log ? condition : type + ": " + condition);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            StandInEngine.Step(FrameTime);
        }
    }

    public void Seconds(float seconds)
    {
        Frames(Mathf.CeilToInt(seconds / FrameTime));
    }

    /// <summary>Runs frames until the condition holds; fails the test after two minutes of game time.</summary>
    public void Until(Func<bool> condition, string what)
    {
        if (!StandInEngine.StepUntil(condition, 7200, FrameTime))
        {
            Assert.Fail("Timed out waiting for " + what + "; the log ends:\n" + string.Join("\n", Log.GetRange(System.Math.Max(0, Log.Count - 15), System.Math.Min(15, Log.Count))));
        }
    }

    public void Press(string button)
    {
        Button found = Display.FindButton(button);
        Assert.True(found != null, "No button to press called " + button);
        found.onClick.Invoke();
    }

    public Game Game
    {
        get { return UnityEngine.Object.FindObjectOfType<Game>(); }
    }

    public UIState State
    {
        get { return Inspector.Get<UIState>(Game, "m_currentState"); }
    }

    public UIScreen Screen
    {
        get { return Inspector.Get<UIScreen>(State, "m_currentScreen"); }
    }

    public bool LogHas(string text)
    {
        return Log.Exists(line => line.Contains(text));
    }
}
