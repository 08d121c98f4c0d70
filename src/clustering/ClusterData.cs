/*
 * Per-entity component holding the cluster label that UpdateClusterSystem writes each update.
 */
using Unity.Entities;

namespace clustering
{
    public struct ClusterData : IComponentData
    {
        public int ClusterId;
    }
}
