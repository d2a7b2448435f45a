/*
 * Drives a shield hit effect: on each collision it writes the local-space hit point to the
 * material and sets "_HitTime" to 500, then counts it down to zero.
 */
using UnityEngine;

namespace ValraTix
{
    public class ForceShieldImpactDetection : MonoBehaviour
    {
        private float hitTime = 0.0f;
        private Material mat = null;
        void Start()
        {
            mat = GetComponent<Renderer>().material;
        }
        void Update()
        {
            if (hitTime > 0.0f)
            {
                // Counts down 1000 per second, so 500 reaches 0 in 0.5 seconds; once it is 0 the
                // material is no longer updated.
                hitTime -= (Time.deltaTime * 1000.0f);
                if (hitTime < 0.0f)
                {
                    hitTime = 0.0f;
                }
                mat.SetFloat("_HitTime", hitTime);
            }
        }
        void OnCollisionEnter(Collision collision)
        {
            foreach (ContactPoint contact in collision.contacts)
            {
                // Each contact overwrites the last one, so the final contact in the array is what
                // the shader sees.
                mat.SetVector("_HitPosition", transform.InverseTransformPoint(contact.point));
                hitTime = 500.0f;
                mat.SetFloat("_HitTime", hitTime);
            }
        }
    }
}
