/*
 * A tap note whose root transform scrolls down the note area; double mode adds a renamed clone of
 * the graphic beside it. Scale is applied to the root, so a child clone scales with it. Awake
 * records the root's original scale for RestoreOriginalScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapNote : NoteBase
{
	[SerializeField]
	private Text m_debugText;

	GameObject m_doubleInstance;
	private Vector3 m_originalScale;

	void Awake()
	{
		m_originalScale = transform.localScale;
	}

	public override void UpdateNotePosition(float noteAreaTimeSpan, float gameClock)
	{
		// When the clock reaches StartTime, startT is 0 and the note sits half the area height
		// below its parent's origin.
		float startT = (NoteData.StartTime - gameClock) / noteAreaTimeSpan;
		RectTransform rect = gameObject.GetComponent<RectTransform>();

		float height = startT * NoteArea.sizeDelta.y;
		height -= (NoteArea.sizeDelta.y / 2.0f);
		rect.localPosition = new Vector3(0, height, 0);
	}

	public override void SetDoubleMode( bool doubleModeOn )
	{
		if( doubleModeOn )
		{
			if( m_doubleInstance == null )
			{
				m_doubleInstance = Instantiate( GraphicObject );
				m_doubleInstance.name = "Duplicated Instance";
				m_doubleInstance.transform.SetParent( transform, false );
			}
			m_doubleInstance.transform.localPosition = new Vector3( DoubleNoteSpacing, 0, 0 );
			GraphicObject.transform.localPosition = new Vector3( -DoubleNoteSpacing, 0, 0 );
		}
		else
		{
			if( m_doubleInstance != null )
			{
				Destroy( m_doubleInstance );
			}
			GraphicObject.transform.localPosition = Vector3.zero;
		}
	}

	public override void SetScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, scale);
	}

	public override void RestoreOriginalScale()
	{
		transform.localScale = m_originalScale;
	}
}
