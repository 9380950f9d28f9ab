/*
 * Draws a smoke trail with a LineRenderer. Every m_updateTime seconds a coroutine shifts the
 * stored points back one slot and puts the current position, with a newly generated launch
 * velocity, at the front. Each frame Update moves the older points by their own velocities,
 * applies the world force and damping, pins point 0 to this object and sends the points to the
 * renderer. The buffers hold m_numPoints, so once they are full the oldest point drops off the
 * end.
 */
using System.Collections;
using UnityEngine;

[RequireComponent( typeof( LineRenderer ) )]
public class SmokeTrail : MonoBehaviour
{
	[SerializeField]
	private int m_numPoints = 0;
	[SerializeField]
	private float m_updateTime = 0.0f;
	[SerializeField]
	private Vector3 m_characterSpaceDirection = Vector3.zero;
	[SerializeField]
	private Vector3 m_characterSpaceRandomDirectionMin = Vector3.zero;
	[SerializeField]
	private Vector3 m_characterSpaceRandomDirectionMax = Vector3.zero;
	[SerializeField]
	private Vector3 m_worldSpaceForce = Vector3.zero;
	[SerializeField]
	private float m_damping = 0.0f;
	[SerializeField]
	private Transform m_characterSpaceTransform = null;

	/// <summary>
	/// Parallel arrays where index 0 is the newest point and each direction is that point's
	/// velocity in world space.
	/// </summary>
	private Vector3[] m_directions = null;
	private Vector3[] m_positions = null;
	/// <summary>
	/// The count of valid entries, from 0 up to m_numPoints; it is reset on every enable, so the
	/// trail restarts empty.
	/// </summary>
	private int m_currentNumPoints = 0;
	private LineRenderer m_lineRenderer = null;
	private Coroutine m_addPointCoroutine = null;

	private void OnEnable()
	{
		m_lineRenderer = GetComponent<LineRenderer>();
		m_currentNumPoints = 0;
		m_directions = new Vector3[m_numPoints];
		m_positions = new Vector3[m_numPoints];
		m_addPointCoroutine = StartCoroutine( UpdatePoints() );
		// It is safe to set this after starting the coroutine, because the coroutine first waits
		// m_updateTime before it generates a direction.
		if( m_characterSpaceTransform == null )
		{
			m_characterSpaceTransform = transform;
		}
	}

	private void OnDisable()
	{
		StopCoroutine( m_addPointCoroutine );
	}

	private void Update()
	{
		// Move the added points, starting at 1 (don't move the trail itself).
		for( int i = 1; i < m_currentNumPoints; i++ )
		{
			m_positions[i] += m_directions[i] * Time.deltaTime;
			m_directions[i] += m_worldSpaceForce * Time.deltaTime;

			// Removes the fraction m_damping times deltaTime of the velocity each frame. For
			// example, with a damping of 2 and a frame of 0.1 s, the point loses 20% of its speed.
			Vector3 damping = m_directions[i] * Time.deltaTime;
			damping *= m_damping;
			m_directions[i] -= damping;
		}

		// Only show once we have a trail.
		if( m_currentNumPoints > 1 )
		{
			// Make us always the head of the trail
			m_positions[0] = transform.position;
			m_lineRenderer.numPositions = m_currentNumPoints;
			for( int i = 0; i < m_currentNumPoints; i++ )
			{
				m_lineRenderer.SetPosition( i, m_positions[i] );
			}
		}
	}

	private IEnumerator UpdatePoints()
	{
		while( true )
		{
			yield return new WaitForSeconds( m_updateTime );

			// Pick up where we left last.
			int startPoint = Mathf.Min( m_currentNumPoints, m_positions.Length - 1 );
			for( int i = startPoint; i > 0; i-- )
			{
				m_positions[i] = m_positions[i - 1];
				m_directions[i] = m_directions[i - 1];
			}

			// We've not gone up yet, so better increment positions first.
			m_currentNumPoints = Mathf.Clamp( ++m_currentNumPoints, 0, m_positions.Length );
			m_positions[0] = transform.position;
			m_directions[0] = GenerateDirectionVector();
		}
	}

	private Vector3 GenerateDirectionVector()
	{
		// Both the fixed and the random offsets are given in the local space of
		// m_characterSpaceTransform and are turned into world directions. Each random axis is
		// drawn between its min and max.
		Vector3 direction = m_characterSpaceTransform.TransformDirection( m_characterSpaceDirection );
		Vector3 randomDirection = new Vector3(
			Random.Range( m_characterSpaceRandomDirectionMin.x, m_characterSpaceRandomDirectionMax.x ),
			Random.Range( m_characterSpaceRandomDirectionMin.y, m_characterSpaceRandomDirectionMax.y ),
			Random.Range( m_characterSpaceRandomDirectionMin.z, m_characterSpaceRandomDirectionMax.z ) );
		randomDirection = m_characterSpaceTransform.TransformDirection( randomDirection );
		return direction + randomDirection;
	}
}
