/*
 * Draws a hold note as a sine-wave line between a start marker and an end marker that scroll with
 * the game clock. Each frame, UpdateNotePosition maps the note's start and end times into the note
 * area, positions each WobbleNoteGfx copy and rebuilds its line. It also raises GenerateBeat at
 * intervals while the note is held. SetDoubleMode adds or removes a second graphic copy, which the
 * per-frame loop picks up through its null check on each slot.
 */
using UnityEngine;
using UnityEngine.UI;

// Adds a wave animation to the note.
public class WobbleNote : NoteBase
{
	[SerializeField] private Text m_debugTextStart;
	[SerializeField] private Text m_debugTextEnd;

	[SerializeField] private int m_numLineVerts;
	[SerializeField] private float m_frequency;
	[SerializeField] private float m_amplitude;

	// Position markers which the LineRenderer will use to know where to draw between.
	private WobbleNoteGfx[] m_gfx;

	public bool GenerateBeat;

	// How long the note has been held
	private float m_heldTimer;

	void Awake()
	{
		// Slot 1 stays null until double mode is switched on.
		m_gfx = new WobbleNoteGfx[ 2 ];
		m_gfx[ 0 ] = GraphicObject.GetComponent<WobbleNoteGfx>();
	}

	public override void UpdateNotePosition( float noteAreaTimeSpan, float gameClock )
	{
		float noteStartNormalized;
		float noteEndNormalized;

		m_debugTextStart.text = NoteData.StartTime.ToString();
		m_debugTextEnd.text = NoteData.EndTime.ToString();

		// Calculate how far along the hold note travel path the beginning and end are
		noteStartNormalized = (NoteData.StartTime - gameClock) / noteAreaTimeSpan;
		noteEndNormalized = (NoteData.EndTime - gameClock) / noteAreaTimeSpan;

		// Editor mode skips clamping, so notes outside the time window are still drawn past the
		// area's edges.
		if ( !EditorMode )
		{
			noteStartNormalized = Mathf.Clamp01( noteStartNormalized );
			noteEndNormalized = Mathf.Clamp01( noteEndNormalized );
		}

		// For example, with a span of 4, clock 8, start 10 and end 14, start maps to 0.5 and end
		// to 1.5, which is clamped to 1. A 400-unit area then gives 200 and 400, and centering
		// yields 0 and 200.
		float noteStart = noteStartNormalized * NoteArea.sizeDelta.y;
		float noteEnd = noteEndNormalized * NoteArea.sizeDelta.y;

		noteStart -= NoteArea.sizeDelta.y / 2;
		noteEnd -= NoteArea.sizeDelta.y / 2;

		for ( int i = 0; i < m_gfx.Length; ++i )
		{
			if ( m_gfx[ i ] != null )
			{
				m_gfx[ i ].m_startObject.localPosition = new Vector3( 0, noteStart, 0 );
				m_gfx[ i ].m_endObject.localPosition = new Vector3( 0, noteEnd, 0 );

				UpdateLineRenderer( m_gfx[ i ].m_lineRenderer, noteStart, noteEnd );
			}
		}

		if ( Held )
		{
			// The timer resets on each beat and whenever the note is not held; this class only
			// ever sets GenerateBeat to true.
			m_heldTimer += Time.deltaTime;
			if ( m_heldTimer > GameConfig.Instance.HoldNoteGenerationRate )
			{
				GenerateBeat = true;
				m_heldTimer = 0;
			}
		}
		else
		{
			m_heldTimer = 0;
		}
	}

	public GameObject GetStartObject()
	{
		return m_gfx[ 0 ].m_startObject.gameObject;
	}

	public GameObject GetEndObject()
	{
		return m_gfx[ 0 ].m_endObject.gameObject;
	}

	public override void SetDoubleMode( bool doubleModeOn )
	{
		if ( doubleModeOn )
		{
			if ( m_gfx[ 1 ] == null )
			{
				// The duplicate is created once and reused while double mode stays on; parenting
				// with worldPositionStays false keeps its local layout.
				GameObject dupe = Instantiate<GameObject>( GraphicObject );
				dupe.transform.SetParent( transform, false );
				m_gfx[ 1 ] = dupe.GetComponent<WobbleNoteGfx>();
			}

			m_gfx[ 0 ].transform.localPosition = new Vector3( -DoubleNoteSpacing, 0.0f, 0.0f );
			m_gfx[ 1 ].transform.localPosition = new Vector3( DoubleNoteSpacing, 0.0f, 0.0f );
		}
		else
		{
			if ( m_gfx[ 1 ] != null )
			{
				GameObject.Destroy( m_gfx[ 1 ].gameObject );
				m_gfx[ 1 ] = null;
			}

			m_gfx[ 0 ].transform.localPosition = Vector3.zero;
		}
	}

    void UpdateLineRenderer( LineRenderer line, float startY, float endY )
	{
		line.numPositions = m_numLineVerts;

		for ( int i = 0; i < m_numLineVerts; ++i )
		{
			// The last vertex sits at endY, and one full sine period is drawn along the note.
			float normalized = (float)i / (m_numLineVerts - 1);

			// With five vertices, for example, the x offsets are 0, amplitude, 0, minus amplitude
			// and 0, while y steps evenly from startY to endY.
			line.SetPosition( i, new Vector3( Mathf.Sin( normalized * Mathf.PI * 2 ) * m_amplitude, Mathf.Lerp( startY, endY, normalized ), 0 ) );
		}
	}

	public override void SetScale( float scale)
	{
	}

	public override void RestoreOriginalScale()
	{	
	}
}
