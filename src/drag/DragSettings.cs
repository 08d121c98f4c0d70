/*
 * Component grouping three drag parameters: a positional offset, a factor and angular damping.
 */
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace drag
{
    public struct DragSettings : IComponentData
    {
        public float3 DragOffset;
        public float DragFactor;
        public float DragAngularDamping;
    }
}
