/*
 * Builds an ornament from many copies of a base mesh. A scale job fills the per-mesh scales, each
 * attached algorithm in turn adds positions and rotations into the finisher's shared arrays, and
 * an optional pipe extruder builds a line mesh from the positions. The finisher job then turns all
 * per-mesh data into vertex arrays, which the combiner writes into mesh slot 0. In the editor this
 * runs synchronously from CreatePattern while the object is selected and AutoUpdate is set; in
 * play mode CreatePattern starts the RealTimeBuilding coroutine, which yields frames while jobs
 * run. OrnamentGenerator_NativeUpdater polls the algorithms for setting changes and regenerates
 * the pattern.
 */
using Sollevik.Core.LMS;
using Sollevik.Core.Pipe.Native;
using Sollevik.OrnamentGenerator.Native.Algorithm;

using System.Collections;
using System.Runtime.CompilerServices;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;

using UnityEngine;

using static Unity.Mathematics.math;

namespace Sollevik.OrnamentGenerator.Native
{
    /// <summary>
    /// Start and OnDestroy also run in the editor, so native buffers are allocated and freed there
    /// as well.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(NativeMeshCombiner))]
    public class OrnamentGenerator_Native : MonoBehaviour
    {
        #region Generator Data
        public Mesh BasicShape;
        public NativeAlgorithm[] Algorithms;

        /// <summary>
        /// Requested count; MeshCount follows it only while no build is running, so arrays are
        /// never resized in the middle of a build.
        /// </summary>
        public int TargetMeshCount;
        public float IterStep = 1;
        public float ScaleMultiplier = 1;
        /// <summary>
        /// Chooses how iteration values are spread: over the whole mesh count when set, or at a
        /// fixed spacing per mesh otherwise (see GetIteration).
        /// </summary>
        public bool ClampRange = false;
        public bool ignoreWarnings = false;

        public string Warnings;
        public string Errors;

        public bool AutoUpdate = false;
        public bool HasCollision = true;
        public bool NoCrystals = false;

        [Tooltip("Reloads the crystal structure on startup. Could be required when Mesh information is not saved into the scene file.")]
        public bool ReloadOnStart = false;

        public OrnamentCrystal_NativeFinisher finisher;

        protected int instanceID;

        #endregion

        #region Native Mesh Generation
        /// <summary>
        /// Count the current build uses for array sizes and job lengths.
        /// </summary>
        public int MeshCount { get;  private set; }
        public bool isWorking { get;  private set; } = false;
        public NativeMeshCombiner combiner;

        PipeExtruder_Native pipextruder;
        Mesh usedMesh;

        JobHandle handle;
        int algorithmIndex;

        #endregion

        /// <summary>
        /// Editor update path, called while the object is selected in the scene view.
        /// </summary>
        public virtual void OnDrawGizmosSelected()
        {                       
            //Not working prevents to change Meshcount. hotfix meshcount
            if (!isWorking)
            {
                MeshCount = TargetMeshCount;
            }

            // One-shot skip: a set playmodeChanged suppresses a single update and is then cleared.
            if (playmodeChanged)
            {
                playmodeChanged = false;
                return;
            }

            if (Application.isPlaying)
            {
                return;
            }


            // Components are fetched again on each call, so algorithms added or removed in the
            // inspector are picked up; they run in component order.
            Algorithms = GetComponents<NativeAlgorithm>();
            combiner = GetComponent<NativeMeshCombiner>();
            pipextruder = GetComponent<PipeExtruder_Native>();

            if (AutoUpdate)
            {
                CreatePattern();               
            }
        }

