using UnityEngine;

/// <summary>
/// Fades a beast out: the invisible amount (0 seen, 1 gone) goes to its renderers' materials.
/// </summary>
public class InvisibleController : MonoBehaviour
{
    private float m_invisibleAmount;

    public float InvisibleAmount
    {
        get { return m_invisibleAmount; }
        set
        {
            m_invisibleAmount = value;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetFloat("_InvisibleAmount", value);
                }
            }
        }
    }
}
