/*
 * Opens with a callback that receives a group ID. Initialise stores the callback and asks
 * GroupManager for the open groups. The reply builds one row per group; each row starts its own
 * data query and calls back here when picked. Both ways out dismiss the popup before the callback
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JoinGroupPopupInitData : PopupInitData
{
	public Action<string> GroupIDCallback;

	public JoinGroupPopupInitData(Action<string> groupIDCallback)
	{
		Type = PopupType.JoinGroup;
		GroupIDCallback = groupIDCallback;
	}
}

/// <summary>
/// Lists the open groups as rows, the one picked answers its ID; cancelling answers an empty ID.
/// </summary>
public class JoinGroupPopup : Popup
{
	[SerializeField]
	private Transform m_groupList;
	[SerializeField]
	private GroupListEntry m_groupEntryPrefab;

	private Action<string> m_groupIDCallback;

	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);
		m_groupIDCallback = ((JoinGroupPopupInitData)initData).GroupIDCallback;
		GroupManager.Instance.ListOpenGroups(OnGroupsListed, error => Logger.LogWarning("Failed to list the groups: " + error));
	}

	private void OnGroupsListed(List<Group> groups)
	{
		// The list can arrive after the popup is gone.
		if (this == null)
		{
			return;
		}
		foreach (Group group in groups)
		{
			GroupListEntry entry = Instantiate(m_groupEntryPrefab, m_groupList, false);
			entry.name = group.Name;
			entry.GroupID = group.GroupID;
			entry.GroupName = group.Name;
			entry.MemberCount = group.NumMembers;
			entry.SelectedCallback = OnGroupSelected;
			// Each row fetches its further group details itself.
			entry.StartGroupDataQuery();
		}
	}

	private void OnGroupSelected(GroupListEntry entry)
	{
		UserDismissedButtonHandler();
		m_groupIDCallback(entry.GroupID);
	}

	public void OnCancel()
	{
		UserDismissedButtonHandler();
		m_groupIDCallback(string.Empty);
	}
}
