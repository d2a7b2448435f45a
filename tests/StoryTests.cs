/*
 * Plays through the story components in the built level: the carrier drone fetching and dropping
 * crates, the shredder feeding the drone and blowing up drops, the receiver loading the next
 * scene, the intro video with its skip, and the finale room. Helpers build each setup by creating
 * objects and writing the components' private fields with chained Set calls. The tests then
 * advance time with Host.Step and Host.Run. The ball's position matters: a drone with work does
 * not move while the ball is far away unless it is told to ignore the ball. Scene loads are read
 * back from SceneManager.loaded, which stays null until a load happens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>Carrier drone, shredder, package received, intro and finale.</summary>
public class StoryTests
{
    /// <summary>
    /// Built before each test. Tests move this ball to start or pause drones and to enter the
    /// finale room.
    /// </summary>
    readonly Player player = Level.Build();

    static GameObject Crate(Vector3 position) => Scene.Crate(position).gameObject;

    /// <summary>
    /// Builds a drone with speed 5 and the given crates as targets. Its grab socket sits 1 unit
    /// below it, and its drop point is 6 across and 5 down from it. The chained Set calls return
    /// the drone.
    /// </summary>
    static CarrierDrone Drone(Vector3 position, params GameObject[] targets)
    {
        var drone = Scene.Make<CarrierDrone>("Drone", position);
        var socket = new GameObject("Socket").transform;
        socket.parent = drone.transform;
        socket.localPosition = new Vector3(0, -1, 0);
        var drop = new GameObject("Drop");
        drop.transform.position = position + new Vector3(6, -5, 0);
        return drone.Set("targetObjects", targets).Set("speed", 5f).Set("attachSocket", socket.gameObject).Set("dropLocation", drop);
    }

    static void Dropped(GameObject crate, CarrierDrone drone)
    {
        // Only the horizontal distance to the drop point is checked, within 0.4. A dropped crate
        // is unparented and falls under gravity again.
        Vector3 drop = drone.Get<GameObject>("dropLocation").transform.position;
        Assert.InRange(Vector3.Distance(new Vector3(drop.x, 0, drop.z), new Vector3(crate.transform.position.x, 0, crate.transform.position.z)), 0, 0.4f);
        Assert.Null(crate.transform.parent);
        Assert.True(crate.GetComponent<Rigidbody>().useGravity);
    }

    [Fact]
    public void CarrierDroneFetchesEachPackageAndDropsIt()
    {
        GameObject first = Crate(new Vector3(22, 0.5f, 0)), second = Crate(new Vector3(22, 0.5f, 3));
        var drone = Drone(new Vector3(20, 5, 0), first, second);
        var dropped = new List<GameObject>();
        drone.OnDropPackage += dropped.Add;
        // With the ball 2 units from the drone, the drone fetches. After 1.5 s the first crate
        // hangs from the socket with gravity off.
        player.transform.position = new Vector3(18, 0.5f, 0);
        Host.Run(1.5f);
        Assert.Equal(drone.Get<GameObject>("attachSocket").transform, first.transform.parent);
        Assert.False(first.GetComponent<Rigidbody>().useGravity);
        // Eight more seconds deliver both crates, reported in target order through OnDropPackage.
        Host.Run(8);
        Assert.Equal(new[] { first, second }, dropped);
        Dropped(first, drone);
        Dropped(second, drone);
    }

    [Fact]
    public void CarrierDroneWaitsPausesForTheFarBallAndTakesNewTasks()
    {
        // The ball is left where the level puts it, too far away for the first drone to move. The
        // second drone has no targets, so it stays put even though it ignores the ball.
        var paused = Drone(new Vector3(20, 5, 0), Crate(new Vector3(22, 0.5f, 0)));
        var idle = Drone(new Vector3(40, 5, 0)).Set("ignorePlayerLocation", true);
        Host.Run(0.5f);
        Assert.Equal(new Vector3(20, 5, 0), paused.transform.position);
        Assert.Equal(new Vector3(40, 5, 0), idle.transform.position);

        GameObject task = Crate(new Vector3(42, 0.5f, 0));
        // A task given later is fetched and dropped within 4 s.
        idle.GiveNewTask(task);
        Host.Run(4);
        Dropped(task, idle);
        // Bringing the ball within 5 units sets the paused drone moving in one step.
        player.transform.position = new Vector3(15, 0.5f, 0);
        Host.Step();
        Assert.NotEqual(new Vector3(20, 5, 0), paused.transform.position);
    }

    [Fact]
    public void ShredderFeedsTheDroneAndBlowsUpDroppedCrates()
    {
        var drone = Drone(new Vector3(20, 5, 0)).Set("ignorePlayerLocation", true);
        var location = new GameObject("CrateLocation");
        location.transform.position = new Vector3(20, 0.5f, 2);
        var explosion = Scene.Make<ParticleSystem>("Explosion", Vector3.zero);
        // The shredder gets the drone, a spawn point, a crate asset to copy and an explosion.
        new GameObject("Shredder").AddComponent<Shredder>().Set("drone", drone).Set("crateLocation", location)
            .Set("crateObject", Host.Asset(Crate(Vector3.zero))).Set("explosion", explosion);
        var dropped = new List<GameObject>();
        drone.OnDropPackage += dropped.Add;
        // Steps until the drone drops its first crate, for at most 1000 steps.
        for (int i = 0; i < 1000 && dropped.Count == 0; i++) Host.Step();
        // By then the shredder has placed a new crate at the spawn point, and the drone has taken
        // it as its current object.
        GameObject next = drone.Get<GameObject>("_currentObject");
        Assert.NotEqual(dropped[0], next);
        Assert.Equal(location.transform.position, next.transform.position);
        Vector3 where = dropped[0].transform.position;

        // The dropped crate survives 2.9 s and is destroyed by 3.02 s. The explosion plays where
        // the crate was when the drop was reported.
        Host.Run(2.9f);
        Assert.True(dropped[0] != null);
        Assert.False(explosion.isPlaying);
        Host.Run(0.12f);
        Assert.True(dropped[0] == null);
        Assert.True(explosion.isPlaying);
        Assert.Equal(where, explosion.transform.position);
    }

    [Fact]
    public void PlayersCrateArrivingLoadsSampleScene()
    {
        GameObject mine = Crate(new Vector3(30, 0.5f, 3)), other = Crate(new Vector3(30, 0.5f, 6));
        // The receiver is given this crate. A different crate reaching the receiver does not
        // count.
        Level.Box("Receiver", new Vector3(30, 0.5f, 0), new Vector3(1, 1, 1)).AddComponent<PackageReceived>().Set("playerCrate", mine);
        Host.Step();
        other.transform.position = new Vector3(30, 0.5f, 0.8f);
        Host.Run(1);
        Assert.Null(SceneManager.loaded);
        // When this crate reaches the receiver, SampleScene loads between 0.48 and 0.52 s later.
        mine.transform.position = new Vector3(30, 0.5f, 0.8f);
        Host.Run(0.48f);
        Assert.Null(SceneManager.loaded);
        Host.Run(0.04f);
        Assert.Equal("SampleScene", SceneManager.loaded);
    }

    (GameObject intro, GameObject skip, Slider slider, VideoPlayer video, UnityEngine.UI.Button start) Intro()
    {
        // Builds the intro screen, a skip screen holding the slider, a video player and a start
        // button, and wires them into the intro manager. It then steps once so the manager starts.
        var intro = new GameObject("IntroUI");
        var skip = new GameObject("SkipUI");
        var slider = new GameObject("Slider").AddComponent<Slider>();
        slider.transform.parent = skip.transform;
        var video = new GameObject("Video").AddComponent<VideoPlayer>();
        var start = new GameObject("Start").AddComponent<UnityEngine.UI.Button>();
        new GameObject("IntroManager").AddComponent<IntroManager>().Set("_introUI", intro).Set("_skipUI", skip)
            .Set("_videoPlayer", video).Set("_startGameButton", start);
        Host.Step();
        return (intro, skip, slider, video, start);
    }

    [Fact]
    public void IntroPlaysTheVideoAndHoldingAKeyTwoSecondsSkipsToTheFirstLevel()
    {
        var (intro, skip, slider, video, start) = Intro();
        // Start hides the intro screen and plays the video.
        start.onClick.Invoke();
        Assert.False(intro.activeSelf);
        Assert.True(video.isPlaying);
        // Holding Space for 2 s shows the skip screen with the slider at half. Releasing Space
        // hides the skip screen.
        Input.Set(KeyCode.Space, true);
        Host.Run(2);
        Assert.True(skip.activeSelf);
        Assert.Equal(0.5f, slider.value, 1);
        Input.Set(KeyCode.Space, false);
        Host.Step();
        Assert.False(skip.activeSelf);

        // Holding Escape fills the slider. Just past 2 s, the video stops and is disabled and the
        // skip screen hides. The scene loads one step later, not at once.
        Input.Set(KeyCode.Escape, true);
        Host.Run(2);
        Assert.True(video.isPlaying);
        Assert.InRange(slider.value, 0.98f, 1);
        Host.Run(0.02f);
        Assert.False(video.isPlaying);
        Assert.False(video.enabled);
        Assert.False(skip.activeSelf);
        Assert.Null(SceneManager.loaded);
        Host.Step();
        Assert.Equal("Main01", SceneManager.loaded);
    }

    [Fact]
    public void IntroLoadsTheFirstLevelWhenTheVideoEnds()
    {
        var (_, skip, _, video, start) = Intro();
        start.onClick.Invoke();
        Host.Run(1.5f);
        // Stopping the video counts as its end: the same shutdown follows, and Main01 loads a step
        // later.
        video.Stop();
        Host.Step();
        Assert.False(video.enabled);
        Assert.False(skip.activeSelf);
        Host.Step();
        Assert.Equal("Main01", SceneManager.loaded);
    }

    (GameObject room, Image screen, Camera camera, Rigidbody dummy) Finale()
    {
        // Builds a trigger room turned 90 degrees about y, with sound and animation, a hidden
        // black screen and an inactive camera inside it. It also makes an inactive dummy body at x
        // 28 and an explosion asset, and gives the room component the dummy and the explosion.
        var room = Level.Box("Room", new Vector3(30, 0.5f, 0), new Vector3(4, 2, 4));
        room.GetComponent<BoxCollider>().isTrigger = true;
        room.transform.eulerAngles = new Vector3(0, 90, 0);
        room.AddComponent<AudioSource>();
        room.AddComponent<Animation>();
        var screen = new GameObject("BlackScreen").AddComponent<Image>();
        screen.enabled = false;
        screen.transform.parent = room.transform;
        var camera = new GameObject("RoomCamera").AddComponent<Camera>();
        camera.transform.parent = room.transform;
        camera.gameObject.SetActive(false);
        var dummy = Scene.Make<Rigidbody>("Dummy", new Vector3(28, 0.5f, 0));
        dummy.gameObject.SetActive(false);
        var explosion = Host.Asset(new GameObject("Explosion"));
        explosion.AddComponent<ParticleSystem>();
        room.AddComponent<BezosRoom>().Set("_dummyRigidbody", dummy).Set("_explosionPrefab", explosion);
        Host.Step();
        return (room, screen, camera, dummy);
    }

    [Fact]
    public void FinaleRollsTheDummyExplodesItAndLoadsCredits()
    {
        var (room, screen, camera, dummy) = Finale();
        // Rolling the ball into the room's trigger shows the black screen fully opaque at once.
        player.transform.position = new Vector3(30, 0.5f, 0);
        Host.Step();
        Assert.True(screen.enabled);
        Assert.Equal(1, screen.canvasRenderer.GetAlpha());
        Assert.Equal(Color.black, screen.color);
        // After 0.1 s the animation plays and the ball is made kinematic and deactivated. The
        // camera boom is gone, the room camera is main, the dummy is active, and the screen has
        // faded to 0.
        Host.Run(0.1f);
        Assert.True(room.GetComponent<Animation>().isPlaying);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Assert.False(player.gameObject.activeSelf);
        Assert.False(Object.FindObjectOfType<CameraBoom>() != null);
        Assert.Equal(camera, Camera.main);
        Assert.True(dummy.gameObject.activeSelf);
        Assert.Equal(0, screen.canvasRenderer.GetAlpha());

        Host.Run(2.9f);
        // The dummy's speed along x is expected near 300 × 0.02 × 0.02 × 90 = 10.8, within 0.15.
        Scene.Near(new Vector3(300 * 0.02f * 0.02f * 90, 0, 0), dummy.velocity, 0.15f);
        // Moved to x 33, the dummy explodes there within 2.5 s. A step later the room's sound
        // plays, the dummy is destroyed and the screen is opaque again.
        dummy.transform.position = new Vector3(33, 0.5f, 0);
        Host.Run(2.5f);
        var explosion = Object.FindObjectOfType<ParticleSystem>();
        Assert.True(explosion.isPlaying);
        Assert.Equal(new Vector3(33, 0.5f, 0), explosion.transform.position);
        Host.Step();
        Assert.True(room.GetComponent<AudioSource>().isPlaying);
        Assert.True(dummy == null);
        Assert.Equal(1, screen.canvasRenderer.GetAlpha());
        // Credits loads between 1.9 and 2.04 s after that.
        Host.Run(1.9f);
        Assert.Null(SceneManager.loaded);
        Host.Run(0.14f);
        Assert.Equal("Credits", SceneManager.loaded);
    }

    [Fact]
    public void FinaleTestAnimationReplaysFromTheDummysStartAndKeepsIt()
    {
        var (room, _, _, dummy) = Finale();
        dummy.transform.position = new Vector3(40, 0.5f, 0);
        // TestAnimation puts the dummy back at its start, (28, 0.5, 0), and runs the sequence
        // again. After 8 s the dummy still exists rather than being destroyed, and Credits still
        // loads.
        room.SendMessage("TestAnimation");
        Assert.Equal(new Vector3(28, 0.5f, 0), dummy.transform.position);
        Host.Run(8);
        Assert.True(dummy != null);
        Assert.Equal("Credits", SceneManager.loaded);
    }
}
