/*
 * Places a point on a circle of generator.Radius as Circle does, then scales it by Curve_A sampled
 * at |Angle·b| and raised to the power c, and finally by Impact.
 */
using UnityEngine;
using Sollevik.Core.MeshAndMaterial;


namespace Sollevik.DreamStarGen.Algorithms
{
    public class Curved : BasicAlgorithm
    {
        public override void Initialize(DreamStarGenerator_Mixer generator)
        {
            // The clamp is written onto the generator itself, so it outlives this call and is seen
            // by anything else reading generator.b.
            if (generator.b < 0)
                generator.b = 0;
        }

        public override Vector3 StarAlgorithm(float Angle, DreamStarGenerator_Mixer generator, Vector3 lastPosition)
        {
            // AngleMetric stuff
            Angle *= Angle_MP;
            float modAngle = (Angle * Mathf.Deg2Rad * generator.a);

            float mod = 1;
            float distance = generator.Radius * mod;

            // Create Coordinate 
            float X = (distance) * Mathf.Cos(modAngle);
            float Y = (distance) * Mathf.Sin(modAngle);

            // Get the Curve Value
            float CurveValue = Mathf.Pow(generator.Curve_A.Evaluate(Mathf.Abs(Angle * generator.b)), generator.c);

            // Paint
            return new Vector3(X, Y, 0) * CurveValue * Impact;
        }
    }
}
