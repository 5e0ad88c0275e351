using System.Collections.Generic;
using UnityEngine;

namespace Sollevik.Core.Pipe
{
    /// <summary>
    /// Extrudes a tube along a line of points into this object's MeshFilter: one ring of Sides
    /// vertices around each point, square to the line there.
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    public class PipeExtruder : MonoBehaviour
    {
        /// <summary>
        /// Radius of the tube at scale 1.
        /// </summary>
        public float Radius = 0.1f;

        [Range(3, 32)]
        public int Sides = 8;

        public void CreateLineMesh(Vector3[] points, float scale)
        {
            Vector3[] vertices = new Vector3[points.Length * Sides];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 previous = points[Mathf.Max(i - 1, 0)];
                Vector3 next = points[Mathf.Min(i + 1, points.Length - 1)];
                for (int s = 0; s < Sides; s++)
                {
                    vertices[i * Sides + s] = RingPoint(previous, points[i], next, s, Sides, Radius * scale);
                }
            }

            SetMesh(GetComponent<MeshFilter>(), vertices, points.Length, Sides);
        }

        public void Reset()
        {
            GetComponent<MeshFilter>().sharedMesh = null;
        }

        /// <summary>
        /// Vertex s of the ring around point, square to the direction from previous to next.
        /// </summary>
        public static Vector3 RingPoint(Vector3 previous, Vector3 point, Vector3 next, int s, int sides, float radius)
        {
            Vector3 direction = (next - previous).normalized;
            Vector3 up = Mathf.Abs(direction.y) > 0.99f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0);
            Vector3 normal = Vector3.Cross(direction, up).normalized;
            Vector3 binormal = Vector3.Cross(direction, normal);

            float angle = 2 * Mathf.PI * s / sides;
            return point + (normal * Mathf.Cos(angle) + binormal * Mathf.Sin(angle)) * radius;
        }

        /// <summary>
        /// Puts the rings into a new mesh, joining each ring to the next with outward-facing quads.
        /// </summary>
        public static void SetMesh(MeshFilter filter, Vector3[] vertices, int rings, int sides)
        {
            Vector2[] uv = new Vector2[vertices.Length];
            List<int> triangles = new List<int>();

            for (int i = 0; i < rings; i++)
            {
                for (int s = 0; s < sides; s++)
                {
                    uv[i * sides + s] = new Vector2((float)s / sides, rings > 1 ? (float)i / (rings - 1) : 0);
                    if (i == rings - 1) continue;

                    int a = i * sides + s;
                    int b = i * sides + (s + 1) % sides;
                    triangles.AddRange(new int[] { a, b, a + sides, b, b + sides, a + sides });
                }
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
            filter.sharedMesh = mesh;
        }
    }
}
