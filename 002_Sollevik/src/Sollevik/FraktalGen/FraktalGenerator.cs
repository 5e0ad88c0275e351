/*
 * Builds a fractal from one pattern object by placing the pattern's mesh at every node of a tree
 * in which each node repeats the pattern's direct children, composed with that node's own
 * position, rotation and scale. Nodes are visited breadth first, so the first 1 + c + c² + …
 * visits, where c is the child count, cover levels 0 to Iterations; levels above Iteration_Cutoff
 * are counted but get no mesh. Instant builds (CreateFractal) collect MeshInstance entries in
 * FractalObject and hand them all to the LargeMeshCombiner at once. The growth coroutine emits the
 * same pieces in batches and combines each batch additively. In the editor, gizmo drawing drives
 * capped preview rebuilds through DoAutoUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.LMS;

namespace Sollevik.FraktalGen
{
    [RequireComponent(typeof(LargeMeshCombiner))]
    public class FraktalGenerator : MonoBehaviour
    {
        //Settings:
        public Transform FraktalPattern; //Start of the tree
        /// <summary>
        /// Depth added under the pattern's own node: with 2 children and 3 iterations the walk
        /// covers 1 + 2 + 4 + 8 = 15 nodes, and with 0 every walk returns before emitting anything.
        /// </summary>
        public int Iterations = 3;
        /// <summary>
        /// First level that gets a mesh: nodes in levels 0 to Iteration_Cutoff − 1 only spawn
        /// children, and 0 or lower emits every level.
        /// </summary>
        public int Iteration_Cutoff;
        /// <summary>
        /// Passed inverted to the combiner as its second argument on every combine.
        /// </summary>
        public bool HasCollision = true;

        //Meshes:
        [HideInInspector]
        public List<MeshInstance> FractalObject;

        //Auto Updates:
        public bool AutoUpdate;
        /// <summary>
        /// Static, so one value for all generators: the piece budget the editor preview caps its
        /// depth to.
        /// </summary>
        public static int AutoUpdateMaximum = 1000;
        /// <summary>
        /// Static cutoff level the preview uses in place of Iteration_Cutoff.
        /// </summary>
        public static int AutoUpdateCutaway = 2;
        public int AutoUpdate_Iteration;
        static float AutoUpdate_Cooldown;

        //Warnings:
        public bool ignoreWarnings;
        /// <summary>
        /// Rewritten by GenerationNotSafety on each check.
        /// </summary>
        public string Warnings;
        /// <summary>
        /// Cleared and refilled by ErrorHandling on each check.
        /// </summary>
        public string Errors;

        int instanceID;
        /// <summary>
        /// Pattern mesh at the last CreateFractal, compared on the next one to decide whether
        /// stored pieces need their mesh swapped.
        /// </summary>
        Mesh usedMesh;

        //Growing
        public Time time;
        /// <summary>
        /// While set, the growth coroutine waits in GrowthCycle-second steps before taking the next
        /// node.
        /// </summary>
        bool PausedGrow;
        /// <summary>
        /// Seconds passed to WaitForSeconds between growth batches and between checks while paused.
        /// </summary>
        public float GrowthCycle;
        /// <summary>
        /// Emitted pieces per growth batch; 0 or less combines after every emitted piece.
        /// </summary>
        public int PiecesEachGrowth;
        /// <summary>
        /// True while the growth coroutine walks nodes; FraktalGrowing polls it to detect the end
        /// of a growth.
        /// </summary>
        public bool IsGrowing;



        //Start is called before the first frame update
        void Start()
        {
            // The pattern is only a template, so it is hidden at play start and only the combined
            // result shows.
            if (FraktalPattern) FraktalPattern.gameObject.SetActive(false);
        }
        private void OnDrawGizmosSelected()
        {
            // Unity calls this only in the editor while the object is selected, which makes
            // selection the trigger for preview rebuilds.
            DoAutoUpdate();
        }
        public void UpdateFinalMesh()
        {
            // Replaces the combiner's mesh with every entry in FractalObject, turned into TRS
            // matrices in list order; without a LargeMeshCombiner nothing happens.
            if (GetComponent<LargeMeshCombiner>())
            {
                var meshData = new CombineInstance[FractalObject.Count];
                for (int i = 0; i < meshData.Length; i++)
                {
                    meshData[i] = FractalObject[i].GetCombineInstance();
                }
                GetComponent<LargeMeshCombiner>().CombineMesh(meshData, !HasCollision);
                meshData = new CombineInstance[0];
            }
        }
        /// <summary>
        /// Sums c^i for i = 0..Iteration, c being the pattern's child count: 3 children and
        /// Iteration 2 give 1 + 3 + 9 = 13. A negative Iteration gives 0, which is how a cutoff of
        /// 0 means emit everything; a childless pattern counts 1 at every depth because
        /// Mathf.Pow(0, 0) is 1.
        /// </summary>
        public int CalculateTotalPieces(int Iteration)
        {
            int pieces = 0; //Starting Pattern

            for (int i = 0; i <= Iteration; i++)
            {
                pieces += (int)Mathf.Pow(FraktalPattern.childCount, i);
            }

            return pieces;
        }
        /// <summary>
        /// Tries depths 0 to 99 and returns the one before the first total above Pieces: with 2
        /// children and 1000 pieces, depth 8 totals 511 and depth 9 totals 1023, giving 8. With a
        /// single child the total is i + 1, so 1000 is never exceeded and the result is 0.
        /// </summary>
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
            // ErrorHandling also creates FractalObject when it is null, which the count comparison
            // below relies on.
            if (ErrorHandling()) return; //check for null refs
            if (!ignoreWarnings)
                if (GenerationNotSafety()) return;

            // Pieces a build emits: 2 children, Iterations 3 and Iteration_Cutoff 2 give 15 − 3 =
            // 12.
            int numberOfPieces = CalculateTotalPieces(Iterations);
            int numberOfCutOffPieces = CalculateTotalPieces(Iteration_Cutoff - 1);
            int differPieces = numberOfPieces - numberOfCutOffPieces;

            // The generator's transform is held at identity through the build and combine and
            // restored at the end; the early returns above come before the change.
            Quaternion before_rot = transform.rotation;
            Vector3 before_scale = transform.localScale;
            Vector3 before_position = transform.position;

            transform.rotation = Quaternion.identity;
            transform.position = new Vector3(0, 0, 0);
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // A different count means the stored list cannot be reused, so combiner and list are
            // reset and filled afresh; an equal count overwrites the existing entries in place,
            // which relies on both walks visiting nodes in the same order.
            if (differPieces != FractalObject.Count)
            {
                //Reset FractalObject:
                Reset();

                //Old meshes invalid:
                loopiteraton(FraktalPattern, FraktalPattern.localPosition, FraktalPattern.localRotation, FraktalPattern.localScale);
            }
            else
            {
                //Update Mesh
                if (!usedMesh || (FraktalPattern.GetComponent<MeshFilter>().sharedMesh != usedMesh))
                    UpdateMesh();

                //Mesh up to date:
                UpdateFractal(FraktalPattern, FraktalPattern.localPosition, FraktalPattern.localRotation, FraktalPattern.localScale);
            }

            // Reset shows the pattern, so it is hidden again after either path.
            FraktalPattern.gameObject.SetActive(false);

            //Update Final Mesh
            UpdateFinalMesh();

            //Update Vals:
            usedMesh = FraktalPattern.GetComponent<MeshFilter>().sharedMesh;

            transform.rotation = before_rot;
            transform.position = before_position;
            transform.localScale = before_scale;
        }
        /// <summary>
        /// Runs from gizmo drawing in the editor. Each call lowers a static cooldown by 1, so a
        /// rebuild happens only every second call. The cooldown is shared by all generators.
        /// </summary>
        public void DoAutoUpdate()
        {
            float targetfps = 1;
            // When AutoUpdate is off the cooldown is left untouched.
            if (!AutoUpdate) return;

            if (AutoUpdate_Cooldown <= 0.0f)
            {
                // On an error the return below skips the decrement, so the cooldown stays at 2 and
                // the next two calls pass without a rebuild.
                AutoUpdate_Cooldown = 2.0f;
                //Update at intervalls only:

                if (ErrorHandling()) return; //check for null refs

                int cur_Iterations = Iterations;
                // The preview temporarily caps depth to stay within AutoUpdateMaximum pieces and
                // hides the lowest levels. The user's settings are restored afterwards, also when
                // the preview is refused.
                Iterations = CalculateMaxIterations(AutoUpdateMaximum);

                int c_Iteration_Cutoff = Iteration_Cutoff;
                Iteration_Cutoff = AutoUpdateCutaway;

                // Unlike CreateFractal, the preview is skipped whenever a warning applies,
                // whatever ignoreWarnings says.
                if (!GenerationNotSafety())
                {
                    CreateFractal();

                    // Shown again so the pattern stays visible alongside the preview.
                    FraktalPattern.gameObject.SetActive(true);
                }

                Iterations = cur_Iterations;
                Iteration_Cutoff = c_Iteration_Cutoff;
            }

            AutoUpdate_Cooldown -= 1.0f / targetfps;
        }
        /// <summary>
        /// Walks breadth first with three parallel queues holding each pending node's position,
        /// rotation and scale; counter is the 1-based visit index, so the walk stops after the
        /// CalculateTotalPieces(Iterations) visits of levels 0..Iterations. Children of the last
        /// level are enqueued but never dequeued.
        /// </summary>
        private void loopiteraton(Transform currentMesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            if (Iterations == 0) return;
            MeshFilter mesh = currentMesh.GetComponent<MeshFilter>();
            int childs = currentMesh.childCount;

            Queue<Vector3> posqueue = new Queue<Vector3>();
            Queue<Quaternion> rotqueue = new Queue<Quaternion>();
            Queue<Vector3> scalequeue = new Queue<Vector3>();

            posqueue.Enqueue(position);
            rotqueue.Enqueue(rotation);
            scalequeue.Enqueue(scale);

            int counter = 0;
            int iterationborder = CalculateTotalPieces(Iterations);
            int cutoffcount = CalculateTotalPieces(Iteration_Cutoff - 1);

            while (posqueue.Count > 0)
            {
                counter++;

                if (counter > iterationborder) break;
                //Calculate the childs:
                Vector3 localpos = posqueue.Dequeue();
                Quaternion localrot = rotqueue.Dequeue();
                Vector3 localscale = scalequeue.Dequeue();

                // Scale multiplies per axis, rotation composes parent × child, and position is the
                // child's offset rotated by the parent rotation, scaled per axis by the parent
                // scale, then added to the parent position: parent at (0,1,0) with scale 0.5 and
                // child offset (0,2,0) puts the child at (0,2,0).
                for (int i = 0; i < childs; i++)
                {
                    Transform childTransform = currentMesh.GetChild(i);

                    Vector3 scale_new = childTransform.localScale;
                    scale_new.x *= localscale.x;
                    scale_new.y *= localscale.y;
                    scale_new.z *= localscale.z;

                    //Get Rotation and Position:
                    Quaternion rot_new = localrot * childTransform.localRotation;

                    Vector3 position_new = childTransform.localPosition;
                    position_new = localrot * position_new;
                    position_new.x *= localscale.x;
                    position_new.y *= localscale.y;
                    position_new.z *= localscale.z;
                    position_new = position_new + localpos;

                    posqueue.Enqueue(position_new);
                    rotqueue.Enqueue(rot_new);
                    scalequeue.Enqueue(scale_new);
                }

                // Visits up to cutoffcount are the nodes of levels 0 to Iteration_Cutoff − 1.
                if (counter > cutoffcount)
                {
                    //Create Mesh:
                    Mesh mesh_new = mesh.sharedMesh;

                    // Every piece shares the pattern's sharedMesh reference.
                    FractalObject.Add(new MeshInstance(mesh_new, localpos, localrot, localscale));
                }
            }

            return;
        }
        /// <summary>
        /// Same walk as loopiteraton, but it overwrites the stored pieces in visit order through
        /// meshcounter instead of adding new ones; MeshInstance is a class, so changing m changes
        /// the list entry. The list must hold exactly the emitted count in that order, which
        /// CreateFractal checks first.
        /// </summary>
        private void UpdateFractal(Transform currentMesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            if (Iterations == 0) return;
            int childs = currentMesh.childCount;

            Queue<Vector3> posqueue = new Queue<Vector3>();
            Queue<Quaternion> rotqueue = new Queue<Quaternion>();
            Queue<Vector3> scalequeue = new Queue<Vector3>();

            posqueue.Enqueue(position);
            rotqueue.Enqueue(rotation);
            scalequeue.Enqueue(scale);

            int counter = 0;
            int iterationborder = CalculateTotalPieces(Iterations);
            int cutoffcount = CalculateTotalPieces(Iteration_Cutoff - 1);

            int meshcounter = 0;

            while (posqueue.Count > 0)
            {
                counter++;

                if (counter > iterationborder) break;
                //Calculate the childs:
                Vector3 localpos = posqueue.Dequeue();
                Quaternion localrot = rotqueue.Dequeue();
                Vector3 localscale = scalequeue.Dequeue();

                for (int i = 0; i < childs; i++)
                {
                    Transform childTransform = currentMesh.GetChild(i);

                    Vector3 scale_new = childTransform.localScale;
                    scale_new.x *= localscale.x;
                    scale_new.y *= localscale.y;
                    scale_new.z *= localscale.z;

                    //Get Rotation and Position:
                    Quaternion rot_new = localrot * childTransform.localRotation;

                    Vector3 position_new = childTransform.localPosition;
                    position_new = localrot * position_new;
                    position_new.x *= localscale.x;
                    position_new.y *= localscale.y;
                    position_new.z *= localscale.z;
                    position_new = position_new + localpos;

                    posqueue.Enqueue(position_new);
                    rotqueue.Enqueue(rot_new);
                    scalequeue.Enqueue(scale_new);
                }

                if (counter > cutoffcount)
                {
                    MeshInstance m = FractalObject[meshcounter];

                    m.position = localpos;
                    m.scale = localscale;
                    m.rotation = localrot;

                    meshcounter++;
                }
            }

            return;
        }
        /// <summary>
        /// Points every stored piece at the pattern's current mesh and keeps its placement.
        /// </summary>
        private void UpdateMesh()
        {
            for (int i = 0; i < FractalObject.Count; i++)
            {
                FractalObject[i].mesh = FraktalPattern.GetComponent<MeshFilter>().sharedMesh;
            }
        }

        /// <summary>
        /// A nonzero TimebetweenGrow replaces GrowthCycle, and 0 keeps the current value.
        /// </summary>
        public void StartGrowing(float TimebetweenGrow = 0.0f,bool noreset = false)
        {
            //overwrite vars:
            if (!TimebetweenGrow.Equals(0.0f)) GrowthCycle = TimebetweenGrow;

            if (ErrorHandling()) return; //check for null refs

            // Pieces a build left in the list are already combined, so noreset only drops them.
            if (!noreset) Reset(); else cleanupMesh();
            // Hidden so only the grown pieces show.
            FraktalPattern.gameObject.SetActive(false);

            // A coroutine runs synchronously up to its first yield, so IsGrowing is already true
            // when this returns unless a check ended the growth.
            StartCoroutine(fraktalgrowing(FraktalPattern, FraktalPattern.localPosition, FraktalPattern.localRotation, FraktalPattern.localScale));
        }
        /// <summary>
        /// Pieces emitted since the last batch stay uncombined in FractalObject.
        /// </summary>
        public void StopGrowing()
        {
            StopAllCoroutines();
            IsGrowing = false;
        }
        public void PauseGrowing()
        {
            // Checked before each node, so a batch wait already running finishes first.
            PausedGrow = true;
        }
        public void ResumeGrowing()
        {
            PausedGrow = false;
        }
        /// <summary>
        /// Same breadth-first walk, spread over time: emitted pieces pile up until PiecesEachGrowth
        /// are pending, are then combined additively and cleared, and a GrowthCycle-second wait
        /// follows. Here the generator's transform is left as it is, and each piece's position and
        /// rotation are turned by its current rotation.
        /// </summary>
        IEnumerator fraktalgrowing(Transform currentMesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            //Error Returns:
            if (Iterations == 0) yield break;
            if (!currentMesh) yield break;
            var mesh = currentMesh.GetComponent<MeshFilter>();
            if (!mesh) yield break;
            if (!mesh.sharedMesh) yield break;

            int childs = currentMesh.childCount;

            Queue<Vector3> posqueue = new Queue<Vector3>();
            Queue<Quaternion> rotqueue = new Queue<Quaternion>();
            Queue<Vector3> scalequeue = new Queue<Vector3>();

            posqueue.Enqueue(position);
            rotqueue.Enqueue(rotation);
            scalequeue.Enqueue(scale);

            int counter = 0;
            int iterationborder = CalculateTotalPieces(Iterations);
            int cutoffcount = CalculateTotalPieces(Iteration_Cutoff - 1);

            // Checked before IsGrowing is set, so a refused growth leaves IsGrowing unchanged.
            if (!ignoreWarnings && GenerationNotSafety()) yield break;

            IsGrowing = true;

            int piecestogrow = PiecesEachGrowth;

            while (posqueue.Count > 0)
            {
                //Check for continueing:
                while (PausedGrow) yield return new WaitForSeconds(GrowthCycle);

                counter++;
                if (counter > iterationborder) break;
                //Calculate the childs:
                Vector3 localpos = posqueue.Dequeue();
                Quaternion localrot = rotqueue.Dequeue();
                Vector3 localscale = scalequeue.Dequeue();

                for (int i = 0; i < childs; i++) 
                {
                    Transform childTransform = currentMesh.GetChild(i);

                    Vector3 scale_new = childTransform.localScale;
                    scale_new.x *= localscale.x;
                    scale_new.y *= localscale.y;
                    scale_new.z *= localscale.z;

                    //Get Rotation and Position:
                    Quaternion rot_new = localrot * childTransform.localRotation;

                    Vector3 position_new = childTransform.localPosition;
                    position_new = localrot * position_new;
                    position_new.x *= localscale.x;
                    position_new.y *= localscale.y;
                    position_new.z *= localscale.z;
                    position_new = position_new + localpos;

                    posqueue.Enqueue(position_new);
                    rotqueue.Enqueue(rot_new);
                    scalequeue.Enqueue(scale_new);
                }

                if (counter > cutoffcount)
                {
                    //Create Mesh:
                    Mesh mesh_new = mesh.sharedMesh;
                    // Only the generator's rotation is applied; its position and scale are not.
                    Vector3 posit = transform.rotation * localpos;
                    Quaternion rotate = transform.rotation * localrot;
                    FractalObject.Add(new MeshInstance(mesh_new, posit, rotate, localscale));
                    piecestogrow--;
                }

                // With PiecesEachGrowth 2 a batch is combined after the 2nd, 4th, … emitted piece;
                // the Count check keeps an empty batch from being combined when PiecesEachGrowth
                // is 0 or less.
                if (FractalObject.Count > 0 && piecestogrow <= 0)
                {
                    AdditiveUpdateMesh();
                    yield return new WaitForSeconds(GrowthCycle);
                    piecestogrow = PiecesEachGrowth;
                }
            }

            IsGrowing = false;

            // Combines the remaining partial batch.
            AdditiveUpdateMesh();
            FractalObject.Clear();

            yield break;
        }
        /// <summary>
        /// Adds the pending pieces to the combiner's existing mesh and then empties the list, so
        /// each piece is combined once; without a combiner the list is kept.
        /// </summary>
        public void AdditiveUpdateMesh()
        {
            if (GetComponent<LargeMeshCombiner>())
            {
                var meshData = new CombineInstance[FractalObject.Count];
                for (int i = 0; i < meshData.Length; i++)
                {
                    meshData[i] = FractalObject[i].GetCombineInstance();
                }

                GetComponent<LargeMeshCombiner>().AdditiveCombineMesh(meshData, !HasCollision);
                cleanupMesh();
            }
        }
        /// <summary>
        /// ErrorHandling runs first, so without a valid pattern nothing is reset.
        /// </summary>
        public void Reset(bool ShowPattern = true)
        {
            if (ErrorHandling()) return; //check for null refs

            if (GetComponent<LargeMeshCombiner>())
                GetComponent<LargeMeshCombiner>().Reset();

            cleanupMesh();
            FraktalPattern.gameObject.SetActive(ShowPattern);
        }
        /// <summary>
        /// Stops at the first problem, so Errors holds at most one message; true means no build can
        /// start.
        /// </summary>
        public bool ErrorHandling()
        {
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
            // Repairs a null list so later code can use it.
            if (FractalObject == null)
            {
                FractalObject = new List<MeshInstance>();
            }

            return false;
        }
        /// <summary>
        /// True means a build should be refused unless ignoreWarnings is set; both checks run, so
        /// Warnings can hold two messages. With 3 children, Iterations 10 totals 88,573 pieces and
        /// Iterations 11 totals 265,720, which crosses the limit.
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
        /// Drops stored pieces and stops growth; the combiner's mesh is left alone.
        /// </summary>
        private void OnDestroy()
        {
            cleanupMesh();
            StopAllCoroutines();
        }
        public void OnDuplicate()
        {

        }
        void cleanupMesh()
        {
            FractalObject = new List<MeshInstance>();
        }
    }
}
