// The start: a console program that plays Unity's part for the game. It makes the default world
// with the game's systems, builds the scene through the game's authoring components and bakers,
// then reads commands from standard input, one a line:
//   cube X Y Z   bakes a 1x1x1 dynamic box centred there
//   mouse X Y    moves the pointer to that screen pixel
//   press        presses the left mouse button; release lets it go
//   frames N     runs N frames, then prints the state
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using clustering;
using drag;
using Drawing;
using input;
using input.drag;
using input.mouseOver;
using input.mousePosition;
using Unity.Collections;
using Unity.Entities;
using Unity.Physics.Authoring;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Program
{
    /// <summary>The ground's layer, the only one that the mouse position ray hits.</summary>
    const int GroundLayer = 6;

    public static void Main() => Run(Lines(), Console.Out);

    static IEnumerable<string> Lines()
    {
        string line;
        while ((line = Console.ReadLine()) != null) yield return line;
    }

    /// <summary>Builds the scene, runs the command lines and prints to output; hands back the world.</summary>
    public static World Run(IEnumerable<string> lines, TextWriter output)
    {
        World world = DefaultWorldInitialization.Initialize();
        Input.mousePosition = default;
        Mouse.leftButtonPressed = false;

        var camera = new GameObject();
        camera.transform.position = new Vector3(0, 20, 0);
        var mouseInput = camera.AddComponent<MouseInput>();
        mouseInput.Camera = camera.AddComponent<Camera>();

        var ground = new GameObject { layer = GroundLayer };
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<PhysicsShapeAuthoring>().Size = new Vector3(100, 1, 100);
        BakingUtility.Bake(world, ground);

        var settings = new GameObject();
        settings.AddComponent<ClusteringSettingsAuthoring>();
        settings.AddComponent<DragSettingsAuthoring>();
        var mousePosition = settings.AddComponent<MousePositionAuthoring>();
        mousePosition.BelongsTo = ~0;
        mousePosition.CollidesWith = 1 << GroundLayer;
        BakingUtility.Bake(world, settings);

        mouseInput.SendMessage("Start");

        int frame = 0;
        foreach (string line in lines)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
            bool Is(string command, int count) => words[0] == command && n.Length == count && n.All(float.IsFinite);

            if (Is("cube", 3)) Cube(world, n[0], n[1], n[2]);
            else if (Is("mouse", 2)) Input.mousePosition = new Vector3(n[0], n[1], 0);
            else if (Is("press", 0)) Mouse.leftButtonPressed = true;
            else if (Is("release", 0)) Mouse.leftButtonPressed = false;
            else if (Is("frames", 1) && n[0] >= 0 && n[0] % 1 == 0)
            {
                for (int i = 0; i < n[0]; i++, frame++)
                {
                    DrawingManager.Shapes.Clear();
                    mouseInput.SendMessage("Update");
                    world.Update();
                }
                Print(world, frame, output);
            }
            else Console.Error.WriteLine($"cannot read: {line}");
        }
        return world;
    }

    public static Entity Cube(World world, float x, float y, float z)
    {
        var cube = new GameObject();
        cube.transform.position = new Vector3(x, y, z);
        cube.AddComponent<ClusterAuthoring>();
        cube.AddComponent<DragFlagAuthoring>();
        cube.AddComponent<MouseOverFlagAuthoring>();
        cube.AddComponent<PhysicsShapeAuthoring>();
        cube.AddComponent<PhysicsBodyAuthoring>();
        return BakingUtility.Bake(world, cube);
    }

    static void Print(World world, int frame, TextWriter output)
    {
        EntityManager em = world.EntityManager;
        T Single<T>() where T : struct, IComponentData => em.CreateEntityQuery(typeof(T)).GetSingleton<T>();
        output.WriteLine($"frame {frame}: mouse at {Single<MousePositionData>().Position}, button {(Single<MouseInputData>().MouseDown ? "down" : "up")}, {Single<DragStateData>().DragState}");
        foreach (Entity box in em.CreateEntityQuery(typeof(ClusterData)).ToEntityArray(Allocator.TempJob).ToArray())
        {
            output.WriteLine($"  {box} at {em.GetComponentData<LocalTransform>(box).Position} cluster {em.GetComponentData<ClusterData>(box).ClusterId}"
                + $" colour {em.GetComponentData<URPMaterialPropertyBaseColor>(box).Value}"
                + $" mouse over {em.IsComponentEnabled<MouseOverFlag>(box)} drag {em.IsComponentEnabled<DragFlag>(box)}");
        }
        foreach (Shape shape in DrawingManager.Shapes) output.WriteLine($"  draw {shape}");
    }
}
