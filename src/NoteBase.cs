/*
 * Shared base for scrolling notes. It holds chart data, hit state and the graphic, and declares
 * hooks for positioning, double mode and scale. Disabling a note calls Reset, which clears these
 * fields and restores the subclass's scale.
 */
using UnityEngine;

public abstract class NoteBase : MonoBehaviour
{
	/// <summary>
	/// Shared by all notes; when it is set, HoldNote skips clamping.
	/// </summary>
	static public bool EditorMode;

	public Note NoteData;

	public RectTransform NoteArea;
	public PlayerBase Owner;
	public bool  Hit;
	public float HitDelta;
	public bool  Held;
	public GameObject GraphicObject;
	public float DoubleNoteSpacing;
	public bool  Released;

	public abstract void UpdateNotePosition( float noteAreaTimeSpan, float gameClock );
	public abstract void SetDoubleMode( bool doubleModeOn );
	public abstract void RestoreOriginalScale();
	public abstract void SetScale(float scale);

	public void OnDisable()
	{
		Reset();
	}

	public virtual void Reset()
	{
		NoteData = null;
		NoteArea = null;
		Owner = null;
		Hit = false;
		HitDelta = 0f;
		Held = false;
		Released = false;
		RestoreOriginalScale();
	}
}