        public virtual void CreatePattern()
        {         
            //Not working prevents to change Meshcount. hotfix meshcount
            if (!isWorking)
            {
                MeshCount = TargetMeshCount;
            }
                            
            // Errors stop generation before any buffer is touched; warnings stop it too unless
            // ignoreWarnings is set.
            if (ErrorHandling())
            {
                return;
            }

            if (!ignoreWarnings)
            {
                if (GenerationNotSafety())
                {
                    return;
                }
            }

            if (Application.isPlaying)
            {            
                // Only one coroutine build runs at a time; a request during a build is dropped,
                // and the updater asks again on a later tick.
                if (isWorking)
                {
                    return;
                }

                StartCoroutine("RealTimeBuilding");
                return;
            }
            else
            {
                // Buffers are rebuilt when they were never created or the count changed, or when
                // the base shape changed or its vertex array is missing; otherwise they are
                // reused.
                if ( !finisher.meshCount.IsCreated || MeshCount != finisher.meshCount[0] )
                {                                       
                    finisher.CleanUp(true);
                    finisher.SetMeshShape(BasicShape);
                    finisher.Initialize(MeshCount);
                }
                else if ( usedMesh != BasicShape || usedMesh == null || !finisher.mesh_verticeArray.IsCreated)
                {                   
                    finisher.CleanUp(true);
                    finisher.SetMeshShape(BasicShape);
                    finisher.Initialize(MeshCount);
                    usedMesh = BasicShape;
                }            
            }

            #region Rotation Scale and Position Job execution
            SetScale_Job job = new SetScale_Job();
            job.Initialize(this);
            job.scaleData = finisher.scaleData;

            // Completed at once, because the scales must exist before the algorithms and the
            // finisher read the arrays.
            JobHandle scaleHandle = job.Schedule(MeshCount, SystemInfo.processorCount);
            scaleHandle.Complete();

            job.CleanUp();

            calculatePointData();

            if (pipextruder)
            {
                pipextruder.CreateLineMesh(ref finisher.positionData);
            }
            #endregion

            #region Crystal Creation Job execution
            // The finisher reads the generator settings through a one-element TempJob array, which
            // is freed right after the synchronous completion.
            finisher.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);
            finisher.gdata[0] = new NativeGenerator_Data(this);
            var task = finisher.Schedule(MeshCount, SystemInfo.processorCount);
            task.Complete();
          
            finisher.gdata.Dispose();            
            #endregion

            if (!NoCrystals)
            {
                // Slot 0 holds the crystal mesh; with NoCrystals set, that slot is emptied
                // instead.
                combiner.CreateMeshFromNative(ref finisher.verticeArray, ref finisher.triangleArray, ref finisher.uvArray, ref finisher.tangentsArray, ref finisher.normalsArray, 0);
            }
            else
            {
                combiner.RemoveMeshAtSlot(0);
            }
        }   

        /// <summary>
        /// With ClampRange, IterStep is split over all meshes, e.g. IterStep 2 and MeshCount 200
        /// give 0.01, and a MeshCount of 0 makes the float division yield infinity. Otherwise each
        /// mesh gets a fixed 0.01·IterStep.
        /// </summary>
        public float GetIteration()
        {      
           if (ClampRange)
            {   
                return (1.0f  / MeshCount) * IterStep;                       
            }
           else
            {             
                return (1.0f * IterStep) * 0.01f;           
            }
        }

        protected void calculatePointData()
        {
            // Each algorithm is forced to finish before the next one launches, so no two jobs
            // write the shared arrays at once and their offsets add up in component order.
            int Realcount = MeshCount;
            foreach (var algorithm in Algorithms)
            {

                if (!ClampRange)
                {
                    algorithm.LaunchAlgorithm((0.01f * IterStep), ref finisher.positionData, ref finisher.rotationData, ref finisher.scaleData, this);
                }
                else
                {                 
                    algorithm.LaunchAlgorithm((1f / Realcount) * IterStep, ref finisher.positionData, ref finisher.rotationData, ref finisher.scaleData, this);
                }

                algorithm.AttemptCompletion(true);
            }
        }

