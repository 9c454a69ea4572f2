// Does the engine's part for the scripts: builds the scene in code, takes commands from standard
// input in the input device's place, runs fixed steps and prints the state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Example
{
    /// <summary>
    /// Makes a named object at (x, y, z) with a box collider of the given full size; Closest clamps
    /// to half of each side, so the Ground, 1 high at y = -0.5, has its top at y = 0.
    /// </summary>
    static GameObject Box(string name, float x, float y, float z, Vector3 size)
    {
        GameObject box = new GameObject(name);
        box.transform.position = new Vector3(x, y, z);
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    /// <summary>
    /// Each stop is its own GameObject at the platform's height of 0.2, so stops differ only in z;
    /// both get the same timing fields.
    /// </summary>
    static Stop Stop(float z)
    {
        Transform stop = new GameObject("Stop").transform;
        stop.position = new Vector3(0, 0.2f, z);
        return new Stop { transform = stop, travelSpeed = 2, targetTime = 0.5f, stopTime = 1 };
    }

    // The scene that the README lays out.
    public static (MovmentController player, MovingPlatform platform) Build()
    {
        // Clear comes first because every new GameObject adds itself to the engine's static list;
        // without it a second Build, as each test does, would leave the earlier scene's colliders
        // and scripts in every step.
        Engine.Clear();
        Box("Ground", 0, -0.5f, 10, new Vector3(40, 1, 60));
        Box("Right Wall", 2, 3, 10, new Vector3(1, 6, 24));
        // Only the left wall carries a Wall component, with canRun false; the right wall has none,
        // and the player's defaultWallBehaviour below sets canRun true.
        Box("Left Wall", -2, 3, 10, new Vector3(1, 6, 24)).AddComponent<Wall>().data = new WallData { canRun = false };

        GameObject platform = Box("Platform", 0, 0.2f, -3, new Vector3(2, 0.4f, 2));
        // Kinematic, so Rigidbody.Step moves it only by MovePosition, gravity never acts on it,
        // and Simulate steps it before the player.
        platform.AddComponent<Rigidbody>().isKinematic = true;
        MovingPlatform mover = platform.AddComponent<MovingPlatform>();
        mover.platform = platform;
        // The platform starts at the first stop's z of -3; the second lies 6 further along -z.
        mover.stops = new List<Stop> { Stop(-3), Stop(-9) };

        GameObject player = new GameObject("Player");
        // 1.01 puts the capsule's bottom, a radius of 0.5 below its lower sphere centre at half
        // 0.5, at y = 0.01, exactly the contact offset above the ground's top at 0.
        player.transform.position = new Vector3(0, 1.01f, 0);
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        MovmentController controller = player.AddComponent<MovmentController>();
        controller.defaultWallBehaviour = new WallData { canRun = true };
        // Each reference gets its own action, which Main and the tests drive with SetValue, Press
        // and Release.
        controller.movement = new InputActionReference();
        controller.look = new InputActionReference();
        controller.jump = new InputActionReference();
        controller.slide = new InputActionReference();
        controller.walkSpeed = 4;
        controller.sprintSpeed = 8;
        controller.acceleration = 20;
        controller.airspeed = 0.5f;
        controller.viewSens = 1;
        controller.groundDrag = 2;
        controller.viewRollSpeed = 40;
        controller.wallGrip = 0.8f;
        controller.wallJump = 1.5f;
        controller.airJumps = 1;
        controller.jumpPower = 6;
        controller.jumpCooldown = 0.2f;
        controller.airDrag = 0.5f;
        controller.slideHeight = 1;
        controller.playerHeight = 2;
        controller.jumpPitty = 0.3f;
        controller.crouchSpeed = 4;
        controller.flatThreshold = 0.7f;
        player.AddComponent<AnimationController>();

        GameObject view = new GameObject("Camera");
        view.AddComponent<Camera>();
        // The camera keeps a zero local position, so it sits at the player's centre and turns with
        // the body; pitch and roll are read from its localRotation.
        view.transform.parent = player.transform;
        return (controller, mover);
    }

    /// <summary>
    /// Reads one command per line until end of input; each run prints one state line after its
    /// steps, and a bad line prints a notice instead of stopping.
    /// </summary>
    static void Main()
    {
        (MovmentController player, MovingPlatform platform) = Build();
        int steps = 0;
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float[] numbers = new float[words.Length];
            // Parses every word after the first, shifted down one so numbers[0] is the first
            // argument; the last slot of numbers is never written.
            bool valid = words.Skip(1).Select((w, i) => float.TryParse(w, CultureInfo.InvariantCulture, out numbers[i])).All(ok => ok);
            // The key is the command word with its argument count appended, so "run 50" becomes
            // run1 and "move 0 1" becomes move2; a wrong count, a bad number or an empty line (key
            // "-1") falls to default.
            switch (valid ? words.FirstOrDefault() + (words.Length - 1) : "")
            {
                case "move2":
                    player.movement.action.SetValue(new Vector2(numbers[0], numbers[1]));
                    break;
                case "look2":
                    player.look.action.SetValue(new Vector2(numbers[0], numbers[1]));
                    break;
                case "jump0":
                    player.jump.action.Press();
                    break;
                case "slide0":
                    player.slide.action.Press();
                    break;
                case "stand0":
                    player.slide.action.Release();
                    break;
                case "run1":
                    // numbers[0] is compared as a float, so "run 2.5" does three steps; steps
                    // counts every step so far and gives the printed time.
                    for (int i = 0; i < numbers[0]; i++, steps++)
                    {
                        Engine.Step();
                    }
                    Transform body = player.transform, view = Camera.main.transform;
                    // Yaw, pitch and roll go through DeltaAngle to print in about [-180, 180]
                    // instead of eulerAngles' [0, 360); at 0.02 s a step, t = 1.00 after 50 steps.
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "t={0:F2} pos={1} vel={2} grounded={3} wallrunning={4} sliding={5} height={6:F2} yaw={7:F2} pitch={8:F2} roll={9:F2} platform={10}",
                        steps * Time.deltaTime, body.position, body.GetComponent<Rigidbody>().velocity, player.grounded, player.wallrunning, player.isSlidding,
                        body.GetComponent<CapsuleCollider>().height, Mathf.DeltaAngle(0, body.rotation.eulerAngles.y), Mathf.DeltaAngle(0, view.localRotation.eulerAngles.x),
                        Mathf.DeltaAngle(0, view.localRotation.eulerAngles.z), platform.transform.position));
                    break;
                default:
                    Console.WriteLine("skipped, not a command: " + line);
                    break;
            }
        }
    }
}
