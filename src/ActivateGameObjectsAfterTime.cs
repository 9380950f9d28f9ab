/*
 * Hides every listed object as soon as the component wakes, then on Start runs a coroutine that
 * waits the set number of seconds and shows them all again together.
 */
using UnityEngine;
using System.Collections;

public class ActivateGameObjectsAfterTime : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_gameObjects;
    [SerializeField]
    private float m_activateAfterTime;

    private void Awake()
    {
        for(int i=0; i < m_gameObjects.Length; i++)
        {
            m_gameObjects[i].SetActive(false);
        }
    }

	void Start ()
    {
        StartCoroutine(ActivateObjects(m_activateAfterTime));
	}

    private IEnumerator ActivateObjects(float time)
    {
        {
            // WaitForSeconds counts scaled time, so a zero time scale keeps the objects hidden.
            yield return new WaitForSeconds(time);
        }

        for (int i = 0; i < m_gameObjects.Length; i++)
        {
            m_gameObjects[i].SetActive(true);
        }
    }
}
