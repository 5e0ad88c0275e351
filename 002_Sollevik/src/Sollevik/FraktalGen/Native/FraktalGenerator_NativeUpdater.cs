/*
 * Watches the fractal pattern of the FraktalGenerator_Native on the same object and asks it to
 * rebuild when the pattern moves. On enable it sets pattern visibility and, with
 * SetOptimalSettings, turns off collision on the mesh combiner. Each polling Update compares the
 * local TRS matrices of the pattern root and its direct children with cached copies, and calls
 * CreateFractal once if any differ.
 */
using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;
using UnityEngine;
using Unity.Mathematics;
using System.Collections.Generic;
using Unity.Collections.LowLevel.Unsafe;
using System.Runtime.CompilerServices;



using Sollevik.Core.DebugSystem;
using Sollevik.Core.FraktalGenerator;

namespace Sollevik.FraktalGen.Native
{
    public class FraktalGenerator_NativeUpdater : MonoBehaviour
    {
        
        public bool HideFraktalPattern = true;
        [Tooltip("Changes settings for fastest performance: Turns of collision")]
        public bool SetOptimalSettings = true;
        [Range(0, 30)]
        public int frameSkip = 1;
        /// <summary>
        /// Frames left to skip. Update runs once every frameSkip + 1 frames: frameSkip 1 means
        /// every other frame, and 0 means every frame.
        /// </summary>
        private int skips;


        FraktalGenerator_Native generator;
        [HideInInspector]
        public Matrix4x4 rootmat;
        [HideInInspector]
        public List<Matrix4x4> childmatrices;

        void OnEnable()
        {
            generator = GetComponent<FraktalGenerator_Native>();

            if(generator)
            {
                generator.SetPatternVisibility(!HideFraktalPattern);


                if (SetOptimalSettings)
                {
                    // Falls back to a NativeMeshCombiner on this object when the generator has
                    // none set.
                    if (generator.combiner == null)
                        generator.combiner = GetComponent<Sollevik.Core.LMS.NativeMeshCombiner>();

                    generator.combiner.HasCollision = false;
                }
            }
        }
        /// <summary>
        /// Re-reads the generator and polls at once. The call still counts against the frame-skip
        /// counter, so it may return without checking.
        /// </summary>
        public void CheckChange()
        {
            generator = GetComponent<FraktalGenerator_Native>();
            Update();
        }

        // Update is called once per frame
        void Update()
        {
            if (skips > 0)
            {
                skips--;
                return;
            }
            else
            {
                skips = frameSkip;
            }

            // Static objects stop polling for good by disabling this component.
            if (gameObject.isStatic)
            {
                enabled = false;
                Debug.LogWarning("Updating fraktals on static objects is forbidden due to static batching!");
                return;
            }

            if (generator && generator.FraktalPattern)
            {
                // While the generator is busy the caches are left untouched, so a change made
                // meanwhile is still caught on a later poll.
                if (generator.isWorking)
                    return;

                int count = generator.FraktalPattern.transform.childCount;
                bool hasChanged = false;

                if (childmatrices == null)
                    childmatrices = new List<Matrix4x4>();

                // Rebuilds the cache to match the child count so the indexed comparison below
                // stays in range. An added or removed child changes the fractal.
                if (childmatrices.Count != count)
                {
                    hasChanged = true;
                    childmatrices.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        Transform t = generator.FraktalPattern.transform.GetChild(i);
                        Matrix4x4 m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);
                        childmatrices.Add(m);
                    }
                }

                // After a rebuild above, this loop finds no differences. Otherwise it updates each
                // changed entry, so later polls compare against the new pose.
                for (int i = 0; i < count; i++)
                {
                    Transform t = generator.FraktalPattern.transform.GetChild(i);
                    Matrix4x4 m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);

                    if (childmatrices[i] != m)
                    {
                        hasChanged = true;
                        childmatrices[i] = m;
                    }
                }

                Matrix4x4 rootm = Matrix4x4.TRS(generator.FraktalPattern.transform.localPosition, generator.FraktalPattern.transform.localRotation, generator.FraktalPattern.transform.localScale);

                if (rootmat != rootm)
                {
                    rootmat = rootm;
                    hasChanged = true;
                }

                // One rebuild per poll, however many transforms changed.
                if(hasChanged)
                {
                    generator.CreateFractal();
                }
            }
        }

    
    }

}
