/*
 * Holds inspector-assigned references for the summon presentation: camera animation, speakers,
 * tier material and recolourable renderers, hero placement, effects, and arena and star pictures.
 */
using UnityEngine;

public class SummonGFX : MonoBehaviour
{
    public Animation CameraAnimation;
    public RobotSpeakers[] Speakers;
    public Material TierMaterial;
    public GameObject RenderersToColour;
    public Transform HeroPosition;
    public GameObject SummonSphereEffect;
    public GameObject LightColumn;
    public Animator ScreenAnimator;

    public Renderer ArenaPicture;
    public Material ArenaMaterial;

    public Transform StarPicture;

    public Renderer StarBackground;
    public Material StarBackgroundMaterial;
    public Sprite[] StarBackgroundTextures;

    /// <summary>
    /// The arena root and its left and right anchors.
    /// </summary>
    public GameObject SummonedArenaRoot;
    public Transform SummonedArenaLeft;
    public Transform SummonedArenaRight;

    public Animator[] SpeakerAnimators;

    public GameObject[] SpeakersToRecolour;
    public GameObject[] SummonEffects;
}
