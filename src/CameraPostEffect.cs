/*
 * Sits on a camera and post-processes each rendered frame through at most one material, or copies
 * the frame unchanged when none is set. The three public methods switch the current material, and
 * Start begins with no effect. The overglow shader, recognised by its shader name, also gets an
 * animated `_T` value every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class CameraPostEffect : MonoBehaviour
{
    public Material overglowMaterial;
    public Material crtFilterMaterial;
    
    private Material currentMaterial;
    private Camera targetCamera;

    void Start()
    {
        targetCamera = GetComponent<Camera>();
        // Makes the camera generate a depth texture, so shaders used in `OnRenderImage` can sample
        // scene depth.
        targetCamera.depthTextureMode = DepthTextureMode.Depth;
        
        DisableEffects();
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (currentMaterial != null)
        {
            if (currentMaterial.shader.name == "Nova/VFX/Overglow")
            {
                // `PingPong(time * 0.2, 1)` rises from 0 to 1 over five seconds and falls back
                // over the next five, then repeats.
                currentMaterial.SetFloat("_T", Mathf.PingPong(Time.time * 0.2f, 1f));
            }
            
            Graphics.Blit(src, dest, currentMaterial);
        }
        else
        {
            Graphics.Blit(src, dest);
        }
    }

    public void EnableOverglow()
    {
        currentMaterial = overglowMaterial;
    }

    public void EnableCRTFilter()
    {
        // Enabling one effect replaces the other, because only one material is ever applied.
        currentMaterial = crtFilterMaterial;
    }

    public void DisableEffects()
    {
        currentMaterial = null;
    }
}
