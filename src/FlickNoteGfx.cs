/*
 * Holds the direction images a flick note switches on and off.
 */
using UnityEngine;

public class FlickNoteGfx : MonoBehaviour
{
	public GameObject[] m_images;
}
