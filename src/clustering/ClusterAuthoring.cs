/*
 * Bakes an authored object into a movable entity holding cluster data and a per-entity URP base
 * color.
 */
using Unity.Entities;
using Unity.Rendering;
using UnityEngine;

namespace clustering
{
    public class ClusterAuthoring : MonoBehaviour

    {
        public class ClusterDataBaker : Baker<ClusterAuthoring>
        {
            public override void Bake(ClusterAuthoring authoring)
            {
                Entity entity = GetEntity(TransformUsageFlags.Dynamic);
                this.AddComponent<ClusterData>(entity);
                // The debug coloring job writes into this base color.
                this.AddComponent<URPMaterialPropertyBaseColor>(entity);
            }
        }
    }
}
