/*
 * Toggles a scanner when hit hard enough and pushes itself 0.05 units along negative z for half a
 * second as a press animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PackageScannerButton : MonoBehaviour
{
    [SerializeField]
    private PackageScanner scanner;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contacts with a relative speed of 0.5 or less do nothing.
        if (collision.relativeVelocity.magnitude > 0.5f)
        {
            scanner.Toggle();
            StartCoroutine(AnimateButton());
        }
    }

    IEnumerator AnimateButton()
    {
        transform.position += new Vector3(0,0,-0.05f);
        yield return new WaitForSeconds(0.5f);
        transform.position -= new Vector3(0,0,-0.05f);
    }

}
