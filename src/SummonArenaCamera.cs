/*
 * Swings the object along m_movementRange in local space, between minus and plus that range, at
 * m_movementSpeed radians per second, while it keeps facing m_lookatTarget.
 */
using UnityEngine;

public class SummonArenaCamera : MonoBehaviour
{
	[SerializeField]
	private Transform m_lookatTarget = null;
	[SerializeField]
	private Vector3 m_movementRange = Vector3.zero;
	[SerializeField]
	private float m_movementSpeed = 0.0f;

	private void Update()
	{
		float time = Time.time * m_movementSpeed;
		transform.localPosition = m_movementRange * Mathf.Sin( time );

		// Look at the target
		transform.LookAt( m_lookatTarget );
	}
}
