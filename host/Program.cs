using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The start: does the Unity host's part. It loads scene 0, runs the frame loop at 60 frames a second,
/// passes the lines typed on standard input to the game, and prints the log and what is on screen.
///
///   press NAME [N] presses the active button of that name (the Nth of them in the order made, from 0)
///   type NAME TEXT types TEXT into the input field of that name, in place of its text, and ends the edit
///   choose NAME OPTION  chooses the option of that text in the dropdown of that name
///   tap X Y        a finger touches the screen at X, Y and lifts (pixels, 0 0 bottom left)
///   down X Y, move X Y, up X Y   a finger goes down, moves, lifts
///   wait SECONDS   lets the game run before the next line
///   quit           (or the end of the input) stops
///
/// Started with `--account ID NAME`, the device is signed in to its platforms (Facebook, Game Center)
/// as that account; without it, their sign-in is refused.
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        int accountIndex = Array.IndexOf(args, "--account");
        SceneZero.Load(args.Length > 0 && accountIndex != 0 ? args[0] : null,
            accountIndex >= 0 && accountIndex + 2 < args.Length ? new[] { args[accountIndex + 1], args[accountIndex + 2] } : null);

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
                int space = argument.LastIndexOf(' ');
                int index;
                Button button = Display.FindButton(argument);
                if (button == null && space > 0 && int.TryParse(argument.Substring(space + 1), out index))
                {
                    button = Display.FindButton(argument.Substring(0, space), index);
                }
                if (button == null)
                {
                    Console.WriteLine("No button to press called " + argument);
                }
                else
                {
                    button.onClick.Invoke();
                }
                break;
            case "type":
                string[] nameAndText = argument.Split(new[] { ' ' }, 2);
                TMP_InputField field = Display.Find<TMP_InputField>(nameAndText[0]);
                if (field == null)
                {
                    Console.WriteLine("No input field called " + nameAndText[0]);
                }
                else
                {
                    field.text = "";
                    field.Type(nameAndText.Length > 1 ? nameAndText[1] : "");
                }
                break;
            case "choose":
                string[] nameAndOption = argument.Split(new[] { ' ' }, 2);
                TMP_Dropdown dropdown = Display.Find<TMP_Dropdown>(nameAndOption[0]);
                int option = dropdown == null || nameAndOption.Length < 2 ? -1 : dropdown.options.FindIndex(o => o.text == nameAndOption[1]);
                if (option < 0)
                {
                    Console.WriteLine("No dropdown called " + nameAndOption[0] + " with that option");
                }
                else
                {
                    dropdown.value = option;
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
