/*
 * Bakes the drag values set on a GameObject into a DragSettings component on its entity, copying
 * each of the three fields unchanged.
 */
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace drag
{
    public class DragSettingsAuthoring : MonoBehaviour
    {
        public float3 DragOffset = new float3(0, 3, 0);
        public float DragFactor = 3f;
        public float DragAngularDamping = 0.9f;

        public class DragSettingsBaker : Baker<DragSettingsAuthoring>
        {
            public override void Bake(DragSettingsAuthoring authoring)
            {
                // Dynamic usage flags give the entity transform components that can change at
                // runtime.
                var entity = GetEntity(TransformUsageFlags.Dynamic);
                var draggingSettings = new DragSettings
                {
                    DragOffset = authoring.DragOffset,
                    DragFactor = authoring.DragFactor,
                    DragAngularDamping = authoring.DragAngularDamping
                };
                AddComponent(entity, draggingSettings);
            }
        }
    }
}
