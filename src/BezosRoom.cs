using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class BezosRoom : MonoBehaviour
{
    Image _blackScreen;
    
    Vector3 _originalPos = Vector3.zero;
    
    [SerializeField]
    float _rollingTime = 1.8f;
    
    [SerializeField]
    float _force = 300f;
    
    GameObject _cameraBoom;

    [SerializeField]
    GameObject _playerPosMarker;
    
    [SerializeField]
    Rigidbody _dummyRigidbody;

    [SerializeField]
    private GameObject _explosionPrefab;

    private Player _player;

    private bool _debug;

    private AudioSource _audioSource;

    public void Start()
    {
	    _audioSource = GetComponent<AudioSource>();
        _originalPos = _dummyRigidbody.transform.position;
        _blackScreen = GetComponentInChildren<Image>();

        _cameraBoom = FindObjectOfType<CameraBoom>().gameObject;
        _player = FindObjectOfType<Player>();
    }

    [Button(ButtonSizes.Medium)]
    public void TestAnimation()
    {
        _dummyRigidbody.transform.position = _originalPos;
        _debug = true;
        StartCoroutine(StartAnimations());
    }

    public void OnTriggerEnter(Collider other)
    {
	    if (other.gameObject == _player.gameObject)
	    {
		    _debug = false;
		    StartCoroutine(StartAnimations());
	    }
    }

    IEnumerator StartAnimations()
    {
	    _blackScreen.enabled = true;
	    FadeToBlack();
        
	    yield return new WaitForSeconds(0.1f);
        
	    GetComponent<Animation>().Play();
        
	    // dummy rigid body rolling forward
        _player.GetComponent<Rigidbody>().isKinematic = true;
        _player.gameObject.SetActive(false);
	    _cameraBoom.gameObject.SetActive(false);
	    // Passing true lets GetComponentInChildren find the camera while it is still inactive.
	    GetComponentInChildren<Camera>(true).gameObject.SetActive(true);
	    _dummyRigidbody.gameObject.SetActive(true);
        
	    FadeFromBlack();
        
	    yield return new WaitForSeconds(1.0F); 
        
	    var diff = 0.0f;
	    while (diff < _rollingTime)
	    {
		    _dummyRigidbody.AddForce(Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f) * Vector3.forward * _force * Time.deltaTime);

		    diff += Time.deltaTime;
		    yield return null;
	    }

	    // With defaults the scene loads about 7.4 seconds after the trigger: 0.1 + 1.0 + 1.8
	    // rolling + 2.5 + one frame + 2.0.
	    yield return new WaitForSeconds(2.5f);

	    GameObject explosion = Instantiate(_explosionPrefab, _dummyRigidbody.transform.position, _dummyRigidbody.transform.rotation);
	    explosion.GetComponent<ParticleSystem>().Play();

	    yield return null;
	    _audioSource.Play();

	    if (!_debug)
	    {
		    Destroy(_dummyRigidbody.gameObject);
	    }

	    // Same pattern as FadeToBlack but over 1.4 seconds, so the screen is fully black before
	    // the 2 second wait ends.
	    _blackScreen.color = Color.black;
	    _blackScreen.canvasRenderer.SetAlpha(0.0f);
	    _blackScreen.CrossFadeAlpha(1.0f, 1.4f, false);

	    yield return new WaitForSeconds(2.0F); 
	    UnityEngine.SceneManagement.SceneManager.LoadScene("Credits");
    }

    private void FadeToBlack()
    {
	    _blackScreen.color = Color.black;
	    _blackScreen.canvasRenderer.SetAlpha(0.0f);
	    _blackScreen.CrossFadeAlpha(1.0f, 0.1f, false);
    }

    private void FadeFromBlack()
    {
	    _blackScreen.color = Color.black;
	    _blackScreen.canvasRenderer.SetAlpha(1.0f);
	    _blackScreen.CrossFadeAlpha(0.0f, 1.0f, false);
    }
}
