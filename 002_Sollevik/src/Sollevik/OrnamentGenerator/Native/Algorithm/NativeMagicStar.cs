/*
 * Traces a star-like path whose radius follows a cosine of the angle, then fills each segment of
 * that path with evenly spaced meshes. Unlike the parallel algorithms, NativeMagicStar_Job is a
 * single sequential IJob, because every element continues from the state the previous one left:
 * the current segment, its progress counter and an alternating sign. Initialize sets the start
 * point on the main thread before scheduling. Execute then walks every element of the position
 * array in order and adds positions and rotations to the shared arrays.
 */
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

using UnityEngine;

namespace Sollevik.OrnamentGenerator.Native.Algorithm
{
    public struct NativeMagicStar_Data
    {
        public float Radius;
        public int Step;
        public float Ascension;
        public float StarStep;
        public float Anti_Volatile;
        public float MagicValue_A;
        public float MagicValue_B;
        public int Ascension_Frequency;
        public int MeshLineDensity;

        /// <summary>
        /// count, oldPosition, currentPosition, step and Iteration are the job's working state;
        /// they are zeroed here and set by Initialize and Execute.
        /// </summary>
        public int count;
        public Vector3 oldPosition;
        public Vector3 currentPosition;
        public Vector3 step;
        

        public float Iteration;
        public float Alternator;
        public Vector3 RotationAlternator;
        public float AscensionAlternator; 
        

        public NativeMagicStar_Data(NativeMagicStar Native)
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