        public IEnumerator RealTimeBuilding()
        {
            // Set for the whole coroutine; it freezes MeshCount and makes CreatePattern ignore
            // further play-mode requests.
            isWorking = true;
            


            if (!finisher.meshCount.IsCreated || MeshCount != finisher.meshCount[0])
            {               
                finisher.CleanUp(true);
                finisher.SetMeshShape(BasicShape);
                finisher.Initialize(MeshCount);
            }
            else if (usedMesh != BasicShape || usedMesh == null || !finisher.mesh_verticeArray.IsCreated)
            {              
                finisher.CleanUp(true);
                finisher.SetMeshShape(BasicShape);
                finisher.Initialize(MeshCount);
                usedMesh = BasicShape;
            }

            #region Rotation Scale and Position Job execution
            SetScale_Job job = new SetScale_Job();
            job.Initialize(this);
            job.scaleData = finisher.scaleData;

            handle = job.Schedule(MeshCount, SystemInfo.processorCount);
            
            handle.Complete();

            job.CleanUp();

            int RealCount = MeshCount;
            foreach (var algorithm in Algorithms)
            {
                if (!ClampRange)
                {
                    algorithm.LaunchAlgorithm((0.01f * IterStep), ref finisher.positionData, ref finisher.rotationData, ref finisher.scaleData, this);
                }
                else
                {       
                    algorithm.LaunchAlgorithm((1f / RealCount) * IterStep, ref finisher.positionData, ref finisher.rotationData, ref finisher.scaleData, this);
                }

                // Forced: the algorithm job is completed before the coroutine yields, so no
                // algorithm job runs when CleanMemory frees the shared arrays.
                while (!algorithm.AttemptCompletion(true))
                {
                    yield return null;
                }
            }

            if (pipextruder)
            {
                pipextruder.CreateLineMesh(ref finisher.positionData);

                // Waits across frames so the finisher does not start while the extruder is still
                // working on positionData.
                while (pipextruder.IsWorking)
                {
                    yield return null;
                }
            }        
            #endregion

            #region Crystal Creation Job execution
            finisher.gdata = new NativeArray<NativeGenerator_Data>(1, Allocator.TempJob);
            finisher.gdata[0] = new NativeGenerator_Data(this);
            handle = finisher.Schedule(MeshCount, SystemInfo.processorCount);

            // Polled once per frame instead of blocking; Complete is still called afterwards to
            // return ownership of the arrays to the main thread.
            while (!handle.IsCompleted)
            {
                yield return null;
            }
            handle.Complete();          
            
            finisher.gdata.Dispose();
            #endregion

            if (!NoCrystals)
            {
               combiner.CreateMeshFromNative(ref finisher.verticeArray, ref finisher.triangleArray, ref finisher.uvArray, ref finisher.tangentsArray, ref finisher.normalsArray, 0);
            }
            else
            {
                combiner.RemoveMeshAtSlot(0);
            }

            // Cleared only at the end of the coroutine; if the coroutine is stopped earlier,
            // CleanMemory clears the flag instead.
            isWorking = false;
        }

        /// <summary>
        /// Besides explicit calls, Unity calls Reset when the component is reset in the inspector;
        /// it frees all native memory and resets the combiner.
        /// </summary>
        public virtual void Reset()
        {
            if (ErrorHandling())
            {
                return;
            }

            CleanMemory();
            combiner.Reset();
        }

        public void CleanMemory()
        {
            // The coroutine is stopped first, so it cannot resume and use the arrays freed below.
            StopAllCoroutines();

            if (pipextruder)
            {
                pipextruder.CleanMemory();
            }

            // Waits for any scheduled job to finish before the finisher's arrays are disposed.
            handle.Complete();
            finisher.CleanUp(true);

            isWorking = false;

            Algorithms = GetComponents<NativeAlgorithm>();

            // Clears each algorithm's busy flag so its next launch is not ignored.
            for (int j = 0; j < Algorithms.Length; j++)
            {
                Algorithms[j].Reset();
            }            
        }

        public virtual void OnDuplicate()
        {
        }

