using UnityEngine;

namespace Sollevik.DreamStarGen
{
    /// <summary>
    /// Samples StarAlgorithm at Resolution + 1 angles from 0 to MaxAngle and builds the line through
    /// the points as a strip in this object's MeshFilter. Subclasses give the shape; a, b, c and
    /// Radius are its parameters.
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    public class DreamStarGenerator : MonoBehaviour
    {
        public float a = 1;
        public float b = 1;
        public float c = 1;
        public float Radius = 1;

        public int Resolution = 360;
        public float MaxAngle = 360;
        public float Width = 0.02f;

        void Start()
        {
            Generate();
        }

        /// <summary>
        /// The strip is closed when the last point meets the first.
        /// </summary>
        public void Generate()
        {
            Initialize();

            Vector3[] points = new Vector3[Resolution + 1];
            for (int i = 0; i <= Resolution; i++)
            {
                points[i] = StarAlgorithm(i * MaxAngle / Resolution);
            }

            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter.sharedMesh;
            MeshGenerators.GenerateCurve(ref mesh, points, Width, transform, true);
            filter.sharedMesh = mesh;
        }

        public virtual void Initialize()
        {
        }

        public virtual Vector3 StarAlgorithm(float Angle)
        {
            return new Vector3();
        }
    }
}
