/*
 * Defines two components: a float3 mouse position and a Unity Physics collision filter.
 */
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;

namespace input.mousePosition
{
    public struct MousePositionData : IComponentData
    {
        public float3 Position;
    }

    public struct MousePositionFilterData : IComponentData
    {
        public CollisionFilter CollisionFilter;
    }
}
