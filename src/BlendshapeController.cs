/*
 * Copies float parameters from an Animator onto the blend shape weights of the SkinnedMeshRenderer
 * on the same object, every frame. Start looks up the renderer and warns about missing references
 * or mismatched arrays. Update pairs each curve name with the blend shape index at the same
 * position.
 */
using UnityEngine;

public class BlendshapeController : MonoBehaviour
{
    [SerializeField]
    private string[] m_curveNames;
    [SerializeField]
    private int[] m_blendShapeIndices;
    private SkinnedMeshRenderer m_skinnedMeshRenderer;
    [SerializeField]
    private Animator m_animator;

    /// <summary>
    /// Each curve value is multiplied by this before it is applied, so a curve value of 0.35
    /// becomes a weight of 35.
    /// </summary>
    private readonly float m_blendShapeScale = 100.0f;

    private void Start()
    {
        m_skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();

        if (m_skinnedMeshRenderer == null)
        {
            Logger.LogWarning("Can't find the skinned mesh renderer");
        }

        if (m_animator == null)
        {
            Logger.LogWarning("Can't find the animator");
        }

        // This only logs a warning. Update loops over m_curveNames and reads m_blendShapeIndices
        // at the same position, so the two arrays are expected to line up.
        if (m_curveNames.Length != m_blendShapeIndices.Length)
        {
            Logger.LogWarning("The names array is a different size to the blendshape index array");
        }
    }

    private void Update()
    {
        for(int i = 0; i < m_curveNames.Length; i++)
        {
            float curveValue = m_animator.GetFloat(m_curveNames[i]);

            m_skinnedMeshRenderer.SetBlendShapeWeight(m_blendShapeIndices[i], curveValue * m_blendShapeScale);
        }
    }
}
