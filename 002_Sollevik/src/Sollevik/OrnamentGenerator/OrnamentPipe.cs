/*
 * Feeds the ornament's pattern positions to a PipeExtruder, which builds a line mesh, instead of
 * combining copies of a shape. ErrorHandling must run before anything touches PatternObjects,
 * because it creates that list and the extruder. It also raises MeshCount to at least 4.
 * CreatePattern rebuilds the instances when the count has changed and recomputes them otherwise.
 * It then passes only the positions, together with ScaleMultiplier, to the extruder.
 */
using Sollevik.Core.Pipe;
using Sollevik.Core.LMS;
using Sollevik.OrnamentGenerator.Algorithm;
using System.Collections.Generic;
using Sollevik.FraktalGen;
using UnityEngine;

//For Pipes

namespace Sollevik.OrnamentGenerator
{

    public class OrnamentPipe : OrnamentCrystal
    {
        /// <summary>
        /// Cached extruder, looked up or added by ErrorHandling.
        /// </summary>
        PipeExtruder pipegenerator;

        /// <summary>
        /// Called when OnDrawGizmosSelected. Automatically update PipeMesh when AutoUpdate is enabled
        /// </summary>
        public override void DoAutoUpdate()
        {
            // No delay timer: in edit mode every call with AutoUpdate on rebuilds the pipe unless
            // the warning checks fail.
            if (AutoUpdate)
            {
                if (Application.isPlaying)
                    return;
                else
                {
                    if (GenerationNotSafety())
                        return;
                    CreatePattern();
                }
            }
        }

        /// <summary>
        /// Creates the pattern.
        /// </summary>
        public override void CreatePattern()
        {
            // Must come first, since InitializeObjects is not called here and ErrorHandling
            // creates PatternObjects before its Count is read below.
            if (ErrorHandling()) return;

            if (!ignoreWarnings && GenerationNotSafety())
                return;

            if (MeshCount != PatternObjects.Count)
            {
                Reset();

                createMeshInstances();
            }
            else
            {
                UpdateMeshInstances();

            }

            UpdateFinalMesh();
        }

        /// <summary>
        /// When options are changed the pipe geometry is re-calculated
        /// </summary>
		public override void UpdateFinalMesh()
        {
            //Basic Stuff

            if (GetComponent<PipeExtruder>())
            {
                //Combine PipeMesh
                Vector3[] combineArray = new Vector3[PatternObjects.Count];
                // Only positions are used; instance rotations, scales and BasicShape play no part
                // in the pipe.
                for (int p = 0; p < combineArray.Length; p++)
                {
                    combineArray[p] = PatternObjects[p].position;
                }

                GetComponent<PipeExtruder>().CreateLineMesh(combineArray, ScaleMultiplier);
                return;
            }
        }


        /// <summary>
        /// Simple Ornament Errorhandling
        /// </summary>
        public override bool ErrorHandling()
        {
            // The extruder is added when missing, so the GetComponent call in UpdateFinalMesh
            // finds one after this has run.
            if (!pipegenerator)
                pipegenerator = this.GetComponent<Sollevik.Core.Pipe.PipeExtruder>();

            if (!pipegenerator)
                pipegenerator = this.gameObject.AddComponent<PipeExtruder>();


            bool ret = false;
            Errors = "";

            if (Algorithms == null)
            {
                Errors = "Impossible to create Pattern. No Algorithm assigned\n";

                ret = true;
            }


            if (PatternObjects == null)
                PatternObjects = new List<MeshInstance>();

            // Too small a count is corrected rather than reported: 0 or a negative value becomes
            // 4, and no error is set.
            if(MeshCount <4)
            {
                MeshCount = 4;
            }

            return ret;
        }

        /// <summary>
        /// Checks performance killing properties and prints warning
        /// </summary>
        public override bool GenerationNotSafety()
        {

            Warnings = "";

            bool ret = false;
            // Same thresholds as the base class: more than 5000 pieces with AutoUpdate, more than
            // 300 shape vertices, or more than 100000 pieces.
            if (AutoUpdate && MeshCount > 5000)
            {
                Warnings += "- Autoupdate for Meshcounts > 5000 is disabled to prevent slowdown!\n\n";
                ret = true;
            }

            if (BasicShape && BasicShape.vertexCount > 300)
            {
                Warnings += "- This mesh has to many vertices. Low Poly shapes are highly recommended!\n\n";
                ret = true;
            }


            if (MeshCount > 100000)
            {
                Warnings += "- Results with over 100000 Pieces is crazy\n\n";
                ret = true;
            }
            return ret;
        }

        public override void OnDuplicate()
        {
           //Nothing
        }

        /// <summary>
        /// The extruder's own Reset takes the place of a combiner reset, and PatternObjects is then
        /// replaced with an empty list.
        /// </summary>
        public override void Reset()
        {
            if (ErrorHandling()) return;

            if (pipegenerator)
                pipegenerator.Reset();
            cleanupMesh();
        }
    }
}
