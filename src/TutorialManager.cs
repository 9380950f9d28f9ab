/*
 * Queues tutorial popups and shows them one at a time, holding the game paused while any are
 * pending or open. The static Show only appends to a queue on the instance stored in Awake. Update
 * takes the next entry once no popup is open, and ShowInternal skips tutorials already seen
 * (unless always-show is set) or blocked in online modes. Seen ids persist in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the last instance to wake. TutorialsActive reads it without a null check, so
    /// it needs a live instance.
    /// </summary>
    private static TutorialManager s_instance;

    [SerializeField]
    private Tutorial[] m_disallowedInOnline;

    [SerializeField]
    private GameObject[] m_tutorialPrefabs;
    [SerializeField]
    private bool m_alwaysShowTutorials;

    private TutorialPopup m_currentTutorial;
    private List<int> m_tutorialsSeen;
    private List<Tutorial> m_tutorialQueue;
    private bool m_paused;

    private void Awake()
    {
        s_instance = this;
        m_tutorialQueue = new List<Tutorial>();
        m_tutorialsSeen = new List<int>();
        LoadTutorialHistory();
    }

    private void Start()
    {
        MessageSystem.Receive(Message.CountdownStarted, OnCountDownStarted);
    }

    private void OnDestroy()
    { 
        MessageSystem.StopReceiving(Message.CountdownStarted, OnCountDownStarted);
    }

    private void OnCountDownStarted(object obj)
    {
        Show(Tutorial.ScreenSpace);
        Show(Tutorial.ActionZone);
        Show(Tutorial.HitTheBeat);
        Show(Tutorial.Damage);
        Show(Tutorial.TheFightPhase);
    }

    public static void Show( Tutorial tutorial )
    {
        if (s_instance != null)
        {
            s_instance.m_tutorialQueue.Add(tutorial);
        }
        else
        {
            Logger.LogWarning("The tutorial manager is missing");
        }
    }

    private void ShowInternal( Tutorial tutorial )
    {
        bool showTutorial = !m_tutorialsSeen.Contains((int)tutorial);
        // OR-ing in the flag shows a tutorial again even when it was seen before, but the online
        // check below can still veto it.
        showTutorial |= m_alwaysShowTutorials;

        if (GameData.Instance.CurrentMode == GameData.GameMode.OnlineDuel || GameData.Instance.CurrentMode == GameData.GameMode.LiveChallenge )
        {
            showTutorial &= !m_disallowedInOnline.Contains(tutorial);
        }

        if (showTutorial)
        {
            if (!m_paused)
            {
                // The flag makes the pause call happen once per run of popups, matched by the
                // single unpause in Update.
                m_paused = true;
                PauseManager.Instance.TutorialPause();
            }
            
            transform.SetAsLastSibling();
            int index = (int)tutorial;

            if (m_currentTutorial != null)
            {
                Logger.LogWarning("There's already a tutorial popup here - deleting it");
                Destroy(m_currentTutorial.gameObject);
                m_currentTutorial = null;
            }

            // The enum's integer value indexes the prefab array, so the prefabs must follow the
            // order of Tutorial.
            GameObject t = Instantiate(m_tutorialPrefabs[index]);
            t.SetActive(true);
            t.transform.SetParent(transform, false);

            m_currentTutorial = t.GetComponent<TutorialPopup>();
            m_currentTutorial.Initialise();
          

            m_tutorialsSeen.Add((int)tutorial);
            SaveTutorialHistory();

        }
    }

    private void Update()
    {
        if (m_currentTutorial != null)
        {
            if (m_currentTutorial.IsComplete())
            {
                Destroy(m_currentTutorial.gameObject);
                m_currentTutorial = null;
            }
        }

        // Unpausing only when both the queue and the current popup are empty keeps the game paused
        // across back-to-back popups. A dequeued tutorial that gets skipped leaves nothing open,
        // so the next frame may unpause.
        if (m_paused && m_tutorialQueue.Count == 0 && m_currentTutorial == null)
        {
            m_paused = false;
            PauseManager.Instance.TutorialUnPause();
        }

        if (m_currentTutorial == null && m_tutorialQueue.Count > 0)
        {
            var t = m_tutorialQueue[0];
            m_tutorialQueue.RemoveAt(0);
            ShowInternal(t);
        }
    }

    private void SaveTutorialHistory()
    {
        for(int i=0; i<m_tutorialsSeen.Count; i++ )
        {
            // Each seen id is stored as "Tutorial" plus its number with value 1. Keys are only
            // removed by ClearTutorialHistory.
            string key = string.Format("Tutorial{0}", m_tutorialsSeen[i]);
            PlayerPrefs.SetInt(key, 1);
        }

        PlayerPrefs.Save();
    }

    private void LoadTutorialHistory()
    {
        m_tutorialsSeen.Clear();

        // Only ids 0 to 14 are read back, so a Tutorial value of 15 or more is saved but never
        // reloaded.
        for (int i=0; i<15; i++ )
        {
            string key = string.Format("Tutorial{0}", i);
            if (PlayerPrefs.GetInt(key,0) != 0)
            {
                m_tutorialsSeen.Add(i);
            }
        }
    }

    public void ClearTutorialHistory()
    {
        m_tutorialsSeen.Clear();

        for (int i = 0; i < 15; i++)
        {
            string key = string.Format("Tutorial{0}", i);
            PlayerPrefs.DeleteKey(key);
        }

        PlayerPrefs.Save();
    }

    public static bool TutorialsActive
    {
        get {  return s_instance.m_currentTutorial != null || s_instance.m_tutorialQueue.Count > 0; }
    }
}
