/*
 * Runs a scanner that kills the player when they enter its trigger while it is on, showing its
 * state with three text objects and a background colour. A button calls Toggle to switch between
 * On and Off. A catch sets Caught, kills the player and returns the scanner to On after 2.5
 * seconds. SetState is the one place that updates the text and colour together with _state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class PackageScanner : MonoBehaviour
{
    
    public enum ScannerState
    {
        On,
        Off,
        Caught
    }
    
    [SerializeField]
    private Image textBG;
    
    [SerializeField]
    private GameObject textOn;
    
    [SerializeField]
    private GameObject textOff;

    [SerializeField]
    private GameObject textCaught;

    private ScannerState _state;
    private Player _player;
    
    void Start()
    {
        _player = FindObjectOfType<Player>();
        SetState(ScannerState.On);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Toggle()
    {
        // Any state other than On, including Caught, switches to On.
        if (_state == ScannerState.On)
        {
            SetState(ScannerState.Off);
        }
        else
        {
            SetState(ScannerState.On);
        }
    }
    
    private void SetState(ScannerState state)
    {
        _state = state;
        // Exactly one of the three texts is active for each state, and the background colour
        // changes with it.
        if (state == ScannerState.On)
        {
            textOn.SetActive(true);
            textOff.SetActive(false);
            textCaught.SetActive(false);
            textBG.color = new Color(0,0.5f,0,1);
        }
        else if (state == ScannerState.Off)
        {
            textOn.SetActive(false);
            textOff.SetActive(true);
            textCaught.SetActive(false);
            textBG.color = new Color(0.5f,0.5f,0,1);
        }
        else if (state == ScannerState.Caught)
        {
            textOn.SetActive(false);
            textOff.SetActive(false);
            textCaught.SetActive(true);
            textBG.color = new Color(0,0,0,1);
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Only the On state catches; while the scanner is Off or Caught, the player passes
        // through.
        if (collider.gameObject == _player.gameObject && _state == ScannerState.On)
        {
            SetState(ScannerState.Caught);
            _player.Kill();
            StartCoroutine(ResetScannerAfterKill());
        }
    }

    IEnumerator ResetScannerAfterKill()
    {
        // After this delay the scanner returns to On whatever Toggle did in the meantime.
        yield return new WaitForSeconds(2.5f);
        SetState(ScannerState.On);
    }

}
