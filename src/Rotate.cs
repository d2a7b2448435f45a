/*
 * Spins this object about its local axis at speed degrees per second, in the reverse direction
 * when ccw is set.
 */
using UnityEngine;

/// <summary>
/// Zum Rotieren einzelner Pickups.
/// </summary>
public class Rotate : MonoBehaviour
{
    [SerializeField] bool ccw;
    [SerializeField] Vector3 axis = Vector3.up;
    [SerializeField] float speed = 500;
    void Start()
    {

    }

    void Update()
    {
        float dir = ccw ? -1 : 1;
        transform.Rotate(axis, dir * speed * Time.deltaTime);
    }
}
