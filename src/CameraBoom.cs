/*
 * Pulls this object toward the player each frame, with the lerp factor read from _cameraSpeedCurve
 * at the current distance.
 */
using UnityEngine;

public class CameraBoom : MonoBehaviour
{
    [SerializeField]
    AnimationCurve _cameraSpeedCurve;
    
    private Player _player;

    private void Start()
    {
        _player = FindObjectOfType<Player>();
    }

    private void Update()
    {
        var diff = (transform.position - _player.transform.position).magnitude;
        // For example, if the curve gives 0.1 at a distance of 5, the boom closes 10% of the gap
        // this frame.
        transform.position = Vector3.Lerp(transform.position, _player.transform.position, _cameraSpeedCurve.Evaluate(diff));
    }
}
