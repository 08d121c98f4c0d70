// Stand-in for the Unity engine (UnityEngine): game objects with their components, a plain
// top-down camera, the mouse position that the host sets, and the small value types that the game
// uses. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Reflection;
using Unity.Mathematics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color cyan => new Color(0, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);

        public override string ToString() => $"RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000})";
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input
    {
        /// <summary>The pointer's screen pixel, set by the host.</summary>
        public static Vector3 mousePosition;
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    public class Texture2D { }

    public class ScriptableObject { }

    public class Transform
    {
        public Vector3 position;
    }

    public class GameObject
    {
        internal readonly List<MonoBehaviour> Components = new();
        public readonly Transform transform = new();
        public int layer;

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }
    }

    public class MonoBehaviour
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>Calls the method of that name, private ones too, on each component of the object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour component in gameObject.Components)
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(component, null);
        }
    }

    public class Camera : MonoBehaviour
    {
        /// <summary>
        /// A plain top-down orthographic camera: pixel (x, y) starts a ray at the camera's
        /// position plus (x, 0, y), one pixel one world unit, pointing straight down.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray
        {
            origin = (float3)transform.position + new float3(position.x, 0, position.y),
            direction = new Vector3(0, -1, 0),
        };
    }
}
