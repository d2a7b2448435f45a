/*
 * When Fire1 is pressed, spawns a bullet at origshoot and pushes it toward the point under the
 * mouse cursor, 10 units in front of the main camera.
 */
using UnityEngine;

namespace ValraTix
{
    public class ForceShieldShootBall : MonoBehaviour
    {
        public Rigidbody bullet;
        public Transform origshoot;
        public float speed = 1000.0f;
        private float distance = 10.0f; // distance from the camera

        void Update()
        {
            if (Input.GetButtonDown("Fire1"))
            {
                var pos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance);
                // Uses the z value as depth from the camera, so the aim point lies on a plane 10
                // units ahead.
                pos = Camera.main.ScreenToWorldPoint(pos);

                Rigidbody instance = Instantiate(bullet, origshoot.position, Quaternion.identity);
                instance.transform.LookAt(pos);
                // Uses the default force mode, applied once, so the launch speed depends on both
                // speed and the bullet's mass.
                instance.AddForce(instance.transform.forward * speed);
            }
        }
    }
}
