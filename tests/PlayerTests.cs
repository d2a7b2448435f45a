/*
 * Exercises the player ball in the level that Level.Build creates: axis-locked rolling, turning,
 * key-mapped actions, box spawning, death and respawn, checkpoints and the camera boom. Each test
 * instance builds its own level in a field initializer, caches the ball's Rigidbody and the
 * GameManager, and then lets the level run 0.1 s before the test body starts. Tests drive input
 * through Input.SetAxis and Input.Set, advance time with Host.Step and Host.Run, and read private
 * manager fields through Get. The expected numbers assume a 0.02 s physics step.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The ball, its input, checkpoints, death and camera, in the example's level.</summary>
public class PlayerTests
{
    /// <summary>
    /// Field initializers run before the constructor body, so the level already exists when body
    /// and manager are looked up there.
    /// </summary>
    readonly Player player = Level.Build();
    readonly Rigidbody body;
    readonly GameManager manager;

    public PlayerTests()
    {
        body = player.GetComponent<Rigidbody>();
        manager = Object.FindObjectOfType<GameManager>();
        // Runs the level for 0.1 s, so every test starts 0.1 s into the level rather than at its
        // first frame.
        Level.Run(0.1f);
    }

    [Fact]
    public void RollLocksTheAxisPushesDampsAndFreesTheAxisWhenStill()
    {
        Input.SetAxis("Horizontal", 1);
        Host.Step();
        // Horizontal input alone locks the Right axis.
        Assert.Equal(Player.Axis.Right, player.CurrentAxis);
        // Force 1000 x 0.02 s x 0.02 s along -z, damped by the curve at that speed.
        Assert.Equal(-0.4f * 0.9672f, body.velocity.z, 3);
        // The spin about x follows the push and is −0.2 after one step.
        Assert.Equal(-0.2f, body.angularVelocity.x, 3);
        Input.SetAxis("Vertical", 1);
        Host.Step();
        // Once the axis is locked, Vertical input does not change it. Angular velocity grows to
        // −0.4 from the continued horizontal push, while velocity.x stays 0, so forward input adds
        // no motion along x.
        Assert.Equal(Player.Axis.Right, player.CurrentAxis);
        Assert.Equal(-0.4f, body.angularVelocity.x, 3);
        Assert.Equal(0, body.velocity.x, 3);

        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        // With no input, a spin of 1 for one step keeps the axis held. A spin of 0.15 then lets
        // the axis free after somewhere between 0.2 and 0.4 s, as the two checks below bracket.
        body.angularVelocity = new Vector3(1, 0, 0);
        Host.Step();
        body.angularVelocity = new Vector3(0.15f, 0, 0);
        Host.Run(0.2f);
        Assert.Equal(Player.Axis.Right, player.CurrentAxis);
        Host.Run(0.2f);
        Assert.Equal(Player.Axis.Static, player.CurrentAxis);
        // Only after the axis is Static does Vertical input lock Forward and push along +x.
        Input.SetAxis("Vertical", 1);
        Host.Run(0.04f);
        Assert.Equal(Player.Axis.Forward, player.CurrentAxis);
        Assert.True(body.velocity.x > 0);
    }

    [Fact]
    public void TurnButtonsTurnTheBallAboutY()
    {
        // 100 degrees a second, whatever the frame time.
        Input.Set("TurnLeft", true);
        // 0.5 s at 100 degrees a second gives 50.
        Host.Run(0.5f);
        Assert.Equal(50, player.transform.eulerAngles.y, 2);
        Input.Set("TurnLeft", false);
        Input.Set("TurnRight", true);
        // Turning right for 0.8 s, with 0.05 passed as Run's second argument, takes 80 degrees
        // off: 50 − 80 = −30, which reads back as 330.
        Host.Run(0.8f, 0.05f);
        Assert.Equal(330, player.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void MappedKeysRaiseActionsAndJumpOnlyWhileGrounded()
    {
        var input = Object.FindObjectOfType<InputManager>();
        var raised = new List<string>();
        // Each handler records its event, so the final list shows the order in which the events
        // fire.
        input.ActionDown += action => raised.Add("down " + action);
        input.Jump += () => raised.Add("Jump");
        input.SpawnBox += () => raised.Add("SpawnBox");
        input.Exit += () => raised.Add("Exit");
        // Space jumps while the ball is grounded: 100 × 0.02 = 2, times the expected factor 0.956,
        // gives about 1.91 upward.
        Scene.Press(KeyCode.Space);
        Assert.Equal(100 * 0.02f * 0.956f, body.velocity.y, 3);
        Host.Step();
        Scene.Press(KeyCode.B);
        Scene.Press(KeyCode.Escape);
        // Each key raises its own event first and then ActionDown with the action's name.
        Assert.Equal(new[] { "Jump", "down Jump", "SpawnBox", "down SpawnBox", "Exit", "down Exit" }, raised);

        // Lifted 3 units with its velocity cleared, the ball is not grounded, so Space leaves the
        // velocity at zero.
        player.transform.position += new Vector3(0, 3, 0);
        body.velocity = Vector3.zero;
        Host.Step();
        Scene.Press(KeyCode.Space);
        Assert.Equal(Vector3.zero, body.velocity);
    }

    /// <summary>
    /// Returns the first collider up to 10 units below the ball, skipping layer 8. With no hit, the
    /// default RaycastHit gives a null collider.
    /// </summary>
    static Collider Below(Player player)
    {
        Physics.Raycast(player.transform.position, Vector3.down, out RaycastHit hit, 10, ~(1 << 8));
        return hit.collider;
    }

    [Fact]
    public void SpawnBoxHopsThenPutsABoxUnderTheBall()
    {
        // Holding B for one 0.02 s step starts a hop faster than 7 upward. After 0.5 s, a spawned
        // box sits about 1.5 below the ball's centre.
        Input.Set(KeyCode.B, true);
        Level.Run(0.02f);
        Input.Set(KeyCode.B, false);
        Assert.True(body.velocity.y > 7);
        Level.Run(0.5f);
        Assert.Equal("Box(Clone)", Below(player).name);
        Assert.Equal(player.transform.position.y - 1.5f, Below(player).transform.position.y, 1);
    }

    [Fact]
    public void SpawnBoxMakesNoBoxWithoutRoomBelowOrFloorInRange()
    {
        // The first press is made with the ball resting on the floor. The second lifts the ball 3
        // units right after the press. Both times only the floor is found below.
        Scene.Press(KeyCode.B);
        Host.Run(0.6f);
        Assert.Equal("Floor", Below(player).name);

        Scene.Press(KeyCode.B);
        player.transform.position += new Vector3(0, 3, 0);
        Host.Run(0.6f);
        Assert.Equal("Floor", Below(player).name);
    }

    [Fact]
    public void FallingBelowTheFloorKillsAndRespawnsStillAboveTheStart()
    {
        // Placing the ball at y −4.5 kills it in one step: the ball is deactivated, and the
        // manager's canvas, the particle system and the death sound come on.
        body.velocity = new Vector3(3, -3, 0);
        player.transform.position = new Vector3(0, -4.5f, 0);
        Host.Step();
        Assert.False(player.gameObject.activeSelf);
        Assert.True(manager.Get<GameObject>("_litteredCanvas").activeSelf);
        Assert.True(Object.FindObjectOfType<ParticleSystem>().isPlaying);
        Assert.True(manager.Get<AudioSource>("deathSound").isPlaying);

        // The respawn lands between 2.1 and 2.22 s after death, at (0, 3.5, 0), with both
        // velocities cleared and the canvas hidden again.
        Host.Run(2.1f);
        Assert.False(player.gameObject.activeSelf);
        Host.Run(0.12f);
        Assert.True(player.gameObject.activeSelf);
        Assert.False(manager.Get<GameObject>("_litteredCanvas").activeSelf);
        Assert.Equal(new Vector3(0, 3.5f, 0), player.transform.position);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(Vector3.zero, body.angularVelocity);
    }

    [Fact]
    public void CheckpointCountsOnceAndMovesTheRespawn()
    {
        var checkpoint = Object.FindObjectOfType<Checkpoint>();
        var renderer = checkpoint.GetComponentInChildren<MeshRenderer>();
        var sound = manager.Get<AudioSource>("checkpointSound");
        // Moving the ball to z −8 triggers the checkpoint, which tints a per-renderer copy of the
        // material. Reading material creates that copy, so sharedMaterial keeps no colour.
        player.transform.position = new Vector3(0, 0.5f, -8);
        Host.Step();
        Assert.Equal(new Color(0, 1, 0), renderer.material.GetColor("_White"));
        Assert.Equal(new Color(0, 0.3f, 0), renderer.material.GetColor("_Black"));
        Assert.Equal(default, renderer.sharedMaterial.GetColor("_White"));
        Assert.True(sound.isPlaying);

        // With the sound stopped and the tint overwritten, leaving and re-entering the checkpoint
        // must change neither, so it counts only once.
        sound.Stop();
        renderer.material.SetColor("_White", Color.black);
        player.transform.position = new Vector3(0, 0.5f, -5);
        Host.Step();
        player.transform.position = new Vector3(0, 0.5f, -8);
        Host.Step();
        Assert.Equal(Color.black, renderer.material.GetColor("_White"));
        Assert.False(sound.isPlaying);

        // Killing the ball through the manager's KillPlayer message respawns it 2.22 s later at
        // (0, 4, −8), on the checkpoint's z.
        manager.SendMessage("KillPlayer");
        Assert.False(player.gameObject.activeSelf);
        Host.Run(2.22f);
        Assert.Equal(new Vector3(0, 4, -8), player.transform.position);
    }

    [Fact]
    public void CameraBoomFollowsFasterTheFartherTheBallIs()
    {
        var boom = Object.FindObjectOfType<CameraBoom>().transform;
        player.transform.position = new Vector3(0, 0.5f, -10);
        Vector3 before = boom.position;
        Host.Step();
        // The boom lerps toward the ball with t = 0.5 × distance / 10, so at a gap of 10 it closes
        // half the gap in one step.
        Scene.Near(Vector3.Lerp(before, player.transform.position, 0.5f * Vector3.Distance(before, player.transform.position) / 10), boom.position);
        float far = Vector3.Distance(before, boom.position);
        before = boom.position;
        // The next step starts from a smaller gap and a smaller t, so it moves less than half as
        // far. From a gap of 10, the steps are 5 and then 5 × 0.25 = 1.25, which is under 2.5.
        Host.Step();
        Assert.True(Vector3.Distance(before, boom.position) < far / 2);
    }
}
