// Stand-in for UnityEngine.Mesh and CombineInstance: the mesh data (vertices, uv, triangles, normals,
// tangents, colours) kept in arrays, with the engine's combine and normal recalculation. Nothing is
// drawn. The array getters return copies, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] t0 = new Vector2[0];
        Vector4[] tan = new Vector4[0];
        Color[] col = new Color[0];
        int[] tris = new int[0];

        public int vertexCount => v.Length;

        public Vector3[] vertices { get { return (Vector3[])v.Clone(); } set { v = Copy(value); } }

        public Vector3[] normals { get { return (Vector3[])n.Clone(); } set { n = Copy(value); } }

        public Vector2[] uv { get { return (Vector2[])t0.Clone(); } set { t0 = Copy(value); } }

        public Vector4[] tangents { get { return (Vector4[])tan.Clone(); } set { tan = Copy(value); } }

        public Color[] colors { get { return (Color[])col.Clone(); } set { col = Copy(value); } }

        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = Copy(value); } }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public void Clear()
        {
            v = new Vector3[0];
            n = new Vector3[0];
            t0 = new Vector2[0];
            tan = new Vector4[0];
            col = new Color[0];
            tris = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices) { v = inVertices.ToArray(); }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel != 0) throw new ArgumentOutOfRangeException(nameof(channel), "only uv channel 0 is kept");
            t0 = uvs.ToArray();
        }

        public void SetTriangles(List<int> triangles, int submesh) { tris = triangles.ToArray(); }

        // each vertex gets the sum of the (area-weighted) normals of the triangles it belongs to
        public void RecalculateNormals()
        {
            var sum = new Vector3[v.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 face = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
                sum[a] += face;
                sum[b] += face;
                sum[c] += face;
            }
            for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
            n = sum;
        }

        // the meshes one after the other in this one, each moved by its matrix (normals and tangents
        // turned by it); data a source lacks is filled with zeros
        public void CombineMeshes(CombineInstance[] combine)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var tangs = new List<Vector4>();
            var indices = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 matrix = ci.transform;
                int offset = verts.Count, count = m.v.Length;
                for (int i = 0; i < count; i++)
                {
                    verts.Add(matrix.MultiplyPoint3x4(m.v[i]));
                    norms.Add(m.n.Length == count ? matrix.MultiplyVector(m.n[i]).normalized : Vector3.zero);
                    uvs.Add(m.t0.Length == count ? m.t0[i] : Vector2.zero);
                    Vector4 t = m.tan.Length == count ? m.tan[i] : new Vector4();
                    Vector4 turned = matrix.MultiplyVector(t).normalized;
                    turned.w = t.w;
                    tangs.Add(turned);
                }
                foreach (int index in m.tris) indices.Add(index + offset);
            }
            Clear();
            v = verts.ToArray();
            n = norms.ToArray();
            t0 = uvs.ToArray();
            tan = tangs.ToArray();
            tris = indices.ToArray();
        }
    }
}
