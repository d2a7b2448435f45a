/*
 * Explodes when something hits it harder than 3 units per second of relative speed. It plays a
 * particle effect and a sound, kills the player if the player is within explosionRadius, and then
 * removes itself.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    [SerializeField]
    float explosionRadius = 0.5f;

    [SerializeField]
    private ParticleSystem explosion;
    private Player _player;

    private void Start()
    {
        _player = FindObjectOfType<Player>();
    }

    private void Update()
    {
	    
    }

    private void OnCollisionEnter(Collision collision)
    {
	    if (collision.relativeVelocity.magnitude > 3.0f)
	    {
		    explosion.transform.position = transform.position;
		    explosion.Play();
		    
		    // The radius check is separate from the collision, so the player dies even when
		    // something else set off the bomb.
		    var hitColliders = Physics.OverlapSphere(transform.position, explosionRadius );
		    
		    foreach( var c in hitColliders ) {
			    
			    if (c.gameObject == _player.gameObject)
			    {
				    _player.Kill();
			    }
		    }

		    // PlayClipAtPoint plays on a temporary object, so the sound keeps going after the
		    // Destroy on the next line.
		    AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, transform.position);
		    Destroy(gameObject);
	    }
    }
}
