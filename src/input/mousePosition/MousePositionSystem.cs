/*
 * Keeps the MousePositionData singleton at the world-space point where the mouse ray first hits a
 * collider that passes the MousePositionFilterData filter. Each update casts from RayOrigin 1000
 * units along RayDirection, and the system does not run until the physics world and all three
 * singletons exist.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;

namespace input.mousePosition
{
    [BurstCompile]
    public partial struct MousePositionSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<PhysicsWorldSingleton>();
            state.RequireForUpdate<MouseInputData>();
            state.RequireForUpdate<MousePositionData>();
            state.RequireForUpdate<MousePositionFilterData>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var mouseInputData = SystemAPI.GetSingleton<MouseInputData>();
            var entity = SystemAPI.GetSingletonEntity<MousePositionData>();
            var mousePositionFilterData = SystemAPI.GetSingleton<MousePositionFilterData>();
            PhysicsWorld physicsWorld = SystemAPI.GetSingleton<PhysicsWorldSingleton>().PhysicsWorld;
            // This cast uses the configurable filter rather than CollisionFilter.Default, so only
            // colliders that the filter admits can set the position.
            var input = new RaycastInput()
            {
                Start = mouseInputData.RayOrigin,
                End = mouseInputData.RayOrigin + (mouseInputData.RayDirection * 1000f),
                Filter = mousePositionFilterData.CollisionFilter
            };

            if (physicsWorld.CollisionWorld.CastRay(input, out Unity.Physics.RaycastHit hit))
            {
                MousePositionData mpd = new MousePositionData()
                {
                    Position = hit.Position,
                };
                
                // The position is written only on a hit, so when the ray misses, the previous
                // position stays instead of being reset.
                SystemAPI.SetComponent(entity, mpd);
            }

        }

        [BurstCompile]
        public void OnDestroy(ref SystemState state)
        {
        }
    }
}
