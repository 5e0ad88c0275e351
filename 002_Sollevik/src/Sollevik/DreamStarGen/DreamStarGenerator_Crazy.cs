/*
 * Generator-level form of the Crazy pattern: Angle is used as radians and Radius is scaled by
 * cos(Angle·a / (b/1000)), with no Angle_MP or Impact factor.
 */
using UnityEngine;
using Sollevik.Core.MeshAndMaterial;

namespace Sollevik.DreamStarGen
{
    public class DreamStarGenerator_Crazy : DreamStarGenerator
    {
        public override Vector3 StarAlgorithm(float Angle)
        {
            float curvemod = Mathf.Cos(Angle * a / (b / 1000.0f));
            float distmod = (1 * curvemod);
            float distance = Radius * distmod;

            float X = (distance) * Mathf.Cos(Angle);
            float Y = (distance) * Mathf.Sin(Angle);

            return new Vector3(X, Y, 0);
        }
    }

}
