using Console = System.Console;
using UnityEngine;

// Plays scripted input through one level and prints what happens.
Player player = Level.Build();
Level.Run(0.02f);
var input = Object.FindObjectOfType<InputManager>();
var camera = Object.FindObjectOfType<CameraBoom>();
Rigidbody body = player.GetComponent<Rigidbody>();
input.ActionDown += action => Console.WriteLine($"  InputManager: {action}");
input.Exit += () => Console.WriteLine("  Exit raised");
player.OnDeath += () => Console.WriteLine($"  died at {player.transform.position}");
player.OnCheckpoint += cp => Console.WriteLine($"  checkpoint at {cp.transform.position}, colour {cp.GetComponentInChildren<MeshRenderer>().material.GetColor("_White")}");

void Show(string what) => Console.WriteLine($"{Time.time,5:0.00}s {what}: ball {player.transform.position} " +
    $"axis {player.CurrentAxis}, velocity {body.velocity.magnitude:0.00}, active {player.gameObject.activeSelf}; camera {camera.transform.position}");

void Press(KeyCode key)
{
    Input.Set(key, true);
    Level.Run(0.02f);
    Input.Set(key, false);
}

Show("start");
Input.SetAxis("Horizontal", 1);
Level.Run(0.3f);
Show("Horizontal held");
Input.SetAxis("Vertical", 1);
Level.Run(0.1f);
Show("Vertical too, the axis stays locked");
Input.SetAxis("Horizontal", 0);
Input.SetAxis("Vertical", 0);
Level.Run(1.5f);
Show("let go, rolled out");
Input.Set("TurnLeft", true);
Level.Run(0.1f);
Input.Set("TurnLeft", false);
Console.WriteLine($"{Time.time,5:0.00}s TurnLeft for 5 frames: yaw {player.transform.eulerAngles.y:0}");
Press(KeyCode.Space);
Show("jumped");
Level.Run(1);
Show("landed");
Press(KeyCode.B);
Level.Run(0.5f);
Physics.Raycast(player.transform.position, Vector3.down, out RaycastHit below, 5, ~(1 << 8));
Show($"box spawned, below the ball: {below.collider.name}");
Level.Run(1);
Input.SetAxis("Horizontal", 1);
Level.Run(1.5f);
Show("rolled on");
Level.Run(2);
Input.SetAxis("Horizontal", 0);
Show("off the floor's end");
Level.Run(5);
Show("respawned above the checkpoint");
player.Kill();
Show("killed by a hazard");
Level.Run(2.5f);
Show("back");
Object.FindObjectOfType<GameManager>().SendMessage("KillPlayer");
Level.Run(2.5f);
Show("back after the inspector's KillPlayer");
Press(KeyCode.Escape);
