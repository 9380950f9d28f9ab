/*
 * Holds a Transform that other code can use as a cannon's start point.
 */
using UnityEngine;

public class CannonUI : MonoBehaviour
{
	public Transform StartPoint;
}