        public virtual bool ErrorHandling()
        {
            if(!pipextruder)
            {
                pipextruder = GetComponent<PipeExtruder_Native>();
            }


            if (combiner == null)
            {
                combiner = GetComponent<NativeMeshCombiner>();
            }

            // A combiner of type OrnamentGen.NativeMeshCombiner is reset, converted into a
            // NativeMeshCombiner and removed; if no combiner of either type exists, a new one is
            // added below.
            if (combiner == null)
            {
                var c = GetComponent<OrnamentGen.NativeMeshCombiner>();

                if (c)
                {
                    c.Reset();

                    combiner = c.convertintonewcombiner();
                    DestroyImmediate(c);
                }
            }

            if (combiner == null)
            {
                combiner = gameObject.AddComponent<NativeMeshCombiner>();
            }

            // Each failed check overwrites Errors, so with several problems only the last message
            // remains.
            bool haveerrors = false;

            if (Algorithms == null)
            {
                Errors = "Impossible to create Pattern. No Algorithm assigned\n";
                haveerrors = true;
            }

            if(MeshCount < 0)
            {
                Errors = "Negative Meshes are not allowed";
                haveerrors = true;
            }

            if (BasicShape == null)
            {                
                Errors = "No Basic Shape assigned!\n";
                haveerrors = true;
            }

            return haveerrors;
        }

        public virtual bool GenerationNotSafety()
        {
            // Warnings is rebuilt on every call, and any single warning makes the caller skip
            // generation.
            Warnings = "";
            bool Unsafeworkfound = false;

            if (AutoUpdate)
            {
                if (MeshCount > 50000)
                {
                    Warnings += "- Autoupdate for Meshcounts > 50000 is disabled to prevent slowdown!\n\n";
                    Unsafeworkfound = true;
                }
            }

            if (BasicShape)
            {
                if (BasicShape.vertexCount > 300)
                {
                    Warnings += "- This mesh has to many vertices. Low Poly shapes are highly recommended!\n\n";
                    Unsafeworkfound = true;
                }
            }

            if (MeshCount > 1000000)
            {
                Warnings += "- Results with over 1000000 Pieces is crazy\n\n";
                Unsafeworkfound = true;
            }

            return Unsafeworkfound;
        }

        #region Monobehaviour
        void OnDestroy()
        {
            CleanMemory();
        }

        /// <summary>
        /// Runs CreatePattern once at startup when ReloadOnStart is set; in play mode this starts
        /// the coroutine build.
        /// </summary>
        void Start()
        {
            if(ReloadOnStart)
            CreatePattern();
        }
        #endregion
        /// <summary>
        /// Set from outside and consumed by the next OnDrawGizmosSelected, which then skips one
        /// update.
        /// </summary>
        [HideInInspector]
        public bool playmodeChanged = false;
    }

    /// <summary>
    /// Play-mode animator: every few fixed steps it asks each algorithm whether its settings
    /// changed and rebuilds the pattern when one did.
    /// </summary>
    public class OrnamentGenerator_NativeUpdater : MonoBehaviour
    {
        public int frameSkip = 3;

        OrnamentGenerator_Native generator;   
        int skips;

        void OnEnable()
        {
            // Adds three steps of delay before the first check after enabling.
            skips = frameSkip + 3;

            var c = GetComponent<NativeMeshCombiner>();

            if (c)
            {
                // Collision is turned off on the combiner for the animated object.
                c.HasCollision = false;
            }
        }
       
        void FixedUpdate()
        {          

            // Countdown: with frameSkip 3, a check runs on every fourth fixed step.
            if(skips > 0)
            {
                skips--;
                return; 
            }
            skips = frameSkip;

            if (gameObject.isStatic)
            {
                enabled = false;
                Debug.LogWarning("Ornament Native animator on static objects is forbidden due to static batching!");
                return;
            }


            if (!generator)
            {
                generator = GetComponent<OrnamentGenerator_Native>();
            }

            // No new request is made while a coroutine build is running.
            if (generator && generator.isWorking)
            {
                return;
            }

            if (generator)
            {
                if(generator.Algorithms != null)
                {
                    bool work = false;

                    // There is no early exit: every algorithm's ValueChanged runs, so each one
                    // updates its stored snapshot or sum in the same pass.
                    for (int i = 0; i < generator.Algorithms.Length; i++)
                    {
                        if (generator.Algorithms[i].ValueChanged())
                        {

                            work = true;
                        }
                    }

                    if (work)
                    {
                        generator.CreatePattern();
                        work = false;
                    }
                }
            }

        }

    }
}
