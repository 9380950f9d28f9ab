/*
 * Relays player-to-player events through the brainCloud event service. A coroutine started in
 * Awake waits five seconds per tick. While Polling is true, each tick fetches incoming events,
 * matches each eventType against the names in Event and deletes each fetched event from the cloud.
 * It then calls the handlers registered for each matched type at most once per poll. Send posts an
 * event named after its Event member, and on failure both paths hand
 * OnlineSystem.Instance.CheckExpired a retry callback and a logging callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrainCloud;
using BrainCloud.JsonFx.Json;
using UnityEngine;

public class BrainCloudEvents : MonoBehaviour
{
	// New events must be added to Event
	public enum Event
	{
		/// <summary>
		/// ParsePlayerEvents compares eventType strings with these member names and Send sends the
		/// same names, so renaming a member changes what is sent and recognised. The scan covers
		/// values from 0 up to but not including End, so End must stay last and is never matched.
		/// </summary>
		Start = 0,
		GroupDataDirty,
		End
	}

	/// <summary>
	/// Holds one combined delegate per event type; a key exists only while at least one handler is
	/// attached.
	/// </summary>
	private Dictionary<Event, Action<JSONObject>> m_registeredEventHandlers;

	private static BrainCloudEvents s_instance = null;
    public bool Polling;
    
	private readonly float m_pollEventTime = 5.0f;

    public static BrainCloudEvents Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("BrainCloud event manager");
                s_instance = go.AddComponent<BrainCloudEvents>();
            }

            return s_instance;
        }
    }

	void Awake()
	{
        // Assigning here lets a scene-placed component replace a lazily created one. The
        // dictionary must exist before any handler registers or the first poll runs.
        s_instance = this;

		m_registeredEventHandlers = new Dictionary<Event, Action<JSONObject>>();
		StartCoroutine(EventListener());
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Handlers combine with +=, so registering the same handler twice makes it run twice per
	/// dispatch. Access goes through Instance, so a call on any component reaches the singleton's
	/// table.
	/// </summary>
	public void RegisterEventHandler(Event braincloudEvent, Action<JSONObject> handler)
	{
        if (Instance != null)
        {
            if (Instance.m_registeredEventHandlers.ContainsKey(braincloudEvent))
            {
                Instance.m_registeredEventHandlers[braincloudEvent] += handler;
            }
            else
            {
                Instance.m_registeredEventHandlers.Add(braincloudEvent, handler);
            }
        }
	}

	public void UnRegisterEventHandler(Event braincloudEvent, Action<JSONObject> handler)
	{
        if (Instance != null && Instance.m_registeredEventHandlers.ContainsKey(braincloudEvent))
        {
            Instance.m_registeredEventHandlers[braincloudEvent] -= handler;

            // Removing the key once the last handler is gone means ContainsKey in dispatch is true
            // only for types that still have a handler to invoke.
            if (Instance.m_registeredEventHandlers[braincloudEvent] == null)
            {
                Instance.m_registeredEventHandlers.Remove(braincloudEvent);
            }
        }
	}

	IEnumerator EventListener()
	{
        while(true)
        {
            // Because the wait comes first, no request goes out until five seconds after Awake.
            yield return new WaitForSeconds(m_pollEventTime);
	    	GetPlayerEvents();
		}
    }

    void GetPlayerEvents()
    {
        // Clearing Polling skips the request but the coroutine keeps ticking, so fetching resumes
        // on the first tick after Polling is set again.
        if (Polling)
        {
            BrainCloudWrapper.GetBC().EventService.GetEvents(
                true,
                false,
                                  (jsonResponse, cbObject) => {
                                      JSONObject data = new JSONObject(jsonResponse);
                                      ParsePlayerEvents(data);
                                  },
                                  (status, reasonCode, jsonError, cbObject) => {
                                      // The retry callback calls this method again; when
                                      // CheckExpired returns false, the error is logged here
                                      // directly.
                                      if (!OnlineSystem.Instance.CheckExpired(reasonCode, () => { GetPlayerEvents(); }, () => { Logger.Log("Failed to get player events: " + jsonError); }))
                                      {
                                          Logger.Log("Failed to get player events: " + jsonError);
                                      }
                                  }
                                  );
        }
    }

    void ParsePlayerEvents(JSONObject json)
    {
        JSONObject data = json.GetField("data");
        if (data != null)
        {
            JSONObject events = data.GetField("incoming_events");
            if (events != null)
            {
                int numEvents = events.Count;
                if (numEvents > 0)
                {
                    // For example, two GroupDataDirty events from different players in one poll
                    // yield a single dispatch carrying the first one's data, while both are
                    // deleted.
                    Dictionary<Event, JSONObject> pendingDispatches = new Dictionary<Event, JSONObject>();

                    // Parse events that belong to us
                    for (int i = 0; i < events.Count; ++i)
                    {
                        // Every fetched event is deleted after its type scan, recognised or not,
                        // so events of unknown types are discarded along with the rest.
                        JSONObject eventData = events.list[i];
                        JSONObject eventTypeField = eventData.GetField("eventType");
                        JSONObject eventIdField = eventData.GetField("eventId");
                        JSONObject fromPlayerField = eventData.GetField("fromPlayerId");

                        // Find recognised event types for this event
                        for (int ii = 0; ii < (int)Event.End; ++ii)
                        {
                            if (eventTypeField.str == ((Event)ii).ToString())
                            {
                                Logger.Log(string.Format("Event of type {0} received from player {1}", eventTypeField.str, fromPlayerField.str));
                                if (pendingDispatches.ContainsKey((Event)ii))
                                {
                                    // Already have a copy of this event in pending dispatches, only need one event of this type per-poll
                                    // to get the data that is available, so we'll ignore it (but still delete the event off of the cloud)
                                    Logger.Log("Ignored it, already have one");
                                }
                                else
                                {
                                    pendingDispatches.Add((Event)ii, eventData);
                                }
                            }
                        }

                        // Delete event data on cloud
                        BrainCloudWrapper.GetBC().EventService.DeleteIncomingEvent(fromPlayerField.str, (ulong)JsonIdleHelper.LongFromObject(eventIdField, 0L));
                    }

                    // Now dispatch any events for which we have data
                    foreach (KeyValuePair<Event, JSONObject> entry in pendingDispatches)
                    {
                        // A type with no registered handler is skipped; its event has already been
                        // deleted, so that data is lost.
                        if (m_registeredEventHandlers.ContainsKey(entry.Key))
                        {
                            m_registeredEventHandlers[entry.Key](entry.Value);
                        }
                    }
                }
            }
        }
    }

    public static void Send(Event braincloudEvent, string playerID, JSONObject payload = null)
    {
        // Copies of the arguments are captured by the failure lambdas so a retry resends the same
        // event, player and payload; a null payload is sent as an empty string.
        Event eventCap = braincloudEvent;
        string playerCap = playerID;
        BrainCloudWrapper.GetBC().EventService.SendEvent(playerID, braincloudEvent.ToString(), payload != null ? payload.ToString() : string.Empty, false,
            (jsonResponse, cbObject) => {
                Logger.Log("Event send success: " + braincloudEvent.ToString());
            },
            (status, reasonCode, jsonError, cbObject) => {
                if (!OnlineSystem.Instance.CheckExpired(reasonCode, () => { Send(eventCap, playerCap, payload); }, () => { Logger.LogWarning(string.Format("Failed to send event {0} to player {1}, error was {2}", eventCap, playerCap, jsonError)); }))
                {
                    Logger.LogWarning(string.Format("Failed to send event {0} to player {1}, error was {2}", eventCap, playerCap, jsonError));
                }
            }
        );
    }
}
