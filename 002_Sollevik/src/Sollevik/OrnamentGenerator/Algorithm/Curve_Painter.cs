/*
 * Records a painted polyline in Points for the curve algorithms. Each painted position is dropped
 * if it lies closer than MinDrawDistance to the last stored point; with ConstantDistance, the gap
 * is instead filled with points exactly MinDrawDistance apart. Clear empties the list and sets the
 * mesh counts to zero on any OrnamentCrystal and OrnamentGenerator_Native on the same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sollevik.OrnamentGenerator.Algorithm
{
    public class Curve_Painter : MonoBehaviour
    {
        public float MinDrawDistance = 0.5f;
        public LayerMask CollisionLayer;

        public bool ConstantDistance;
        public bool Paint_2D;
        public bool PaintPlane_XY;
        public bool PaintPlane_XZ;
        public bool PaintPlane_YZ;

        public Curve curve;
        public Native.Algorithm.NativeCurve nativeCurve;

        [HideInInspector] public List<Vector3> Points;

        [HideInInspector] public Vector3 lastPoint;

        public void PaintPoint(Vector3 localPosition)
        {
            if (Points == null)
            {
                Points = new List<Vector3>();
            }
            // The first point has nothing to measure against, so it is always stored.
            if (Points.Count == 0)
            {
                Points.Add(localPosition);
                return;
            }
            lastPoint = Points[Points.Count - 1];
            // Spacing at or below 0.01 falls back to the plain distance filter, which avoids
            // adding huge numbers of points.
            if (ConstantDistance && MinDrawDistance > 0.01)
            {
                Vector3 target = (localPosition);

                Vector3 oldpoint = (lastPoint);

                Vector3 targetdirection = target - oldpoint;


                // Squared lengths are compared throughout, which avoids a square root.
                float DistanceSquared = targetdirection.sqrMagnitude;
                if (DistanceSquared < MinDrawDistance * MinDrawDistance)
                {
                    return;
                }

                Vector3 step = (targetdirection.normalized * MinDrawDistance);

                Vector3 newpoint = oldpoint + step;
                // Example: from (0,0,0) toward (1.2,0,0) with spacing 0.5, points are added at 0.5
                // and 1.0; 1.5 would overshoot, so the painted position itself is kept only when
                // it falls on a multiple of the spacing.
                while ((newpoint - oldpoint).sqrMagnitude <= DistanceSquared)
                {
                    Points.Add(newpoint);
                    newpoint += step;
                }

            }
            else
            {
                // Abs lets a negative MinDrawDistance act as its positive size in this branch.
                if ((localPosition - lastPoint).magnitude < Mathf.Abs(MinDrawDistance))
                {
                    return;
                }
                Points.Add(localPosition);
            }
        }

        public void Clear()
        {
            Points = new List<Vector3>();
            OrnamentCrystal crystal = GetComponent<OrnamentCrystal>();
            if (crystal)
            {
                crystal.MeshCount = 0;
            }
            Native.OrnamentGenerator_Native nativeGenerator = GetComponent<Native.OrnamentGenerator_Native>();
            if (nativeGenerator)
            {
                nativeGenerator.TargetMeshCount = 0;
            }
        }
    }
}
