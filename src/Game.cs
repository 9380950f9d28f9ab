/*
 * Builds the UI scaffolding at start: a canvas, a camera, popup and tutorial managers parented to
 * the canvas, a progression object and a content manager, then enters the starting state. States
 * are prefabs in m_states, found by GameObject name. ChangeState instantiates the chosen one under
 * the canvas, hands it this object as StateControl and calls OnStateEnter. The outgoing state
 * receives OnStateExit and joins a shutdown list, and Update destroys it only once its CanExit
 * returns true, so old and new states can coexist for several frames.
 */
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour, IStateRequest
{
    /// <summary>
    /// Templates matched by name; only instantiated copies are ever shown.
    /// </summary>
    [SerializeField] UIState[] m_states;
    UIState m_currentState;
    /// <summary>
    /// Must match a name in m_states, otherwise start-up only logs a warning and no state appears.
    /// </summary>
    [SerializeField] string m_startingState;
    /// <summary>
    /// States that have exited but are not yet destroyed.
    /// </summary>
    List<UIState> m_shuttingDownStates;

    [SerializeField] GameObject m_canvasPrefab;
    Canvas m_canvas;

    [SerializeField] GameObject m_cameraPrefab;
    Camera m_camera;

    [SerializeField] GameObject m_popupManagerPrefab;

    [SerializeField] GameObject m_tutorialManagerPrefab;

    [SerializeField] GameObject m_contentManagerPrefab;

    [SerializeField] GameObject m_playerProgressionPrefab;

    // Use this for initialization
    void Start ()
    {
        // Stack traces are switched off for all five log types, so log entries carry only their
        // messages.
        Application.SetStackTraceLogType(LogType.Assert, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.None);

        m_shuttingDownStates = new List<UIState>();

        GameObject go = Instantiate(m_canvasPrefab);
        m_canvas = go.GetComponent<Canvas>();
        // Naming each instance after its prefab drops Unity's "(Clone)" suffix.
        m_canvas.name = m_canvasPrefab.name;

        go = Instantiate(m_cameraPrefab);
        m_camera = go.GetComponent<Camera>();
        m_camera.name = m_cameraPrefab.name;

        // The canvas is rendered through the camera created just above.
        m_canvas.worldCamera = m_camera;

        go = Instantiate(m_popupManagerPrefab);
        // Passing false keeps the prefab's local layout relative to the canvas.
        go.transform.SetParent(m_canvas.transform, false);
        go.name = m_popupManagerPrefab.name;

        go = Instantiate(m_tutorialManagerPrefab);
        go.transform.SetParent(m_canvas.transform, false);
        go.name = m_tutorialManagerPrefab.name;

        go = Instantiate(m_playerProgressionPrefab);
        go.name = m_playerProgressionPrefab.name;

        go = Instantiate(m_contentManagerPrefab);
        go.name = m_contentManagerPrefab.name;

        // Runs last so that every manager exists before the first state enters.
        ChangeState(m_startingState);
    }

    // Update is called once per frame
    void Update ()
    {
        UpdateShuttingDownStates();
    }

    void UpdateShuttingDownStates()
    {
        if (m_shuttingDownStates.Count>0)
        {
            // Matches are collected first, so the list is not modified while it is being scanned.
            List<UIState> removalList = new List<UIState>();

            for(int i =0;i< m_shuttingDownStates.Count;i++)
            {
                if(m_shuttingDownStates[i].CanExit())
                {
                    removalList.Add(m_shuttingDownStates[i]);
                }
            }

            for(int i =0;i<removalList.Count;i++)
            {
                m_shuttingDownStates.Remove(removalList[i]);
                // Destroying the GameObject removes the state's whole hierarchy.
                Destroy(removalList[i].gameObject);
            }

            removalList.Clear();
        }
    }

    public void ChangeState(string stateName, string screenName = null)
    {
        if(m_currentState!=null && m_currentState.name == stateName)
        {
            Logger.LogWarning(string.Format("Can't change to the same state: {0}", stateName));
            return;
        }

        GameObject nextState = null;

        // The first matching name wins; a later entry with the same name is never reached.
        for(int i =0;i<m_states.Length;i++)
        {
            if(m_states[i].name==stateName)
            {
                nextState = m_states[i].gameObject;
                break;
            }
        }

        // An unknown name leaves the current state active and untouched.
        if(nextState!=null)
        {
            if(m_currentState!=null)
            {
                // Exit is called before the next state is created, and the old object stays in the
                // scene until CanExit allows its removal.
                m_currentState.OnStateExit();
                m_shuttingDownStates.Add(m_currentState);
            }

            GameObject go = Instantiate(nextState);
            go.name = nextState.name;

            go.transform.SetParent(m_canvas.transform, false);

            m_currentState = go.GetComponent<UIState>();
            // Set before OnStateEnter so the state can already request changes while entering.
            m_currentState.StateControl = this;
            // FirstScreen keeps the prefab's value unless a screen name is given.
            if (!string.IsNullOrEmpty(screenName))
            {
                m_currentState.FirstScreen = screenName;
            }
            m_currentState.OnStateEnter();
        }
        else
        {
            Logger.LogWarning("Failed to find requested state: " + stateName);
        }
    }

    /// <summary>
    /// Both overloads route through ChangeState and share its checks.
    /// </summary>
    public void RequestStateChange(string stateName)
    {
        ChangeState(stateName);
    }
    
    public void RequestStateChange(string stateName, string screenName)
    {
        ChangeState(stateName, screenName);
    }
}
