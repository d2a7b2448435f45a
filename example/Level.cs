/*
 * Build fills an emptied scene with the floor, key mapping, ball, game manager, camera rig and
 * checkpoint, writing their private serialized fields by name through Set, and returns the ball's
 * Player. Run then advances whole frames of 0.02 s. Before each frame it adds gravity to the
 * Player's Rigidbody, snaps the ball onto the first non-trigger collider within reach below, and
 * sets its spin to match rolling. Only after that does Host.Step call the scripts. Build must come
 * first, because Run finds the ball by type and leaves it alone while none exists or it is
 * kinematic.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine's part for one level: what the level's scene would hold, and the ball moved where the
/// engine's physics would have moved it.
/// </summary>
public static class Level
{
    public static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        var box = new GameObject(name);
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    static AudioSource Sound(string name) => new GameObject(name).AddComponent<AudioSource>();

    /// <summary>
    /// A floor 4 wide running from z = 2 to z = -22 with its top at y = 0, the ball on it at the start,
    /// and a checkpoint at z = -8.
    /// </summary>
    public static Player Build()
    {
        // Reset comes first so that a second Build starts from an empty scene, zero time and
        // cleared input.
        Host.Reset();
        // A centre at y -0.5 with height 1 puts the top at 0, and a centre at z -10 with depth 24
        // spans z 2 to -22.
        Box("Floor", new Vector3(0, -0.5f, -10), new Vector3(4, 1, 24));

        new GameObject("InputManager").AddComponent<InputManager>().Set("_customKeyMappings", new List<Pair<KeyCode, PlayerAction>> {
            new Pair<KeyCode, PlayerAction>(KeyCode.Space, PlayerAction.Jump),
            new Pair<KeyCode, PlayerAction>(KeyCode.B, PlayerAction.SpawnBox),
            new Pair<KeyCode, PlayerAction>(KeyCode.Escape, PlayerAction.Exit) });

        // A unit box centred at y 0.5 rests exactly on the floor's top at 0.
        GameObject ball = Box("Player", new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1));
        // Run's ground ray masks out layer 8, so it never hits the ball's own collider.
        ball.layer = 8;
        ball.AddComponent<Rigidbody>();
        // Set writes private fields by reflection and throws MissingFieldException for an unknown
        // name, so each string here must match a field of Player or one of its base types.
        Player player = ball.AddComponent<Player>()
            .Set("_speed", 1000f)
            .Set("_jumpForce", 8f)
            .Set("_velocityRemap", new AnimationCurve(new Keyframe(0, 0.97f), new Keyframe(10, 0.9f)))
            .Set("_jumpPowerCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f)))
            .Set("_boxPrefab", Host.Asset(Box("Box", Vector3.zero, new Vector3(1, 1, 1))))
            .Set("popSound", ball.AddComponent<AudioSource>());

        var particles = Host.Asset(new GameObject("DeathParticles"));
        particles.AddComponent<ParticleSystem>();
        new GameObject("GameManager").AddComponent<GameManager>()
            .Set("_litteredCanvasPrefab", Host.Asset(new GameObject("LitteredCanvas")))
            .Set("_deathParticleSystem", particles)
            .Set("music", Sound("Music"))
            .Set("checkpointSound", Sound("CheckpointSound"))
            .Set("deathSound", Sound("DeathSound"));

        var boom = new GameObject("CameraBoom");
        boom.AddComponent<CameraBoom>().Set("_cameraSpeedCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(10, 0.5f)));
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.parent = boom.transform;
        camera.transform.position = new Vector3(8, 6, 0);
        camera.transform.LookAt(Vector3.zero);

        GameObject checkpoint = Box("Checkpoint", new Vector3(0, 1, -8), new Vector3(4, 2, 1));
        // As a trigger, it is passed through by Run's ray, which ignores triggers, so the ball
        // rolls through it instead of landing on its top at y 2.
        checkpoint.GetComponent<BoxCollider>().isTrigger = true;
        var visual = new GameObject("Visual");
        visual.transform.parent = checkpoint.transform;
        // Renderer.material copies this shared material on first read, so colours set through
        // material leave the shared one unchanged.
        visual.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        checkpoint.AddComponent<Checkpoint>()
            .Set("visual", visual)
            .Set("visitedColor1", new Color(0, 1, 0))
            .Set("visitedColor2", new Color(0, 0.3f, 0));
        return player;
    }

    /// <summary>
    /// Steps frames for the given seconds. Before each, the active ball falls, lands on the nearest box
    /// below it and turns as it rolls.
    /// </summary>
    public static void Run(float seconds)
    {
        const float deltaTime = 0.02f;
        // The frame count is seconds / 0.02 rounded, so 0.3 s gives 15 frames.
        for (int i = 0; i < System.Math.Round(seconds / deltaTime); i++)
        {
            // The Player is looked up afresh each frame; with none, the physics part is skipped
            // but the frame still steps.
            Player player = Object.FindObjectOfType<Player>();
            Rigidbody body = player?.GetComponent<Rigidbody>();
            if (body != null && !body.isKinematic)
            {
                // One frame of gravity adds -9.81 × 0.02 = -0.1962 to the vertical speed.
                Vector3 velocity = body.velocity + new Vector3(0, -9.81f * deltaTime, 0);
                // The reach below the centre is the ball's half height 0.5 plus this frame's drop
                // and a 0.01 margin. From rest that is 0.5 + 0.0039 + 0.01 = 0.5139, enough to
                // find the floor top at 0 from y 0.5.
                float fall = Mathf.Abs(velocity.y * deltaTime) + 0.01f;
                // Landing is tested only while the ball is not rising, so the upward speed of a
                // jump is kept until it turns downward.
                if (velocity.y <= 0 && Physics.Raycast(body.transform.position, Vector3.down, out RaycastHit ground, 0.5f + fall, ~(1 << 8),
                    QueryTriggerInteraction.Ignore))
                {
                    velocity.y = 0;
                    // The ball is placed so that its underside sits on the hit point, which
                    // cancels this frame's fall and any sinking.
                    body.transform.position = new Vector3(body.transform.position.x, ground.point.y + 0.5f, body.transform.position.z);
                }
                body.velocity = velocity;
                // After a landing vy is 0, so only horizontal speed moves the ball.
                body.transform.position += velocity * deltaTime;
                // This is the spin for rolling without slipping at radius 0.5: moving at vx 1
                // gives an angular z of -2.
                body.angularVelocity = new Vector3(velocity.z, 0, -velocity.x) / 0.5f;
            }
            // Scripts run after this move, so they see the landed position and the new velocity.
            Host.Step(deltaTime);
        }
    }
}
