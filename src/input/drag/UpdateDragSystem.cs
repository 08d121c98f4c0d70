/*
 * Tracks a press-and-drag gesture in a singleton DragStateData and marks which entities are being
 * dragged by toggling their DragFlag. Each update reads MouseInputData and branches on whether the
 * button is down. On a new press, entities the cursor is over get DragFlag enabled. On every frame
 * the button is up, enabled flags are cleared. Both paths write their changes and the new drag
 * state into one command buffer that is played back before the update returns.
 */
using ALINE;
using input.mouseOver;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace input.drag
{
    [BurstCompile]
    [UpdateAfter(typeof(MouseOverSystem))]
    public partial struct UpdateDragSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<DragStateData>();
            state.RequireForUpdate<MouseInputData>();
            
            // The singleton starts at None, so the first pressed frame counts as a new press.
            var e = state.EntityManager.CreateEntity();
            state.EntityManager.AddComponentData(e, new DragStateData
            {
                DragState = DragState.None,
            });
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // One buffer collects the flag changes and the state write, so they are applied
            // together at playback.
            var ecb = new EntityCommandBuffer(Allocator.TempJob);

            if (SystemAPI.GetSingleton<MouseInputData>().MouseDown)
            {
                OnMouseDown(ref state, ecb);
            }
            else
            {
                OnMouseUp(ref state, ecb);
            }

            ecb.Playback(state.EntityManager);
            ecb.Dispose();
        }

        private void OnMouseDown(ref SystemState state, EntityCommandBuffer ecb)
        {
            var dragState = SystemAPI.GetSingleton<DragStateData>();
            // Only the first pressed frame flags entities, so entities the cursor reaches later in
            // the same press are not picked up.
            if (dragState.DragState == DragState.Dragging)
            {
                return;
            }
            
            var job = new UpdateDraggedJob
            {
                Ecb = ecb.AsParallelWriter(),
            };
            var jobHandle = job.ScheduleParallel(state.Dependency);
            state.Dependency = jobHandle;
            // The job must finish before the buffer is played back later in this same update.
            jobHandle.Complete();

            var dragStateEntity = SystemAPI.GetSingletonEntity<DragStateData>();
            ecb.SetComponent(dragStateEntity, new DragStateData
            {
                DragState = DragState.Dragging,
            });
        }
        
        /// <summary>
        /// Runs on every frame the button is up, not only on release; with no enabled DragFlag the
        /// job records nothing.
        /// </summary>
        private void OnMouseUp(ref SystemState state, EntityCommandBuffer ecb)
        {
            var job = new ClearDraggedJob
            {
                Ecb = ecb.AsParallelWriter(),
            };
            var jobHandle = job.ScheduleParallel(state.Dependency);
            state.Dependency = jobHandle;
            jobHandle.Complete();

            var dragStateEntity = SystemAPI.GetSingletonEntity<DragStateData>();
            ecb.SetComponent(dragStateEntity, new DragStateData
            {
                DragState = DragState.None,
            });
        }

        [BurstCompile]
        public void OnDestroy(ref SystemState state)
        {
        }
        
        [BurstCompile]
        [WithPresent(typeof(DragFlag))]
        [WithAll(typeof(MouseOverFlag))]
        private partial struct UpdateDraggedJob : IJobEntity
        {
            public EntityCommandBuffer.ParallelWriter Ecb;

            /// <summary>
            /// WithPresent matches entities whose DragFlag is enabled or disabled, so a hovered
            /// entity qualifies even with its flag off.
            /// </summary>
            public void Execute(Entity entity, [EntityIndexInQuery] int index)
            {
                Ecb.SetComponentEnabled<DragFlag>(index, entity, true);
            }
        }
        
        [BurstCompile]
        [WithAll(typeof(DragFlag))]
        private partial struct ClearDraggedJob : IJobEntity
        {
            public EntityCommandBuffer.ParallelWriter Ecb;

            public void Execute(Entity entity, [EntityIndexInQuery] int index)
            {
                // WithAll matches only entities whose DragFlag is enabled, so only currently
                // dragged entities get a command.
                Ecb.SetComponentEnabled<DragFlag>(index, entity, false);
            }
        }
    }
}