            Alternator = Native.Alternator;
            RotationAlternator = Native.RotationAlternator;
            AscensionAlternator = Native.AscensionAlternator;
            MagicValue_A = Native.MagicValue_A;
            MagicValue_B = Native.MagicValue_B;
        }
    }

    public class NativeMagicStar : NativeAlgorithm
    {
        public float Radius = 5;
        /// <summary>
        /// Angle, in degrees, that the path advances per segment.
        /// </summary>
        [Range(1, 360)] public int Step = 1;
        public float Ascension;
        public float StarStep = 1;
        [Tooltip("Multiplies: MagicStar Step. Small values like 0.01f allows finer adjustment of volatile values which makes the generator easier to controll")]
        public float Anti_Volatile = 1;
        public float MagicValue_A = 1000;
        public float MagicValue_B = 1000;
        public int Ascension_Frequency = 1;

        /// <summary>
        /// Number of meshes placed on each segment between two path points.
        /// </summary>
        [Range(1, 200)] public int MeshLineDensity = 10;

        /// <summary>
        /// Sign factor for the alternating offsets; the job starts it at 1 whatever this value is.
        /// </summary>
        [HideInInspector] public float Alternator = 0;
        public Vector3 RotationAlternator = new Vector3(1, 1, 1);
        public float AscensionAlternator = 1;

        NativeMagicStar_Job job;

        public override void Algorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {
            job = new NativeMagicStar_Job();

            job.data = new NativeArray<NativeMagicStar_Data>(1, Allocator.TempJob);
            job.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);


            job.data[0] = new NativeMagicStar_Data(this);
            job.positionData = positionData;
            job.rotationData = rotationData;
            job.scaleData = scaleData;
            job.Initialize(Generator);

            // Scheduled as one IJob rather than in parallel, so its elements are computed in order
            // on a single worker.
            handle = job.Schedule();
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
            // A change is reported when the summed settings differ from the sum kept in checkSum
            // from the previous call; RotationAlternator enters the sum as its squared length.
            float Sum = Radius + Step + Ascension + StarStep + Anti_Volatile + Ascension_Frequency + MeshLineDensity + Alternator + MagicValue_A + MagicValue_B + RotationAlternator.sqrMagnitude + AscensionAlternator;

            if (!Sum.Equals(checkSum))
            {
                checkSum = Sum;
                return true;
            }

            return false;
        }
    }

    #region JOB
    [BurstCompile]
    public struct NativeMagicStar_Job : IJob
    {
        public NativeArray<NativeMagicStar_Data> data;
        public NativeArray<NativeGenerator_Data> gdata;

        public NativeArray<Vector3> positionData;
        public NativeArray<Vector3> rotationData;
        public NativeArray<Vector3> scaleData;

        public void Initialize(OrnamentGenerator_Native generator)
        {
            NativeMagicStar_Data localdata = data[0];            
            localdata.Alternator = 1;

            // Iteration is 0 here, so iter is 0, result is cos 0 = 1 and the start point is
            // (Radius, Ascension, 0).
            float iter = (localdata.Iteration * localdata.StarStep) * localdata.Anti_Volatile;

            float distance = 0;

            // Radial factor cos(k·iter) with k = MagicValue_B·0.1 / (MagicValue_A/1000); the
            // defaults of 1000 and 1000 give k = 100.
            float result = Mathf.Cos(iter * (localdata.MagicValue_B * 0.1f) / (localdata.MagicValue_A / 1000));

            float distance2 = 1 * result;

            distance = localdata.Radius * distance2;

            localdata.currentPosition.x = distance * Mathf.Cos(iter);
            localdata.currentPosition.z = distance * Mathf.Sin(iter);
            localdata.currentPosition.y = localdata.Ascension * result;
            localdata.oldPosition = localdata.currentPosition;
            // Setting count to MeshLineDensity makes the first Execute pass compute a new segment
            // immediately.
            localdata.count = localdata.MeshLineDensity;

            data[0] = localdata;

            gdata[0] = new NativeGenerator_Data(generator);

        }

        public void Execute()
        {
            var localdata = data[0];
            
            for (int i = 0; i < positionData.Length; i++)
            {
                // A new segment begins every MeshLineDensity elements: Iteration advances by Step
                // degrees, the next path point is computed, and step holds the vector from the
                // current position to that point.
                if (localdata.count >= localdata.MeshLineDensity)
                {
                    localdata.Iteration += localdata.Step * Mathf.Deg2Rad;
                    float iter = (localdata.Iteration * localdata.StarStep) * localdata.Anti_Volatile;

                    float distance = 0;

                    float result = Mathf.Cos(iter * (localdata.MagicValue_B * 0.1f) / (localdata.MagicValue_A / 1000));

                    float distance2 = 1 * result;

                    distance = localdata.Radius * distance2;

                    localdata.currentPosition.x = distance * Mathf.Cos(iter);
                    localdata.currentPosition.z = distance * Mathf.Sin(iter);
                    localdata.currentPosition.y = localdata.Ascension * result;

                    localdata.step = localdata.currentPosition - localdata.oldPosition;
                    localdata.count = 0;
                }


                Vector3 position = localdata.oldPosition;
                // Each element moves oldPosition by one MeshLineDensity-th of the segment and
                // reaches currentPosition after MeshLineDensity elements; e.g. density 10 on a
                // segment of length 2 places meshes 0.2 apart.
                localdata.oldPosition += localdata.step / localdata.MeshLineDensity;

                Vector3 rotation = default;

                // The yaw faces along the segment direction; the alternating term tilts
                // neighbouring meshes in opposite directions.
                rotation.y = Quaternion.FromToRotation(Vector3.forward, localdata.step).eulerAngles.y + localdata.RotationAlternator.y * localdata.Alternator;

                rotation.x += localdata.Alternator * localdata.RotationAlternator.x;
                rotation.z += localdata.Alternator * localdata.RotationAlternator.z;

                localdata.count++;
                position.y += localdata.AscensionAlternator * localdata.Alternator;

                // The sign flips on every element, so with AscensionAlternator 1 the height
                // offsets run +1, -1, +1, and so on.
                localdata.Alternator *= -1;

                positionData[i] += position;
                // Values are added to the shared arrays, so the star combines with the offsets of
                // the other algorithms; scaleData is not written.
                rotationData[i] += rotation;
            }
        }

        public void CleanUp()
        {
            data.Dispose();
            gdata.Dispose();
        }
    }
    #endregion
}
