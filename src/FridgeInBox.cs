/*
 * Opens a box around a fridge the first time the player enters its trigger, turning the four lid
 * objects from their local rotations at Start to Euler targets set in the inspector. Start caches
 * both sets of rotations and finds the player. The trigger handler then clears _closed and starts
 * two coroutines. One turns the left and right lids together. The other waits 0.2 seconds and then
 * turns the up and down lids. Each coroutine takes about half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FridgeInBox : MonoBehaviour
{
    [SerializeField] private GameObject _lidLeft;
    [SerializeField] private GameObject _lidRight;
    [SerializeField] private GameObject _lidUp;
    [SerializeField] private GameObject _lidDown;
    
    private Player _player;
    /// <summary>
    /// Target angles are in degrees, one per lid, and are turned into quaternions once in Start, so
    /// edits made after Start have no effect.
    /// </summary>
    [SerializeField] private Vector3 _targetRotationEulerLidLeft = Vector3.zero;
    [SerializeField] private Vector3 _targetRotationEulerLidRight = Vector3.zero;
    [SerializeField] private Vector3 _targetRotationEulerLidUp = Vector3.zero;
    [SerializeField] private Vector3 _targetRotationEulerLidDown = Vector3.zero;
        
    private Quaternion _targetRotationLidLeft = Quaternion.identity;
    private Quaternion _targetRotationLidRight = Quaternion.identity;
    private Quaternion _targetRotationLidUp = Quaternion.identity;
    private Quaternion _targetRotationLidDown = Quaternion.identity;

    private Quaternion _startRotationLidLeft = Quaternion.identity;
    private Quaternion _startRotationLidRight = Quaternion.identity;
    private Quaternion _startRotationLidUp = Quaternion.identity;
    private Quaternion _startRotationLidDown = Quaternion.identity;

    /// <summary>
    /// Set to false on the first player entry so the opening runs only once; nothing here sets it
    /// back to true.
    /// </summary>
    private bool _closed = true;
    
    void Start()
    {
        _startRotationLidLeft =  _lidLeft.transform.localRotation;
        _startRotationLidRight = _lidRight.transform.localRotation;
        _startRotationLidUp = _lidUp.transform.localRotation;
        _startRotationLidDown = _lidDown.transform.localRotation;
        
        _targetRotationLidLeft =  Quaternion.Euler(_targetRotationEulerLidLeft);
        _targetRotationLidRight =  Quaternion.Euler(_targetRotationEulerLidRight);
        _targetRotationLidUp =  Quaternion.Euler(_targetRotationEulerLidUp);
        _targetRotationLidDown =  Quaternion.Euler(_targetRotationEulerLidDown);
        
     // Must be found before any trigger event, since OnTriggerEnter compares the entering object
     // against this player's object.
     _player =  FindObjectOfType<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnTriggerEnter(Collider other)
    {
        // Any collider other than the player's object, and any entry after the first, is ignored.
        if (other.gameObject == _player.gameObject && _closed)
        {
            _closed = false;
            StartCoroutine(OpenLeftAndRightLids());
            StartCoroutine(OpenUpAndDownLids());
        }
    }

    IEnumerator OpenLeftAndRightLids()
    {
        float interpolationValue = 0;
        while (interpolationValue < 1)
        {
            _lidLeft.transform.localRotation = Quaternion.Lerp(_startRotationLidLeft, _targetRotationLidLeft, interpolationValue);
            _lidRight.transform.localRotation = Quaternion.Lerp(_startRotationLidRight, _targetRotationLidRight, interpolationValue);
            // A rate of 2 per second makes the blend reach 1 after about 0.5 s; at 60 fps each
            // frame adds about 0.033, so it takes roughly 30 frames.
            interpolationValue += Time.deltaTime * 2f ;
            yield return null; 
        }
        // The loop exits having applied a blend value below 1, so the exact target rotation is set
        // here.
        _lidLeft.transform.localRotation = _targetRotationLidLeft;
        _lidRight.transform.localRotation = _targetRotationLidRight;
    }

    IEnumerator OpenUpAndDownLids()
    {
        
        float interpolationValue = 0;
        // The delay makes the up and down lids start after the side lids, so both coroutines run
        // together for about 0.3 s.
        yield return new WaitForSeconds(0.2f);
        while (interpolationValue < 1)
        {
            _lidUp.transform.localRotation = Quaternion.Lerp(_startRotationLidUp, _targetRotationLidUp, interpolationValue);
            _lidDown.transform.localRotation = Quaternion.Lerp(_startRotationLidDown, _targetRotationLidDown, interpolationValue);
            interpolationValue += Time.deltaTime * 2f ;
            yield return null; 
        }
        _lidUp.transform.localRotation = _targetRotationLidUp;
        _lidDown.transform.localRotation = _targetRotationLidDown;
    }
}
