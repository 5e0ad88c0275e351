/*
 * Gives a point on a circle of Radius at Angle·a degrees, scaled by Curve sampled at Angle·b and
 * raised to the power c; Initialize keeps b at zero or above. No absolute value is taken, so a
 * negative Angle samples Curve at negative time.
 */
using UnityEngine;
using Sollevik.Core.MeshAndMaterial;

namespace Sollevik.DreamStarGen
{
    public class DreamStarGenerator_Curved : DreamStarGenerator
    {

        public AnimationCurve Curve;


        public override void Initialize()
        {
            if (b < 0)
                b = 0;
        }

        public override Vector3 StarAlgorithm(float Angle)
        {
            // AngleMetric stuff
            float modAngle = (Angle * Mathf.Deg2Rad * a);

            float mod = 1;
            float distance = Radius * mod;

            // Create Coordinate 
            float X = (distance) * Mathf.Cos(modAngle);
            float Y = (distance) * Mathf.Sin(modAngle);

            // Get the Curve Value
            float CurveValue = Mathf.Pow(Curve.Evaluate(Angle * b), c);

            // Paint
            return new Vector3(X, Y, 0) * CurveValue;


        }

    }
}
