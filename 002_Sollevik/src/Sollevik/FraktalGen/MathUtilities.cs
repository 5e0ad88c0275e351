/*
 * Static geometry helpers taking angles in degrees: a squared-distance range test, points on the
 * unit circle and unit sphere, and a per-axis random vector.
 */
using UnityEngine;

namespace Sollevik.FraktalGen
{
    public static class MathUtilities
    {
        /// <summary>
        /// Compares squared lengths, so no square root is taken; the test is strict, so (0,0) and
        /// (3,4) with Lenght 5 give false.
        /// </summary>
        public static bool IsInRange(Vector2 start, Vector2 end, float Lenght)
        {
            if ((start - end).sqrMagnitude < Lenght * Lenght)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Angles above 360 lose whole turns and negatives pass unchanged; 90 gives about (0,1).
        /// </summary>
        public static Vector2 kreisPosition(float Angle)
        {
            //Overflow security:
            while (Angle > 360)
                Angle = Angle - 360;

            Vector2 finalvector = new Vector2();

            finalvector.y = Mathf.Sin(Angle * Mathf.PI / 180);
            finalvector.x = Mathf.Cos(Angle * Mathf.PI / 180);

            return finalvector;
        }
        /// <summary>
        /// AngleY is measured from +Y and AngleX turns from +Z toward +X: (0, 90) gives (0,0,1).
        /// </summary>
        public static Vector3 spherePosition(float AngleX, float AngleY)
        {
            //Convert to Radiant:
            AngleX = AngleX * Mathf.Deg2Rad;
            AngleY = AngleY * Mathf.Deg2Rad;

            Vector3 finalvector = new Vector3();

            finalvector.z = Mathf.Cos(AngleX) * Mathf.Sin(AngleY);
            finalvector.x = Mathf.Sin(AngleX) * Mathf.Sin(AngleY);
            finalvector.y = Mathf.Cos(AngleY);

            return finalvector;
        }
        public static Vector3 RandomVector(Vector3 first, Vector3 end)
        {
            Vector3 finalvector = new Vector3();

            finalvector.x = Random.Range(first.x, end.x);
            finalvector.y = Random.Range(first.y, end.y);
            finalvector.z = Random.Range(first.z, end.z);

            return finalvector;

        }
    }
}
