/*
 * Burst-compiled jobs that compute sphere, spiral and star placements into caller-owned
 * NativeArrays of positions and rotations, adding to whatever values the arrays already hold.
 * NativeSpiral and NativeStar are the component side: each copies its fields into a one-element
 * TempJob data array, fills generator data through the job's Initialize, and schedules the job.
 * CompleteJob later waits for the job and disposes only those input arrays. ValueChanged compares
 * a sum of the parameters with the stored checkSum to detect edits.
 */
using UnityEngine;
using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;

namespace Sollevik.OrnamentGenerator.Native.Algorithm
{
    /// <summary>
    /// Parallel job that computes each mesh independently from its index; data and gdata each hold
    /// one element that every index reads.
    /// </summary>
    [BurstCompile]
    public struct NativeSphere_Job : IJobParallelFor
    {
        /// inputs
        [ReadOnly]
        public NativeArray<NativeSphere_Data> data;
        [ReadOnly]
        public NativeArray<NativeGenerator_Data> gdata;
        /// cached outputs
        public NativeArray<Vector3> positionData;
        public NativeArray<Vector3> rotationData;
        public NativeArray<Vector3> scaleData;

        /// <summary>
        /// Must run after gdata is allocated; it writes the generator settings into element 0.
        /// </summary>
        public void Initialize(OrnamentGenerator_Native generator)
        {
            gdata[0] = new NativeGenerator_Data(generator);
        }
        public void Execute(int Index)
        {
            NativeSphere_Data localdata = data[0];
            NativeGenerator_Data localgdata = gdata[0];

            float I = 0;
            if (localgdata.ClampRange == 1)
                         I = (float)Index / (float)localgdata.MeshCount * localgdata.IterStep;
            else
                I = (float)Index * localgdata.IterStep;

            Vector3 value = new Vector3();

            value.x = Mathf.Cos(I * localdata.Step) * localdata.Radius * Mathf.Sin(I * (localdata.ZStep / 36));
            value.z = Mathf.Sin(I * localdata.Step) * localdata.Radius * Mathf.Sin(I * (localdata.ZStep / 36));
            value.y = Mathf.Cos(I * (localdata.ZStep / 36)) * localdata.Radius;

            // Adds to the existing output rather than overwriting it, so the arrays must be
            // prepared by the caller before scheduling.
            positionData[Index] += value;

            Vector3 rotation = Quaternion.LookRotation(value).eulerAngles;

            rotation += localdata.RotationAdditor;

            rotationData[Index] += rotation;
        }
        /// <summary>
        /// Disposes only the input arrays; the output arrays belong to the caller.
        /// </summary>
        public void CleanUp()
        {
            data.Dispose();
            gdata.Dispose();
        }


    }







    /// <summary>
    /// Parallel version of Spiral: the radius grows by SpiralPower per unit of I, and only
    /// positions are written.
    /// </summary>
    [BurstCompile]
    public struct NativeSpiral_Job : IJobParallelFor
    {
        /// inputs
        [ReadOnly]
        public NativeArray<NativeSpiral_Data> data;
        [ReadOnly]
        public NativeArray<NativeGenerator_Data> gdata;
        /// cached outputs
        public NativeArray<Vector3> positionData;
        public NativeArray<Vector3> rotationData;
        public NativeArray<Vector3> scaleData;

        public void Initialize(OrnamentGenerator_Native generator)
        {
            gdata[0] = new NativeGenerator_Data(generator);
        }
        public void Execute(int Index)
        {
            NativeSpiral_Data localdata = data[0];
            NativeGenerator_Data localgdata = gdata[0];

            float I = 0;
            if (localgdata.ClampRange == 1)
                I = (float)Index / (float)localgdata.MeshCount * localgdata.IterStep;
            else
                I = (float)Index * localgdata.IterStep;


            float radius = localdata.Radius;
            radius += I * localdata.SpiralPower;

            Vector3 value = new Vector3();
            value.x = Mathf.Sin(I * localdata.Step) * radius;
            value.z = Mathf.Cos(I * localdata.Step) * radius;
            value.y = localdata.Ascension * I;



            positionData[Index] += value;
        }
        public void CleanUp()
        {
            data.Dispose();
            gdata.Dispose();
        }


    }
    /// <summary>
    /// Blittable copy of NativeSpiral's inspector values, so the job can read them without touching
    /// the MonoBehaviour.
    /// </summary>
    public struct NativeSpiral_Data
    {
        public float Radius;
        public float Step;
        public float Ascension;
        public float SpiralPower;

