/*
 * Acts as a one-shot inspector button. Ticking Execute, even in edit mode, turns off shadow
 * casting, shadow receiving, reflection probes and light probes on every child MeshRenderer,
 * inactive ones included.
 */
using UnityEngine;

/// <summary>
/// Remove shadows from a group of renderers (e.g. for menu backgrounds).
/// </summary>
[ExecuteInEditMode]
public class RemoveShadows : MonoBehaviour
{
    public bool Execute;

	void Update ()
    {
        if(Execute == true)
        {
            // Cleared first so the work runs only once per tick.
            Execute = false;
            MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
            foreach(MeshRenderer renderer in renderers)
            {
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;
                renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            }
            
        }
	}
}
