// Stand-in for the transform components of Unity's Entities package (Unity.Transforms): boxes
// here only move, so a transform is a position.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    public struct LocalTransform : IComponentData
    {
        public float3 Position;
    }
}
