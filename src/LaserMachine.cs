/*
 * Kills the player when the player's object physically collides with this object; other collisions
 * are ignored.
 */
using UnityEngine;


public class LaserMachine : MonoBehaviour
{
    private Player _player;
    private void Start ()
    {
        _player = FindObjectOfType<Player>();
    }

    void Update()
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject == _player.gameObject)
        {
            _player.Kill();
        }
    }
}
