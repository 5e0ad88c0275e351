using UnityEngine;
using Unity.Collections;
using Unity.Jobs;
using Unity.Burst;

namespace Sollevik.OrnamentGenerator.Native
{
    /// <summary>
    /// Job-side copy of generator settings. Keep it blittable, so ClampRange is stored as 1 or 0
    /// instead of a bool.
    /// </summary>
    public struct NativeGenerator_Data
    {
        /// <summary>
        /// When Generating Pattern with ClampRange the pattern will have a random start and end
        /// <para> Negative Values removes mesh and create a odd Pattern </para>
        /// </summary>
        public float IterStep;

        /// <summary>
        /// Factor for 3D scaling.
        /// </summary>
        public float ScaleMultiplier;

        /// <summary>
        /// When Generating Pattern with ClampRange will have a predefined start and end. No Error is thrown if MeshCount is bigger than 1
        /// <para> </para>
        ///</summary>
        public int ClampRange;
        /// <summary>
        /// The number of Mesh this Generator create
        /// </summary>
        public int MeshCount;

        public NativeGenerator_Data(OrnamentGenerator_Native generator)
        {
            IterStep = generator.IterStep;
            ScaleMultiplier= generator.ScaleMultiplier;

            if (generator.ClampRange)
                ClampRange = 1;
            else
                ClampRange = 0;

            MeshCount = generator.MeshCount;
        }
    }


    [BurstCompile()]
    public struct SetScale_Job : IJobParallelFor
    {
        [ReadOnly()] public NativeArray<NativeGenerator_Data> gdata;

        //Scale
        public NativeArray<Vector3> scaleData;


        public void Initialize(OrnamentGenerator_Native generator)
        {
            // A TempJob allocation must be disposed through CleanUp within four frames, once the
            // job has completed.
            gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);

            gdata[0] = new NativeGenerator_Data(generator);
        }

        public void Execute(int Index)
        {
            // Writes the same uniform scale to every piece. Per-piece scale from the algorithms is
            // not applied here.
            scaleData[Index] = new Vector3(1, 1, 1) * gdata[0].ScaleMultiplier;
        }

        public void CleanUp()
        {
            gdata.Dispose();
        }
    }
}
