/*
 * Builds curved, crazy and mixer dream stars with the same settings and compares points of their
 * strips with shapes worked out here. It also checks the line and curve mesh builders on fixed
 * input.
 */
using System.Linq;
using Sollevik.DreamStarGen;
using Sollevik.DreamStarGen.Algorithms;
using UnityEngine;
using Xunit;

public class DreamStarTests
{
    // the points a strip runs along: the middle of each vertex pair
    static Vector3[] Points(Component generator)
    {
        // Vertex pairs (0,1), (2,3) and so on straddle the strip, so averaging each pair gives one
        // point on its centre line.
        Vector3[] v = generator.GetComponent<MeshFilter>().sharedMesh.vertices;
        return Enumerable.Range(0, v.Length / 2).Select(i => (v[2 * i] + v[2 * i + 1]) / 2f).ToArray();
    }

    static Vector3 Circle(float degrees, float radius)
    {
        // A point at that angle, in degrees, on a circle of that radius in the xy plane.
        return new Vector3(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad), 0) * radius;
    }

    // the crazy star turns the angle as radians
    static Vector3 Crazy(float angle, float radius)
    {
        // A rose: the radius scaled by the cosine of the same angle.
        return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius * Mathf.Cos(angle);
    }

    [Fact]
    public void DreamStarsDrawTheirShapesAndTheMixerSumsItsAlgorithms()
    {
        DreamStarGenerator_Curved curved = null;
        DreamStarGenerator_Crazy crazy = null;
        DreamStarGenerator_Mixer mixer = null;
        Effects.Load(() =>
        {
            curved = Effects.Node("Curved").AddComponent<DreamStarGenerator_Curved>();
            curved.Curve = new AnimationCurve(new Keyframe(0, .5f), new Keyframe(1, .5f));
            crazy = Effects.Node("Crazy").AddComponent<DreamStarGenerator_Crazy>();
            mixer = Effects.Node("Mixer").AddComponent<DreamStarGenerator_Mixer>();
            mixer.Curve_A = curved.Curve;
            mixer.gameObject.AddComponent<Circle>();
            mixer.gameObject.AddComponent<Crazy>().Impact = .5f;
            mixer.gameObject.AddComponent<Curved>();
            foreach (DreamStarGenerator star in new DreamStarGenerator[] { curved, crazy, mixer })
            {
                star.Radius = 2;
                star.b = 1000;
                star.c = 2;
                // Resolution 36 gives 37 points, as checked below, so point n sits at n × 10 in
                // the shape's angle units: point 9 at 90 degrees, and point 1 at 10.
                star.Resolution = 36;
            }
        });
        Play.Wait(0.05f);

        Assert.Equal(37, Points(curved).Length);
        Effects.Near(Circle(90, .5f), Points(curved)[9]);
        Effects.Near(Crazy(10, 2), Points(crazy)[1]);
        // The mixer's point is a weighted sum of its algorithms: the circle scaled by 1.25 plus
        // the crazy shape scaled by its Impact of .5.
        Effects.Near(Circle(10, 2) * 1.25f + Crazy(10, 2) * .5f, Points(mixer)[1]);

        Mesh line = null;
        MeshGenerators.GenerateLine(ref line, new Vector3(), new Vector3(2, 0, 0), .5f, .25f);
        // The line runs from (0,0,0) to (2,0,0) with .5 and .25: the quad reaches .5 either side
        // in y and .25 past each end in x.
        Vector3[] corners = { new Vector3(-.25f, -.5f, 0), new Vector3(-.25f, .5f, 0), new Vector3(2.25f, .5f, 0), new Vector3(2.25f, -.5f, 0) };
        for (int i = 0; i < 4; i++) Effects.Near(corners[i], line.vertices[i]);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, line.triangles);

        // a strip through two points keeps its width at both ends
        Mesh strip = null;
        MeshGenerators.GenerateCurve(ref strip, new[] { new Vector3(), new Vector3(2, 0, 0) }, .5f, null);
        // At each point the upper vertex comes first, then the lower one, at y = ±.5.
        Vector3[] ends = { new Vector3(0, .5f, 0), new Vector3(0, -.5f, 0), new Vector3(2, .5f, 0), new Vector3(2, -.5f, 0) };
        for (int i = 0; i < 4; i++) Effects.Near(ends[i], strip.vertices[i]);
    }
}
