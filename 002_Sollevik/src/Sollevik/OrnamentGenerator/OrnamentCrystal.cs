using Sollevik.Core.LMS;
using Sollevik.OrnamentGenerator.Algorithm;
using System.Collections.Generic;
using Sollevik.FraktalGen;
using UnityEngine;

namespace Sollevik.OrnamentGenerator
{
    /// <summary>
    /// Basic Ornament Class
    /// <para>Creates an Ornament around this GameObject</para>
    /// </summary>
    public class OrnamentCrystal : MonoBehaviour
    {
        /// <summary>
        /// Mesh the Generator create many copy's of and also use for Collider generation
        /// </summary>
        public Mesh BasicShape;

        /// <summary>
        /// The number of Mesh this Generator create
        /// </summary>
        public int MeshCount = 10;

        /// <summary>
        /// Array of algorithms this Generator use to deform mesh
        /// </summary>
        public BasicAlgorithm[] Algorithms;

        /// <summary>
        /// When Generating Pattern with ClampRange the pattern will have a random start and end
        /// <para> Negative Values removes mesh and create a odd Pattern </para>
        /// </summary>
        public float IterStep = 1f;

        /// <summary>
        /// When Generating Pattern with ClampRange will have a predefined start and end. No Error is thrown if MeshCount is bigger than 1
        /// <para> </para>
        ///</summary>
        public bool ClampRange = false;

        /// <summary>
        /// Factor for 3D scaling.
        /// </summary>
        public float ScaleMultiplier = 1f;

        /// <summary>
        /// If enabled the Generator changes the Layer to DefaultPhysics so you can add Collider to mesh.
        /// </summary>
        public bool HasCollision = true;

        /// <summary>
        /// Skips only the GenerationNotSafety check inside CreatePattern. DoUpdate and DoAutoUpdate
        /// still run that check.
        /// </summary>
        [HideInInspector]
        public bool ignoreWarnings = false;
        /// <summary>
        /// String containing Warnings
        /// </summary>
        public string Warnings;

        /// <summary>
        /// String containing Errors
        /// </summary>
        public string Errors;

        /// <summary>
        /// Generates Mesh when generator isn't running at runtime
        /// <para>This slow down edit-time workload if if was activated. with piece count more than 2000 </para>
        /// </summary>
        public bool AutoUpdate = false;

        /// <summary>
        /// Datafield with mesh instace data. Important for algorithms
        /// <para>Don't remove !Important!</para>
        /// </summary>
        public List<MeshInstance> PatternObjects;

        /// <summary>
        /// Shape the current PatternObjects were built with. CreatePattern compares it to
        /// BasicShape to detect a shape swap.
        /// </summary>
        private Mesh usedMesh;

        /// <summary>
        /// InstanceId of gameobject for Multithread processes
        /// </summary>
        protected int instanceID;
        private LargeMeshCombiner combiner;
        /// <summary>
        /// Countdown in seconds, decreased by frame time on each DoAutoUpdate call.
        /// </summary>
        private float timeleft = 0f;


        /// <summary>
        /// When options are changed nested 2D Loops are done over (MeshCount * Algorithms.Length) times. 
        /// Expensive algorithms hit performance when MeshCount is high!
        /// </summary>
        public virtual void UpdateFinalMesh()
        {
            CombineInstance[] combineArray = new CombineInstance[PatternObjects.Count];

            for (int p = 0; p < combineArray.Length; p++)
            {
                combineArray[p] = new CombineInstance();
                combineArray[p] = PatternObjects[p].GetCombineInstance();
            }

            // The second argument is the inverse of HasCollision.
            combiner.CombineMesh(combineArray, !HasCollision);
            combineArray = new CombineInstance[0];
        }

        /// <summary>
        /// Force the Pattern to be created.
        /// <para>Same as (GenerationNotSafety() == false) CreatePattern() => To universal to be used</para>
        /// </summary>
        public void DoUpdate()
        {
            if (GenerationNotSafety())
                return;
            CreatePattern();
        }

