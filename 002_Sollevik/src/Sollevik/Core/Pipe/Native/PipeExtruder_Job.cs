using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Sollevik.Core.Pipe.Native
{
    /// <summary>
    /// One index computes the ring of one point; each index writes only its own ring.
    /// </summary>
    [BurstCompile]
    public struct PipeExtruder_Job : IJobParallelFor
    {
        [ReadOnly] public NativeArray<Vector3> points;
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> vertices;
        public int sides;
        public float radius;

        public void Execute(int index)
        {
            Vector3 previous = points[Mathf.Max(index - 1, 0)];
            Vector3 next = points[Mathf.Min(index + 1, points.Length - 1)];

            for (int s = 0; s < sides; s++)
            {
                vertices[index * sides + s] = PipeExtruder.RingPoint(previous, points[index], next, s, sides, radius);
            }
        }
    }
}
