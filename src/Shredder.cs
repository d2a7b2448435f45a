/*
 * Keeps a carrier drone supplied with crates. At Start and after each drop, a new crate is created
 * at crateLocation and handed to the drone as its next task. Each dropped crate is destroyed three
 * seconds later, with the explosion effect moved to where it lies and played there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shredder : MonoBehaviour
{
    [SerializeField]
    private CarrierDrone drone;

    [SerializeField]
    private GameObject crateObject;

    [SerializeField]
    private GameObject crateLocation;

    [SerializeField]
    private ParticleSystem explosion;
    
    // Start is called before the first frame update
    void Start()
    {
        drone.OnDropPackage += OnPackageDrop;
        // The drop handler is subscribed before the first task is given, so the first drop is also
        // handled.
        drone.GiveNewTask(SpawnCrate());
    }

    private void OnPackageDrop(GameObject obj)
    {
        StartCoroutine(DestroyPackage(obj));
        drone.GiveNewTask(SpawnCrate());
    }

    IEnumerator DestroyPackage(GameObject obj)
    {
        yield return new WaitForSeconds(3f);
        // The position is read at destruction time, so the effect plays where the crate ended up
        // after the delay.
        explosion.transform.position = obj.transform.position;
        Destroy(obj);
        explosion.Play();
    }
    
    private GameObject SpawnCrate()
    {
        GameObject crate = GameObject.Instantiate(crateObject);

        crate.transform.position = crateLocation.transform.position;
        
        return crate;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
