/*
 * Maps an angle to a point in the XY plane for star generation. BasicAlgorithm gives each
 * algorithm an Impact scale and an Angle_MP multiplier, and by default returns the zero vector.
 * Circle puts the point on a circle of generator.Radius.
 */
using UnityEngine;
using Sollevik.Core.MeshAndMaterial;

namespace Sollevik.DreamStarGen.Algorithms
{
    public class BasicAlgorithm : MonoBehaviour
    {
        public float Impact = 1f;
        public float Angle_MP = 1f;

        public virtual void Initialize(DreamStarGenerator_Mixer generator)
        {

        }


        public virtual Vector3 StarAlgorithm(float Angle, DreamStarGenerator_Mixer generator, Vector3 lastPosition)
        {
            return new Vector3();
        }

    }


    public class Circle : BasicAlgorithm
    {
        public override Vector3 StarAlgorithm(float Angle, DreamStarGenerator_Mixer generator, Vector3 lastPosition)
        {
            // Angle is read as degrees: Angle 90 with Angle_MP 1 and generator.a 1 gives π/2
            // radians, so the point is (0, Radius, 0) × Impact.
            Angle *= Angle_MP;
            // AngleMetric stuff
            float modAngle = (Angle * Mathf.Deg2Rad * generator.a);


            float mod = 1;
            float distance = generator.Radius * mod;

            // Create Coordinate 
            float X = (distance) * Mathf.Cos(modAngle);
            float Y = (distance) * Mathf.Sin(modAngle);

            // Paint
            return new Vector3(X, Y, 0) * Impact;


        }

    }

}
