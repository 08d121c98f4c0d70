/*
 * Labels every entity that has both ClusterData and LocalTransform by running DBSCAN over their
 * positions on each update. OnUpdate copies the positions into a temporary array indexed like the
 * entity array, calls DBSCAN3D with the singleton settings, and then writes each resulting label
 * back into ClusterData at the same index. The system runs only when a ClusteringSettings entity
 * and some ClusterData exist.
 */
using GimmeDOTSGeometry;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace clustering
{
    [BurstCompile]
    public partial struct UpdateClusterSystem : ISystem
    {
        EntityQuery _query;
        ComponentLookup<LocalTransform> _transformLookup;
        ComponentLookup<ClusterData> _clusterLookup;

        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            // Skips updates until a settings entity exists, which the GetSingleton call in
            // OnUpdate relies on.
            state.RequireForUpdate<ClusteringSettings>();
            state.RequireForUpdate<ClusterData>();

            _transformLookup = state.GetComponentLookup<LocalTransform>(true);
            _clusterLookup = state.GetComponentLookup<ClusterData>(false);

            _query = SystemAPI.QueryBuilder().WithAll<ClusterData, LocalTransform>().Build();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Memory allocation strategy : temporary
            Allocator strategy = Allocator.TempJob;

            // Get targeted entities
            NativeArray<Entity> entities = _query.ToEntityArray(strategy);

            // Lookups created in OnCreate must be refreshed on each update before they are
            // indexed.
            _clusterLookup.Update(ref state);
            _transformLookup.Update(ref state);

            int entitiesCount = entities.Length;

            // Declare a new array for source
            NativeArray<float3> source = new NativeArray<float3>(entitiesCount, strategy, NativeArrayOptions.ClearMemory);

            // Initialize results
            NativeArray<int> results = new NativeArray<int>(entitiesCount, strategy, NativeArrayOptions.ClearMemory);
            // Without this loop, entries would start at zero from ClearMemory instead of the noise
            // label.
            for (int i = 0; i < entitiesCount; i++)
            {
                results[i] = DBSCAN.NOISE_LABEL;
            }

            // Get positions
            for (int i = 0; i < entitiesCount; i++)
            {
                source[i] = _transformLookup[entities[i]].Position;
            }

            // Get settings
            ClusteringSettings settings = SystemAPI.GetSingleton<ClusteringSettings>();

            // Schedule clustering
            DBSCAN.DBSCAN3D(
                source,
                settings.MinPoints,
                settings.Epsilon,
                ref results,
                512,
                strategy
            );

            // Update cluster data components
            for (int i = 0; i < entitiesCount; i++)
            {
                // Index i matches across the entities, source and results arrays, so label i
                // belongs to entity i.
                ClusterData data = _clusterLookup[entities[i]];
                data.ClusterId = results[i];
                _clusterLookup[entities[i]] = data;
            }

            // Release the TempJob arrays, which are not freed automatically.
            entities.Dispose();
            source.Dispose();
            results.Dispose();
        }

        [BurstCompile]
        public void OnDestroy(ref SystemState state)
        {
        }
    }
}
