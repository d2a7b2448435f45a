/*
 * Moves a drone that carries each object in targetObjects, in turn, to dropLocation. It uses a
 * state machine: fly level over the object, descend, attach it to the socket with gravity off,
 * climb back to the starting height, fly level to the drop point, then release it and raise
 * OnDropPackage. Update does nothing when all objects are done, or when the player is farther than
 * maxPlayerDistance unless ignorePlayerLocation is set. GiveNewTask restarts the cycle with any
 * object.
 */
using System;
using UnityEngine;

public class CarrierDrone : MonoBehaviour
{
    [SerializeField]
    private GameObject[] targetObjects;

    [SerializeField]
    private float speed;

    [SerializeField]
    private GameObject attachSocket;
    [SerializeField]
    private GameObject dropLocation;

    [SerializeField]
    private bool ignorePlayerLocation;
    
    private State _currentState;
    private GameObject _currentObject;
    private int _currentObjectIndex;
    private bool _isDone;
    private float _baseHeight;
    private Player _player;
    
    [SerializeField]
    private float maxPlayerDistance = 12.0f;

    private void Start()
    {
        _currentState = State.Seek;
        // An empty targetObjects array marks the drone as done at once.
        if (_currentObjectIndex < targetObjects.Length)
        {
            _currentObject = targetObjects[_currentObjectIndex];
        }
        else
        {
            _isDone = true;
        }

        // The cruise height that GoUp returns to after each pickup.
        _baseHeight = transform.position.y;
        
        if (!ignorePlayerLocation)
        {
            _player = FindObjectOfType<Player>();
        }
    }
    
    private void Update()
    {
        if (_isDone)
        {
            return;
        }

        if (!ignorePlayerLocation)
        {
            var playerDistance = Vector3.Distance(transform.position, _player.transform.position);
            // Past this range the drone freezes in place mid-state and resumes when the player
            // comes back.
            if (playerDistance > maxPlayerDistance)
            {
                return;
            }
        }

        if (_currentState == State.Seek)
        {
            if (_currentObject == null)
            {
                return;
            }

            var diff = MoveTo(_currentObject.transform.position, new Vector3(1.0f, 0.0f, 1.0f));
            if (diff < 0.2f)
            {
                _currentState = State.GoDown;
            }
        }else if (_currentState == State.GoDown)
        {
            if (_currentObject == null)
            {
                return;
            }

            var diff = MoveTo(_currentObject.transform.position, new Vector3(0.0f, 1.0f, 0.0f));
            // The descent stops within 1.0 unit vertically, looser than the 0.2 horizontal checks.
            if (diff < 1.0f)
            {
                _currentObject.transform.parent = attachSocket.transform;
                _currentObject.GetComponent<Rigidbody>().useGravity = false;
                _currentState = State.GoUp;
            }
        }else if (_currentState == State.GoUp)
        {
            // Only the y axis counts here, so x and z in this target are ignored and the drone
            // rises straight up to _baseHeight.
            var diff = MoveTo(new Vector3(0.0f, _baseHeight, 0.0f), new Vector3(0.0f, 1.0f, 0.0f));

            if (diff < 0.1f)
            {
                _currentState = State.Deliver;
            }
        }else if (_currentState == State.Deliver)
        {
            var diff = MoveTo(dropLocation.transform.position, new Vector3(1.0f, 0.0f, 1.0f));
            if (diff < 0.2f)
            {
                _currentState = State.Drop;
            }
            
        }else if (_currentState == State.Drop)
        {
            var droppedObject = _currentObject;
            _currentObject.transform.parent = null;
            _currentObject.GetComponent<Rigidbody>().useGravity = true;
            // If the cycle came from GiveNewTask, the index still advances here, because
            // GiveNewTask does not touch it.
            _currentObjectIndex++;

            if (_currentObjectIndex >= targetObjects.Length)
            {
                _isDone = true;
            }
            else
            {
                _currentObject = targetObjects[_currentObjectIndex];
            }
            
            _currentState = State.Seek;
            // Listeners get the package that was just dropped.
            OnDropPackage?.Invoke(droppedObject);
        }
    }

    /// <summary>
    /// Sets the object and restarts at Seek, even when the drone was finished.
    /// </summary>
    public void GiveNewTask(GameObject currentObject)
    {
        _isDone = false;
        _currentState = State.Seek;
        _currentObject = currentObject;
    }

    /// <summary>
    /// Moves at a fixed speed toward target, only along the axes whose mask component is 1. It
    /// returns the remaining distance on those axes. For example, with axes (1,0,1), the drone at
    /// (0,10,0) and the target at (3,0,4), it steps toward (3,·,4) and returns 5, ignoring the
    /// height gap of 10.
    /// </summary>
    private float MoveTo(Vector3 target, Vector3 axes)
    {
        var diff = target - transform.position;
        // Normalizing keeps the step at speed × deltaTime no matter how far away the target is.
        transform.position += new Vector3(diff.x * axes.x, diff.y * axes.y, diff.z * axes.z).normalized * speed * Time.deltaTime;
        target.Scale(axes);
        var pos = transform.position;
        pos.Scale(axes);
        return (target - pos).magnitude;
    }

    private enum State
    {
        Seek,
        GoDown,
        GoUp,
        Deliver,
        Drop
    }

    public event Action<GameObject> OnDropPackage;
}
