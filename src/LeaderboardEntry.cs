/*
 * Component for one leaderboard row, whose setters write values straight into its UI text and
 * objects. Rank is the only value that can be read back. Awake stores the background's starting
 * colour, so that clearing IsPlayerEntry restores it after the highlight colour was applied.
 * GroupEntry switches the row between its group layout and its individual layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardEntry : MonoBehaviour
{
    #region Serialized and public variables

    public string PlayerID = "";

    [SerializeField] Color m_thisPlayerEntryColour = new Color(1f, 1f, 1f);

    [SerializeField] Image m_backgroundImage = null;

    private int m_rank = 0;
    public int Index = 0;

    [SerializeField] TextMeshProUGUI m_rankText = null;
    [SerializeField] TextMeshProUGUI m_nameText = null;
    /// <summary>
    /// The level can appear in several texts, and the Level setter writes the same value to every
    /// one of them.
    /// </summary>
    [SerializeField] TextMeshProUGUI[] m_levelText = null;
    [SerializeField] TextMeshProUGUI m_numDiscsText = null;

    [SerializeField] GameObject[] m_groupObjects = null;
    [SerializeField] GameObject[] m_individualObjects = null;

    #endregion Serialized and public variables

    /// <summary>
    /// The background's colour as captured in Awake, restored when IsPlayerEntry is set to false.
    /// </summary>
    private Color m_rowColour;

    #region Public functions

    void Awake()
    {
        m_rowColour = m_backgroundImage.color;
    }

    /// <summary>
    /// Write-only. True applies the highlight colour and false restores the stored row colour.
    /// </summary>
    public bool IsPlayerEntry
    {
        set
        {
            if ( value )
            {
                m_backgroundImage.color = m_thisPlayerEntryColour;
            }
            else
            {
                m_backgroundImage.color = m_rowColour;
            }
        }
    }

    public int Rank
    {
        get
        {
            return m_rank;
        }
        set
        {
            m_rank = value;
            m_rankText.text = m_rank.ToString();
        }
    }
    public string Name
    {
        set
        {
            m_nameText.text = value;
        }
    }
    public int Level
    {
        set
        {
            foreach (var t in m_levelText)
            {
                t.text = value.ToString();
            }
        }
    }

    public int NumDiscs
    {
        set
        {
            m_numDiscsText.text = value.ToString();
        }
    }

    /// <summary>
    /// True shows every group object and hides every individual object, and false does the reverse.
    /// </summary>
    public bool GroupEntry
    {
        set
        {
            foreach ( var o in m_groupObjects )
            {
                o.SetActive(value);
            }
            foreach ( var o in m_individualObjects)
            {
                o.SetActive(!value);
            }
        }
    }

    #endregion Public functions
}
