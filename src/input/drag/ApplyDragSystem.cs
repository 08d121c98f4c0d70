/*
 * Runs after drag updates and physics integration and pulls every entity whose DragFlag is enabled
 * toward the mouse position plus a configured offset. Each frame it overwrites linear velocity
 * rather than adding to it, damps angular velocity, and draws a red line for each pull.
 */
using Unity.Entities;
using Unity.Burst;
using Unity.Mathematics;
using Unity.Transforms;
using Unity.Physics;
using Unity.Physics.Systems;
using input.mousePosition;
using drag;
using Drawing;
using UnityEngine;

namespace input.drag
{
    [UpdateAfter(typeof(UpdateDragSystem))]
    [UpdateAfter(typeof(PhysicsSolveAndIntegrateGroup))]
    [BurstCompile]
    public partial struct ApplyDragSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<DragSettings>();
            state.RequireForUpdate<DragFlag>();
            state.RequireForUpdate<MousePositionData>();
        }

        public void OnUpdate(ref SystemState state)
        {
            var settings = SystemAPI.GetSingleton<DragSettings>();
            var mouse = SystemAPI.GetSingleton<MousePositionData>();
            float3 target = mouse.Position + settings.DragOffset;

            foreach (var (velocity, transform) in
                     SystemAPI.Query<RefRW<PhysicsVelocity>, RefRO<LocalTransform>>()
                              .WithAll<DragFlag>())
            {
                float3 entityPos = transform.ValueRO.Position;
                float3 direction = target - entityPos;

                // Speed grows with distance: an entity at (1,0,0) with target (3,0,0) and
                // DragFactor 5 gets Linear (10,0,0), and zero once at the target.
                velocity.ValueRW.Linear = direction * settings.DragFactor;
                // This compounds each frame, so 0.9 leaves about 35% of the spin after ten frames.
                velocity.ValueRW.Angular *= settings.DragAngularDamping;

                DrawDragLine(entityPos, target);
            }
        }

        void DrawDragLine(float3 start, float3 end)
        {
            // Pushes and pops are paired so this color and width do not leak into other drawing.
            var builder = DrawingManager.GetBuilder(true);
            builder.PushColor(Color.red);
            builder.PushLineWidth(2f, true);
            builder.Line(start, end);
            builder.PopLineWidth();
            builder.PopColor();
            builder.Dispose();
        }

        [BurstCompile]
        public void OnDestroy(ref SystemState state) { }
    }
}
