/*
 * Gives each supplied camera its own render texture, sized from a matching UI panel and assigned
 * to a matching material, so the camera's view appears in that panel. CreateRenderTargets must run
 * before OnDestroy has anything to release. OnDestroy then detaches and deactivates the cameras
 * and destroys the textures it created.
 */
using UnityEngine;
using System.Xml.Serialization;

public class BeastRenderTargets : MonoBehaviour 
{
    [SerializeField] RectTransform[] m_viewTransforms;
    [SerializeField] Material[] m_renderTargetMaterials;
    private RenderTexture[] m_renderTextures;
    private Camera[] m_cameras;

    /// <summary>
    /// Index i pairs cameras[i] with m_viewTransforms[i] and m_renderTargetMaterials[i], so both
    /// serialized arrays need at least as many entries as cameras.
    /// </summary>
    public void CreateRenderTargets(Camera[] cameras)
    {
        m_renderTextures = new RenderTexture[cameras.Length];
        m_cameras = cameras;
        for(var i =0; i < cameras.Length; i++)
        {
            if( cameras[i] != null)
            {
                Rect viewportRect = m_viewTransforms[i].rect;
                float panelAspect = viewportRect.width / viewportRect.height;
                float cameraAspect = cameras[i].aspect;
                float viewportFitFraction = 1 - (cameraAspect / panelAspect);
                float oldFov = cameras[i].fieldOfView;
                float adjustedFov = oldFov * (1 - viewportFitFraction);
                // The camera takes the panel's aspect so the image is not stretched, e.g. a
                // 400x300 panel gives 1.333.
                cameras[i].aspect = panelAspect;

                // The texture is half the panel size, so a 400x300 rect gives a 200x150 texture
                // with a 24-bit depth buffer.
                int width = (int)viewportRect.width / 2;
                int height = (int)viewportRect.height / 2;
                Logger.Log(string.Format("Creating render texture size {0},{1}",width,height));
                m_renderTextures[i] = new RenderTexture(width, height, 24);
                m_renderTextures[i].name = "BeastRenderTarget" + i.ToString();

                m_renderTargetMaterials[i].mainTexture = m_renderTextures[i];

                cameras[i].targetTexture = m_renderTextures[i];
            }
            else
            {
                Logger.LogWarning("Null camera in CreateRenderTargets");
            }
        }
    }

    void OnDestroy()
    {
        // Cameras are cleared first, so none still targets a texture once it is destroyed.
        if(m_cameras != null)
        {
            for(int i = 0; i < m_cameras.Length; i++)
            {
                if(m_cameras[i] != null)
                {
                    m_cameras[i].targetTexture = null;
                    m_cameras[i].gameObject.SetActive(false);
                }
            }
        }
        if(m_renderTextures != null)
        {
            for(int i = 0; i < m_renderTextures.Length; i++)
            {
                GameObject.Destroy(m_renderTextures[i]);
                m_renderTextures[i] = null;
            }
        }
    }
}
