/*
 * Handles player death and respawn. It listens to the player's OnDeath and OnCheckpoint events,
 * remembers the last checkpoint position, and after a death shows an overlay canvas and plays
 * particles and a sound, then restores the player 2.2 seconds later. The respawn point starts at
 * the player's scene position until a checkpoint is reached.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

public class GameManager : MonoBehaviour
{
	private Player _player;
	private Vector3 _lastCheckpointPosition;

	[SerializeField]
	private GameObject _deathParticleSystem;

	[SerializeField]
	private GameObject _litteredCanvasPrefab;
	private GameObject _litteredCanvas;

	[SerializeField]
	private AudioSource music;
	[SerializeField]
	private AudioSource checkpointSound;
	[SerializeField]
	private AudioSource deathSound;

	private void Start()
	{
		// The overlay is created once and only toggled afterwards.
		_litteredCanvas = Instantiate(_litteredCanvasPrefab);
		_litteredCanvas.SetActive(false);

		_player = FindObjectOfType<Player>();
		_player.OnDeath += KillPlayer;
		_player.OnCheckpoint += GotCheckpoint;
		_lastCheckpointPosition = _player.transform.position;

		music.Play();
	}

	private void Update()
	{
    }

	[Button(ButtonSizes.Medium)]
	void KillPlayer()
	{
		_litteredCanvas.SetActive(true);

		GameObject particleSystem = Instantiate(
			_deathParticleSystem, 
			_player.transform.position, 
			Quaternion.identity);
		_deathParticleSystem.transform.position = _player.transform.position;
		particleSystem.GetComponent<ParticleSystem>().Play();
		// The particle instance is cleaned up after 5 seconds.
		Destroy(particleSystem, 5.0f);

		_player.gameObject.SetActive(false);

		deathSound.Play();

		StartCoroutine(ResetPlayer());
	}

	IEnumerator ResetPlayer()
	{
		yield return new WaitForSeconds(2.2f);
		_player.gameObject.SetActive(true);
		Rigidbody body = _player.GetComponent<Rigidbody>();

		// Zeroing the velocities means the respawned body does not keep the motion it had when it
		// died.
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		_player.transform.rotation = Quaternion.Euler(Vector3.zero);
		// Drops the player 3 units above the checkpoint rather than at its exact position.
		_player.transform.position = _lastCheckpointPosition + new Vector3(0.0f, 3.0f, 0.0f);

		_litteredCanvas.SetActive(false);
	}

	private void GotCheckpoint(Checkpoint cp)
	{
		_lastCheckpointPosition = cp.transform.position;

		checkpointSound.Play();
	}
}
