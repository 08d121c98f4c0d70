// Stand-in for Unity's Entities Graphics package (Unity.Rendering): the per-entity base colour
// that a renderer would read. Nothing is rendered.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Rendering
{
    public struct URPMaterialPropertyBaseColor : IComponentData
    {
        public float4 Value;
    }
}
