/*
 * Controls a rolling player body. Each frame it reads the movement axes, locks movement to one
 * axis at a time, pushes the rigidbody along world x or z, turns it about y, damps its speed
 * through a curve and tracks whether it stands on something. InputManager events trigger either a
 * jump scaled by distance rolled or a jump that drops a box below the player. A CheckIfStill
 * coroutine frees the axis lock once the body has barely rotated for _timeTillReset seconds. Kill
 * and GotCheckpoint only raise events for other code to handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;


public class Player : MonoBehaviour {
    public enum Axis {
        Forward,
        Right,
        Static
    }
    
    #region Serialized Fields

    [TitleGroup("Movement")]
    [SerializeField] private float _initialPush = 10;

    [TitleGroup("Movement")]
    [SerializeField] private float _rotationSpeed = 100;
    
    [TitleGroup("SpawnBox")]
    [SerializeField] private float _jumpForce = 10;


    [TitleGroup("Jump")]
    [SerializeField] private float _jumpPowerForward = 200;
    
    [TitleGroup("Jump")]
    [SerializeField] private float jumpPowerUp = 100;

    [TitleGroup("Movement")]
    [SerializeField] private float _speed = 10;
    
    [TitleGroup("Movement")]
    [EnumToggleButtons]
    [SerializeField] private Axis _currentAxis = Axis.Static;

    [TitleGroup("SpawnBox")]
    [SerializeField] private GameObject _boxPrefab;
    
    [TitleGroup("Velocity")]
    [SerializeField] private AnimationCurve _velocityRemap;
    
    [TitleGroup("Jump")]
    [SerializeField] private AnimationCurve _jumpPowerCurve;
    
    [TitleGroup("Movement")]
    [SerializeField] private float _timeTillReset = 0.3f;

    [SerializeField] private AudioSource popSound;
    #endregion

    private float _angularVelocity;
    private Coroutine _applyTorqueAfterCoroutine;
    private BoxCollider _boxCollider;
    /// <summary>
    /// The current and previous grounded flags are compared each frame to detect a landing.
    /// </summary>
    private bool _isGrounded;
    private bool _isGroundedPrev;
    private Coroutine _jumpAndSpawnBoxCoroutine;
    /// <summary>
    /// Position at the last landing, jump or still reset, used by OnJump to measure the distance
    /// covered since then.
    /// </summary>
    private Vector3 _lastPos;
    private Axis _previousAxis = Axis.Static;

    private Rigidbody _rigidbody;

    private float _velocity;

    /// <summary>
    /// The setter keeps the prior value in _previousAxis, so UpdateMovement can tell that the lock
    /// has just left Static.
    /// </summary>
    public Axis CurrentAxis {
        get { return _currentAxis; }
        set {
            _previousAxis = _currentAxis;
            _currentAxis = value;
        }
    }


    #region Events as properties

    public event Action OnDeath;
    public event Action<Checkpoint> OnCheckpoint;

    #endregion

    public void Awake() {
        _rigidbody = GetComponent<Rigidbody>();
        _boxCollider = GetComponent<BoxCollider>();

        // InputManager must already exist in the scene when Awake runs, since its events are
        // subscribed here.
        InputManager im = FindObjectOfType<InputManager>();
        im.Jump += OnJump;
        im.SpawnBox += OnSpawnBox;
    }

    private void OnSpawnBox() {
        // A box jump only starts from the ground, and a new request restarts the coroutine rather
        // than running a second one.
        if (_isGrounded) {
            if (_jumpAndSpawnBoxCoroutine != null) StopCoroutine(_jumpAndSpawnBoxCoroutine);
            _jumpAndSpawnBoxCoroutine = StartCoroutine(JumpAndSpawnBox());
        }
    }

    private void OnJump() {
        if (_isGrounded) {
            // The distance since _lastPos, not a speed per second, feeds _jumpPowerCurve; after
            // rolling 3 units since landing, the forward push is _jumpPowerForward times the
            // curve's value at 3.
            float velocity = (transform.position - _lastPos).magnitude;
            // The forward push follows the horizontal direction of travel; with no horizontal
            // velocity the normalized vector is zero and only the upward force remains.
            Vector3 direction = _rigidbody.velocity;
            direction.y = 0;
            direction = direction.normalized;
            _rigidbody.AddForce(new Vector3(0, jumpPowerUp, 0) + direction * _jumpPowerForward * _jumpPowerCurve.Evaluate(velocity) );
            _lastPos = transform.position;
        }
    }

    public void OnEnable() {
        // CheckIfStill reads the _angularVelocity that UpdateMovement writes each frame.
        StartCoroutine(CheckIfStill());
    }

    // Update is called once per frame
    public void Update() {
        // UpdateMovement refreshes _angularVelocity before CheckIfStill resumes later in the same
        // frame.
        UpdateMovement();
        UpdateRotation();
        UpdateIsGrounded();
        DampVelocity();

        // Kill is called on every frame the player stays below y = -4.
        if (transform.position.y < -4) Kill();
    }

    private void DampVelocity() {
        // Velocity is scaled by the curve's value at the current speed; a value of 0.98 at speed 5
        // cuts speed by 2 percent that frame, and a value of 1 leaves it unchanged.
        _rigidbody.velocity =
            _rigidbody.velocity * this._velocityRemap.Evaluate(this._rigidbody.velocity.magnitude);
    }

    private IEnumerator JumpAndSpawnBox() {
        // The impulse lifts the player, and the half-second wait lets it rise before the space
        // below is checked.
        _rigidbody.AddForce(new Vector3(0, _jumpForce, 0), ForceMode.Impulse);

        yield return new WaitForSeconds(.5f);

        // check enough space below
        bool enoughSpace = !Raycast(transform.position, Vector3.down, _boxCollider.size.y / 2 + 1);
        // A box spawns only if nothing lies within half the collider height plus 1 below the
        // centre but something lies within half the height plus 1.5; for a collider 1 unit high,
        // the floor must lie 1.5 to 2 units down.
        bool floorInRange = Raycast(transform.position, Vector3.down, _boxCollider.size.y / 2 + 1.5f);

        // spawn Box
        if (enoughSpace && floorInRange)
            Instantiate(_boxPrefab, transform.position + new Vector3(0, -1.5f, 0), transform.rotation);
    }

    private bool Raycast(Vector3 from, Vector3 direction, float length) {
        // ignore collisions with the player only
        int mask = 1 << 8;
        // Inverting the single bit gives a mask of every layer except layer 8.
        mask = ~mask;
        
        if (Physics.Raycast(from, direction, out RaycastHit hit, length, mask))
            return true;
        return false;
    }

    private void UpdateIsGrounded() {
        _isGroundedPrev = _isGrounded;
        // A change from not grounded to grounded marks a landing, and the jump distance starts
        // again from here.
        _isGrounded = IsGrounded();
        if (!_isGroundedPrev && _isGrounded)
            _lastPos = transform.position;
    }

    private bool IsGrounded() {
        // ignore collisions with the player only
        int mask = 1 << 8;
        mask = ~mask;
        
        // The ray reaches 0.3 units past the collider's half height, so the player counts as
        // grounded slightly above a surface.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, _boxCollider.size.y / 2 + 0.3f, mask)) return true;
        return false;
    }

    private void UpdateRotation() {
        // Das Rad drehen
        if (Input.GetButton("TurnLeft")) {
            Vector3 euler = _rigidbody.transform.eulerAngles;
            // Turns by _rotationSpeed degrees per second about y; holding both buttons cancels out
            // within the frame.
            euler.y += _rotationSpeed * Time.deltaTime;

            _rigidbody.transform.eulerAngles = euler;
        }

        if (Input.GetButton("TurnRight")) {
            Vector3 euler = _rigidbody.transform.eulerAngles;
            euler.y -= _rotationSpeed * Time.deltaTime;

            _rigidbody.transform.eulerAngles = euler;
        }
    }

    private void UpdateMovement() {
        float x = Input.GetAxis("Horizontal");
        float y = Input.GetAxis("Vertical");

        _angularVelocity = _rigidbody.angularVelocity.magnitude;

        // Sideways input takes or keeps Right only from Static or Right, and forward input does
        // the same for Forward, so the other axis is ignored until the spin drops below 0.1 or
        // CheckIfStill frees the lock. With no input above 0.1 and the body still spinning, the
        // lock is left unchanged.
        if (Mathf.Abs(x) > .1f && (CurrentAxis == Axis.Static || CurrentAxis == Axis.Right))
            CurrentAxis = Axis.Right;
        else if (Mathf.Abs(y) > .1f && (CurrentAxis == Axis.Static || CurrentAxis == Axis.Forward))
            CurrentAxis = Axis.Forward;
        else if (_angularVelocity < .1f) CurrentAxis = Axis.Static;


        // MovementDirection
        // Vertical
        if (CurrentAxis == Axis.Forward) {
            // When the lock has just left Static, ApplyTorqueAfter gives a spin that matches the
            // push, replacing any earlier spin coroutine.
            if (_previousAxis == Axis.Static) {
                if (_applyTorqueAfterCoroutine != null) StopCoroutine(_applyTorqueAfterCoroutine);
                _applyTorqueAfterCoroutine =
                    StartCoroutine(ApplyTorqueAfter(new Vector3(0, 0, y * Time.deltaTime * -_initialPush)));
            }

            // Vertical input pushes along world x, and the force is scaled by frame time.
            _rigidbody.AddForce(y * _speed * Time.deltaTime, 0, 0);
        }

        // Horizontal
        if (CurrentAxis == Axis.Right) {
            if (_previousAxis == Axis.Static) {
                if (_applyTorqueAfterCoroutine != null) StopCoroutine(_applyTorqueAfterCoroutine);
                _applyTorqueAfterCoroutine =
                    StartCoroutine(ApplyTorqueAfter(new Vector3(x * Time.deltaTime * -_initialPush, 0, 0)));
            }

            // The sign is flipped, so positive horizontal input pushes toward negative world z.
            _rigidbody.AddForce(0, 0, x * _speed * Time.deltaTime * -1);
        }
    }

    private IEnumerator ApplyTorqueAfter(Vector3 torque) {
        // The same impulse is applied on two consecutive frames, doubling the starting spin.
        _rigidbody.AddTorque(torque, ForceMode.Impulse);
        yield return null;
        _rigidbody.AddTorque(torque, ForceMode.Impulse);
    }

    private IEnumerator CheckIfStill() {
        float timeStill = 0;
        while (true) {
            // Counts seconds with angular speed below 0.2; any faster frame restarts the count.
            if (_angularVelocity < .2f)
                timeStill += Time.deltaTime;
            else
                timeStill = 0;

            // After _timeTillReset seconds of near stillness (0.3 s by default), the lock is freed
            // and the jump distance restarts; this repeats on each frame while the body stays
            // still.
            if (timeStill > _timeTillReset) {
                CurrentAxis = Axis.Static;
                _lastPos = transform.position;
            }

            yield return null;
        }
    }

    private void OnCollisionEnter(Collision collision) {
        // The pop sound plays only for impacts with a relative speed above 2.
        if (collision.relativeVelocity.magnitude > 2)
        {
            popSound.Play();
        }
    }
    

    public void Kill() {
        // Kill does nothing itself; if nothing is subscribed, nothing happens.
        OnDeath?.Invoke();
    }

    public void GotCheckpoint(Checkpoint cp) {
        OnCheckpoint?.Invoke(cp);
    }
}
