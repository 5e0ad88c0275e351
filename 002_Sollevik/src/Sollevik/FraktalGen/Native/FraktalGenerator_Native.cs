/*
 * Builds the fractal with a job instead of managed queues. calculateFraktal loads the pattern's
 * own and its children's local matrices plus the level counts into the FraktalCalculationJob and
 * schedules it. The resulting vertex, triangle, UV, tangent and normal arrays go to
 * NativeMeshCombiner.CreateMeshFromNative. In edit mode the job is completed at once and its
 * buffers released; in play mode a coroutine gives it up to three frames, then forces completion
 * and keeps the buffers for reuse. isWorking blocks a second build while one is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Collections;
using Sollevik.Core.LMS;
using Unity.Jobs;

namespace Sollevik.FraktalGen.Native
{ 
    [RequireComponent(typeof(NativeMeshCombiner))]
    public class FraktalGenerator_Native : MonoBehaviour
    {
        //Settings:
        public MeshFilter FraktalPattern; //Start of the tree
        public NativeMeshCombiner combiner;
        public int Iterations = 3;
        public int Iteration_Cutoff;

        //Warnings:
        public bool ignoreWarnings;
        public string Warnings;
        public string Errors;

        int instanceID;
        public FraktalCalculationJob calculator;
        public JobHandle calculatorhandle;

        int passedFrames;
        Mesh lastMesh;
        /// <summary>
        /// Set from scheduling until the play-mode mesh is created.
        /// </summary>
        public bool isWorking { get; private set; }
        private void OnDrawGizmosSelected()
        {
        }
        /// <summary>
        /// Same sum as the managed generator, over the pattern transform's child count.
        /// </summary>
        public int CalculateTotalPieces(int Iteration)
        {
            int pieces = 0; //Starting Pattern

            for (int i = 0; i <= Iteration; i++)
            {
                pieces += (int)Mathf.Pow(FraktalPattern.transform.childCount, i);
            }

            return pieces;
        }
        public int CalculateMaxIterations(int Pieces)
        {
            for (int i = 0; i < 100; i++)
            {
                if (CalculateTotalPieces(i) > Pieces) return i - 1;
            }

            return 0;
        }
        //Generation:
        public void CreateFractal()
        {
            if (isWorking) return;
            if (ErrorHandling()) return; //check for null refs

            if (!ignoreWarnings)
                if (GenerationNotSafety()) return;

            if (Application.isPlaying)
            {
                if (isWorking) return;
                //Asynchroner Aufruf:
                StartCoroutine("RealTimeBuilding");
            }
            else
            {
                // The edit-mode build blocks: schedule, wait with Complete, build the mesh, then
                // release every native buffer.
                calculateFraktal();
                calculatorhandle.Complete();

                combiner.CreateMeshFromNative(ref calculator.verticeArray, ref calculator.triangleArray, ref calculator.uvArray, ref calculator.tangentsArray, ref calculator.normalsArray, 0, false);
                //Buffers cleanen:
                calculator.CleanUp(true);
            }          
        }
        /// <summary>
        /// Buffers are allocated on first use and rebuilt when meshCount[0] differs from the new
        /// piece count, the pattern mesh differs from lastMesh, or the mesh vertex buffer is not
        /// allocated; otherwise the previous allocation is reused.
        /// </summary>
        private void calculateFraktal()
        {
            if (Iterations == 0) return;

            MeshFilter mesh = FraktalPattern;

            int childs = FraktalPattern.transform.childCount;

            int numberOfPieces = CalculateTotalPieces(Iterations);
            int numberOfCutOffPieces = CalculateTotalPieces(Iteration_Cutoff - 1);
            // 2 children, Iterations 3 and Iteration_Cutoff 2 give 15 − 3 = 12 pieces.
            int NumberOfAllowedPieces = numberOfPieces - numberOfCutOffPieces;

            //Clean buffers and recreate them if mesh changed
            if (!calculator.meshCount.IsCreated)
            {
                calculator.Initialize(NumberOfAllowedPieces, childs, Iterations, mesh.sharedMesh);
            }
            else if (calculator.meshCount[0] != NumberOfAllowedPieces)
            {
                // The old buffers are released before new ones replace them.
                calculator.CleanUp(true);
                lastMesh = mesh.sharedMesh;
                calculator.Initialize(NumberOfAllowedPieces, childs, Iterations, mesh.sharedMesh);
            } //If mesh has changes, refresh native array as well...
            else if (lastMesh == null || lastMesh != mesh.sharedMesh || !calculator.mesh_verticeArray.IsCreated)
            {
                calculator.CleanUp(true);
                lastMesh = mesh.sharedMesh;
                calculator.Initialize(NumberOfAllowedPieces, childs, Iterations, mesh.sharedMesh);               
            }

            //Neue Fraktaldaten reinladen:
            calculator.fraktalChildren[0] = Matrix4x4.TRS(FraktalPattern.transform.localPosition, FraktalPattern.transform.localRotation, FraktalPattern.transform.localScale);

            // Slot 0 holds the pattern's own local matrix and slots 1 to childs its children in
            // child order, so fraktalChildren needs childs + 1 entries.
            for (int i = 0; i < childs; i++)
            {
                Transform childTransform = FraktalPattern.transform.GetChild(i);
                calculator.fraktalChildren[i + 1] = Matrix4x4.TRS(childTransform.localPosition, childTransform.localRotation,childTransform.localScale);
            }

            // The job gets the same two totals the managed walk compares against: levels
            // 0..Iterations, and the levels before the cutoff.
            calculator.iterationborder[0] = numberOfPieces;
            calculator.cutoffborder[0] = numberOfCutOffPieces;
            // One index per emitted piece, in batches of NumberOfAllowedPieces /
            // SystemInfo.processorCount: 511 pieces on 8 cores give batches of 63.
            calculatorhandle = calculator.Schedule(NumberOfAllowedPieces,NumberOfAllowedPieces / SystemInfo.processorCount);             
        }
        /// <summary>
        /// Yields while the job runs, for three frames at most, then Complete blocks for whatever
        /// is left so the job's results are final before the combiner reads them. Buffers are not
        /// released here, so the next build can reuse them.
        /// </summary>
        public System.Collections.IEnumerator RealTimeBuilding()
        {
            isWorking = true;

            calculateFraktal();
            while (!calculatorhandle.IsCompleted && passedFrames < 3)
            {
                passedFrames++;
                yield return null;
            }
            // passedFrames is a field, so it is cleared for the next build.
            passedFrames = 0;

            calculatorhandle.Complete();

            combiner.CreateMeshFromNative(ref calculator.verticeArray, ref calculator.triangleArray, ref calculator.uvArray, ref calculator.tangentsArray, ref calculator.normalsArray, 0, false);

            isWorking = false;
        }
        /// <summary>
        /// Toggles renderers instead of the active state; GetComponentsInChildren also returns the
        /// pattern's own renderer.
        /// </summary>
        public void SetPatternVisibility(bool State)
        {
            if(FraktalPattern)
            {
                FraktalPattern.GetComponent<MeshRenderer>().enabled = State;

                foreach (MeshRenderer meshren in FraktalPattern.GetComponentsInChildren<MeshRenderer>())
                {
                    meshren.enabled = State;
                }
            }
        }
        /// <summary>
        /// Stopping coroutines first keeps RealTimeBuilding from resuming against released buffers,
        /// and Complete finishes any scheduled job before its native arrays are disposed.
        /// </summary>
        public void CleanMemory()
        {
            StopAllCoroutines();
            lastMesh = null;
            calculatorhandle.Complete();
            isWorking = false;
            calculator.CleanUp(true);
        }
        /// <summary>
        /// CleanMemory runs before the checks, so native memory is released even without a valid
        /// pattern.
        /// </summary>
        public void Reset(bool ShowPattern = true)
        {
            CleanMemory();
            if (ErrorHandling()) return; //check for null refs

            combiner.Reset();
            FraktalPattern.gameObject.SetActive(ShowPattern);
        }
        /// <summary>
        /// Also fetches the combiner when unassigned; FraktalPattern is itself a MeshFilter, so the
        /// component check finds that filter on the same object.
        /// </summary>
        public bool ErrorHandling()
        {
            if (!combiner) combiner = GetComponent<NativeMeshCombiner>();

            //Reset Errors:
            Errors = "";

            if (FraktalPattern == null)
            {
                Errors += "- Impossible to create Fractal. No Pattern assigned\n\n";
                return true;
            }
            if (FraktalPattern.GetComponent<MeshFilter>() == null)
            {
                Errors += "- Impossible to create Fractal. Pattern has no Mesh Filter\n\n";
                return true;
            }
            if (FraktalPattern.GetComponent<MeshFilter>().sharedMesh == null)
            {
                Errors += "- Impossible to create Fractal. Mesh Filter of Pattern has no Mesh\n\n";
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same limits as the managed generator: more than 100,000 pieces or a pattern mesh above
        /// 300 vertices.
        /// </summary>
        public bool GenerationNotSafety()
        {
            bool safety = false;
            Warnings = "";

            if (CalculateTotalPieces(Iterations) > 100000) //To much
            {
                Warnings += "- This fractal would freeze Unity. No Computer can handle this\n\n";
                safety = true;
            }
            if (FraktalPattern)
            {
                MeshFilter localmesh = FraktalPattern.GetComponent<MeshFilter>();

                if (localmesh)
                    if (localmesh.sharedMesh)
                    {
                        if (localmesh.sharedMesh.vertexCount > 300)
                        {
                            Warnings += "- Shape with to high vertex count slows down generation. Use low poly shapes\n\n";
                            safety = true;
                        }
                    }
            }

            return safety;
        }
        /// <summary>
        /// Goes through Reset, which releases native memory and shows the pattern again.
        /// </summary>
        private void OnDestroy()
        {
            Reset();
        }
        /// <summary>
        /// Native memory is released whenever the component is disabled.
        /// </summary>
        private void OnDisable()
        {
            CleanMemory();
        }
        public void OnDuplicate()
        {
        }
    }
}
