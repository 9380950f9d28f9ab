/*
 * Holds the start and end markers and line renderer that WobbleNote positions.
 */
using UnityEngine;

public class WobbleNoteGfx : MonoBehaviour 
{
	public RectTransform m_startObject;
	public RectTransform m_endObject;
	public LineRenderer m_lineRenderer;
}