        public NativeSpiral_Data(NativeSpiral Native)
        {
            Radius = Native.Radius;
            Step = Native.Step;
            Ascension = Native.Ascension;
            SpiralPower = Native.SpiralPower;
        }
    }
    /// <summary>
    /// Component front end for NativeSpiral_Job; the scheduled handle and checkSum come from the
    /// NativeAlgorithm base.
    /// </summary>
    public class NativeSpiral : NativeAlgorithm
    {
        public float Radius = 5;
        public float Step = 1;
        public float Ascension;
        public float SpiralPower;


        NativeSpiral_Job job;

        public override void Algorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {
            // Inputs are allocated with TempJob and released in CompleteJob, so every Algorithm
            // call must be followed by a CompleteJob that returns true.
            job.data = new NativeArray<NativeSpiral_Data>(1, Allocator.TempJob);
            job.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);
            job.data[0] = new NativeSpiral_Data(this);


            job.positionData = positionData;
            job.rotationData = rotationData;
            job.scaleData = scaleData;
            job.Initialize(Generator);
            // Schedules one Execute per mesh, in batches of processorCount indices, so the output
            // arrays need at least Generator.MeshCount elements.
            handle = job.Schedule(Generator.MeshCount, SystemInfo.processorCount);
        }

        /// <summary>
        /// Without force, this only finishes a job that has already completed, so callers can poll
        /// it each frame; force blocks until the job is done. Disposal comes after Complete because
        /// the job reads those inputs.
        /// </summary>
        protected override bool CompleteJob(bool force = false)
        {
            if (handle.IsCompleted || force)
            {
                handle.Complete();
                job.CleanUp();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reports a change when the sum of the parameters differs from the last stored sum, and
        /// stores the new sum.
        /// </summary>
        public override bool ValueChanged()
        {
            float tempsum = 0 + Radius + Step + Ascension + SpiralPower;

            if (!tempsum.Equals(checkSum))
            {
                checkSum = tempsum;
                return true;
            }
            return false;
        }
        /// <summary>
        /// A zero Radius is reported as an error.
        /// </summary>
        public override bool HasErrors()
        {
            if (Radius.Equals(0))
            {
                return true;
            }
            return false;
        }
    }







    /// <summary>
    /// A single, non-parallel job, because each piece depends on the running position, count and
    /// Alternator left by the previous one; the logic matches Star.ApplyAlgorithm.
    /// </summary>
    [BurstCompile]
    public struct NativeStar_Job : IJob
    {
        /// inputs
        public NativeArray<NativeStar_Data> data;
        public NativeArray<NativeGenerator_Data> gdata;
        /// cached outputs
        public NativeArray<Vector3> positionData;
        public NativeArray<Vector3> rotationData;
        public NativeArray<Vector3> scaleData;

        /// <summary>
        /// Works on a local copy of the struct and writes it back, because data[0] returns a copy
        /// of the element.
        /// </summary>
        public void Initialize(OrnamentGenerator_Native generator)
        {
            NativeStar_Data localdata = data[0];

            localdata.Alternator = 1;
            localdata.Iteration = 0;

            localdata.currentPosition.x = Mathf.Sin(localdata.Iteration) * localdata.Radius;
            localdata.currentPosition.z = Mathf.Cos(localdata.Iteration) * localdata.Radius;
            localdata.currentPosition.y = localdata.Ascension * Mathf.Sin(localdata.Iteration) * Mathf.Cos(localdata.Iteration);
            localdata.oldPosition = localdata.currentPosition;
            // Starting count at MeshLineDensity makes the first loop pass compute the first
            // segment.
            localdata.count = localdata.MeshLineDensity;
            data[0] = localdata;

            gdata[0] = new NativeGenerator_Data(generator);
        }
        public void Execute()
        {
            NativeStar_Data localdata = data[0];
            // Loops over the full length of positionData, not MeshCount, so the array length sets
            // how many pieces are produced.
            for (int i = 0; i < positionData.Length; i++)
            {
                if (localdata.count >= localdata.MeshLineDensity)
                {
                    localdata.Iteration += localdata.Step * Mathf.Deg2Rad;
                    localdata.currentPosition.x = Mathf.Sin(localdata.Iteration * localdata.StarStep * localdata.Anti_Volatile) * localdata.Radius;
                    localdata.currentPosition.z = Mathf.Cos(localdata.Iteration * localdata.StarStep * localdata.Anti_Volatile) * localdata.Radius;
                    localdata.currentPosition.y = localdata.Ascension * Mathf.Sin(localdata.Iteration * localdata.Ascension_Frequency) * Mathf.Cos(localdata.Iteration * localdata.Ascension_Frequency);
                    localdata.step = localdata.currentPosition - localdata.oldPosition;
                    localdata.count = 0;
                }
                //set output values
                Vector3 position = localdata.oldPosition;
                localdata.oldPosition += localdata.step / localdata.MeshLineDensity;

                Vector3 rotation = new Vector3();
                rotation.y = Quaternion.FromToRotation(Vector3.forward, localdata.step).eulerAngles.y + localdata.RotationAlternator.y * localdata.Alternator;
                rotation.x += localdata.Alternator * localdata.RotationAlternator.x;
                rotation.z += localdata.Alternator * localdata.RotationAlternator.z;

                //increment
                localdata.count++;
                position.y += localdata.AscensionAlternator * localdata.Alternator;

                localdata.Alternator *= -1;

                // Like the sphere job, this adds to the existing array values.
                positionData[i] += position;
                rotationData[i] += rotation;
            }
        }
        public void CleanUp()
        {
            data.Dispose();
            gdata.Dispose();
        }
    }
    /// <summary>
    /// Blittable snapshot of NativeStar's settings, plus the running path state that the job's
    /// Initialize resets.
    /// </summary>
    public struct NativeStar_Data
    {
        public float Radius;
        public int Step;
        public float Ascension;

        public float StarStep;
        public float Anti_Volatile;
        public int Ascension_Frequency;
        public int MeshLineDensity;

        public int count;
        public Vector3 oldPosition;
        public Vector3 currentPosition;
        public Vector3 step;
        public float Iteration;

        public float Alternator;
        public Vector3 RotationAlternator;
        public float AscensionAlternator;

        public NativeStar_Data(NativeStar Native)
        {
            Radius = Native.Radius;
            Step = Native.Step;
            Ascension = Native.Ascension;

            StarStep = Native.StarStep;
            Anti_Volatile = Native.Anti_Volatile;
            Ascension_Frequency = Native.Ascension_Frequency;
            MeshLineDensity = Native.MeshLineDensity;

            count = 0;
            oldPosition = new Vector3();
            currentPosition = new Vector3();
            step = new Vector3();
            Iteration = 0;

            // The copied Alternator is overwritten with 1 by NativeStar_Job.Initialize.
            Alternator = Native.Alternator;
            RotationAlternator = Native.RotationAlternator;
            AscensionAlternator = Native.AscensionAlternator;
        }
    }
    /// <summary>
    /// Component front end for NativeStar_Job; here MeshLineDensity is capped at 200, and MeshCount
    /// is not changed.
    /// </summary>
    public class NativeStar : NativeAlgorithm
    {

        public float Radius = 5;
        [Range(1, 360)]
        public int Step = 1;
        public float Ascension;

        public float StarStep = 1;
        [Tooltip("Multiplies: Star Step. Small values like 0.01f allows finer adjustment of volatile values which makes the generator easier to controll")]
        public float Anti_Volatile = 1;
        public int Ascension_Frequency = 1;
        [Range(1, 200)]
        public int MeshLineDensity = 10;


        [HideInInspector]
        public float Alternator;
        public Vector3 RotationAlternator = new Vector3(1, 1, 1);
        public float AscensionAlternator = 1;

        NativeStar_Job job;
        public override void Algorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {
            job.data = new NativeArray<NativeStar_Data>(1, Allocator.TempJob);
            job.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);
            job.data[0] = new NativeStar_Data(this);

            job.positionData = positionData;
            job.rotationData = rotationData;
            job.scaleData = scaleData;
            job.Initialize(Generator);
            // Schedules the job as a single work item on a worker thread, since the star path must
            // be built in order.
            handle = job.Schedule();
        }

        protected override bool CompleteJob(bool force = false)
        {
            if (handle.IsCompleted || force)
            {
                handle.Complete();
                job.CleanUp();
                return true;
            }
            return false;
        }


        /// <summary>
        /// RotationAlternator enters the sum through its squared length, so any change to it that
        /// keeps that length does not count as a change.
        /// </summary>
        public override bool ValueChanged()
        {
            float tempsum = 0 + Radius + Step + Ascension + StarStep + Anti_Volatile + Ascension_Frequency + MeshLineDensity + Alternator + RotationAlternator.sqrMagnitude + AscensionAlternator;

            if (!tempsum.Equals(checkSum))
            {
                checkSum = tempsum;
                return true;
            }
            return false;
        }



    }
}
