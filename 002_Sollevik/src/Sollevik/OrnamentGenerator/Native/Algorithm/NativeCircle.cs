/*
 * Places meshes on a circle or, with a nonzero Ascension, on a helix. NativeCircle copies its
 * inspector values into a one-element TempJob array, schedules NativeCircle_Job over every mesh
 * index and disposes the temporary arrays once the job is completed. Each job index computes its
 * angle from the generator data and adds its offset to the shared position array.
 */
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

using UnityEngine;

namespace Sollevik.OrnamentGenerator.Native.Algorithm
{
    /// <summary>
    /// Snapshot of the circle settings; ValueChanged compares snapshots with struct equality over
    /// these three fields.
    /// </summary>
    public struct NativeCircle_Data
    {
        public float Radius;
        public float Step;
        public float Ascension;

        public NativeCircle_Data(NativeCircle Native)
        {
            Radius = Native.Radius;
            Step = Native.Step;
            Ascension = Native.Ascension;
        }
    }

    public class NativeCircle : NativeAlgorithm
    {
        public float Radius = 5;
        public float Step = 1;
        public float Ascension;

        NativeCircle_Job job;
        NativeCircle_Data lastValues;

        public override void Algorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {
            job = new NativeCircle_Job();

            job.data = new NativeArray<NativeCircle_Data>(1, Allocator.TempJob);
            job.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);

            job.data[0] = new NativeCircle_Data(this);

            job.positionData = positionData;
            job.rotationData = rotationData;
            job.scaleData = scaleData;
            job.Initialize(Generator);

            // Runs in parallel over MeshCount indices with an inner batch size equal to the
            // processor count; CompleteJob finishes the stored handle.
            handle = job.Schedule(Generator.MeshCount, SystemInfo.processorCount);
        }

        protected override bool CompleteJob(bool force)
        {
            // Non-short-circuit OR; with force set, the main thread blocks until the job ends, and
            // the temporary arrays are freed only after completion.
            if (handle.IsCompleted | force)
            {
                handle.Complete();
                job.CleanUp();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares each setting with the last check.
        /// </summary>
        public override bool ValueChanged()
        {         
            NativeCircle_Data values = new NativeCircle_Data(this);

            // lastValues starts zeroed, so the first call reports a change unless all three
            // settings are zero.
            if (!values.Equals(lastValues))
            {
                lastValues = values;
                return true;
            }

            return false;
        }

        public override bool HasErrors()
        {
            // A zero radius collapses every point onto the axis, so it counts as an error and the
            // launch is skipped.
            if (Radius.Equals(0))
            {
                return true;
            }

            return false;
        }
    }

    #region Job
    [BurstCompile]
    public struct NativeCircle_Job : IJobParallelFor
    {
        [ReadOnly] public NativeArray<NativeCircle_Data> data;
        [ReadOnly] public NativeArray<NativeGenerator_Data> gdata;

        public NativeArray<Vector3> positionData;
        public NativeArray<Vector3> rotationData;
        public NativeArray<Vector3> scaleData;


        public void Initialize(OrnamentGenerator_Native generator)
        {
            gdata[0] = new NativeGenerator_Data(generator);
        }

        public void Execute(int Index)
        {
            var d = data[0];
            var g = gdata[0];

            float iter = 0;

            // Clamped: the indices are spread over one IterStep, e.g. MeshCount 100, IterStep 6.28
            // and Index 25 give iter 1.57. Otherwise iter grows by IterStep per index.
            if (g.ClampRange == 1)
            {
                iter = ((float)Index / (float)g.MeshCount) * g.IterStep;
            }
            else
            {
                iter = Index * g.IterStep;
            }

            Vector3 value = default;

            // With Step 1 and Radius 5, iter 1.57 gives x ≈ 5 and z ≈ 0; Step scales the angle, so
            // higher values wrap around the circle more times.
            value.x = Mathf.Sin(iter * d.Step) * d.Radius;
            value.z = Mathf.Cos(iter * d.Step) * d.Radius;
            value.y = d.Ascension * iter;

            // The offset is added rather than assigned, so the results of every algorithm run on
            // the same arrays accumulate.
            positionData[Index] += value;
        }

        public void CleanUp()
        {
            data.Dispose();
            gdata.Dispose();
        }
    }
    #endregion

}
