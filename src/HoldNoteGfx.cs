/*
 * References to one hold note copy's caps, fill and particle systems.
 */
using UnityEngine;

public class HoldNoteGfx : MonoBehaviour
{
	public RectTransform m_startObject;
	public RectTransform m_endObject;
	public RectTransform m_fillObject;

	public ParticleSystem[] m_particleEffects;
}
