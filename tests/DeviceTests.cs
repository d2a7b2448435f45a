/*
 * Builds the example level with its player ball, runs one frame, then places one device or hazard
 * beside it, mostly at x = 10 or beyond. Each test drives the ball or a crate into the device by
 * setting position and velocity, and checks positions, states and whether the ball's object is
 * still active. Time passes only through Host.Step, which runs one frame, and Host.Run, which runs
 * a span of seconds, so each expected number follows from a speed, a delay and the elapsed time.
 * xUnit makes a new instance for each test, so the constructor builds and steps a level before
 * every test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level devices and hazards, beside the example's level.</summary>
public class DeviceTests
{
    /// <summary>
    /// Built anew for each test because xUnit creates one instance of the class per test. The tests
    /// read activeSelf on its object to tell whether a hazard has killed the ball.
    /// </summary>
    readonly Player player = Level.Build();

    /// <summary>
    /// Runs one frame before any test body, so every test starts after the level has had a frame.
    /// </summary>
    public DeviceTests() => Host.Step();

    /// <summary>
    /// Teleports the ball and sets its velocity, which is zero by default. Contacts that result
    /// from the move show up at the next Host.Step, since overlaps are found each frame.
    /// </summary>
    void MoveBall(Vector3 position, Vector3 velocity = default)
    {
        player.transform.position = position;
        player.GetComponent<Rigidbody>().velocity = velocity;
    }

    [Fact]
    public void PressureButtonActivatesItsMoveablesOnEachNewContact()
    {
        // The platform's Moveable is the button's only activatable. The ball is later set on the
        // button, half a unit above the button's center.
        var platform = Scene.Make<Rigidbody>("Platform", new Vector3(10, 0, 5)).gameObject;
        var moveable = platform.AddComponent<Moveable>().Set("_speed", 1f).Set("_targetOffset", new Vector3(0, 2, 0));
        Level.Box("Button", new Vector3(10, 0, 0), new Vector3(1, 1, 1)).AddComponent<Button>()
            .Set("_activatables", new List<IActivatable> { moveable });
        Host.Step();
        MoveBall(new Vector3(10, 0.5f, 0));
        Host.Run(0.5f);
        // At speed 1 the platform covers just under 1 of its 2 units in half a second. One more
        // second lets it reach the full offset and stop, leaving it in Pause.
        Scene.Near(new Vector3(10, 0.96f, 5), platform.transform.position);
        Host.Run(1);
        Scene.Near(new Vector3(10, 2, 5), platform.transform.position);
        Assert.Equal(Moveable.Timeline.Pause, moveable.State);

        // Deactivate brings the platform back to its start within 1.1 s. The ball then leaves the
        // button for one step and returns, and that new contact alone sets the platform moving
        // Forward again.
        moveable.Deactivate();
        Host.Run(1.1f);
        Scene.Near(new Vector3(10, 0, 5), platform.transform.position);
        MoveBall(new Vector3(0, 0.5f, 0));
        Host.Step();
        MoveBall(new Vector3(10, 0.5f, 0));
        Host.Step();
        Assert.Equal(Moveable.Timeline.Forward, moveable.State);
    }

    [Fact]
    public void MoveableAutoStartReverseLoopDelaysAndPause()
    {
        var lift = Scene.Make<Rigidbody>("Lift", new Vector3(10, 0, 0)).gameObject.AddComponent<Lift>()
            .Set("_speed", 2f).Set("_targetOffset", new Vector3(0, 0, 1)).Set("_autoStart", true)
            .Set("_autoReverse", true).Set("_startDelay", 0.2f).Set("_reverseLoopDelay", 0.3f);
        var looping = Scene.Make<Rigidbody>("Loop", new Vector3(20, 0, 0)).gameObject.AddComponent<Moveable>()
            .Set("_speed", 2f).Set("_targetOffset", new Vector3(0, 0, 1)).Set("_autoStart", true)
            .Set("_loop", true).Set("_reverseLoopDelay", 0.1f);
        // At 0.1 s the lift is still inside its 0.2 s start delay, while the loop, which has no
        // start delay, has already moved.
        Host.Run(0.1f);
        Assert.Equal(0, lift.transform.position.z);
        Assert.True(looping.transform.position.z > 0.1f);
        // By 0.8 s the lift has reached its full offset of 1. The loop has gone to its end and
        // started over rather than reversing, so it is near the start again and moving Forward.
        Host.Run(0.7f);
        Assert.Equal(1, lift.transform.position.z, 3);
        Assert.True(looping.transform.position.z < 0.5f, "the loop starts over from the start");
        Assert.Equal(Moveable.Timeline.Forward, looping.State);
        // By 1.9 s the lift has waited out its 0.3 s reverse delay, come back to z = 0 and stopped
        // in Pause.
        Host.Run(1.1f);
        Assert.Equal(0, lift.transform.position.z, 3);
        Assert.Equal(Moveable.Timeline.Pause, lift.State);

        // Pause freezes the loop partway along its track, so its z stays the same through 0.3 s of
        // running.
        looping.Pause();
        float held = looping.transform.position.z;
        Host.Run(0.3f);
        Assert.Equal(held, looping.transform.position.z);
    }

    [Fact]
    public void ConveyorPushesBodiesAlongItsYaw()
    {
        var belt = Level.Box("Conveyor", new Vector3(10, 0, 0), new Vector3(2, 1, 2));
        belt.GetComponent<BoxCollider>().isTrigger = true;
        belt.transform.eulerAngles = new Vector3(0, 90, 20);
        belt.AddComponent<Conveyor>();
        var crate = Scene.Crate(new Vector3(10, 0.5f, 0));
        Host.Run(0.2f);
        // Despite the 20° roll, the expected velocity lies flat along -z, which is where a 90° yaw
        // turns the +x axis. The crate gains 0.2 of speed in 0.2 s, with nothing along x or y.
        Scene.Near(new Vector3(0, 0, -0.2f), crate.velocity, 1e-4f);
    }

    (GameObject, ParticleSystem) Bomb(Vector3 position)
    {
        // The explosion effect starts far off at (50, 50, 50), so the tests can tell it was moved
        // to the bomb. The one-second clip sets how long the sound lasts after the blast, and
        // radius 2 decides who is close enough to be killed.
        var explosion = Scene.Make<ParticleSystem>("Explosion", new Vector3(50, 50, 50));
        var bomb = Level.Box("Bomb", position, new Vector3(1, 1, 1));
        bomb.AddComponent<AudioSource>().clip = new AudioClip { length = 1 };
        bomb.AddComponent<Bomb>().Set("explosion", explosion).Set("explosionRadius", 2f);
        return (bomb, explosion);
    }

    [Fact]
    public void BombHitHardExplodesAndKillsTheBallNearIt()
    {
        var (bomb, explosion) = Bomb(new Vector3(10, 0.5f, 0));
        var clip = bomb.GetComponent<AudioSource>().clip;
        Host.Step();
        // The ball is set overlapping the bomb and moving toward it at 5 units per second, so the
        // next step's collision counts as a hard hit.
        MoveBall(new Vector3(10, 0.5f, 0.8f), new Vector3(0, 0, -5));
        Host.Step();
        Assert.True(explosion.isPlaying);
        Assert.Equal(new Vector3(10, 0.5f, 0), explosion.transform.position);
        // This holds because the stub's == treats a destroyed object as null, even though the
        // variable still holds the reference.
        Assert.True(bomb == null);
        Assert.False(player.gameObject.activeSelf);
        // The sound outlives the bomb, from where it blew up, until its clip ends.
        var sound = Host.Components.OfType<AudioSource>().Single(s => s.clip == clip);
        Assert.True(sound.isPlaying);
        Assert.Equal(new Vector3(10, 0.5f, 0), sound.transform.position);
        // Once the clip's 1 s length has passed, the sound's object is destroyed as well, and it
        // too compares equal to null.
        Host.Run(1);
        Assert.True(sound == null);
    }

    [Fact]
    public void BombIgnoresSoftHitsAndSparesTheBallBeyondItsRadius()
    {
        var (bomb, explosion) = Bomb(new Vector3(10, 0.5f, 0));
        var crate = Scene.Crate(new Vector3(10.8f, 0.5f, 0));
        // A crate touching the bomb at 2 units per second is a soft hit, so the bomb stays.
        crate.velocity = new Vector3(-2, 0, 0);
        Host.Step();
        Assert.False(explosion.isPlaying);
        Assert.True(bomb != null);

        // The crate leaves for one step so that putting it back counts as a new contact. A pair
        // that is still touching gets no second OnCollisionEnter.
        crate.transform.position = new Vector3(15, 0.5f, 0);
        Host.Step();
        crate.transform.position = new Vector3(10.8f, 0.5f, 0);
        crate.velocity = new Vector3(-5, 0, 0);
        Host.Step();
        Assert.True(explosion.isPlaying);
        Assert.True(bomb == null);
        // The ball was never moved near the bomb, and it stays active because it lies outside the
        // 2-unit radius around (10, 0.5, 0).
        Assert.True(player.gameObject.activeSelf);
    }

    [Fact]
    public void LaserMachineKillsTheBallOnTouch()
    {
        Level.Box("Laser", new Vector3(10, 0.5f, 0), new Vector3(1, 1, 1)).AddComponent<LaserMachine>();
        Host.Step();
        Assert.True(player.gameObject.activeSelf);
        // The ball has no velocity here, so simply touching the laser machine is enough to kill
        // it, unlike the bomb, which needs a hard hit.
        MoveBall(new Vector3(10, 0.5f, 0.8f));
        Host.Step();
        Assert.False(player.gameObject.activeSelf);
    }

    (LineRenderer, ParticleSystem) Drone(Vector3 position)
    {
        // The beam is drawn by the LineRenderer on the drone's own object. The shot effect and the
        // spotlight both start at the drone's position.
        var line = Scene.Make<LineRenderer>("Drone", position);
        var shot = Scene.Make<ParticleSystem>("Shot", position);
        line.gameObject.AddComponent<LaserDrone>().Set("shotParticleSystem", shot).Set("spotlight", Scene.Make<Light>("Spot", position));
        return (line, shot);
    }

    [Fact]
    public void LaserDroneShootsTheBallItsBeamHits()
    {
        MoveBall(new Vector3(10, 0.5f, 0));
        var (line, shot) = Drone(new Vector3(10, 5, 0));
        Host.Step();
        Assert.False(line.enabled);
        Assert.True(shot.isPlaying);
        Assert.False(player.gameObject.activeSelf);
        // The beam runs from the drone to the point where it met the ball, which stands at y =
        // 0.5; that point is at y = 1, 4 units below the drone.
        Assert.Equal(line.transform.position, line.GetPosition(0));
        Assert.Equal(1, line.GetPosition(1).y, 3);
        // The shot effect faces along the beam, from its own position toward the point the beam
        // hit.
        Scene.Near((line.GetPosition(1) - shot.transform.position).normalized, shot.transform.forward, 1e-3f);
        // The beam stays off for 0.24 s after the shot and is back on by 0.28 s, so the off time
        // lies between those two values.
        Host.Run(0.24f);
        Assert.False(line.enabled);
        Host.Run(0.04f);
        Assert.True(line.enabled);
    }

    [Fact]
    public void LaserDroneHoversAndSweepsWithinItsRadius()
    {
        var (line, _) = Drone(new Vector3(10, 5, 0));
        float least = 0, most = 0;
        for (int i = 0; i < 200; i++)
        {
            Host.Step();
            // Dividing the beam by 10 gives its x and z as fractions of 10 units. The asserts then
            // require its x to stay within ±0.52 and its z to equal minus its x, so the beam
            // swings along the diagonal where x = -z.
            Vector3 position = line.transform.position, beam = (line.GetPosition(1) - position) / 10;
            Assert.InRange(position.y, 4.5f, 5.5f);
            Assert.InRange(beam.x, -0.52f, 0.52f);
            Assert.Equal(-beam.x, beam.z, 3);
            // Clamp(x, -1, least) keeps the lowest x seen so far: with least at -0.2, an x of -0.3
            // gives -0.3, while an x of 0.1 leaves it at -0.2. The line below does the same for
            // the highest x.
            least = Mathf.Clamp(beam.x, -1, least);
            most = Mathf.Clamp(beam.x, most, 1);
        }
        Assert.True(least < -0.45f && most > 0.45f, "the beam sweeps back and forth");
    }

    [Fact]
    public void PackageScannerTogglesCatchesTheBallWhenOnAndResets()
    {
        var scanner = Level.Box("Scanner", new Vector3(10, 0.5f, 0), new Vector3(1, 1, 1));
        scanner.GetComponent<BoxCollider>().isTrigger = true;
        var background = new GameObject("Background").AddComponent<Image>();
        GameObject on = new GameObject("On"), off = new GameObject("Off"), caught = new GameObject("Caught");
        var component = scanner.AddComponent<PackageScanner>().Set("textBG", background)
            .Set("textOn", on).Set("textOff", off).Set("textCaught", caught);
        void Shows(GameObject text, Color color)
        {
            // Comparing the three flags as arrays means the test also fails if a second text
            // object is active.
            Assert.Equal(new[] { text == on, text == off, text == caught }, new[] { on.activeSelf, off.activeSelf, caught.activeSelf });
            Assert.Equal(color, background.color);
        }
        Host.Step();
        Shows(on, new Color(0, 0.5f, 0, 1));
        component.Toggle();
        Shows(off, new Color(0.5f, 0.5f, 0, 1));
        MoveBall(new Vector3(10, 0.5f, 0));
        Host.Step();
        Assert.True(player.gameObject.activeSelf);

        // The ball leaves the scanner before it is switched back on, and then enters while it is
        // on.
        MoveBall(new Vector3(0, 0.5f, 0));
        Host.Step();
        component.Toggle();
        MoveBall(new Vector3(10, 0.5f, 0));
        Host.Step();
        Shows(caught, new Color(0, 0, 0, 1));
        Assert.False(player.gameObject.activeSelf);
        // The caught display lasts between 2.46 and 2.52 s before the scanner resets to on with
        // its green background.
        Host.Run(2.46f);
        Shows(caught, new Color(0, 0, 0, 1));
        Host.Run(0.06f);
        Shows(on, new Color(0, 0.5f, 0, 1));
    }

    [Fact]
    public void ScannerButtonTogglesOnAFirmPushAndSpringsBack()
    {
        var scanner = new GameObject("Scanner").AddComponent<PackageScanner>().Set("textBG", new GameObject().AddComponent<Image>())
            .Set("textOn", new GameObject()).Set("textOff", new GameObject()).Set("textCaught", new GameObject());
        var button = Level.Box("ScannerButton", new Vector3(10, 0.5f, 0), new Vector3(1, 1, 1));
        button.AddComponent<PackageScannerButton>().Set("scanner", scanner);
        var crate = Scene.Crate(new Vector3(10, 0.5f, 0.8f));
        // A push at 0.4 units per second is too soft, so the scanner stays On.
        crate.velocity = new Vector3(0, 0, -0.4f);
        Host.Step();
        Assert.Equal(PackageScanner.ScannerState.On, scanner.Get<PackageScanner.ScannerState>("_state"));

        // The crate is moved away for one step, so its return counts as a new collision.
        crate.transform.position = new Vector3(10, 0.5f, 3);
        Host.Step();
        crate.transform.position = new Vector3(10, 0.5f, 0.8f);
        // A push at 1 unit per second toggles the scanner to Off and presses the button in by 0.05
        // along the push, toward -z. Half a second later the button has sprung back to 0.
        crate.velocity = new Vector3(0, 0, -1);
        Host.Step();
        Assert.Equal(PackageScanner.ScannerState.Off, scanner.Get<PackageScanner.ScannerState>("_state"));
        Assert.Equal(-0.05f, button.transform.position.z, 4);
        Host.Run(0.5f);
        Assert.Equal(0, button.transform.position.z, 4);
    }

    [Fact]
    public void FridgeBoxOpensItsLidsOnceWhenTheBallEnters()
    {
        var fridge = Level.Box("Fridge", new Vector3(10, 0.5f, 0), new Vector3(1, 1, 1));
        fridge.GetComponent<BoxCollider>().isTrigger = true;
        var box = fridge.AddComponent<FridgeInBox>();
        var lids = new Dictionary<string, Transform>();
        foreach (var (lid, euler) in new[] { ("Left", new Vector3(0, 0, 60)), ("Right", new Vector3(0, 0, -60)),
                     ("Up", new Vector3(60, 0, 0)), ("Down", new Vector3(-60, 0, 0)) })
        {
            lids[lid] = new GameObject(lid).transform;
            lids[lid].parent = fridge.transform;
            box.Set("_lid" + lid, lids[lid].gameObject).Set("_targetRotationEulerLid" + lid, euler);
        }
        Host.Step();
        MoveBall(new Vector3(10, 0.5f, 0));
        Host.Run(0.2f);
        // After 0.2 s the left lid is partway open while the upper lid has not moved, so the lids
        // do not all start opening together.
        Assert.InRange(lids["Left"].localRotation.eulerAngles.z, 15, 30);
        Assert.Equal(Quaternion.identity, lids["Up"].localRotation);
        Host.Run(0.6f);
        Assert.InRange(lids["Left"].localRotation.eulerAngles.z, 55, 60.1f);
        // An angle of -60° reads back as 300, because eulerAngles reports angles from 0 to 360.
        // That is why the right and lower lids are checked against the range 299.9 to 305.
        Assert.InRange(lids["Right"].localRotation.eulerAngles.z, 299.9f, 305);
        Assert.InRange(lids["Up"].localRotation.eulerAngles.x, 55, 60.1f);
        Assert.InRange(lids["Down"].localRotation.eulerAngles.x, 299.9f, 305);

        // The left lid is set shut again, and the ball re-enters after one step outside. The lid
        // staying shut shows that the box opens only on the first entry.
        lids["Left"].localRotation = Quaternion.identity;
        MoveBall(new Vector3(0, 0.5f, 0));
        Host.Step();
        MoveBall(new Vector3(10, 0.5f, 0));
        Host.Run(0.6f);
        Assert.Equal(Quaternion.identity, lids["Left"].localRotation);
    }

    [Fact]
    public void RotateTurnsAboutItsAxisEitherWay()
    {
        var clockwise = Scene.Make<Rotate>("Pickup", new Vector3(10, 0, 0));
        var counter = Scene.Make<Rotate>("Pickup", new Vector3(12, 0, 0)).Set("ccw", true);
        // In 0.1 s one pickup turns +50° about y and the other -50°, which eulerAngles reports as
        // 310. Both therefore turn at 500° per second, in opposite directions.
        Host.Run(0.1f);
        Assert.Equal(50, clockwise.transform.eulerAngles.y, 2);
        Assert.Equal(310, counter.transform.eulerAngles.y, 2);
    }
}
