/*
 * Holds the parts of a content entry button. Its write-only Background property picks a background
 * sprite from the item's quality.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContentButton : MonoBehaviour
{
    [SerializeField] private Sprite[] m_backgrounds;
    [SerializeField] private Image m_backgroundTexture;

    public Image Picture;
    public Image GlowTexture;
    public AssetID ID;
    public TextMeshProUGUI Name;
    public int DisplayIndex;

    public UnlockableItem.Quality Background
    {
        set
        {
            // The enum value is used as an index, so m_backgrounds must be ordered to match
            // UnlockableItem.Quality.
            m_backgroundTexture.sprite = m_backgrounds[(int)value];
        }
    }
}
