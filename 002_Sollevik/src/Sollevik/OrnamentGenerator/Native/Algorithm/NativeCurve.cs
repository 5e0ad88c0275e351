/*
 * Places meshes along a polyline of user points that is treated as a closed loop. NativeCurve
 * copies the point list into a TempJob array, schedules NativeCurve_Job over the mesh indices and
 * disposes the arrays when the job is completed. Each index maps its iteration value to a position
 * between two consecutive points and adds that position to the shared position array.
 */
using System;
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

using UnityEngine;

namespace Sollevik.OrnamentGenerator.Native.Algorithm
{
    public struct NativeCurve_Data
    {
        public float ResolitionDistance;
        public float Step;

        public NativeCurve_Data(NativeCurve Native)
        {
            ResolitionDistance = Native.ResolitionDistance;
            Step = Native.Step;
        }
    }

    public class NativeCurve : NativeAlgorithm
    {
        public float ResolitionDistance = 1;
        /// <summary>
        /// When set, a launch writes the point count into the generator's TargetMeshCount, so a
        /// later pattern uses one mesh per point.
        /// </summary>
        public bool FitMeshcount = false;
        public float Step = 1;

        public List<Vector3> Points;

        NativeCurve_Job job;
        NativeCurve_Data lastValues;

        public override void Algorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {
            if (Points == null)
            {
                Points = new List<Vector3>();
            }

            // Negative steps are folded to positive values, so the fractional point index stays
            // non-negative.
            Step = Mathf.Abs(Step);

            job = new NativeCurve_Job();

            job.data = new NativeArray<NativeCurve_Data>(1, Allocator.TempJob);
            job.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);
            job.curveData = new NativeArray<Vector3>(Points.ToArray(), Allocator.TempJob);

            job.data[0] = new NativeCurve_Data(this);
            job.positionData = positionData;
            job.rotationData = rotationData;
            job.scaleData = scaleData;
            job.Initialize(Generator);

            // With fewer than two points, no job is scheduled and this algorithm adds nothing to
            // the positions.
            if (Points.Count < 2)
            {
                return;
            }

            handle = job.Schedule(Generator.MeshCount, SystemInfo.processorCount);

            // The new count applies to a later build, because MeshCount is copied from
            // TargetMeshCount only while the generator is idle.
            if (FitMeshcount)
            {
                Generator.TargetMeshCount = Points.Count;
            }
        }

        protected override bool CompleteJob(bool force)
        {
            if (handle.IsCompleted | force)
            {
                handle.Complete();
                job.CleanUp();
                return true;
            }

            return false;
        }

        public override bool ValueChanged()
        {
            NativeCurve_Data values = new NativeCurve_Data(this);
           
            // Struct equality covers only ResolitionDistance and Step; Points and FitMeshcount are
            // not in the snapshot, so editing only those is not reported.
            if (!values.Equals(lastValues))
            {
                lastValues = values;
                return true;
            }

            return false;
        }
    }

    #region Job
    [BurstCompile]
    public struct NativeCurve_Job : IJobParallelFor
    {
        [ReadOnly] public NativeArray<NativeCurve_Data> data;
        [ReadOnly] public NativeArray<NativeGenerator_Data> gdata;

        public NativeArray<Vector3> positionData;
        public NativeArray<Vector3> rotationData;
        public NativeArray<Vector3> scaleData;
        /// <summary>
        /// The curve points are read at arbitrary indices, so the parallel-for index restriction is
        /// lifted.
        /// </summary>
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> curveData;

        public void Initialize(OrnamentGenerator_Native generator)
        {
            gdata[0] = new NativeGenerator_Data(generator);
        }

        public void Execute(int Index)
        {
            var d = data[0];
            var g = gdata[0];

            float iter = 0;

            if (g.ClampRange == 1)
            {
                iter = ((float)Index / (float)g.MeshCount) * g.IterStep;
            }
            else
            {
                iter = Index * g.IterStep;
            }

            iter = Mathf.Abs(iter);

            // tr is a fractional point index; ResolitionDistance scales how many points are passed
            // per unit of iteration.
            float tr = (iter * d.Step) * d.ResolitionDistance;

            // The modulo wraps around the loop. With 4 points and tr 5.25, first is 1, second is 2
            // and the lerp weight is 0.25. With tr 3.5, first is 3 and second wraps to 0, joining
            // the last point back to the first.
            float percent = tr % curveData.Length;
            float percent2 = (((tr) + 1) % curveData.Length);

            int first = (int)percent;
            int second = (int)percent2;

            Vector3 a = curveData[first];
            Vector3 b = curveData[second];

            // tr % 1 is the fraction between the two points; it is non-negative because iter is
            // made absolute above.
            Vector3 mix = Vector3.Lerp(a, b, (tr % 1));

            positionData[Index] += mix;
        }

        public void CleanUp()
        {
            data.Dispose();
            gdata.Dispose();
            curveData.Dispose();
        }
    }
    #endregion

}
