/*
 * Shows a chart note as a coloured Image that can be highlighted white. Setting Colour records the
 * base colour that both Selected and Flash restore.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class EditorVisualNote : MonoBehaviour
{
    [SerializeField]
    private Image   m_image     = null;
    private bool    m_selected  = false;

    public Color    Colour
    {
        get { return m_image.color; }
        set
        {
            m_image.color       = value;
            m_originalColour    = value;
        }
    }

    public bool    Selected
    {
        get { return m_selected; }
        set
        {
            m_selected          = value;
            // Deselecting restores m_originalColour, so any colour written to m_image other than
            // through Colour is lost.
            m_image.color       = m_selected ? Color.white : m_originalColour;
        }
    }

    public int                  NoteIndex;
    public EditorNoteEntryType  Type;
    public TextMeshProUGUI      Label;

    private Color               m_originalColour;

    public void Flash()
    {
        // Flash ignores Selected: after 0.1 s it reverts to the base colour even while the note is
        // selected.
        m_image.color   = Color.white;
        StartCoroutine( RevertColour() );
    }

    private IEnumerator RevertColour()
    {
        yield return new WaitForSeconds(0.1f);
        m_image.color = m_originalColour;
    }

}
