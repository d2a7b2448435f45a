/*
 * Destroys its object lifetime seconds after Start.
 */
using UnityEngine;

namespace ValraTix
{
    public class ForceShieldDestroyBall : MonoBehaviour
    {
        public float lifetime = 5.0f;
        void Start()
        {
            Destroy(this.gameObject, lifetime);
        }
    }
}