        /// <summary>
        /// On draw gizmos selected.
        /// </summary>
        public virtual void OnDrawGizmosSelected()
        {
            Algorithms = this.GetComponents<BasicAlgorithm>();
            if (Algorithms == null)
                return;
            // With AutoUpdate on, the real pattern is built instead, so the preview spheres are
            // not drawn.
            if (!AutoUpdate)
            {
                float SkipFactor = 1.0f;
                // Caps the preview at about 2000 spheres per algorithm. For MeshCount 5000 the
                // step is 2.5, giving 2000 samples.
                if (MeshCount > 2000)
                    SkipFactor = 1.0f * MeshCount / 2000;


                if (SkipFactor <= 0f)
                    SkipFactor = 1;

                // Draws in this object's local space, matching the local positions the algorithms
                // return.
                Gizmos.matrix = Matrix4x4.TRS(this.transform.position, this.transform.rotation, this.transform.lossyScale);

                for (int i = 0; i < Algorithms.Length; i++)
                {
                    Algorithms[i].Initialize(this);

                    // Unclamped, the parameter grows by IterStep * 0.01 per piece. Clamped, it
                    // spans [0, IterStep), e.g. 0, 0.1 … 0.9 for 10 pieces and IterStep 1.
                    if (!ClampRange)
                    {
                        float pp = 0;

                        while (pp < MeshCount)
                        {
                            Gizmos.DrawSphere(Algorithms[i].ApplyAlgorithm(pp * IterStep * 0.01f, this).Position, 0.1f * ScaleMultiplier);
                            pp += SkipFactor;
                        }
                    }
                    else
                    {
                        float pp = 0;


                        while (pp < MeshCount)
                        {
                            Gizmos.DrawSphere(Algorithms[i].ApplyAlgorithm((pp / MeshCount * IterStep), this).Position, 0.1f * ScaleMultiplier);
                            pp += SkipFactor;
                        }
                    }
                }
            }
            DoAutoUpdate();
        }

