/*
 * Each time it is enabled, also in the editor, it copies the sprite's inner UV rectangle into the
 * "_CustomUVS" vector of the sprite renderer's material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteMaskController : MonoBehaviour
{
    private SpriteRenderer m_spriteRenderer;
    private Vector4 m_uvs;

    void OnEnable()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_uvs = UnityEngine.Sprites.DataUtility.GetInnerUV(m_spriteRenderer.sprite);
        // sharedMaterial is changed for every renderer that uses this material, not only this one.
        m_spriteRenderer.sharedMaterial.SetVector("_CustomUVS", m_uvs);
    }
}
