/*
 * Plain per-object record of an intended hit quality and its timing flags.
 */
using UnityEngine;

public class AIIntention : MonoBehaviour
{
	public GameData.HitQuality Intention;

	public bool HitStart;

	public bool Holding;

	public bool Done;

	public float StartTime;

	public float EndTime;
}
