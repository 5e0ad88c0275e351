using System.Collections;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Sollevik.Core.Pipe.Native
{
    /// <summary>
    /// Job version of PipeExtruder: the rings are computed by PipeExtruder_Job, and the mesh is set
    /// once the job has completed. The positions are copied first, so the caller may change them
    /// while the job runs.
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    public class PipeExtruder_Native : MonoBehaviour
    {
        public float Radius = 0.1f;

        [Range(3, 32)]
        public int Sides = 8;

        public bool IsWorking { get; private set; }

        PipeExtruder_Job job;
        JobHandle handle;

        public void CreateLineMesh(ref NativeArray<Vector3> positions)
        {
            CleanMemory();

            job.points = new NativeArray<Vector3>(positions.ToArray(), Allocator.Persistent);
            job.vertices = new NativeArray<Vector3>(positions.Length * Sides, Allocator.Persistent);
            job.sides = Sides;
            job.radius = Radius;

            IsWorking = true;
            handle = job.Schedule(positions.Length, 16);
            StartCoroutine(FinishMesh());
        }

        IEnumerator FinishMesh()
        {
            while (!handle.IsCompleted)
            {
                yield return null;
            }
            handle.Complete();

            PipeExtruder.SetMesh(GetComponent<MeshFilter>(), job.vertices.ToArray(), job.points.Length, Sides);
            FreeBuffers();
        }

        public void CleanMemory()
        {
            StopAllCoroutines();
            handle.Complete();
            FreeBuffers();
        }

        void FreeBuffers()
        {
            if (job.points.IsCreated) job.points.Dispose();
            if (job.vertices.IsCreated) job.vertices.Dispose();

            IsWorking = false;
        }

        private void OnDestroy()
        {
            CleanMemory();
        }
    }
}
