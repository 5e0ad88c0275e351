// Builds generator and effect objects the way a scene holds them (the objects wake once the builder
// is done), and reads back the meshes they make.
using System;
using System.Linq;
using Sollevik.Core.LMS;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Effects
{
    public static void Load(Action build)
    {
        SceneManager.RegisterScene("effects", build);
        Play.Start("effects");
    }

    public static GameObject Node(string name, GameObject parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    // a unit quad centred on the origin, with uv, normals and tangents for each vertex
    public static Mesh Quad()
    {
        return new Mesh
        {
            vertices = new[] { new Vector3(-.5f, -.5f, 0), new Vector3(.5f, -.5f, 0), new Vector3(.5f, .5f, 0), new Vector3(-.5f, .5f, 0) },
            triangles = new[] { 0, 2, 1, 0, 3, 2 },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
            normals = Enumerable.Repeat(new Vector3(0, 0, -1), 4).ToArray(),
            tangents = Enumerable.Repeat(new Vector4(1, 0, 0, -1), 4).ToArray(),
        };
    }

    // the vertices of all the combined meshes, in the combiner's space
    public static Vector3[] Vertices(LargeMeshCombiner combiner)
    {
        return combiner.CombinedMeshes.Where(f => f).SelectMany(f => f.sharedMesh.vertices).ToArray();
    }

    // the centres of the quads of a combined mesh, in order
    public static Vector3[] Centres(Vector3[] vertices)
    {
        return Enumerable.Range(0, vertices.Length / 4).Select(i => (vertices[4 * i] + vertices[4 * i + 1] + vertices[4 * i + 2] + vertices[4 * i + 3]) / 4f).ToArray();
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        if ((expected - actual).magnitude > tolerance) throw new Xunit.Sdk.XunitException("expected " + expected + ", got " + actual);
    }
}
