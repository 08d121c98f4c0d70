// Stand-in for the GimmeDOTSGeometry package: its DBSCAN clustering, written out in plain C#.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Mathematics;

namespace GimmeDOTSGeometry
{
    public static class DBSCAN
    {
        public const int NOISE_LABEL = 0;

        /// <summary>
        /// A point is a core point when at least minPoints other points lie within epsilon.
        /// Clusters grow from core points through their neighbours and are labelled 1, 2, 3... in
        /// the order they are found; points that no core point reaches keep their label.
        /// </summary>
        public static void DBSCAN3D(NativeArray<float3> positions, int minPoints, float epsilon,
            ref NativeArray<int> labels, int batchCount, Allocator allocator)
        {
            List<int> Neighbours(int i) => Enumerable.Range(0, positions.Length)
                .Where(j => j != i && Distance(positions[i], positions[j]) <= epsilon).ToList();

            var label = new int[positions.Length];
            int cluster = NOISE_LABEL;
            for (int i = 0; i < positions.Length; i++)
            {
                if (label[i] != NOISE_LABEL || Neighbours(i).Count < minPoints) continue;
                label[i] = ++cluster;
                var reached = new Queue<int>(new[] { i });
                while (reached.TryDequeue(out int p))
                {
                    List<int> neighbours = Neighbours(p);
                    if (neighbours.Count < minPoints) continue;
                    foreach (int q in neighbours.Where(q => label[q] == NOISE_LABEL))
                    {
                        label[q] = cluster;
                        reached.Enqueue(q);
                    }
                }
            }
            for (int i = 0; i < positions.Length; i++)
                if (label[i] != NOISE_LABEL) labels[i] = label[i];
        }

        static float Distance(float3 a, float3 b)
        {
            float3 d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }
}
