/*
 * Runs the intro screen. The start button hides the menu and plays a video, and a coroutine then
 * waits for the video to end or to be skipped before loading _firstLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class IntroManager : MonoBehaviour
{
    [SerializeField] 
    GameObject _introUI;
    
    [SerializeField] 
    GameObject _skipUI;
    
    [SerializeField]
    VideoPlayer _videoPlayer;

    [SerializeField]
    UnityEngine.UI.Button _startGameButton;
    
    [SerializeField]
    string _firstLevel = "Main01";

    private Slider _slider;
    
    void Start()
    {
        _slider = _skipUI.GetComponentInChildren<Slider>();
        _startGameButton.onClick.AddListener(() =>
        {
            _introUI.SetActive(false);
            
            _videoPlayer.Play();

            StartCoroutine(GoThroughMenu());

        });
    }

    IEnumerator GoThroughMenu()    
    {
        yield return new WaitForSeconds(1.0F);

        var skipTimer = 0.0f;
        while (_videoPlayer.isPlaying)
        {
            // Skipping needs Escape or Space held for more than 2 continuous seconds; any frame
            // without either key resets the timer and hides the skip bar.
            if ((Input.GetKey(KeyCode.Escape)) || (Input.GetKey(KeyCode.Space)))
            {
                _skipUI.SetActive(true);
                skipTimer += Time.deltaTime;
                _slider.value = skipTimer.Remap(0.0f, 2.0f, 0.0f, 1.0f);
            }
            else
            {
                _skipUI.SetActive(false);
                skipTimer = 0.0f;
            }

            if (skipTimer > 2.0f)
            {
                _videoPlayer.Stop();
                break;
            }
            
            yield return null;
        }
        
        // Reached both when the video ends and after a skip; the scene loads one frame later.
        _videoPlayer.enabled = false;
        _skipUI.SetActive(false);
        yield return null;
        UnityEngine.SceneManagement.SceneManager.LoadScene(_firstLevel);
    }
}
