/*
 * Singleton component whose epsilon and minimum-point values parameterize each DBSCAN clustering
 * pass.
 */
using Unity.Entities;
using UnityEngine;

namespace clustering
{
    public struct ClusteringSettings : IComponentData
    {
        public float Epsilon;
        public int MinPoints;
    }
}
