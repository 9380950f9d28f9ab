/*
 * Animates an object from an offset pose back to the pose it had in Awake, using curves for
 * position, rotation and scale. Trigger snaps everything to curve time 0 and starts Running.
 * Update then advances its own clock by unscaled time, so it still plays while the game is paused,
 * and stops once progress passes 1. A curve value of 0 gives the offset or target pose and 1 gives
 * the stored initial pose. Values past 1 or below 0 overshoot because the lerps are unclamped.
 */
using System;
using UnityEngine;

public class Transition : MonoBehaviour
{
	public enum Type
	{
		EaseIn,
		EaseOut
	}

	public Transition.Type Action;

	public float StartTime;

	public float Duration;

	public bool Automatic = true;

	public bool AnimatePosition;

	public Vector3 PositionOffset;

	public AnimationCurve PositionCurve;

	public bool AnimateRotation;

	public Vector3 RotationTarget;

	public AnimationCurve RotationCurve;

	public bool AnimateScale;

	public Vector3 ScaleTarget;

	public AnimationCurve ScaleCurve;

	[HideInInspector]
	public bool Running;

	private Vector3 m_initialPosition;

	private Quaternion m_initialRotation;

	private Vector3 m_initialScale;

	private float m_time;

	private void Awake()
	{
		this.ResetInitialValues();
	}

	/// <summary>
	/// Call this again if the object is moved after Awake; otherwise later animations return to the
	/// old pose. Rotation is stored in world space, while position and scale are local.
	/// </summary>
	public void ResetInitialValues()
	{
		RectTransform rectTransform = base.GetComponent<RectTransform>();
		if (rectTransform != null)
		{
			this.m_initialPosition = rectTransform.anchoredPosition3D;
		}
		else
		{
			this.m_initialPosition = base.transform.localPosition;
		}
		this.m_initialRotation = base.transform.rotation;
		this.m_initialScale = base.transform.localScale;
	}

	private void Update()
	{
		if (this.Running)
		{
			// Example: StartTime 0.5, Duration 2 and m_time 1.5 give progress 0.5. Before
			// StartTime, progress is negative, so nothing is applied and the object holds the pose
			// MoveToStart set.
			float progress = this.m_time - this.StartTime;
			progress /= this.Duration;
			if (progress >= 0f)
			{
				if (progress > 1f)
				{
					progress = 1f;
					this.Running = false;
				}
				this.SetPosition(progress);
				this.SetRotation(progress);
				this.SetScale(progress);
			}
			// The clock advances after evaluation, so the first running frame is evaluated at time
			// 0.
			this.m_time += Time.unscaledDeltaTime;
		}
	}

	public void Trigger()
	{
		// A call during a run is ignored, so a transition cannot be restarted until it finishes.
		if (!this.Running)
		{
			this.MoveToStart();
			this.Running = true;
		}
	}

	public void MoveToStart()
	{
		this.m_time = 0f;
		this.SetPosition(0f);
		this.SetRotation(0f);
		this.SetScale(0f);
	}

	private void SetPosition(float normalisedTime)
	{
		if (this.AnimatePosition)
		{
			RectTransform rectTransform = base.GetComponent<RectTransform>();
			float t = this.PositionCurve.Evaluate(normalisedTime);
			if (rectTransform != null)
			{
				// The offset is added to the stored position, so with offset (0,-100,0) the
				// element starts 100 units lower and rises to its initial place.
				rectTransform.anchoredPosition3D = Vector3.LerpUnclamped(this.m_initialPosition + this.PositionOffset, this.m_initialPosition, t);
			}
			else
			{
				base.transform.localPosition = Vector3.LerpUnclamped(this.m_initialPosition + this.PositionOffset, this.m_initialPosition, t);
			}
		}
	}

	private void SetRotation(float normalisedTime)
	{
		if (this.AnimateRotation)
		{
			float t = this.RotationCurve.Evaluate(normalisedTime);
			base.transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(this.RotationTarget), this.m_initialRotation, t);
		}
	}

	private void SetScale(float normalisedTime)
	{
		if (this.AnimateScale)
		{
			float t = this.ScaleCurve.Evaluate(normalisedTime);
			base.transform.localScale = Vector3.LerpUnclamped(this.ScaleTarget, this.m_initialScale, t);
		}
	}
}
