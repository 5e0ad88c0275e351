/*
 * Treats Angle as radians and scales generator.Radius by cos(Angle·a / (b/1000)). The distance
 * therefore swings between +Radius and −Radius, and a negative distance mirrors the point through
 * the origin; Impact scales the result.
 */
using UnityEngine;
using Sollevik.Core.MeshAndMaterial;


namespace Sollevik.DreamStarGen.Algorithms
{
    public class Crazy : BasicAlgorithm
    {
        public override Vector3 StarAlgorithm(float Angle, DreamStarGenerator_Mixer generator, Vector3 lastPosition)
        {

            Angle *= Angle_MP;
            float curvemod = Mathf.Cos(Angle * generator.a / (generator.b / 1000.0f));
            float distmod = (1 * curvemod);
            float distance = generator.Radius * distmod;

            float X = (distance) * Mathf.Cos(Angle);
            float Y = (distance) * Mathf.Sin(Angle);

            return new Vector3(X, Y, 0) * Impact;
        }

    }


}
