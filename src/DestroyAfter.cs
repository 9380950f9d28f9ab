/*
 * Destroys its game object a set number of seconds after starting.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    [SerializeField]
    float m_destroyAfterSeconds;

	void Start ()
    {
        Destroy(gameObject, m_destroyAfterSeconds);
	}
}
