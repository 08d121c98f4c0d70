/*
 * Runs after the cluster update and colors entities by cluster id, with id 0 painted white.
 * OnUpdate finds the largest id and builds a temporary color table with one more entry than that.
 * A parallel job then looks up each entity's color, and OnUpdate waits for it before freeing the
 * table.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Rendering;
using static Unity.Mathematics.math;

namespace clustering
{
    [BurstCompile] [UpdateAfter(typeof(UpdateClusterSystem))]
    public partial struct DebugColorClusterSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<ClusterData>();
            state.RequireForUpdate<URPMaterialPropertyBaseColor>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            int maxClusterId = 0;

            foreach (RefRO<ClusterData> clusterData in SystemAPI.Query<RefRO<ClusterData>>())
            {
                maxClusterId = max(maxClusterId, clusterData.ValueRO.ClusterId);
            }

            NativeArray<float4> colors = new NativeArray<float4>(maxClusterId + 1, Allocator.TempJob);

            for (int i = 0; i < colors.Length; i++)
            {
                // Entry i gets hue i/maxClusterId. With a largest id of 4, id 2 gets hue 0.5
                // (cyan), and id 4 gets hue 1, which wraps round to red.
                colors[i] = ColorUtils.GetColorFromFraction((float)i / maxClusterId);
            }

            var job = new AssignColorJob
            {
                Colors = colors
            };
            var handle = job.ScheduleParallel(state.Dependency);
            // The job must finish first, because the next line disposes the table that the job
            // still reads.
            handle.Complete();
            colors.Dispose();
        }

        [BurstCompile]
        public void OnDestroy(ref SystemState state)
        {
        }

        [BurstCompile]
        partial struct AssignColorJob : IJobEntity
        {
            [ReadOnly]
            public NativeArray<float4> Colors;

            public void Execute(in ClusterData clusterData, ref URPMaterialPropertyBaseColor materialProperty)
            {
                // Id 0 is set to white and never looks up the table.
                if (clusterData.ClusterId == 0)
                {
                    materialProperty.Value = new float4(1f, 1f, 1f, 1f);
                    return;
                }

                float4 color = Colors[clusterData.ClusterId];
                materialProperty.Value = color;
            }
        }
    }
}
