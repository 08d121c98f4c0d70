/*
 * Bakes the GameObject's two layer masks into a Unity Physics collision filter on a dynamic
 * entity, and adds a default MousePositionData that the draw system later reads as a singleton.
 */
using Unity.Burst;
using Unity.Burst.Intrinsics;
using Unity.Transforms;
using UnityEngine;
using Unity.Entities;
using Unity.Physics;
using Unity.Mathematics;
using static input.mousePosition.MousePositionAuthoring;

namespace input.mousePosition
{
    public class MousePositionAuthoring : MonoBehaviour
    {
        [Tooltip("Which Unity layers this object should collide with")]
        public LayerMask CollidesWith;
        [Tooltip("Override this GameObject's layer")]
        public LayerMask BelongsTo;

        public class MousePositionFilterDataBaker : Baker<MousePositionAuthoring>
        {
            public override void Bake(MousePositionAuthoring authoring)
            {
                // LayerMask.value is a signed int, and the cast keeps its bit pattern, so layer 31
                // becomes the top bit of the uint mask.
                var belongsTo = (uint)authoring.BelongsTo.value;
                var collidesWith = (uint)authoring.CollidesWith.value;

                // GroupIndex 0 leaves collisions to the BelongsTo and CollidesWith bit tests
                // alone.
                var collisionFilter = new CollisionFilter
                {
                    BelongsTo = belongsTo,
                    CollidesWith = collidesWith,
                    GroupIndex = 0
                };

                var entity = GetEntity(TransformUsageFlags.Dynamic);

                var filter = new MousePositionFilterData
                {
                    CollisionFilter = collisionFilter,
                };
                AddComponent(entity, filter);
                AddComponent(entity, new MousePositionData());
            }
        }
    }
}
