// Stand-in for the ALINE drawing package (namespaces Drawing and ALINE): nothing is rendered; a
// builder records each shape with its colour and line width, and hands them to
// DrawingManager.Shapes when it is disposed. The host reads and clears that list each frame.
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace Drawing
{
    public record Shape(string Kind, Color Color, float Width, float3[] Points)
    {
        public override string ToString() => $"{Kind} {Color} width {Width} {string.Join(" ", Points)}";
    }

    public static class DrawingManager
    {
        public static readonly List<Shape> Shapes = new();

        public static CommandBuilder GetBuilder(bool renderInGame) => new CommandBuilder();
    }

    public class CommandBuilder : IDisposable
    {
        readonly List<Shape> _shapes = new();
        readonly Stack<Color> _colors = new();
        readonly Stack<float> _widths = new();

        public void PushColor(Color color) => _colors.Push(color);
        public void PopColor() => _colors.Pop();
        public void PushLineWidth(float width, bool automaticJoins = true) => _widths.Push(width);
        public void PopLineWidth() => _widths.Pop();

        /// <summary>Records the two arms of the cross in the ground plane, each size long.</summary>
        public void Cross(float3 position, float size)
        {
            float h = size / 2;
            Add("Cross", position - new float3(h, 0, 0), position + new float3(h, 0, 0),
                position - new float3(0, 0, h), position + new float3(0, 0, h));
        }

        public void Line(float3 a, float3 b) => Add("Line", a, b);

        void Add(string kind, params float3[] points) =>
            _shapes.Add(new Shape(kind, _colors.TryPeek(out var c) ? c : Color.white,
                _widths.TryPeek(out var w) ? w : 1f, points));

        public void Dispose() => DrawingManager.Shapes.AddRange(_shapes);
    }
}

namespace ALINE
{
    internal static class Namespace { }
}
