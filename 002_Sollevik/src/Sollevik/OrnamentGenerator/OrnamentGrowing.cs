using System;
using System.Collections.Generic;
using Sollevik.OrnamentGenerator;
using UnityEngine;
using UnityEngine.Events;

namespace Sollevik.OrnamentGenerator
{
    /// <summary>
    /// Uses the LargeMeshCombiner script. Combines meshs of Ornament Generator over the many Update/FixedUpdate cycles.
    /// GameObject with an ornament generator and LargeMeshCombiner Component
    /// </summary>
    public class OrnamentGrowing : MonoBehaviour
    {
        /// <summary>
        /// The ornament.
        /// </summary>
        [HideInInspector]
        public OrnamentCrystal ornament;
        /// <summary>
        /// The combiner. 
        /// GameObject with an ornament generator and LargeMeshCombiner Component
        /// </summary>
        [HideInInspector]
        public Sollevik.Core.LMS.LargeMeshCombiner combiner;
        /// <summary>
        /// Should the growth be played
        /// </summary>
        public bool isPlaying = false;
        /// <summary>
        /// How many fixed frames should be skipped between every growth cycle
        /// </summary>
        [Range(0, 20), Tooltip("How many fixed frames should be skipped between every growth cycle")]
        public int FrameSkip = 0;

        /// <summary>
        /// The index to start the spawning.
        /// </summary>
        public int StartIndex = 0;


        /// <summary>
        /// Use growth cache to save math time. 
        /// </summary>
        [Tooltip("Saves calculated positions. Generator Num Meshes becomes Limit. Recommended: True if the ornament algorithm is expensive (Custom stuff)")]
        public bool CachedGrowth = true;

        /// <summary>
        /// If True, this generator repeats the growth in a fixed set time 
        /// </summary>

        public bool Repeat = true;

        /// <summary>
        /// Optimizes combiner for growth with default setting: MaxVertex = 32000 , HasMerge = True
        /// </summary>
        [Tooltip("Changes combiner settings on start for best performance: 32000 pieces, Supress Merge = true")]
        public bool OptimizedSettings = true;


        // Limits
        // Soft / Hard Limits

        /// <summary>
        /// The maximum alive pieces.
        /// </summary>
        [Header("Limit Settings:")]
        [Range(0, 100000)]
        public int MaximumPieces = 3000;

        /// <summary>
        /// Tick rate for Growth. Pieces added / FixedUpdate();
        /// </summary>
        [Range(0, 256)]
        public int PiecesEachUpdate = 2; // Could be 2 ^ X for faster growth


        //Dangerous Settings
        [Header("Dangerous Settings!")]

        /// <summary>
        /// If true the growth will go beyond MaximumPieces
        /// </summary>
        [Tooltip("Growth transcends beyond the maximum. Only recommended with MeshPieceDecay")]
        public bool IgnoreMaximum = false;

        /// <summary>
        /// Dont delete old pieces if repeat is true
        /// </summary>
        [Tooltip("Pieces are not destroyed when repeating")]
        public bool NoResetOnRepeat = false;

        /// <summary>
        /// Datacache for growth.
        /// </summary>
        List<Matrix4x4> InstanceCache;

        // Frame
        private int frame = 0;



        //Events
        /// <summary>
        /// The on hit generator cap event.
        /// </summary>
        [Header("Events:")]
        public UnityEvent OnHitGeneratorCap;
        /// <summary>
        /// The on hit maximum event.
        /// </summary>
        public UnityEvent OnHitMaximum;

        // Ensure each event fires only once per growth cycle
        private bool generatorcaphit = false;
        /// <summary>
        /// Both flags rearm only through _Reset, or on repeat when NoResetOnRepeat is true.
        /// </summary>
        private bool maximumcaphit = false;


        private void OnDrawGizmosSelected()
        {
            if (!ornament)
                ornament = this.GetComponent<Sollevik.OrnamentGenerator.OrnamentCrystal>();

            if (!combiner)
                combiner = this.GetComponent<Sollevik.Core.LMS.LargeMeshCombiner>();
        }

        /// <summary>
        /// Starts growth process.
        /// </summary>

        public void _Play()
        {
            isPlaying = true;
        }

        /// <summary>
        /// Pauses growth process.
        /// </summary>
        public void _Stop()
        {
            isPlaying = false;
        }


        /// <summary>
        /// Resets Ornament and Growth process
        /// </summary>
        public void _ResetAndPlay()
        {
            _Reset();
            _Play();
        }


        /// <summary>
        /// Resets this Generator
        /// </summary>
        public void _Reset()
        {
            // The flags are cleared before the null checks, so the events can fire again even when
            // no ornament is assigned.
            generatorcaphit = false;
            maximumcaphit = false;
            StartIndex = 0;
            if (!ornament)
                return;
            ornament.Reset();

            if (!combiner)
                return;

            if (OptimizedSettings)
                _OptimizeForGrowing();
        }

