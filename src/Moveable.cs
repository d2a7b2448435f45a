/*
 * Moves a rigidbody along a straight path from its starting position to that position plus
 * _targetOffset, driven by a timeline value from 0 to 1. Setting State restarts the MoveTimeline
 * coroutine, or only stops it for Pause. Activate, Deactivate and Pause map the activation
 * interfaces onto those states. The coroutine waits _startDelay, then each frame steps the
 * timeline by _speed per second and moves the body to the interpolated point. At either end it
 * reverses, restarts or pauses according to _autoReverse and _loop.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;


public class Moveable : SerializedMonoBehaviour, IActivatable, IDeactivatable {
    public enum Timeline {
        Forward,
        Backward,
        Pause
    }


    #region Serialized Fields

    [SerializeField] private float _speed = 0.1f;

    [SerializeField] private bool _autoStart;
    [SerializeField] private bool _loop;
    [SerializeField] private bool _autoReverse;
    [SerializeField] private float _startDelay;
    [SerializeField] private float _reverseLoopDelay;

    [SerializeField] private Rigidbody _rigidbody;
    [SerializeField] private Vector3 _targetOffset = Vector3.zero;

    #endregion

    private Vector3 _originalPosition;
    private Timeline _state = Timeline.Pause;
    private Coroutine _moveTimelineCoroutine;
    protected float TimelinePos { get; set; }

    [EnumToggleButtons]
    [OdinSerialize]
    public Timeline State {
        get { return _state; }
        set {
            _state = value;
            if (_state == Timeline.Pause) {
                if (_moveTimelineCoroutine != null) StopCoroutine(_moveTimelineCoroutine);
            }
            else {
                // Every assignment other than Pause stops any running MoveTimeline and starts a
                // fresh one, so only one runs at a time and each change waits _startDelay again.
                if (_moveTimelineCoroutine != null) StopCoroutine(_moveTimelineCoroutine);
                _moveTimelineCoroutine = StartCoroutine(MoveTimeline());
            }
        }
    }

    public void Activate() {
        State = Timeline.Forward;
    }

    public void Deactivate() {
        State = Timeline.Backward;
    }

    public void Pause() {
        State = Timeline.Pause;
    }

    public void Awake() {
        // This overwrites any inspector value with this object's own Rigidbody.
        _rigidbody = GetComponent<Rigidbody>();
    }

    public void Start() {
        // The path origin is taken at Start, so moving the object before then shifts the whole
        // path.
        _originalPosition = transform.position;
        if (_autoStart) State = Timeline.Forward;
    }

    public IEnumerator MoveTimeline() {
        yield return new WaitForSeconds(_startDelay);
        while (true) {
            if (State == Timeline.Forward) TimelinePos += Time.deltaTime * _speed;
            if (State == Timeline.Backward) TimelinePos -= Time.deltaTime * _speed;

            // Clamping keeps the blend inside the path; at _speed 0.1 a full pass from 0 to 1
            // takes 10 s.
            TimelinePos = Mathf.Clamp01(TimelinePos);

            // MovePosition moves the body through physics rather than setting the transform
            // directly.
            _rigidbody.MovePosition(Vector3.Lerp(_originalPosition, _originalPosition + _targetOffset, TimelinePos));

            if (TimelinePos == 1)
                if (_autoReverse) {
                    yield return new WaitForSeconds(_reverseLoopDelay);
                    State = Timeline.Backward;
                }
                else if (_loop) {
                    yield return new WaitForSeconds(_reverseLoopDelay);
                    TimelinePos = 0;
                }
                else {
                    State = Timeline.Pause;
                }

            if (TimelinePos == 0)
                if (_loop) {
                    yield return new WaitForSeconds(_reverseLoopDelay);
                    State = Timeline.Forward;
                }
                else {
                    State = Timeline.Pause;
                }

            yield return null;
        }
    } 
}
