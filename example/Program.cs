/*
 * Builds the level and lets one frame pass so the scripts wake and start. It then hooks printouts
 * to the input, death and checkpoint events. Finally it drives a fixed sequence of axis and key
 * input, printing the ball, its velocity and the camera after each phase.
 */
using Console = System.Console;
using Math = System.Math;
using UnityEngine;

// Plays scripted input through one level and prints what happens.
Player player = Level.Build();
Rigidbody body = player.GetComponent<Rigidbody>();
// This single frame runs Awake and Start before the lookups and subscriptions below.
Level.Run(0.02f);
var input = Object.FindObjectOfType<InputManager>();
var camera = Object.FindObjectOfType<CameraBoom>();
input.ActionDown += action => Console.WriteLine($"  InputManager: {action}");
input.Exit += () => Console.WriteLine("  Exit raised");
player.OnDeath += () => Console.WriteLine($"  died at {player.transform.position}");
player.OnCheckpoint += cp => Console.WriteLine($"  checkpoint at {cp.transform.position}, colour {cp.GetComponentInChildren<MeshRenderer>().material.GetColor("_White")}");

void Show(string what) => Console.WriteLine($"{Time.time,5:0.00}s {what}: ball {player.transform.position} " +
    $"axis {player.CurrentAxis}, velocity {body.velocity.magnitude:0.00}, active {player.gameObject.activeSelf}; camera {camera.transform.position}");

// Runs frame by frame and tells when the ball is hidden or brought back.
void Run(float seconds)
{
    for (int i = 0; i < Math.Round(seconds / 0.02f); i++)
    {
        // The check wraps every single frame, so a hide or return is reported in the frame it
        // happens.
        bool wasActive = player.gameObject.activeSelf;
        Level.Run(0.02f);
        if (player.gameObject.activeSelf != wasActive)
            Console.WriteLine(wasActive ? $"{Time.time,5:0.00}s ball hidden"
                : $"{Time.time,5:0.00}s ball back at {player.transform.position}, velocity {body.velocity}");
    }
}

void Press(KeyCode key)
{
    // The key is down for exactly one frame and then released.
    Input.Set(key, true);
    Run(0.02f);
    Input.Set(key, false);
}

Show("start");
Input.SetAxis("Horizontal", 1);
Run(0.3f);
Show("Horizontal held");
Input.SetAxis("Vertical", 1);
Run(0.1f);
Show("Vertical too, the axis stays locked");
Input.SetAxis("Horizontal", 0);
Input.SetAxis("Vertical", 0);
Run(1.5f);
Show("let go, rolled out");
Input.Set("TurnLeft", true);
Run(0.1f);
Input.Set("TurnLeft", false);
Console.WriteLine($"{Time.time,5:0.00}s TurnLeft for 0.1 s: yaw {player.transform.eulerAngles.y:0}");
Press(KeyCode.Space);
Show("jumped");
Run(1);
Show("landed");
Press(KeyCode.B);
Run(0.5f);
// The mask skips the ball's layer 8, so the ray reports the first other collider within 5 units
// below the ball.
Physics.Raycast(player.transform.position, Vector3.down, out RaycastHit below, 5, ~(1 << 8));
Show($"box spawned, below the ball: {below.collider.name}");
Run(1);
Input.SetAxis("Horizontal", 1);
Run(1.5f);
Show("rolled on");
Run(2);
Input.SetAxis("Horizontal", 0);
Show("off the floor's end");
Run(5);
Console.WriteLine("Kill from a hazard:");
player.Kill();
Show("killed");
Run(2.5f);
Console.WriteLine("The inspector's KillPlayer button:");
// SendMessage calls GameManager's KillPlayer by name, as the inspector button would.
Object.FindObjectOfType<GameManager>().SendMessage("KillPlayer");
Show("killed");
Run(2.5f);
Press(KeyCode.Escape);
