/*
 * Holds inspector-assigned portrait, hero and head transforms and animations for a versus intro.
 */
using UnityEngine;

public class VSIntroScene : MonoBehaviour
{
    public Transform[] PortraitRoots;
    public Transform[] HeroRoots;

    public Transform[] HeadPositions;

    public UnityEngine.Animation[] PortraitAnimations;
    public UnityEngine.Animation[] HeroAnimations;
}
