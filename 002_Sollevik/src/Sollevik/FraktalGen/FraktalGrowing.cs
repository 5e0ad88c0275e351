/*
 * Drives a FraktalGenerator's growth coroutine from inspector settings. On enable it resets the
 * generator, can retune the combiner and can start playing. Each fixed step it copies GrowthCycle
 * and PiecesEachGrowth to the generator; once the generator reports IsGrowing false, it raises
 * OnFinishedGrowing and, with Repeat, starts again.
 */
using UnityEngine;
using Sollevik.Core.LMS;

namespace Sollevik.FraktalGen
{
    public class FraktalGrowing : MonoBehaviour
    {
        [Header("Events:")]
        public UnityEngine.Events.UnityEvent OnFinishedGrowing;

        [HideInInspector]
        public FraktalGenerator generator;
        [HideInInspector]
        public LargeMeshCombiner combiner;

        [HideInInspector]
        public bool isPlaying;
        public bool PlayOnAwake;
        public bool Repeat = true;

        [Header("Dangerous Settings!")]
        [Tooltip("Growth transcends beyond the maximum. Fraktal will not reset! Be careful!")]
        public bool NoReset;

        [Tooltip("Changes combiner settings on start for best performance: 32000 pieces, Supress Merge = true")]
        public bool OptimizedSettings = true;

        /// <summary>
        /// Copied to the generator, which passes it to WaitForSeconds, so it acts as seconds.
        /// </summary>
        [Tooltip("How many fixed frames should be skipped between every growth cycle")]
        public float GrowthCycle = 0.01f;

        [Range(0, 256)]
        public int PiecesEachGrowth = 2;

        private void OnDrawGizmosSelected()
        {
            if (!generator)  generator = GetComponent<FraktalGenerator>();
            if (!combiner) combiner = GetComponent<LargeMeshCombiner>();
        }
        /// <summary>
        /// Settings are copied first, and 0 is passed so StartGrowing keeps the GrowthCycle just
        /// set.
        /// </summary>
        public void _Play()
        {
            generator.GrowthCycle = GrowthCycle;
            generator.PiecesEachGrowth = PiecesEachGrowth;
            isPlaying = true;
            generator.StartGrowing(0.0f,NoReset);
        }
        public void _Pause()
        {
            generator.PauseGrowing();
        }
        public void _Resume()
        {
            generator.ResumeGrowing();
        }
        public void _Reset()
        {
            if (!generator) return;

            generator.Reset(true);

            // The combiner is only looked up in gizmo drawing, so unless assigned it can be null
            // here and the optimization is skipped.
            if (!combiner) return;

            if (OptimizedSettings)
            {
                _OptimizeForGrowing();
            }
        }
        public void _OptimizeForGrowing()
        {
            combiner.MaxVertex = 32000;
            combiner.SupressMerges = true;
        }
        private void OnEnable()
        {
            // Outside the editor the gizmo never looks the generator up.
            if (!generator) generator = GetComponent<FraktalGenerator>();
            _Reset();

            if (PlayOnAwake) _Play();
        }
        void FixedUpdate()
        {
            if (isPlaying)
            {
                generator.PiecesEachGrowth = PiecesEachGrowth;
                generator.GrowthCycle = GrowthCycle;
                // If the generator's checks stop a growth before it starts, IsGrowing stays false
                // and this step reports it as finished.
                if (!generator.IsGrowing)
                {
                    isPlaying = false;
                    OnFinishedGrowing.Invoke();
                    if (Repeat) _Play();
                }
            }
        }
        /// <summary>
        /// True when no generator is present, the generator reports an error or warning, or
        /// PiecesEachGrowth is negative.
        /// </summary>
        bool ErrorHandling()
        {
            //Impossible scenarios:
            if (!generator) return true;
            if (generator.ErrorHandling()) return true;
            if (generator.GenerationNotSafety()) return true;
            if (PiecesEachGrowth < 0) return true;
            return false;
        }
    }
}
