using Sollevik.DreamStarGen.Algorithms;
using UnityEngine;

namespace Sollevik.DreamStarGen
{
    /// <summary>
    /// Each point is the sum of the points of the BasicAlgorithm components on this object, each
    /// already weighted by its Impact.
    /// </summary>
    public class DreamStarGenerator_Mixer : DreamStarGenerator
    {
        public AnimationCurve Curve_A = new AnimationCurve();

        BasicAlgorithm[] algorithms;
        Vector3 lastPosition;

        public override void Initialize()
        {
            algorithms = GetComponents<BasicAlgorithm>();
            foreach (BasicAlgorithm algorithm in algorithms)
            {
                algorithm.Initialize(this);
            }
            lastPosition = new Vector3();
        }

        public override Vector3 StarAlgorithm(float Angle)
        {
            Vector3 point = new Vector3();
            foreach (BasicAlgorithm algorithm in algorithms)
            {
                point += algorithm.StarAlgorithm(Angle, this, lastPosition);
            }
            lastPosition = point;
            return point;
        }
    }
}
