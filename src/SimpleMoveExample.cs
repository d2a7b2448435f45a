/*
 * Wanders randomly inside a box around its starting position. Each frame it eases toward a target,
 * and once within 0.1 units it picks a new random target clamped to ±BoundingVolume around the
 * start.
 */
using UnityEngine;

public class SimpleMoveExample : MonoBehaviour
{
    private Vector3 m_previous;
    private Vector3 m_target;
    private Vector3 m_originalPosition;
    public Vector3 BoundingVolume = new Vector3(3.0f, 1.0f, 3.0f);
    public float Speed = 10.0f;

    // Use this for initialization
    void Start()
    {
        m_originalPosition = transform.position;
        m_previous = transform.position;
        m_target = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame covers a part of the way from the last position; with Speed 10 at about 60
        // fps the factor is about 0.17, and the factor is clamped at 1.
        transform.position = Vector3.Slerp(m_previous, m_target, Time.deltaTime * Speed);
        m_previous = transform.position;
        if (Vector3.Distance(m_target, transform.position) < 0.1f)
        {
            // A random direction with a length of 0.7 to 4 units from where the object is now.
            m_target = transform.position + Random.onUnitSphere * Random.Range(0.7f, 4.0f);

            // Clamping keeps the target in the box: with the start at y = 0 and BoundingVolume.y =
            // 1, a candidate y of 3.2 becomes 1.
            m_target.Set(Mathf.Clamp(m_target.x, m_originalPosition.x - BoundingVolume.x, m_originalPosition.x + BoundingVolume.x),
                        Mathf.Clamp(m_target.y, m_originalPosition.y - BoundingVolume.y, m_originalPosition.y + BoundingVolume.y),
                        Mathf.Clamp(m_target.z, m_originalPosition.z - BoundingVolume.z, m_originalPosition.z + BoundingVolume.z));
        }
    }
}
