/*
 * Works out an audio latency offset for this device and exposes it through the static
 * CalibrationOffset. On Awake a coroutine loads a tab-separated file from StreamingAssets that
 * maps device ids to milliseconds. It then looks up the part of the OS string inside the brackets.
 * An exact key match is used directly; otherwise every key containing the text before the first
 * '/' is averaged. The result, in negative seconds, also replaces DefaultCalibration, and a stored
 * "Calibration" preference, if one exists at the end, takes precedence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class AudioLatency : MonoBehaviour
{
    /// <summary>
    /// Used until the file gives a value; a match overwrites this static too, so later reads see
    /// the device value.
    /// </summary>
    public static float DefaultCalibration = -0.06f;

    public static AudioLatency Instance;
    private Dictionary< string , int > m_latencies;
    private float m_calibration;

    [SerializeField]
    private string m_filename;

    private void Awake()
    {
        Instance = this;

        //remove the old calibration setting
        PlayerPrefs.DeleteKey("Calibration");

        StartCoroutine(GetAndroidCalibration());
    }

    /// <summary>
    /// Reads 0 and drops writes while no instance exists; setting it only changes memory and logs,
    /// without touching PlayerPrefs.
    /// </summary>
    public static float CalibrationOffset
    {
        get
        {
            if (Instance != null)
            {
                return Instance.m_calibration;
            }

            return 0;
        }

        set
        {
            if (Instance != null)
            {
                Instance.m_calibration = value;

                Logger.Log(LogChannel.Audio, string.Format("Set calibration to {0}", value));  
            }
        }
    }

    private IEnumerator GetAndroidCalibration()
    {
        m_calibration = DefaultCalibration;

        var osString = SystemInfo.operatingSystem;
        // Keeps the text after the first '(' and trims ')' from both ends; with no '(' IndexOf
        // returns -1, so the whole string is kept.
        osString = osString.Substring(osString.IndexOf('(') + 1);
        osString = osString.Trim(')');

        Debug.Log("OS ID is " + osString);
		
        // LoadLatencyFile always replaces m_latencies with a new dictionary, which is empty if
        // loading failed.
        yield return LoadLatencyFile();

        if (m_latencies.ContainsKey(osString))
        {
            Logger.Log(LogChannel.Audio, "Found an exact match for " + osString);

            // File values are milliseconds; for example 60 becomes -0.06 seconds.
            m_calibration = m_latencies[osString] / -1000.0f;
            DefaultCalibration = m_calibration;
        }
        else
        {
            var split = osString.Split('/');         
            if (split != null && split[0] != null)
            {
                // Plain substring match on the first '/'-separated part, so several device ids can
                // match.
                List<string> allMatches = (from p in m_latencies.Keys where p.Contains(split[0]) select p).ToList();
                if (allMatches.Count > 0)
                {
                    Logger.Log(LogChannel.Audio, string.Format("Found {0} matches - using mean average", allMatches.Count));

                    float latency = 0.0f;
                    for (int i = 0; i < allMatches.Count; i++)
                    {
                        latency += m_latencies[allMatches[i]];
                        Logger.Log(LogChannel.Audio, string.Format("Index {0}:{1}", i, m_latencies[allMatches[i]].ToString()));
                    }

                    // For example, matches of 40 and 80 average to 60, which then becomes -0.06.
                    latency /= allMatches.Count;
                    latency /= -1000.0f;

                    Logger.Log(LogChannel.Audio, string.Format("Mean average latency value is {0}", latency));  

                    m_calibration = latency;
                    DefaultCalibration = m_calibration;
                }
                else
                {
                    Logger.Log(LogChannel.Audio, "No partial matches, using default calibration");  
                }
            }            
        }

        //look at our current settings - this may take precedence
        if(PlayerPrefs.HasKey("Calibration"))
        {
            m_calibration = PlayerPrefs.GetFloat("Calibration");
            Logger.Log(LogChannel.Audio, "Loaded player calibration value of " + m_calibration.ToString());
        }
    }

    private IEnumerator LoadLatencyFile()
    {
        m_latencies = new Dictionary <string, int>();
        var path = string.Format("{0}/{1}", Application.streamingAssetsPath, m_filename);
        Logger.Log(LogChannel.Audio, string.Format("Loading {0}", path));        

        using (var loadRequest = new WWW(path))
        {
            // Awaited inside the using block, so the request is disposed only after its text is
            // read.
            yield return loadRequest;

            if (loadRequest.error == null)
            {
                Logger.Log(LogChannel.Audio, "Successfully loaded");  

                StringReader reader = new StringReader(loadRequest.text);

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    ProcessLine(line, ref m_latencies);
                }         
            }
            else
            {
				Logger.Log(LogChannel.Audio, "Failed to load file");  
            } 
        }
    }

    /// <summary>
    /// Each line needs exactly one tab. Bad lines are logged and skipped, and the first entry for a
    /// repeated device id is kept.
    /// </summary>
    private void ProcessLine(string line, ref Dictionary<string, int> latencies)
    {
        if (line == null)
        {
            return;
        }

        var split = line.Split('\t');
        
        if (split.Length != 2)
        {
            Logger.LogWarning(LogChannel.Audio, "Expecting 2 entries here, got " + split.Length.ToString());
            return;
        }
        
        var deviceId = split[0];
        int latency = 0;
        var latencySuccess = int.TryParse(split[1], out latency);
        if (!latencySuccess)
        {
            Logger.LogWarning(LogChannel.Audio, "Failed to parse the latency from: " + split[1]);
            return;
        }
        
        if (!latencies.ContainsKey(deviceId))
        {
            latencies.Add(deviceId, latency);
        }
    }
}
