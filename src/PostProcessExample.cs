/*
 * Runs a full-screen material pass on the camera image, also in edit mode. It turns itself off
 * when no material is assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessExample : MonoBehaviour
{
    public Material PostProcessMat;

    // Use this for initialization
    void Awake()
    {
        if (PostProcessMat == null)
        {
            // Disabling the component stops OnRenderImage, so Blit never runs with a null
            // material.
            this.enabled = false;
            return;
        }
        PostProcessMat.mainTexture = PostProcessMat.mainTexture;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // Draws src into dest through the material's shader.
        Graphics.Blit(src, dest, PostProcessMat);
    }
}
