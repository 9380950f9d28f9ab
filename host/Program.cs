using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the Unity host's part. It loads scene 0, runs the frame loop at 60 frames a second,
/// passes the lines typed on standard input to the game, and prints the log and what is on screen.
///
///   press NAME     presses the active button of that name
///   tap X Y        a finger touches the screen at X, Y and lifts (pixels, 0 0 bottom left)
///   down X Y, move X Y, up X Y   a finger goes down, moves, lifts
///   wait SECONDS   lets the game run before the next line
///   quit           (or the end of the input) stops
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        SceneZero.Load(args.Length > 0 ? args[0] : null);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        string shown = null;
        float waitUntil = 0f;
        while (true)
        {
            StandInEngine.Step(FrameTime);
            string onScreen = Display.Describe();
            if (onScreen != shown)
            {
                Console.WriteLine("== " + onScreen);
                shown = onScreen;
            }

            string command;
            while (Time.unscaledTime >= waitUntil && lines.TryTake(out command))
            {
                waitUntil = Run(command);
                if (waitUntil < 0f)
                {
                    return 0;
                }
            }
            if (lines.IsCompleted && Time.unscaledTime >= waitUntil)
            {
                return 0;
            }

            int ahead = (int)(Time.unscaledTime * 1000f - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
    }

    /// <summary>Runs one typed line; gives the time to wait until before the next, or -1 to stop.</summary>
    private static float Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "":
                break;
            case "quit":
                return -1f;
            case "wait":
                float seconds;
                if (float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                {
                    return Time.unscaledTime + seconds;
                }
                Console.WriteLine("wait needs a number of seconds");
                break;
            case "press":
                string[] nameAndIndex = argument.Split(' ');
                int index;
                Button button = nameAndIndex.Length == 2 && int.TryParse(nameAndIndex[1], out index) ? Display.FindButton(nameAndIndex[0], index) : Display.FindButton(argument);
                if (button == null)
                {
                    Console.WriteLine("No button to press called " + argument);
                }
                else
                {
                    button.onClick.Invoke();
                }
                break;
            case "tap":
            case "down":
            case "move":
            case "up":
                string[] xy = argument.Split(' ');
                float x, y;
                if (xy.Length != 2 || !float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
                {
                    Console.WriteLine(words[0] + " needs X and Y");
                    break;
                }
                Vector2 position = new Vector2(x, y);
                if (words[0] != "up")
                {
                    Input.Touch(0, position, words[0] == "move" ? TouchPhase.Moved : TouchPhase.Began);
                }
                if (words[0] == "tap" || words[0] == "up")
                {
                    Input.Touch(0, position, TouchPhase.Ended);
                }
                break;
            default:
                Console.WriteLine("Unknown command: " + line);
                break;
        }
        return Time.unscaledTime;
    }
}
