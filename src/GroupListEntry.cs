/*
 * Shows one group's summary as a list row and lets the player pick it. Name and member count are
 * set directly, while StartGroupDataQuery asks GroupManager for the rest; the success callback
 * fills wins, level and location and only then enables the button. Each property setter stores its
 * value and rewrites its label at once, so the labels match the fields. Clicking disables the
 * button and passes the entry to SelectedCallback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GroupListEntry : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_groupNameText;
    public string GroupName
    {
        get
        {
            return m_groupName;
        }
        set
        {
            m_groupName = value;
            m_groupNameText.text = m_groupName;
        }
    }

    [SerializeField]
    private TextMeshProUGUI m_memberCountText;
    public int MemberCount
    {
        get
        {
            return m_memberCount;
        }
        set
        {
            m_memberCount = value;

            // The colour string is wrapped in angle brackets to open a rich-text tag, so with
            // m_textColourAvailable "color=green", 3 members and a maximum of 8, the label reads
            // "<color=green>3</color>/8".
            string memberCountStr = String.Format("<{0}>{1}</color>/{2}",
                                                      m_textColourAvailable,
                                                      m_memberCount.ToString(),
                                                      GameConfig.Instance.MaxGroupMembers);
            m_memberCountText.text = memberCountStr;
        }
    }

    [SerializeField]
    private TextMeshProUGUI m_numberOfWinsText;
    public int NumberOfWins
    {
        get
        {
            return m_numWins;
        }
        set
        {
            m_numWins = value;
            m_numberOfWinsText.text = m_numWins.ToString();
        }
    }

    [SerializeField]
    private TextMeshProUGUI m_groupLevelText;
    public int GroupLevel
    {
        get
        {
            return m_groupLevel;
        }
        set
        {
            m_groupLevel = value;
            m_groupLevelText.text = m_groupLevel.ToString();
        }
    }

    [SerializeField]
    private TextMeshProUGUI m_groupRankText;
    public int GroupRank
    {
        get
        {
            return m_groupRank;
        }
        set
        {
            m_groupRank = value;
            m_groupRankText.text = m_groupRank.ToString();
        }
    }

    [SerializeField] string m_textColourAvailable;
    public string GroupID;

    public System.Action<GroupListEntry> SelectedCallback;

    Button m_button;
    string m_groupName;
    int m_memberCount;
    int m_numWins;
    int m_groupLevel;
    int m_groupRank;
    public string Location;

    void Awake()
    {
        m_button = GetComponent<Button>();
        // The row stays unclickable until OnGroupDataReadSuccess has filled in its data.
        m_button.interactable = false;
    }

    public void SetButtonInteractable(bool interactable)
    {
        m_button.interactable = interactable;
    }

    public void StartGroupDataQuery()
    {
        GroupManager.Instance.ReadGroupData(GroupID,OnGroupDataReadSuccess, OnGroupDataReadFailure);
    }

    /// <summary>
    /// Unity's overloaded equality makes a destroyed component compare equal to null, so a reply
    /// that arrives after the row is gone changes nothing.
    /// </summary>
    void OnGroupDataReadSuccess(Group groupData) 
    {
        //To save every failed get to check if a critical error has occured it checks if this is null
        if (this != null)
        {
            GroupRank = 0;
            NumberOfWins = groupData.NumWins;
            GroupLevel = groupData.Level;
            Location = groupData.Area;

            m_button.interactable = true;
        }
    }

    void OnGroupDataReadFailure(string error) 
    {
        // The button is left non-interactable here, so a row whose data failed to load cannot be
        // selected.
        Logger.LogWarning("Failed to read group data:" + error);
    }

    public void OnClicked()
    {
        // Disabling first stops a second click from invoking SelectedCallback again for the same
        // entry.
        m_button.interactable = false;
        SelectedCallback(this);
    }
}
