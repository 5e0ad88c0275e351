/*
 * Positions, rotates and scales this GameObject's children at the ornament's pattern instances
 * instead of combining meshes. Gizmo drawing regenerates the pattern in edit mode, and
 * UpdateFinalMesh maps children onto pattern entries, either one-to-one or evenly spread.
 */
using Sollevik.Core.LMS;
using Sollevik.OrnamentGenerator.Algorithm;
using UnityEngine;

namespace Sollevik.OrnamentGenerator
{
    /// <summary>
    /// Ornament Child Aligner
    /// <para>Aligns the children of this GameObject along the ornament pattern</para>
    /// </summary>
    public class OrnamentChildAligner : OrnamentCrystal
    {
        public bool Spread = false;

        /// <summary>
        /// Radius of the gizmo spheres drawn at the children
        /// </summary>
        public float radius_gizmos = 0.5f;


        public override void OnDrawGizmosSelected()
        {
            // Algorithms are refetched from the components on every draw, so newly added algorithm
            // components are picked up.
            Algorithms = this.GetComponents<BasicAlgorithm>();
            DoAutoUpdate();

            for (int m = 0; m < this.transform.childCount; m++)
            {
                Gizmos.DrawSphere(this.transform.GetChild(m).position, radius_gizmos);
            }
        }

        /// <summary>
        /// Unlike the base class, there is no delay timer: with AutoUpdate on, every gizmo draw
        /// outside play mode rebuilds the pattern.
        /// </summary>
        public override void DoAutoUpdate()
        {
            if (AutoUpdate)
            {
                if (!Application.isPlaying)
                    CreatePattern();
            }
        }

        public override void UpdateFinalMesh()
        {
            //Basic Stuff
            int count = transform.childCount;
            // With 10 children and 35 pattern entries, jump is 35 / 10 = 3, so with Spread the
            // children take entries 0, 3, … 27. Once children reach or exceed the entry count,
            // jump becomes 1.
            int total = PatternObjects.Count;
            int jump = 0;
            if (count > 0)
                jump = total / count;

            if (count >= total)
                jump = 1;

            for (int i = 0; i < count; i++)
            {

                int selec = i;
                if (Spread)
                    selec = i * jump;

                // Without Spread, children past the last pattern entry are left untouched.
                if (selec >= PatternObjects.Count)
                    continue;

                //Align child
                transform.GetChild(i).localPosition = PatternObjects[selec].position;
                transform.GetChild(i).localRotation = PatternObjects[selec].rotation;
                transform.GetChild(i).localScale = PatternObjects[selec].scale;
            }
        }





        /// <summary>
        /// Only the algorithm array is checked. The combiner is never looked up here, which is why
        /// Reset below only clears PatternObjects and does not touch a combiner.
        /// </summary>
        public override bool ErrorHandling()
        {
            bool ret = false;
            Errors = "";

            if(Algorithms == null || Algorithms.Length == 0)
            {
                Errors = "Impossible to create Pattern. No Algorithm assigned\n";

                ret = true;
            }
            return ret;
        }

        public override void OnDuplicate()
        {
           //Nothing
        }

        public override void Reset()
        {
            if (ErrorHandling()) return;
            cleanupMesh();
        }
    }
}
