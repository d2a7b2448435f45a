/*
 * Calls Activate on every listed IActivatable, in list order, each time the player's body collides
 * with this button; any other collision is ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class Button : SerializedMonoBehaviour
{
	private Player _player;

	[SerializeField]
	private List<IActivatable> _activatables = new List<IActivatable>();
	
	private void Start()
	{
		_player = FindObjectOfType<Player>();
	}

	public void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject == _player.gameObject)
		{
			foreach (IActivatable activatable in _activatables)
			{
				activatable.Activate();
			}
		}
	}
}
