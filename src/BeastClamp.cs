using UnityEngine;

/// <summary>
/// This class simply sets the beast local position to zero on every update.
/// This is required because unity's avatar feature has become all broken, please see
/// this thread https://docs.unity3d.com/ScriptReference/Animator-avatarTarget.html
/// for more detail.
/// </summary>
public class BeastClamp : MonoBehaviour
{
    Transform m_beastTransform;

    void Start ()
    {
        // The beast is taken as the first child with BeastAnimationEvents, inactive ones included.
        var animEvents = GetComponentInChildren<BeastAnimationEvents>(true);
        if (animEvents != null)
        {
            m_beastTransform = animEvents.transform;
        }
        else
        {
            Logger.LogWarning(string.Format("This beast ({0}) doesn't have a BeastAnimationEvents component", name));
        }
	}
	
	void Update()
    {
        if (m_beastTransform != null)
        {
            // The child is pinned every frame so its animation cannot drift it from the parent.
            m_beastTransform.localPosition = Vector3.zero;
        }    
    }
}
