/*
 * Component storing a pointer ray, as origin and direction, plus a mouse-down flag.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace input
{
    public struct MouseInputData : IComponentData
    {
        public float3 RayOrigin;
        public float3 RayDirection;
        public bool MouseDown;
    }
}
