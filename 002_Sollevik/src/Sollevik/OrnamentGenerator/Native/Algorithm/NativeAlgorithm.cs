/*
 * Base for the position algorithms that the generator runs one after another. LaunchAlgorithm
 * ignores a call while a run is active or when HasErrors reports a problem; otherwise it passes
 * the shared position, rotation and scale arrays to the overridable Algorithm, which schedules a
 * job and stores its handle. AttemptCompletion later finishes that job through CompleteJob and
 * clears the busy flag, and Reset clears the flag without touching the job.
 */
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Sollevik.OrnamentGenerator.Native.Algorithm
{
    public class NativeAlgorithm : MonoBehaviour
    {
        protected float checkSum;

        protected JobHandle handle;
        /// <summary>
        /// True from launch until AttemptCompletion or Reset clears it; any launch while it is set
        /// is ignored.
        /// </summary>
        protected bool isWorking;

        public virtual void LaunchAlgorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {
            if (isWorking)
            {
                return;
            }
            else
            {
                isWorking = true;
            }

            // The busy flag is already set at this point, so an algorithm with errors stays busy
            // until AttemptCompletion clears it through its own HasErrors check.
            if (HasErrors())
            {

                return;
            }

            Algorithm(I, ref positionData, ref rotationData, ref scaleData, Generator);
        }

        public virtual void Algorithm(float I, ref NativeArray<Vector3> positionData, ref NativeArray<Vector3> rotationData, ref NativeArray<Vector3> scaleData, OrnamentGenerator_Native Generator)
        {

        }

        public bool AttemptCompletion(bool force = false)
        {

            if (HasErrors())
            {
                isWorking = false;
                return true;
            }

            if (!isWorking)
            {               
                return true;
            }

            //Job inherited Complete method
            if (!CompleteJob(force))
            {             
                return false;
            }

            isWorking = false;

            return true;
        }

        protected virtual bool CompleteJob(bool force = false)
        {
            return true;
        }

        public virtual bool ValueChanged()
        {
            return false;
        }

        public virtual bool HasErrors()
        {
            return false;
        }
        
        public void Reset()
        {
            isWorking = false;
        }
    }
}
