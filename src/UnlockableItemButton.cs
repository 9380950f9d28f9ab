/*
 * Shows one collectable item as a button whose look follows its locked, selected, in-use and new
 * states. The panel sets the public id and callbacks first, then the state properties. Each setter
 * switches its own child objects. Selected also reads the item from ContentManager and the
 * player's gold to choose between the unlock, use and selected buttons and to colour the price.
 * The press handlers pass the item id to whichever callbacks are set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockableItemButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_lockedRoot;
    [SerializeField]
    private GameObject m_unlockedRoot;
    [SerializeField]
    private GameObject m_selectedRoot;
    [SerializeField]
    private GameObject m_blackFrame;
    [SerializeField]
    private TextMeshProUGUI m_name;
    [SerializeField]
    private GameObject m_topTitleRoot;
    [SerializeField]
    private Image m_lockedImage;
    [SerializeField]
    private Image m_unlockedImage;
    [SerializeField]
    private GameObject m_tick;
    [SerializeField]
    private GameObject m_selectedButton;
    [SerializeField]
    private GameObject m_unlockButton;
    [SerializeField]
    private GameObject m_useButton;
    [SerializeField]
    private TextMeshProUGUI m_unlockPrice;
    [SerializeField]
    private string m_priceIconText;
    [SerializeField]
    private Image m_backgroundImage;
    [SerializeField]
    private Image m_backgroundGlowImage;
    [SerializeField]
    private GameObject m_newBanner;
    [SerializeField]
    private Color m_availableButtonColour;
    [SerializeField]
    private Color m_unavailableButtonColour;
    [SerializeField]
    private Image m_buttonBackground;
    [SerializeField]
    private Sprite[] m_backgroundSprites;
    [SerializeField]
    private TextMeshProUGUI m_multipleText;

    public AssetID ItemAssetID;
    /// <summary>
    /// The panel combines its delegates into these with +=, so each one set is called with this
    /// button's ItemAssetID.
    /// </summary>
    public UnlockableItemPanel.ItemInteractionDelegate SelectedCallback;
    public UnlockableItemPanel.ItemInteractionDelegate UsedCallback;
    public UnlockableItemPanel.ItemInteractionDelegate UnlockCallback;

    private bool m_unlocked;
    private bool m_selected;
    private bool m_inUse;
    private bool m_isNew;

    public bool Unlocked
    {
        get { return m_unlocked; }
        set
        {
            m_unlocked = value;
            if (m_lockedRoot != null) m_lockedRoot.SetActive(!m_unlocked);
            if (m_unlockedRoot != null) m_unlockedRoot.SetActive(m_unlocked);
        }
    }

    public UnlockableItem.Quality BackgroundQuality
    {
        set
        {
            // The quality's integer value indexes m_backgroundSprites, so the array needs an entry
            // for every quality that is used.
            if (m_backgroundImage != null)
                m_backgroundImage.sprite = m_backgroundSprites[(int)value];
        }
    }

    public Color BackgroundGlowColour
    {
        // With no glow image, the getter returns black and the setter does nothing.
        get { return m_backgroundGlowImage != null ? m_backgroundGlowImage.color : Color.black; }
        set { if (m_backgroundGlowImage != null) m_backgroundGlowImage.color = value; }
    }

    public string Name
    {
        get { return m_name.text; }
        // Literal backslash-n pairs in the text become real line breaks.
        set { m_name.text = value.Replace("\\n", System.Environment.NewLine); }
    }

    public Sprite Picture
    {
        set
        {
            if (m_lockedImage != null) m_lockedImage.sprite = value;
            if (m_unlockedImage != null) m_unlockedImage.sprite = value;
        }
    }

	public bool Selected
    {
        get { return m_selected; }
        set
        {
            // Transitions fire only when the state changes. Setting the same value again refreshes
            // the frame and buttons below without replaying an ease-in or ease-out, and automatic
            // transitions are never triggered here.
            if (m_selected != value)
            {
                var transitions = GetComponentsInChildren<Transition>();
                for (int i = 0; i < transitions.Length; ++i)
                {
                    if (value && transitions[i].Action == Transition.Type.EaseIn && !transitions[i].Automatic )
                        transitions[i].Trigger();
                    else if (!value && transitions[i].Action == Transition.Type.EaseOut && !transitions[i].Automatic)
                        transitions[i].Trigger();
                }
            }

            m_selected = value;

            // Update the selection frame
            var item = ContentManager.Instance.GetItem(ItemAssetID);
            // An item counts as unlockable if it can be bought with coins or is already unlocked.
            // Otherwise selection is shown only by the black frame, and the selected root stays
            // hidden.
            bool canUnlockThisItem = item.ItemCanBeUnlockedWithCoins || Unlocked;
            if (canUnlockThisItem == true)
            {
                if (m_blackFrame != null) m_blackFrame.SetActive(false);
                m_selectedRoot.SetActive(m_selected);
                if (m_selected)
                {
                    if (m_unlockButton != null)
                        m_unlockButton.SetActive(!Unlocked);
                    
                    // Gold equal to the cost counts as enough. With cost 100, 100 gold shows the
                    // price in normal colour, while 99 gold shows the cost in red rich text and
                    // the unavailable colour.
                    bool enoughCoins = PlayerProgression.Gold >= item.ItemCost;
                    if (enoughCoins)
                    {
                        if (m_unlockPrice != null)
                            m_unlockPrice.text = string.Format("{0} {1}", item.ItemCost, m_priceIconText);

                        if (m_buttonBackground != null)
                            m_buttonBackground.color = m_availableButtonColour;
                    }
                    else
                    {
                        if (m_unlockPrice != null)
                            m_unlockPrice.text = string.Format("<color=red>{0} <color=white>{1}", item.ItemCost, m_priceIconText);
                        
                        if (m_buttonBackground != null)
                            m_buttonBackground.color = m_unavailableButtonColour;
                    }
                    // The use button appears only for unlocked items that are not in use, and the
                    // selected button only for the item in use. InUse must therefore be set before
                    // Selected for these to be right.
                    m_selectedButton.SetActive(InUse);
                    m_useButton.SetActive(Unlocked && !InUse);
                }

                if (m_multipleText != null)
                {
                    // The label shows x3 for three unlocks and stays blank for zero or one.
                    int count = PlayerProgression.GetUnlockCount(ItemAssetID);
                    if (count > 1)
                    {
                        m_multipleText.text = string.Format("x{0}", count);
                    }
                    else
                    {
                        m_multipleText.text = string.Empty;
                    }
                }
            }
            else
            {
                m_selectedRoot.SetActive(false);
                if (m_blackFrame != null) m_blackFrame.SetActive( m_selected );
            }
        }
    }

    public bool InUse
    {
        get { return m_inUse; }
        set
        {
            m_inUse = value;
            m_tick.SetActive(m_inUse);
        }
    }

    public bool IsNew
    {
        get { return m_isNew; }
        set
        {
            m_isNew = value;
            m_newBanner.SetActive(m_isNew);
        }
    }

    public bool ShowTitle
    {
        get { return m_topTitleRoot.activeSelf; }
        set { m_topTitleRoot.SetActive(value); }
    }
    
    private void Start()
    {
        // A selected button is moved last so it draws above its neighbours; the others are moved
        // first.
        if (Selected)
            transform.SetAsLastSibling();
        else
            transform.SetAsFirstSibling();
    }

    public void OnPressed()
    {
        Logger.Log("Button OnPressed");

        // Pressing clears the new flag both on screen and in saved progression before the
        // selection callback runs.
        if (IsNew)
        {
            IsNew = false;
            PlayerProgression.ClearRecentlyUnlockedStatus(ItemAssetID);
        }

        if (SelectedCallback != null)
        {
            SelectedCallback(ItemAssetID);
            // The button moves to last sibling only when a selection callback is set, which draws
            // the pressed button above the others.
            transform.SetAsLastSibling();
        }
    }

    public void OnUse()
    {
        Logger.Log("Button OnUse");
        
        if (UsedCallback != null)
        {
            UsedCallback(ItemAssetID);
        }
    }

    public void OnUnlock()
    {
        Logger.Log("Button OnUnlock");
        
        if (UnlockCallback != null)
        {
            UnlockCallback(ItemAssetID);
        }
    }
}
