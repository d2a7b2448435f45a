/*
 * Moves a drone up and down between two points while sweeping a laser line beneath it in a
 * wandering pattern. The drone kills the player whenever the beam's raycast hits the player's
 * object. Each Update moves the drone, bounces the beam direction's x and z within plus or minus
 * radius, and draws the line from the drone to the hit point, or 10 units out when nothing is hit.
 * The particle system and spotlight are aimed at any hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserDrone : MonoBehaviour
{
    [SerializeField] private ParticleSystem shotParticleSystem;
    [SerializeField] private Light spotlight;

    [SerializeField] private float radius = 0.5f;

    [SerializeField] private float speed = 1f;

    [SerializeField] private float hoverSpeed = 0.5f;

    [SerializeField] private float hoverHeight = 0.5f;

    [SerializeField] private float beamMovementX = 1f;
    [SerializeField] private float beamMovementZ = -1f;


    private Vector3 beamDirection;


    private float currentPosition;

    private Vector3 hoverTop;
    private Vector3 hoverBottom;

    private LineRenderer line;
    private Player player;

    void Start()
    {
        line = GetComponent<LineRenderer>();

        beamDirection = Vector3.down;

        player = FindObjectOfType<Player>();

        // The bounds are fixed from the position at Start, hoverHeight above and below it.
        hoverTop = transform.position + new Vector3(0, hoverHeight, 0);
        hoverBottom = transform.position - new Vector3(0, hoverHeight, 0);
    }

    void Update()
    {
        currentPosition += Time.deltaTime * hoverSpeed;
        // PingPong makes the 0 to 1 blend rise and fall, so the drone moves top to bottom and
        // back; at hoverSpeed 0.5 each leg takes 2 s.
        transform.position = Vector3.Lerp(hoverTop, hoverBottom, Mathf.PingPong(currentPosition, 1f));
        
        // Only the sign of the step is flipped, so a component can pass radius by up to one
        // frame's step before it turns back.
        if (beamDirection.x < -radius || beamDirection.x > radius)
        {
            beamMovementX *= -1;

        }
        if (beamDirection.z < -radius || beamDirection.z > radius)
        {
            beamMovementZ *= -1;
        }

        beamDirection += new Vector3(beamMovementX, 0, beamMovementZ) * Time.deltaTime * speed;


        line.SetPosition(0, transform.position);

        if (Physics.Raycast(transform.position, beamDirection, out RaycastHit hit))
        {
            line.SetPosition(1, hit.point);
            shotParticleSystem.transform.LookAt(hit.point);
            spotlight.transform.LookAt(hit.point);
            // Shoot runs on every frame in which the ray hits the player.
            if (hit.collider.gameObject == player.gameObject)
            {
                Shoot();
            }
        }
        else
        {
            line.SetPosition(1, transform.position + beamDirection * 10);

        }
    }

    private void PutBeamAt(Vector3 point)
    {

    }

    void Shoot()
    {
        // The line stays hidden for 0.25 s, until ShowBeamAfterShot turns it back on, while the
        // shot effect plays.
        line.enabled = false;
        shotParticleSystem.Play();
        player.Kill();
        StartCoroutine(ShowBeamAfterShot());
    }

    IEnumerator ShowBeamAfterShot()
    {
        yield return new WaitForSeconds(0.25f);
        line.enabled = true;
    }
}
