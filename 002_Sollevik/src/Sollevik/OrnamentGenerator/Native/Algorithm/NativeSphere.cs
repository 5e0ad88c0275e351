/*
 * Collects the sphere settings into a one-element TempJob array, together with the generator data,
 * and schedules NativeSphere_Job in parallel over every mesh index against the shared position,
 * rotation and scale arrays. CompleteJob finishes the job and disposes its temporary arrays. A sum
 * of the settings serves as change detection, and a zero radius blocks the launch.
 */
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

using UnityEngine;

using static Unity.Mathematics.math;

namespace Sollevik.OrnamentGenerator.Native.Algorithm
{
    public struct NativeSphere_Data
    {
        public float Radius;
        public float Step;
        public float Ascension;
        public float ZStep;
        /// <summary>
        /// Copied by value into the job data along with the other four settings.
        /// </summary>
        public Vector3 RotationAdditor;

        public NativeSphere_Data(NativeSphere Native)
        {
            Radius = Native.Radius;
            Step = Native.Step;
            Ascension = Native.Ascension;  
            ZStep = Native.ZStep;
            RotationAdditor = Native.RotationAdditor;
        }
    }

    /// <summary>
    /// Parameters are gathered here for NativeSphere_Job, which is in NativeMagicMesh.cs.
    /// </summary>
    public class NativeSphere : NativeAlgorithm
    {
        public float Radius = 5;
        public float Step = 1;        
        public float Ascension;
        public float ZStep = 0.036f;
        public Vector3 RotationAdditor = new Vector3(0, 0, 0);

        NativeSphere_Job job;

        public override void Algorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {
            job = new NativeSphere_Job();

            job.data = new NativeArray<NativeSphere_Data>(1, Allocator.TempJob);
            job.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);

            job.data[0] = new NativeSphere_Data(this);
            job.positionData = positionData;
            job.rotationData = rotationData;
            job.scaleData = scaleData;

            job.Initialize(Generator);
            // Inner batch size equals the processor count; CompleteJob finishes the stored handle.
            handle = job.Schedule(Generator.MeshCount, SystemInfo.processorCount);
        }

        protected override bool CompleteJob(bool force = false)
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
            // A change is reported when this sum differs from the previous one stored in checkSum.
            float Sum = Radius + Step + Ascension + ZStep + RotationAdditor.x + RotationAdditor.y + RotationAdditor.z;

            if (!Sum.Equals(checkSum))
            {
                checkSum = Sum;
                return true;
            }

            return false;
        }

        public override bool HasErrors()
        {
            // A radius of 0 counts as an error, so LaunchAlgorithm schedules nothing and
            // AttemptCompletion clears the busy flag.
            if (Radius.Equals(0))
            {
                return true;
            }

            return false;
        }
    }
}
