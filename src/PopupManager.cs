using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Owns the popup queue and shows queued popups one at a time, lowest PopupType value first,
/// parenting each spawned popup under this transform.
/// </summary>
public class PopupManager : MonoBehaviour
{
	[SerializeField]
	private Popup[] m_popups;

	// queue of popups waiting to be shown
	private List<PopupInitData> m_pendingPopups;

	// only one active popup at a time
	private Popup m_activePopup;

	void Start()
	{
		// Created in Start, so a ShowPopup message sent before this component starts has no list
		// to go into.
		m_pendingPopups = new List<PopupInitData>();

		// listen to popup message calls and add them to the queue
		MessageSystem.Receive(Message.ShowPopup, OnPopupMessageReceived);
	}

	void OnDestroy()
	{
		MessageSystem.StopReceiving(Message.ShowPopup, OnPopupMessageReceived);
	}

	private void OnPopupMessageReceived(object obj)
	{
		Logger.Log("Popup request received");
		// A payload that is not a PopupInitData throws here rather than reaching the null check
		// below.
		PopupInitData data = (PopupInitData)obj;
		if(data != null)
		{
			m_pendingPopups.Add(data);
		} 
		else
		{
			Logger.LogWarning("Popup init data is missing");
		}
	}

	void Update()
	{
		// check if an active popup needs to removing
		bool hasPopup = m_activePopup != null;
		if(hasPopup && m_activePopup.IsComplete())
		{
			// The finished popup object is destroyed here; popups never remove themselves.
			Destroy(m_activePopup.gameObject);
			m_activePopup = null;
			hasPopup = false;

			// if there are no more popups in the queue then broadcast the complete message
			if(m_pendingPopups.Count == 0)
			{
				// Sent only when a popup finishes and the queue is empty at that moment, so it is
				// never sent if nothing was ever shown.
				MessageSystem.Send(Message.AllPopupsComplete);
			}
		}

		// if there is no active popup then check for new ones
		if(!hasPopup)
		{
			// find the highest priority unseen popup
			PopupInitData popup = FindHighestPriorityPopup();
			if(popup != null)
			{
				// show at the front
				transform.SetAsLastSibling();

				// spawn the popup type requested
				List<Popup> matchingPrefabs = m_popups.Where(x => x.Type == popup.Type).ToList();
				if(matchingPrefabs != null)
				{
					if(matchingPrefabs.Count > 1)
					{
						Logger.LogWarning("There are multiple prefabs for popup type " + popup.Type);
					}

					if(matchingPrefabs.Count > 0)
					{
						// The first prefab with a matching Type wins when several match.
						m_activePopup = Instantiate(matchingPrefabs[0]);
						m_activePopup.transform.SetParent(transform, false);

						// remove the popup from the queue
						m_pendingPopups.Remove(popup);

						// setup the popup using the delegate functions
						m_activePopup.Initialise(popup);
					}
					else
					{
						// An unmatched request is dropped so it cannot block the queue on every
						// frame.
						Logger.LogWarning("No prefab was found for popup of type " + popup.Type);

						// remove it anyway as we can't do anything about it now
						m_pendingPopups.Remove(popup);
					}
				}
				else
				{
					Logger.LogWarning("Failed to find a prefab for popup type " + popup.Type);
				}
			}
		}
	}

	/// <summary>
	/// Surface the highest priority, active popup from the queue
	/// </summary>
	private PopupInitData FindHighestPriorityPopup()
	{
		// get the highest priority popup left in the list to present
		PopupInitData highestPriorityPopup = null;
		// Ties keep the earliest queued entry because only a strictly smaller Type replaces the
		// current pick; e.g. two entries of equal Type show in arrival order.
		for (int i = 0; i < m_pendingPopups.Count; ++i)
		{
			if(highestPriorityPopup == null)
			{
				highestPriorityPopup = m_pendingPopups[i];
			}
			else
			{
				if(m_pendingPopups[i].Type < highestPriorityPopup.Type)
				{
					highestPriorityPopup = m_pendingPopups[i];
				}
			}
		}
		return highestPriorityPopup;
	}
}
