/*
 * Maps a clamped 0–1 position onto a half-sine arc spanning the rect's width; 0.5 gives the peak
 * (0, height, m_zPosition).
 */
using UnityEngine;

public class CurvedPath : MonoBehaviour
{
    [SerializeField]
    private float m_zPosition;

    public Vector3 GetPos(float normalisedPos)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        normalisedPos = Mathf.Clamp01(normalisedPos);
        Vector3 pos = new Vector3(normalisedPos, Mathf.Sin(Mathf.PI * normalisedPos));
        pos.x -= 0.5f;
        pos.x *= rectTransform.sizeDelta.x;
        pos.y *= rectTransform.sizeDelta.y;
        pos.z = m_zPosition;

        return pos;
    }
}
