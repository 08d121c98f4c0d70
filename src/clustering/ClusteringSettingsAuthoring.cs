/*
 * Shows clustering parameters in the Inspector and bakes them into one ClusteringSettings
 * component on an entity with no transform.
 */
using Unity.Entities;
using UnityEngine;

namespace clustering
{
    public class ClusteringSettingsAuthoring : MonoBehaviour

    {
        [Tooltip("Minimum number of neighbors to form a cluster")] [Min(1)]
        public int MinNeighbors = 1;

        [Tooltip("Distance threshold to consider points as neighbors")] [Min(0f)]
        public float Epsilon = 2.5f;

        public class ClusteringSettingsBaker : Baker<ClusteringSettingsAuthoring>
        {
            public override void Bake(ClusteringSettingsAuthoring authoring)
            {
                Entity entity = GetEntity(TransformUsageFlags.None);
                // MinNeighbors is stored as MinPoints. The Min attributes only limit Inspector
                // input, and nothing here clamps the baked values.
                this.AddComponent(entity, new ClusteringSettings
                {
                    Epsilon = authoring.Epsilon,
                    MinPoints = authoring.MinNeighbors,
                });
            }
        }
    }
}
