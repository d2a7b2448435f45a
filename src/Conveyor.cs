/*
 * Pushes every rigidbody inside its trigger along direction, turned by this object's yaw, on every
 * physics step it stays inside.
 */
using UnityEngine;

public class Conveyor : MonoBehaviour
{
    Vector2 texOffset;
    
    [SerializeField]
    Vector3 direction = Vector3.right;
    
    [SerializeField]
    float speed = 50.0f;
    
    private void Start()
    {
    }

    private void Update()
    {
    }

    void OnTriggerStay(Collider other)
     {
        var body = other.gameObject.GetComponent<Rigidbody>();

        if (body != null)
        {
            // Only the y rotation is applied, so tilting the conveyor does not tilt the push.
            var trueDir = Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f) * direction;
            // Scaled by the step time: with a speed of 50 and a step of 0.02 s, a unit direction
            // adds a force of 1 per step.
            body.AddForce(trueDir * speed * Time.deltaTime);
        }
     }

}
