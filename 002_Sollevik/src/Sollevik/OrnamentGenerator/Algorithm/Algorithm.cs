using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static System.Math;

namespace Sollevik.OrnamentGenerator.Algorithm
{
    [System.Serializable]
    [AddComponentMenu("AlgoMesh/Algorithms/")]
    public class BasicAlgorithm : MonoBehaviour
    {


        /// <summary>
        /// Runs before a sequence of ApplyAlgorithm calls; overrides reset their stateful fields
        /// here and may adjust the generator's mesh count.
        /// </summary>
        public virtual void Initialize(OrnamentCrystal Generator) { }

        public virtual TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {

            return new TransRotScale();
        }

        public void DrawInspector()
        {

        }
    }
    /// <summary>
    /// Places meshes on a horizontal circle of Radius at angle I * Step radians, rising Ascension
    /// per unit of I, so a nonzero Ascension turns the circle into a helix.
    /// </summary>
    public class Circle : BasicAlgorithm
    {
        public float Radius = 5;
        public float Step = 1;
        public float Ascension;
        public bool RotateToCenter;
        public Vector3 eulerRotation;
        public Vector3 alignInfluence = Vector3.one;

        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            TransRotScale trans = new TransRotScale();
            trans.Position.x = Mathf.Sin(I * Step) * Radius;
            trans.Position.z = Mathf.Cos(I * Step) * Radius;
            trans.Position.y = Ascension * I;
            if (RotateToCenter)
            {
                // LookRotation aims the mesh's forward along the vector from the center to the
                // point, using transform.forward as the up hint; each Euler axis is then scaled by
                // alignInfluence, so (0, 1, 0) keeps only the yaw.
                Vector3 angles = Quaternion.LookRotation(trans.Position, transform.forward).eulerAngles;
                angles.Scale(alignInfluence);
                trans.EulerRotation = angles;
            }
            // The fixed eulerRotation offset is added whether or not RotateToCenter is set.
            trans.EulerRotation += eulerRotation;
            return trans;
        }
    }
    public class CurvedCircle : BasicAlgorithm
    {
        public float Radius = 5;
        public float Step = 1;
        public float Ascension;
        public AnimationCurve curve = new AnimationCurve();
        public float curvepower = 1;
        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            float radius = Radius;
            radius *= curve.Evaluate(I * curvepower);

            TransRotScale trans = new TransRotScale();
            trans.Position.x = Mathf.Sin(I * Step) * radius;
            trans.Position.z = Mathf.Cos(I * Step) * radius;
            trans.Position.y = Ascension * I;
            return trans;
        }
    }
    /// <summary>
    /// Builds a star-like polyline: every Step degrees a new corner is computed, and the straight
    /// segment from the previous corner is cut into MeshLineDensity evenly spaced pieces, one per
    /// call.
    /// </summary>
    public class Star : BasicAlgorithm
    {

        public float Radius = 5;
        [Range(1, 360)]
        public int Step = 1;
        public float Ascension;

        public float StarStep = 1;
        [Tooltip("Multiplies: Star Step. Small values like 0.01f allows finer adjustment of volatile values which makes the generator easier to controll")]
        public float Anti_Volatile = 1;
        public int Ascension_Frequency = 1;
        [Range(1, 50)]
        public int MeshLineDensity = 10;

        /// <summary>
        /// Pieces already emitted on the current segment; reaching MeshLineDensity triggers the
        /// next corner.
        /// </summary>
        private int count;
        private Vector3 oldPosition;
        private Vector3 currentPosition;
        private Vector3 step;
        private float Iteration;


        /// <summary>
        /// Flips between 1 and -1 on every call, so neighbouring pieces get opposite rotation and
        /// height offsets.
        /// </summary>
        [HideInInspector]
        public float Alternator;
        public Vector3 RotationAlternator = new Vector3(1, 1, 1);
        public float AscensionAlternator = 1;

        public override void Initialize(OrnamentCrystal Generator)
        {
            Alternator = 1;
            if (Generator != null)
            {
                // 360 / Step is integer division, giving one corner per Step degrees over a full
                // turn; for example, Step 7 gives 51 corners, times density 10, for 510 meshes,
                // while results of 2000 or more leave MeshCount as it was.
                if (360 / Step * MeshLineDensity < 2000)
                {
                    Generator.MeshCount = (360 / Step * MeshLineDensity);
                }
                if (Generator.MeshCount <= 0)
                {
                    Generator.MeshCount = 1;
                }
            }


            Iteration = 0;

            // At Iteration 0 the start corner is (0, 0, Radius), because sin 0 = 0 and cos 0 = 1.
            currentPosition.x = Mathf.Sin(Iteration) * Radius;
            currentPosition.z = Mathf.Cos(Iteration) * Radius;
            currentPosition.y = Ascension * Mathf.Sin(Iteration) * Mathf.Cos(Iteration);
            oldPosition = currentPosition;
            // Starting count at MeshLineDensity makes the first ApplyAlgorithm call compute the
            // first segment rather than emit pieces with a zero step.
            count = MeshLineDensity;
        }

        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {

            TransRotScale trans = new TransRotScale();
            if (count >= MeshLineDensity)
            {
                // Advances the angle by Step degrees converted to radians; StarStep *
                // Anti_Volatile multiplies how far around the circle each corner lands, so values
                // other than 1 make corners skip across the circle.
                Iteration += Step * Mathf.Deg2Rad;
                currentPosition.x = Mathf.Sin(Iteration * StarStep * Anti_Volatile) * Radius;
                currentPosition.z = Mathf.Cos(Iteration * StarStep * Anti_Volatile) * Radius;
                currentPosition.y = Ascension * Mathf.Sin(Iteration * Ascension_Frequency) * Mathf.Cos(Iteration * Ascension_Frequency);
                // step holds the whole segment vector; each call moves oldPosition on by one
                // MeshLineDensity-th of it.
                step = currentPosition - oldPosition;
                count = 0;
            }
            //set output values
            trans.Position = oldPosition;
            // The piece is output at the position before advancing, so with density 10 the pieces
            // sit at 0, 0.1 … 0.9 of each segment and the first one lands exactly on the previous
            // corner.
            oldPosition += step / MeshLineDensity;

            // Yaw follows the segment's heading from +Z plus the alternating offset; pitch and
            // roll receive only the alternating offsets.
            trans.EulerRotation.y = Quaternion.FromToRotation(Vector3.forward, step).eulerAngles.y + RotationAlternator.y * Alternator;
            trans.EulerRotation.x += Alternator * RotationAlternator.x;
            trans.EulerRotation.z += Alternator * RotationAlternator.z;

            //increment
            count++;
            // The alternating height is applied to the output only, after oldPosition has
            // advanced, so the shared path is not pushed up and down.
            trans.Position.y += AscensionAlternator * Alternator;

            Alternator *= -1;

            return trans;
        }

    }
    /// <summary>
    /// Works like Star, but each corner lies on a rose-shaped curve: radius Radius * cos(k * Ia)
    /// with k = MagicValue_B * 0.1 / (MagicValue_A / 1000), and height Ascension times the same
    /// cosine; the defaults of 1000 and 1000 give k = 100.
    /// </summary>
    public class MagicStar : BasicAlgorithm
    {

        [SerializeField] public float Radius = 5;
        public float Step = 1;
        public float StarStep = 1;
        [Tooltip("Multiplies: Star Step. Small values like 0.01f allows finer adjustment of volatile values which makes the generator easier to controll")]
        public float Anti_Volatile = 1;
        public float MagicValue_A = 1000;
        public float MagicValue_B = 1000;
        public float Ascension;

        [Range(1, 50)]
        public int MeshLineDensity = 2;
        private int count;
        private Vector3 oldPosition;
        private Vector3 currentPosition;
        private Vector3 step;
        private float Iteration;


        [HideInInspector]
        public float Alternator;
        public Vector3 RotationAlternator = new Vector3(1, 1, 1);
        public float AscensionAlternator = 1;
        public override void Initialize(OrnamentCrystal Generator)
        {

            // MagicValue_A divides k, so a zero value is replaced with 1.
            if (MagicValue_A == 0)
            {
                MagicValue_A = 1;
            }
            Alternator = 1;
            if (Generator != null)
            {
                // Step is a float here, so 360 / Step is truncated to an int; Step 0.5 with
                // density 2 gives 720 * 2 = 1440 meshes, below this algorithm's cap of 5000.
                if ((int)(360 / Step) * MeshLineDensity < 5000)
                {
                    Generator.MeshCount = ((int)(360 / Step) * MeshLineDensity);
                }
                if (Generator.MeshCount <= 0)
                {
                    Generator.MeshCount = 1;
                }
            }


            Iteration = 0;

            // With Iteration 0, Ia is 0 and the cosine is 1, so the first corner is (Radius,
            // Ascension, 0).
            float I = Iteration * StarStep * Anti_Volatile;
            float CosWave = 0;
            float Cos_Scaled = 0;

            float r = 0;
            CosWave = Mathf.Cos(I * MagicValue_B * 0.1f / (MagicValue_A / 1000));
            Cos_Scaled = 1 * CosWave;
            r = Radius * Cos_Scaled;

            currentPosition.x = r * Mathf.Cos(I);
            currentPosition.z = r * Mathf.Sin(I);
            currentPosition.y = Ascension * CosWave;
            oldPosition = currentPosition;
            count = MeshLineDensity;
        }

        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {

            TransRotScale trans = new TransRotScale();
            if (count >= MeshLineDensity)
            {
                Iteration += Step * Mathf.Deg2Rad;
                float Ia = 0;
                Ia = Iteration * StarStep * Anti_Volatile;
                float CosWave = 0;
                float Cos_Scaled = 0;
                float r = 0;

                CosWave = Mathf.Cos(Ia * MagicValue_B * 0.1f / (MagicValue_A / 1000));

                Cos_Scaled = 1 * CosWave;
                r = Radius * Cos_Scaled;

                // Converts polar to Cartesian with angle Ia; a negative r puts the corner on the
                // opposite side of the center.
                currentPosition.x = r * Mathf.Cos(Ia);
                currentPosition.z = r * Mathf.Sin(Ia);
                currentPosition.y = Ascension * CosWave;
                step = currentPosition - oldPosition;

                count = 0;
            }
            //set output values
            trans.Position = oldPosition;
            // The piecewise stepping, alternating offsets and counting below match Star.
            oldPosition += step / MeshLineDensity;

            trans.EulerRotation.y = Quaternion.FromToRotation(Vector3.forward, step).eulerAngles.y + RotationAlternator.y * Alternator;
            trans.EulerRotation.x += Alternator * RotationAlternator.x;
            trans.EulerRotation.z += Alternator * RotationAlternator.z;

            //increment
            count++;
            trans.Position.y += AscensionAlternator * Alternator;

            Alternator *= -1;

            return trans;
        }
    }
    /// <summary>
    /// Places meshes on a sphere of Radius in spherical coordinates: azimuth I * Step and polar
    /// angle I * ZStep / 36 measured from +Y; with the default ZStep of 0.036 the polar angle grows
    /// by 0.001 rad per unit of I, so the points wind slowly down from the top pole.
    /// </summary>
    public class Sphere : BasicAlgorithm
    {
        public float Radius = 5;
        public float Step = 1;
        public float ZStep = 0.036f;
        public float Ascension;
        public Vector3 RotationAdditor = new Vector3(0, 0, 0);

        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            TransRotScale trans = new TransRotScale();
            trans.Position.x = Mathf.Cos(I * Step) * Radius * Mathf.Sin(I * (ZStep / 36));
            trans.Position.z = Mathf.Sin(I * Step) * Radius * Mathf.Sin(I * (ZStep / 36));
            trans.Position.y = Mathf.Cos(I * (ZStep / 36)) * Radius;

            // The position's length is always |Radius|, so it is the zero vector only when Radius
            // is 0, which this check keeps out of LookRotation.
            if (Radius != 0)
            {
                trans.EulerRotation = Quaternion.LookRotation(trans.Position).eulerAngles;
            }
            trans.EulerRotation += RotationAdditor;
            return trans;
        }
    }
    /// <summary>
    /// Like Circle, but the radius grows linearly with I; Radius 5, SpiralPower 0.5 and I = 10 give
    /// a radius of 10.
    /// </summary>
    public class Spiral : BasicAlgorithm
    {
        public float Radius = 5;
        public float Step = 1;
        public float Ascension;
        public float SpiralPower;


        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            float radius = Radius;
            radius += I * SpiralPower;

            TransRotScale trans = new TransRotScale();
            trans.Position.x = Mathf.Sin(I * Step) * radius;
            trans.Position.z = Mathf.Cos(I * Step) * radius;
            trans.Position.y = Ascension * I;
            return trans;
        }
    }
    /// <summary>
    /// Lays meshes out in a grid that is row columns wide, centered in XZ, with heights from two
    /// AnimationCurves. The x and y counters persist between calls, so Initialize must reset them
    /// before each run.
    /// </summary>
    public class Box : BasicAlgorithm
    {
        public AnimationCurve Ascension_X = new AnimationCurve();
        public AnimationCurve Ascension_Y = new AnimationCurve();

        public float CurvePower = 1;
        public int row = 1;
        public float Space_X = 0;
        public float Space_Y = 0;
        public Vector2 Shift = new Vector2(0, 0);
        public Vector2Int ShiftModulo = new Vector2Int(2, 2);
        public float Ascension = 0;
        public bool autosquare = false;

        /// <summary>
        /// Column within the current row, and row number; y is already 1 for the first row because
        /// the first call increments it.
        /// </summary>
        int x = 0;
        int y = 0;
        public override void Initialize(OrnamentCrystal Generator)
        {

            if (Generator != null && autosquare)
            {
                // Takes the truncated square root, so MeshCount 50 gives 7 columns.
                row = (int)Mathf.Sqrt(Generator.MeshCount);
            }

            // row is used as a modulus and as a divisor below, so zero or negative values become
            // 1.
            if (row <= 0)
            {
                row = 1;
            }

            y = 0;
            x = 0;
            // Zero spacing would divide by zero in the curve inputs and a zero modulus would throw
            // in the % tests, so each zero is replaced with 1.
            if (Space_X == 0)
            {
                Space_X = 1;
            }
            if (Space_Y == 0)
            {
                Space_Y = 1;
            }
            if (ShiftModulo.x == 0)
            {
                ShiftModulo.x = 1;
            }
            if (ShiftModulo.y == 0)
            {
                ShiftModulo.y = 1;
            }
        }
        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            // Starts a new row when x wraps to a multiple of row, which also happens on the very
            // first call, when x is 0.
            if (x % row == 0)
            {
                y++;
                x = 0;
            }
            TransRotScale trans = new TransRotScale();
            // Centers both axes: with row 3 and spacing 1, x values 0..2 map to -1, 0, 1 and y
            // values 1..3 map to -1, 0, 1.
            trans.Position.x = (x * Space_X) - ((row - 1) * Space_X / 2);
            trans.Position.z = (y * Space_Y) - ((row + 1) * Space_Y / 2);
            // Every ShiftModulo.x-th column is pushed along Z by Shift.x, and every
            // ShiftModulo.y-th row along X by Shift.y.
            if (x % ShiftModulo.x == 0)
            {
                trans.Position.z += Shift.x;
            }
            if (y % ShiftModulo.y == 0)
            {
                trans.Position.x += Shift.y;
            }
            // Curve inputs are the cell positions normalized by grid width, (x + 0.5) / row and (y
            // - 0.5) / row, times CurvePower; subtracting 1 makes a curve value of 1 contribute
            // zero.
            float x1 = Ascension_X.Evaluate(CurvePower * ((x * Space_X) + (Space_X / 2)) / (row * Space_X)) - 1;
            float y1 = Ascension_Y.Evaluate(CurvePower * ((y * Space_Y) - (Space_Y / 2)) / (row * Space_Y)) - 1;

            // Height is the product of both terms, so a zero term on either axis flattens that
            // cell.
            trans.Position.y = Ascension * (x1 * y1) * 10;

            x++;
            return trans;
        }
    }
    public class Curve : BasicAlgorithm
    {
        public List<Vector3> Points;
        public float ResolitionDistance = 1;
        public float Step = 1;
        public bool MeshcountFit;

        /// <summary>
        /// MeshcountFit makes each point one mesh: the iteration step is 1, or the point count
        /// / 100 with ClampRange, so the pieces lie one point apart.
        /// </summary>
        public override void Initialize(OrnamentCrystal Generator)
        {
            if (Points == null)
            {
                Points = new List<Vector3>();
            }
            if (MeshcountFit)
            {
                Generator.MeshCount = Points.Count;
                Generator.IterStep = Generator.ClampRange ? Points.Count * 0.01f : 1;
            }
            if (Step < 0)
                Step = 1;
        }
        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            I = Mathf.Abs(I);
            TransRotScale trans = new TransRotScale();
            // With fewer than two points there is no segment to blend, so the mesh is placed at
            // the origin.
            if (Points.Count < 2)
            {
                trans.Position = new Vector3(0, 0, 0);
                return trans;
            }
            // Example with 5 points, both factors 1 and I = 0.047: the value is 4.7, so A is 4, B
            // is 5.7 % 5, giving index 0, and the blend is 0.7, running from the last point back
            // to the first.
            float iterationValue = ((I * 100) * Step) * ResolitionDistance;
            float A = iterationValue % Points.Count;
            float B = (iterationValue + 1) % Points.Count;

            int selectedIndex_A = (int)A;
            int selectedIndex_B = (int)B;


            Vector3 value_a = Points[selectedIndex_A];
            Vector3 value_b = Points[selectedIndex_B];



            Vector3 result = Vector3.Lerp(value_a, value_b, iterationValue % 1);

            // InverseTransformDirection undoes only the generator's rotation, not its position or
            // scale, when taking the point into its local frame.
            trans.Position = Generator.transform.InverseTransformDirection(result);



            return trans;
        }
    }
    public class HowToCreate : BasicAlgorithm
    {
        public float Radius = 5;
        public float Value_a = 5;
        public float Value_b = 5;
        public float Value_c = 5;

        public override void Initialize(OrnamentCrystal Generator)
        {

        }

        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            TransRotScale trans = new TransRotScale();
            trans.Position.x = Mathf.Cos(I * Value_a);
            trans.Position.y = Mathf.Cos(I * Value_b) + Mathf.Cos(I * Value_c);
            trans.Position.z = Mathf.Cos(I * Value_b) - Mathf.Cos(I * Value_c) + Mathf.Cos(I * Value_a);

            //multiply by 5 so the unity editor shows up easily
            trans.Position = trans.Position * Radius;


            trans.EulerRotation = new Vector3(0, 0, 0);

            // cos(I * Value_a) ranges from -1 to 1, so the scale shrinks to zero and turns
            // negative along the curve.
            trans.Scale = trans.Scale * Mathf.Cos(I * Value_a);

            return trans;
        }
    }
    /// <summary>
    /// This algorithm is based on the magc equations and makes a intervallic sin wave around the axes
    /// </summary>
    public class Sphere_Wave : BasicAlgorithm//spherewave
    {
        /// <summary>
        /// Positions are those of Sphere plus a sine offset of amplitude WavePower on each axis;
        /// WaveModifierX drives X, WaveModifierY drives Z and WaveModifierZ drives Y.
        /// </summary>
        public float Radius = 5;
        public float Step = 1;
        public float ZStep = 0.036f;
        public float Ascension;
        public Vector3 RotationAdditor = new Vector3(0, 0, 0);
        public float WavePower;
        public float WaveModifierX;
        public float WaveModifierY;
        public float WaveModifierZ;

        public override TransRotScale ApplyAlgorithm(float I, OrnamentCrystal Generator)
        {
            TransRotScale trans = new TransRotScale();
            float a = Mathf.Cos(I * Step) * Mathf.Sin(I * (ZStep / 36)) * Radius;
            float b = Mathf.Sin(I * Step) * Mathf.Sin(I * (ZStep / 36)) * Radius;
            float c = Mathf.Cos(I * (ZStep / 36)) * Radius;
            trans.Position.x = a + Mathf.Sin(I * WaveModifierX) * WavePower;
            trans.Position.z = b + Mathf.Sin(I * WaveModifierY) * WavePower;
            trans.Position.y = c + Mathf.Sin(I * WaveModifierZ) * WavePower;

            // Unlike Sphere, there is no zero check before LookRotation here, and RotationAdditor
            // is added afterwards.
            trans.EulerRotation = Quaternion.LookRotation(trans.Position).eulerAngles;
            trans.EulerRotation = trans.EulerRotation + RotationAdditor;
            return trans;
        }
    }
}
