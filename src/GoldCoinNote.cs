/*
 * A coin note that scrolls like a tap note and, when collected, plays a sound and spawns an effect
 * for the hit quality. Double mode adds a renamed clone of the graphic beside the original.
 * Scaling calls are accepted but change nothing.
 */
using UnityEngine;

public class GoldCoinNote: NoteBase
{
	[SerializeField]
	GameObject[] m_collectedEffectPrefabs;
	[SerializeField]
	AudioClip m_collectionSound;

	GameObject m_doubleInstance;

	public override void UpdateNotePosition( float noteAreaTimeSpan, float gameClock )
	{
		float startT = ( NoteData.StartTime - gameClock ) / noteAreaTimeSpan;
		RectTransform rect = gameObject.GetComponent<RectTransform>();

		float height = startT * NoteArea.sizeDelta.y;
		height -= ( NoteArea.sizeDelta.y / 2.0f );
		rect.localPosition = new Vector3( 0, height, 0 );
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

	/// <summary>
	/// The collection sound plays for every quality, but a Miss gets no visual. Otherwise the
	/// quality's integer value indexes m_collectedEffectPrefabs, so the array needs an entry for
	/// each non-Miss value. The pooled effect is placed at this note's world position.
	/// </summary>
	public void TriggerCollectionEffect( GameData.HitQuality quality )
	{
		Utils.Play2DSound( m_collectionSound, false );
		if( quality != GameData.HitQuality.Miss )
		{
			var effect = ObjectPool.Create( m_collectedEffectPrefabs[( int )quality] );
			effect.transform.position = transform.position;
		}
	}

	public override void SetScale(float scale)
	{
	}

	public override void RestoreOriginalScale()
	{

	}
}
