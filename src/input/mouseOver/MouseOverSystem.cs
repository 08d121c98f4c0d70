/*
 * Marks the entity under the mouse by toggling MouseOverFlag enabled bits. Each update first
 * clears the flag on every entity that has it. It then casts the mouse ray through the physics
 * world, and if the closest hit body's entity carries the flag, it re-enables that flag through a
 * command buffer played back before the update returns. At most one entity is flagged per frame,
 * and none is flagged when the ray misses.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Physics;
using UnityEngine;

namespace input.mouseOver
{
    [BurstCompile]
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    public partial struct MouseOverSystem : ISystem
    {
        private ComponentLookup<MouseOverFlag> _mouseOverFlagLookup;

        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<MouseInputData>();
            state.RequireForUpdate<MouseOverFlag>();

            state.RequireForUpdate<PhysicsWorldSingleton>();
            // This read-only lookup is used only for presence checks, and it must be refreshed
            // with Update each frame before use, as the hit branch does.
            _mouseOverFlagLookup = state.GetComponentLookup<MouseOverFlag>(isReadOnly: true);

        }

        public void OnUpdate(ref SystemState state)
        {
            // disable the mouse over flags from last frame (since we don't need to sample / apply any logic
            // to entities that aren't being hovered over)
            foreach (var mouseOverFlag in SystemAPI.Query<EnabledRefRW<MouseOverFlag>>())
            {
                mouseOverFlag.ValueRW = false;
            }
            
            var mouseInputData = SystemAPI.GetSingleton<MouseInputData>();
            var physicsWorld = SystemAPI.GetSingleton<PhysicsWorldSingleton>().PhysicsWorld;

            var ecb = new EntityCommandBuffer(Unity.Collections.Allocator.TempJob);
            
            // The ray runs 1000 units along RayDirection from RayOrigin, so with a unit direction
            // nothing farther than 1000 units can be hovered.
            var input = new RaycastInput
            {
                Start = mouseInputData.RayOrigin,
                End = mouseInputData.RayOrigin + (mouseInputData.RayDirection * 1000f),
                Filter = CollisionFilter.Default
            };

            
            var hasHitMouseOverReactable = physicsWorld.CollisionWorld.CastRay(input, out Unity.Physics.RaycastHit hit);
            if (hasHitMouseOverReactable)
            {
                Entity hitEntity = physicsWorld.Bodies[hit.RigidBodyIndex].Entity;
                _mouseOverFlagLookup.Update(ref state);

                // check if a RaycastHit entity even has a mouseOverFlag component, and enable it
                if(_mouseOverFlagLookup.HasComponent(hitEntity))
                {
                    Debug.Log("Raycast hit entity: "+hitEntity);
                    ecb.SetComponentEnabled<MouseOverFlag>(hitEntity, true);
                }
            }

            // perform the deferred / delayed entity changes
            ecb.Playback(state.EntityManager);
            ecb.Dispose();
        }
    }
}