        /// <summary>
        /// Called when OnDrawGizmosSelected.
        /// Has a delay of 0.05 seconds to prevent slowdown editor when AutoUpdate is enabled.
        /// <para> Above 2500 meshes meshCount * 3e-05 seconds are added to the delay, one more second with collision </para>
        /// </summary>
        public virtual void DoAutoUpdate()
        {
            if(timeleft<0)
            {
                if (AutoUpdate && !Application.isPlaying)
                {
                    if (GenerationNotSafety())
                        return;
                    CreatePattern();
                }

                timeleft = 0.05f;




                if (MeshCount > 2500)
                {
                    // For example, MeshCount 10000 gives 0.05 + 0.3 = 0.35 s, or 1.35 s with
                    // HasCollision.
                    timeleft = 0.05f+ (MeshCount * 3e-05f);

                    if (HasCollision)
                        timeleft += 1f;

                }
            }
            else
            {
                timeleft -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Creates the pattern.
        /// </summary>
        public virtual void CreatePattern()
        {
            // Must run before ErrorHandling and before the PatternObjects.Count reads below, so
            // the list is never null.
            InitializeObjects();

            // Also ensures a LargeMeshCombiner exists before UpdateFinalMesh combines into it.
            if (ErrorHandling()) return;

            if (!ignoreWarnings && GenerationNotSafety())
                return;

			// An instance that lost its mesh forces a reset. The emptied list then fails the count
			// check and the pattern is rebuilt.
			if (PatternObjects.Count > 0 && PatternObjects[0].mesh == null)
            {
                Reset();
            }

            // A count change needs a full rebuild. Otherwise the existing instances are updated in
            // place.
            if (MeshCount != PatternObjects.Count)
            {
                Reset();

                this.createMeshInstances();
            }
            else
            {
                this.UpdateMeshInstances();

                if (usedMesh != BasicShape)
                {
                    UpdateMesh();
                }
            }

            usedMesh = BasicShape;

            UpdateFinalMesh();
        }
		
        /// <summary>
        /// Parameter distance between neighbouring pieces. With IterStep 1 this is 0.01 unclamped,
        /// or 0.1 clamped with 10 pieces.
        /// </summary>
        public float GetIteration()
        {
            if (!ClampRange)
                return 1.0f * IterStep * 0.01f;
            return (1.0f / MeshCount) * IterStep;
        }

        /// <summary>
        /// Creates the mesh instances.
        /// </summary>
        protected virtual void createMeshInstances()
        {
            int count = MeshCount;

            for (int j = 0; j < Algorithms.Length; j++)
            {
                Algorithms[j].Initialize(this);


                for (int i = 0; i < count; i++)
                {
                    TransRotScale trs;

                    if (!ClampRange)
                        trs = Algorithms[j].ApplyAlgorithm(i * IterStep * 0.01f, this);
                    else
                        trs = Algorithms[j].ApplyAlgorithm((float)i / ((float)count) * IterStep, this);

                    Vector3 loc_pos = trs.Position;
                    Quaternion loc_rot = Quaternion.Euler(trs.EulerRotation);
                    Vector3 loc_scale = trs.Scale * ScaleMultiplier;

                    // Only the first algorithm creates instances. Later ones add position and
                    // multiply rotation, and their scale replaces the previous one, so the last
                    // algorithm's scale wins.
                    if (j == 0)
                    {
                        PatternObjects.Add(new MeshInstance(BasicShape, loc_pos, loc_rot, loc_scale));
                    }
                    else
                    {
                        MeshInstance temp = PatternObjects[i];
                        temp.position += trs.Position;
                        temp.rotation = (temp.rotation * Quaternion.Euler(trs.EulerRotation));
                        temp.scale = (trs.Scale * ScaleMultiplier);
                    }

                }
            }
        }

        /// <summary>
        ///  Updates the mesh instances.
        ///  <para> Slows down performance a bit, but since a lot of vars change is needed </para>
        /// </summary>
        protected virtual void UpdateMeshInstances()
        {
            int count = MeshCount;

            for (int j = 0; j < Algorithms.Length; j++)
            {
                Algorithms[j].Initialize(this);

                for (int i = 0; i < count; i++)
                {
                    MeshInstance loc_ptr_inst = PatternObjects[i];


                    TransRotScale trs;

                    if (!ClampRange)
                        trs = Algorithms[j].ApplyAlgorithm(i * IterStep * 0.01f, this);
                    else
                        trs = Algorithms[j].ApplyAlgorithm((float)i / ((float)count) * IterStep, this);

                    // The first algorithm overwrites the values, so offsets from earlier updates
                    // do not build up.
                    if (j == 0)
                    {
                        loc_ptr_inst.position = trs.Position;
                        loc_ptr_inst.rotation = Quaternion.Euler(trs.EulerRotation);
                        loc_ptr_inst.scale = (trs.Scale * ScaleMultiplier);
                    }
                    else
                    {
                        loc_ptr_inst.position += trs.Position;
                        loc_ptr_inst.rotation = (loc_ptr_inst.rotation * Quaternion.Euler(trs.EulerRotation));
                        loc_ptr_inst.scale = (trs.Scale * ScaleMultiplier);
                    }
                }
            }
        }


        /// <summary>
        /// Return a different MeshInstances depending on Index of mesh. Usefull for Rigidbody
        /// </summary>
        public virtual MeshInstance _GetSingleMeshInstance(int Index, bool Initialize = false)
        {
            if (Algorithms == null || Algorithms.Length <= 0)
            {
                Algorithms = this.GetComponents<BasicAlgorithm>();
            }

            int count = MeshCount;
            Vector3 loc_pos = new Vector3(); 
            Quaternion loc_rot = Quaternion.identity;
            // With no algorithms, the result is the identity at the origin with scale one, without
            // ScaleMultiplier.
            Vector3 loc_scale = Vector3.one;

            for (int j = 0; j < Algorithms.Length; j++)
            {
                if (Initialize)
                {
                    Algorithms[j].Initialize(this);
                }


                TransRotScale trs;

                if (!ClampRange)
                    trs = Algorithms[j].ApplyAlgorithm(Index * IterStep * 0.01f, this);
                else
                    trs = Algorithms[j].ApplyAlgorithm((float)Index / ((float)count) * IterStep, this);


                loc_pos += trs.Position;
                loc_rot*= Quaternion.Euler(trs.EulerRotation);
                loc_scale = (trs.Scale * ScaleMultiplier);
                
                
            }
            return new MeshInstance(BasicShape,loc_pos, loc_rot, loc_scale);
        }

        private void UpdateMesh()
        {
            for (int i = 0; i < MeshCount; i++)
            {
                PatternObjects[i].mesh = BasicShape;
            }
        }

        /// <summary>
        /// Set GameObject to "prefab" state with no children pieces. Special function to call this in edit mode
        /// </summary>
        public virtual void Reset()
        {
            InitializeObjects();

            // ErrorHandling guarantees the combiner exists before combiner.Reset. On error,
            // PatternObjects is left untouched.
            if (ErrorHandling())
                return;

            combiner.Reset();
            cleanupMesh();
        }

        public virtual void OnDuplicate()
        {
        }
        /// <summary>
        /// Default initializeObjects
        /// </summary>
        public virtual void InitializeObjects()
        {
            if (PatternObjects == null)
                PatternObjects = new List<MeshInstance>();
        }

        /// <summary>
        /// Simple Ornament Error handling. Used by all Generator
        /// </summary>
        public virtual bool ErrorHandling()
        {

            // Side effect: fetches or adds the LargeMeshCombiner, so every caller that combines
            // depends on this running first.
            if (!combiner)
                combiner = this.GetComponent<LargeMeshCombiner>();

            if (!combiner)
                combiner = this.gameObject.AddComponent<LargeMeshCombiner>();

            bool ret = false;
            Errors = "";

            // All checks run, but each failure overwrites Errors, so only the last message is
            // kept.
            if (Algorithms == null)
            {
                Errors = "Impossible to create Pattern. No Algorithm assigned\n";
                ret = true;
            }

            // Zero is rejected as well as negative counts.
            if (MeshCount <= 0)
            {
                Errors = "Negative Meshes are not allowed";
                ret = true;
            }

            if (BasicShape == null)
            {
                Errors = "No Basic Shape assigned!\n";
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Checks performance killing properties and prints warning
        /// </summary>
        public virtual bool GenerationNotSafety()
        {

            // Cleared on every call, so Warnings reflects only the current settings.
            Warnings = "";

            bool ret = false;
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

        private void OnDestroy()
        {
            // Empties both the combined mesh and the instance list when the component is
            // destroyed.
            Reset();
            StopAllCoroutines();
        }

        protected virtual void cleanupMesh()
        {
            // Assigns a new list rather than clearing the old one.
            PatternObjects = new List<MeshInstance>();
         }
    }
}
