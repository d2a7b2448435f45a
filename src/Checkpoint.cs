/*
 * Marks itself visited the first time the player enters its trigger. It recolors its visual and
 * reports itself to the player once; later entries do nothing.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private bool _activated;
    private Player _player;

    [SerializeField]
    private GameObject visual;
    [SerializeField]
    private Color visitedColor1;
    [SerializeField]
    private Color visitedColor2;
    
    private void Start()
    {
        _player = FindObjectOfType<Player>();
    }

    private void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_activated && other.gameObject == _player.gameObject)
        {
            _activated = true;
            var renderer = visual.GetComponent<Renderer>();
            // Renderer.material gives this renderer its own material copy, so only this checkpoint
            // changes color.
            renderer.material.SetColor("_White", visitedColor1);
            renderer.material.SetColor("_Black", visitedColor2);
            
            _player.GotCheckpoint(this);
        }
    }
}
