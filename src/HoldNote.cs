/*
 * A hold note drawn as a start cap, an end cap and a fill stretched between them, scrolling down
 * its note area. UpdateNotePosition places these parts on every graphic copy. It turns particle
 * emission on only while Held is set, and it raises GenerateBeat at a fixed interval while the
 * note is held. Awake reads the original part scales from the first copy, and
 * RestoreOriginalScale, which NoteBase.Reset calls, applies them to both copies.
 */
using UnityEngine;
using UnityEngine.UI;

public class HoldNote : NoteBase
{
	[SerializeField]
	private Text m_debugTextStart;
	[SerializeField]
	private Text m_debugTextEnd;

	/// <summary>
	/// Set true once per elapsed HoldNoteGenerationRate while held; this class only sets it, and
	/// Reset clears it.
	/// </summary>
	public bool GenerateBeat;

	private HoldNoteGfx[] m_gfx;
	/// <summary>
	/// Seconds held since the last beat; it is zeroed whenever the note is not held.
	/// </summary>
	private float m_heldTimer;

	private Vector3 m_originalScaleStart;
	private Vector3 m_originalScaleEnd;
	private Vector3 m_originalScaleFill;

	void Awake()
	{
		m_gfx = new HoldNoteGfx[2];
		m_gfx[0] = GraphicObject.GetComponent<HoldNoteGfx>();
		m_originalScaleStart = m_gfx[0].m_startObject.localScale;
		m_originalScaleEnd = m_gfx[0].m_endObject.localScale;
		m_originalScaleFill = m_gfx[0].m_fillObject.localScale;
	}

	public override void Reset()
	{
		base.Reset();
		m_heldTimer = 0.0f;
		GenerateBeat = false;
	}

	// -----------------------

	public override void UpdateNotePosition( float noteAreaTimeSpan, float gameClock )
	{
		float startT = ( NoteData.StartTime - gameClock ) / noteAreaTimeSpan;
		float endT = ( NoteData.EndTime - gameClock ) / noteAreaTimeSpan;

		if( !EditorMode )
		{
			// Outside editor mode both ends are pinned inside the area. A hold that has already
			// started keeps its start cap at the lowest position, and an end beyond the window
			// stays at the top. The editor leaves the ends unclamped so the whole note shows.
			startT = Mathf.Clamp01( startT );
			endT = Mathf.Clamp01( endT );
		}

		float startHeight = startT * NoteArea.sizeDelta.y;
		float endHeight = endT * NoteArea.sizeDelta.y;

		startHeight -= ( NoteArea.sizeDelta.y / 2.0f );
		endHeight -= ( NoteArea.sizeDelta.y / 2.0f );

		for( int i = 0; i < m_gfx.Length; ++i )
		{
			if( m_gfx[i] != null )
			{
				m_gfx[i].m_startObject.localPosition = new Vector3( 0, startHeight, 0 );
				m_gfx[i].m_endObject.localPosition = new Vector3( 0, endHeight, 0 );
				// The fill is centred between the caps and its height is set to their distance.
				// For example, start -400 and end 100 give a centre of -150 and a height of 500.
				m_gfx[i].m_fillObject.localPosition = new Vector3( 0, ( startHeight + endHeight ) / 2f, 0 );
				Vector2 FillSizeDelta = m_gfx[i].m_fillObject.sizeDelta;
				FillSizeDelta.y = endHeight - startHeight;
				m_gfx[i].m_fillObject.sizeDelta = FillSizeDelta;

				for( int j = 0; j < m_gfx[i].m_particleEffects.Length; ++j )
				{
					var em = m_gfx[i].m_particleEffects[j].emission;
					em.enabled = Held;
				}
			}
		}

		if( Held )
		{
			m_heldTimer += Time.deltaTime;
			// For example, with a rate of 0.25 at 60 frames per second, the timer first exceeds
			// 0.25 on the 16th held frame, raises a beat and restarts from zero.
			if( m_heldTimer > GameConfig.Instance.HoldNoteGenerationRate )
			{
				GenerateBeat = true;
				m_heldTimer = 0.0f;
			}
		}
		else
		{
			m_heldTimer = 0.0f;
		}
	}

	public GameObject GetStartObject()
	{
		return m_gfx[0].m_startObject.gameObject;
	}

	public GameObject GetEndObject()
	{
		return m_gfx[0].m_endObject.gameObject;
	}



	public override void SetDoubleMode( bool doubleModeOn )
	{
		if( doubleModeOn )
		{
			if( m_gfx[1] == null )
			{
				GameObject instance = Instantiate( GraphicObject );
				instance.transform.SetParent( transform, false );
				m_gfx[1] = instance.GetComponent<HoldNoteGfx>();
			}
			m_gfx[0].transform.localPosition = new Vector3( -DoubleNoteSpacing, 0, 0 );
			m_gfx[1].transform.localPosition = new Vector3( +DoubleNoteSpacing, 0, 0 );
		}
		else
		{
			if( m_gfx[1] != null )
			{
				Destroy( m_gfx[1].gameObject );
				m_gfx[1] = null;
			}
			m_gfx[0].transform.localPosition = Vector3.zero;
		}
	}

	public override void SetScale(float scale)
	{
		for (int i = 0; i < m_gfx.Length; ++i)
		{
			if (m_gfx[i] != null)
			{
				m_gfx[i].m_startObject.localScale = new Vector3(scale, scale, scale);
				m_gfx[i].m_endObject.localScale = new Vector3(scale, scale, scale);
				Vector3 fillScale = m_gfx[i].m_fillObject.localScale;
				// Only the fill's x scale changes, so its width matches the caps while its length
				// still comes from sizeDelta.
				fillScale.x = scale;
				m_gfx[i].m_fillObject.localScale = fillScale;
			}
		}
	}

	public override void RestoreOriginalScale()
	{
		for (int i = 0; i < m_gfx.Length; ++i)
		{
			if (m_gfx[i] != null)
			{
				m_gfx[i].m_startObject.localScale = m_originalScaleStart;
				m_gfx[i].m_endObject.localScale = m_originalScaleEnd;
				Vector3 fillScale = m_gfx[i].m_fillObject.localScale;
				fillScale.x = m_originalScaleFill.x;
				m_gfx[i].m_fillObject.localScale = fillScale;
			}
		}
	}
}