        /// <summary>
        /// Optimizes combiner for growth
        /// </summary>
        public void _OptimizeForGrowing()
        {
            // Forced at every reset while OptimizedSettings is on, overriding values set in the
            // inspector.
            combiner.MaxVertex = 32000;
            combiner.SupressMerges = true;
        }


        // MONO COMPONENTS
        private void Start()
        {
            _Reset();

            // The cache is built after the reset, so it reflects the current MeshCount.
            if (CachedGrowth)
                _GenerateCache();
        }

        private void FixedUpdate()
        {
            if (isPlaying)
            {
                // Countdown of fixed ticks. FrameSkip 0 or 1 grows every tick, and FrameSkip 3
                // grows every third tick.
                frame--;

                if (frame <= 0)
                {
                    // Growth halts while the ornament reports errors or any performance warning.
                    // ignoreWarnings is not consulted here.
                    if (ErrorHandling())
                        return;

                    if (CachedGrowth)
                        CachedGrow();
                    else
                        Growth();
                    frame = FrameSkip;
                }
            }

        }


        // Growth code



        private void _GenerateCache()
        {
            if (!ornament)
                return;
            if (!combiner)
                return;

            InstanceCache = new List<Matrix4x4>();

            // Only the first piece initializes the algorithms. The rest reuse that state.
            InstanceCache.Add(ornament._GetSingleMeshInstance(0, true).GetCombineInstance().transform);
            for(int i=1;i<ornament.MeshCount;i++)
            {
                // Only the transform is cached. The mesh is read from BasicShape at grow time, so
                // a shape change applies without a rebuild.
                InstanceCache.Add(ornament._GetSingleMeshInstance(i, false).GetCombineInstance().transform);
            }
        }

        private bool CachedGrow()
        {
            // A changed MeshCount invalidates the cache. In cached mode MeshCount is the limit and
            // MaximumPieces is not used.
            if (InstanceCache == null || InstanceCache.Count != ornament.MeshCount)
            {
                _GenerateCache();
            }


            if (StartIndex < ornament.MeshCount)
            {
                int pp = PiecesEachUpdate;
                // Trims the last batch to the remaining pieces. For example, StartIndex 8, 4 per
                // update and 10 pieces give 2.
                if (StartIndex + PiecesEachUpdate >= ornament.MeshCount)
                    pp = PiecesEachUpdate - ((StartIndex + PiecesEachUpdate) - ornament.MeshCount); //Less Pieces


               CombineInstance[] instList = new CombineInstance[pp];

                for (int i = 0;  i < instList.Length; i++)
                {

                    instList[i] = new CombineInstance();
                    instList[i].transform = InstanceCache[StartIndex];
                    instList[i].mesh = ornament.BasicShape;
                    StartIndex++;
                }

                combiner.AdditiveCombineMesh(instList, !ornament.HasCollision);
                return true;
            }
            else
            {
                // End of Iteartion and Mesh Creation
                if (!generatorcaphit)
                {
                    OnHitGeneratorCap.Invoke();
                    generatorcaphit = true;
                }


                if (Repeat)
                {
                    //Reset
                    if (!NoResetOnRepeat)
                        ornament.Reset();
                    else
                    {
                        generatorcaphit = false;
                        maximumcaphit = false;
                    }


                    StartIndex = 0;
                }
                return false;
            }

            
        }

        private void Growth()
        {
            // Pieces are computed live, so growth can run past MeshCount. Each tick adds a full
            // batch, so StartIndex can end past MaximumPieces by less than PiecesEachUpdate.
            if (StartIndex < MaximumPieces || IgnoreMaximum)
            {

                CombineInstance[] instList = new CombineInstance[PiecesEachUpdate];

                for (int i = 0; i < PiecesEachUpdate; i++)
                {
                    instList[i] = ornament._GetSingleMeshInstance(StartIndex, StartIndex == 0).GetCombineInstance();
                    StartIndex++;
                }

                combiner.AdditiveCombineMesh(instList, !ornament.HasCollision);

                //Event Updater
                if (!generatorcaphit && StartIndex >= ornament.MeshCount)
                {
                    OnHitGeneratorCap.Invoke();
                    generatorcaphit = true;
                }

                // Fires in the tick that reaches the maximum. The else branch fires it on the next
                // tick if it has not fired yet.
                if (!maximumcaphit && StartIndex >= MaximumPieces)
                {
                    OnHitMaximum.Invoke();
                    maximumcaphit = true;
                }

            }
            else
            {

                if (!maximumcaphit)
                {
                    OnHitMaximum.Invoke();
                    maximumcaphit = true;
                }

                if (Repeat)
                {
                    //Reset
                    if (!NoResetOnRepeat)
                        ornament.Reset();
                    else
                    {
                        generatorcaphit = false;
                        maximumcaphit = false;
                    }

                    StartIndex = 0;
                }
            }
        }


        private bool ErrorHandling()
        {
            if (!ornament)
                return true;

            if (ornament.ErrorHandling())
                return true;

            if (ornament.GenerationNotSafety())
                return true;

            // Zero passes and combines an empty batch each tick.
            if (PiecesEachUpdate < 0)
                return true;
            return false;
        }
    }
}
