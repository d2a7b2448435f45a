/*
 * Switches the "_Highlighted" float of this object's material to 1 while the mouse is over it and
 * back to 0 when the mouse leaves.
 */
using UnityEngine;

namespace TormeNia
{
    public class highlightAnimated : MonoBehaviour
    {
        private Material mat;

        void Start()
        {
            // Renderer.material gives this object its own copy, so highlighting does not affect
            // others that share the asset.
            mat = GetComponent<Renderer>().material;
        }
        void OnMouseEnter()
        {
            switchhighlighted(true);
        }

        void OnMouseExit()
        {
            switchhighlighted(false);
        }

        void switchhighlighted(bool highlighted)
        {
            mat.SetFloat("_Highlighted", highlighted ? 1.0f : 0.0f);
        }

    }
}
