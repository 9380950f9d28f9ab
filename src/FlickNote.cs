/*
 * A flick note that scrolls a single graphic down its note area and shows only the arrow image
 * matching the note's flick direction. Awake records the graphic's scale and hides every image.
 * Update then re-enables, each frame and on every graphic copy, the image whose index equals the
 * direction. SetDoubleMode clones the graphic into a second slot and offsets the pair sideways.
 * Reset clears the swipe total and hides the first copy's images again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlickNote : NoteBase
{
    [SerializeField]
    private Text m_debugText;

    /// <summary>
    /// Accumulated swipe movement; Reset sets it back to zero.
    /// </summary>
    public Vector2 TotalDelta;

    /// <summary>
    /// Slot 0 holds the graphic's own FlickNoteGfx; slot 1 holds the double-mode clone, or null
    /// when double mode is off.
    /// </summary>
    private FlickNoteGfx[] m_gfx;

    private Vector3 m_originalScale;

    private void Awake()
    {
        m_originalScale = GraphicObject.transform.localScale;
        m_gfx = new FlickNoteGfx[2];
        m_gfx[0] = GraphicObject.GetComponent<FlickNoteGfx>();
        if (m_gfx[0] != null)
        {
            for(int i = 0; i < m_gfx[0].m_images.Length; ++i)
            {
                if (m_gfx[0].m_images[i] != null)
                {
                    m_gfx[0].m_images[i].SetActive(false);
                }
            }
        }
    }

    public override void UpdateNotePosition(float noteAreaTimeSpan, float gameClock)
    {
        // Fraction of the visible time window left before the note's start. For example, start 5,
        // clock 4 and span 2 give 0.5, so the height is 0.5 × area height minus half the area
        // height, which is 0 for any area height.
        float startT = (NoteData.StartTime - gameClock) / noteAreaTimeSpan;
        RectTransform rect = gameObject.GetComponent<RectTransform>();

        float height = startT * NoteArea.sizeDelta.y;
        height -= (NoteArea.sizeDelta.y / 2);
        rect.localPosition = new Vector3(0, height, 0);
    }

    void Update()
    {
        for(int i = 0; i < m_gfx.Length; ++i)
        {
            if (m_gfx[i] != null)
            {
                for(int j = 0; j < m_gfx[i].m_images.Length; ++j)
                {
                    if (m_gfx[i].m_images[j] != null)
                    {
                        // Left is 0, Right 1, Up 2 and Down 3, so the direction value doubles as
                        // the image index; None (4) shows nothing unless a fifth image exists.
                        m_gfx[i].m_images[j].SetActive((int)NoteData.FlickDirection == j);
                    }
                }
            }
        }
    }

    public override void SetDoubleMode(bool doubleModeOn)
    {
        if (doubleModeOn)
        {
            if (m_gfx[1] == null)
            {
                // The clone is parented without keeping its world position, so it sits in this
                // note's local space like the original.
                GameObject instance = Instantiate(GraphicObject);
                instance.transform.SetParent(transform, false);
                m_gfx[1] = instance.GetComponent<FlickNoteGfx>();
            }
            m_gfx[0].transform.localPosition = new Vector3(-DoubleNoteSpacing, 0, 0);
            m_gfx[1].transform.localPosition = new Vector3(+DoubleNoteSpacing, 0, 0);
        }
        else
        {
            if (m_gfx[1] != null)
            {
                Destroy(m_gfx[1].gameObject);
                m_gfx[1] = null;
            }
            m_gfx[0].transform.localPosition = Vector3.zero;
        }
    }

    public override void Reset()
    {
        base.Reset();
        TotalDelta = Vector2.zero;
        if (m_gfx[0] != null)
        {
            for (int i = 0; i < m_gfx[0].m_images.Length; ++i)
            {
                if (m_gfx[0].m_images[i] != null)
                {
                    m_gfx[0].m_images[i].SetActive(false);
                }
            }
        }
    }

    public override void SetScale(float scale)
    {
        GraphicObject.transform.localScale = new Vector3(scale, scale, scale);
    }

    public override void RestoreOriginalScale()
    {
        GraphicObject.transform.localScale = m_originalScale;
    }
}
