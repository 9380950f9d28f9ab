/*
 * Positions and stretches UI elements once at start so they span between pairs of anchor
 * transforms. For each hit zone index, a vertical line and a note area are each centred between
 * the player picture anchor and a hit zone anchor and sized to reach both. The horizontal line and
 * every curved path are fitted between two horizontal anchors. Both helpers move the target to the
 * world midpoint, project each anchor to the screen with Camera.main, convert it back into the
 * target's local space, and take the difference as the height or width.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour
{
    [SerializeField]
    private RectTransform[] m_playerPicAnchors;
    [SerializeField]
    private RectTransform[] m_hitZoneVerticalAnchors;
    [SerializeField]
    private RectTransform[] m_hitZoneHorizontalAnchors;
    [SerializeField]
    private RectTransform[] m_hitZoneCentres;
    [SerializeField]
    private RectTransform[] m_verticalLines;
    [SerializeField]
    private RectTransform m_horizontalLine;
    [SerializeField]
    private RectTransform[] m_noteAreas;
    [SerializeField]
    private RectTransform[] m_curvedNoteAnchors;
    [SerializeField]
    private RectTransform[] m_curvedPaths;

    private void Start()
    {
        // The loop length comes from m_hitZoneVerticalAnchors. m_verticalLines,
        // m_playerPicAnchors, m_noteAreas and m_hitZoneCentres are indexed at the same position,
        // so each needs at least as many entries.
        for (int i = 0; i < m_hitZoneVerticalAnchors.Length; i++)
        {
            FitTransformToVerticalAnchors(m_verticalLines[i], m_playerPicAnchors[i], m_hitZoneVerticalAnchors[i]);
            FitTransformToVerticalAnchors(m_noteAreas[i], m_playerPicAnchors[i], m_hitZoneCentres[i]);
        }

        // Only the first two horizontal anchors are used, with index 0 as the left end and index 1
        // as the right.
        FitTransformToHorizontalAnchors(m_horizontalLine, m_hitZoneHorizontalAnchors[0], m_hitZoneHorizontalAnchors[1]);

        for (int i = 0; i < m_curvedPaths.Length; i++)
        {
            // Every curved path gets the same two anchors, so all paths end up with one shared
            // midpoint and width.
            FitTransformToHorizontalAnchors (m_curvedPaths [i], m_curvedNoteAnchors[0], m_curvedNoteAnchors[1]);
        }
    }

    private void FitTransformToVerticalAnchors(RectTransform target, RectTransform upperAnchor, RectTransform lowerAnchor)
    {
        Vector3 upperAnchorWorldPos = upperAnchor.position;
        Vector3 lowerAnchorWorldPos = lowerAnchor.position;
        // The target is moved first because the local conversions below are measured relative to
        // its new position.
        target.position = (upperAnchorWorldPos + lowerAnchorWorldPos) / 2.0f;

        Vector2 upperAnchorScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, upperAnchorWorldPos);
        Vector2 lowerAnchorScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, lowerAnchorWorldPos);

        Vector2 upperAnchorLocalPos;
        Vector2 lowerAnchorLocalPos;

        // The round trip through screen space gives each anchor's position in the target's own
        // local units, which takes any scaling between them into account.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(target, upperAnchorScreenPos, Camera.main, out upperAnchorLocalPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(target, lowerAnchorScreenPos, Camera.main, out lowerAnchorLocalPos);

        Vector2 newSize = target.sizeDelta;
        // Upper minus lower gives a positive height when the upper anchor sits higher. For
        // example, local y values of 150 and -150 give 300. Only the y component changes, and the
        // width is kept.
        newSize.y = upperAnchorLocalPos.y - lowerAnchorLocalPos.y;
        target.sizeDelta = newSize;
    }

    private void FitTransformToHorizontalAnchors(RectTransform target, RectTransform leftAnchor, RectTransform rightAnchor)
    {
        Vector3 rightAnchorWorldPos = rightAnchor.position;
        Vector3 leftAnchorWorldPos = leftAnchor.position;
        target.position = (leftAnchorWorldPos + rightAnchorWorldPos) / 2.0f;

        Vector2 rightAnchorScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, rightAnchorWorldPos);
        Vector2 leftAnchorScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, leftAnchorWorldPos);

        Vector2 rightAnchorLocalPos;
        Vector2 leftAnchorLocalPos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(target, rightAnchorScreenPos, Camera.main, out rightAnchorLocalPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(target, leftAnchorScreenPos, Camera.main, out leftAnchorLocalPos);

        Vector2 newSize = target.sizeDelta;
        // The width is right minus left, so anchors placed in swapped order produce a negative
        // width. Only the x component changes.
        newSize.x = rightAnchorLocalPos.x - leftAnchorLocalPos.x;
        target.sizeDelta = newSize;
    }
}
