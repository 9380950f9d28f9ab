using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Useful for making 2D UI elements easier to animate. Emulates ignoring parent rotations
/// </summary>
public class FixedGlobalRotation : MonoBehaviour {

	/// <summary>
	/// Listed objects copy this object's world rotation every frame, so their parents' rotation has
	/// no effect on them.
	/// </summary>
	public List<GameObject> fixedRotationObjects = new List<GameObject>();

	/// <summary>
	/// Sets the rotation of the fixed object to match the rotation of this game object.
	/// </summary>
	void Update ()
	{
		foreach (GameObject o in fixedRotationObjects)
		{
			// A destroyed entry in the list makes this throw.
			o.transform.rotation = transform.rotation;
		}
	}
}
