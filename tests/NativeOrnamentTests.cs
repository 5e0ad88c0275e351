/*
 * Builds one native ornament for each native algorithm and checks the combined mesh and where
 * given pieces land. It then checks that the native updater rebuilds after a setting changes and
 * that the native pipe extruder follows the pieces. Each setup runs inside Effects.Load. The first
 * test then calls CreatePattern itself, while the second leaves building to the updater and lets
 * frames pass with Play.Wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sollevik.Core.LMS;
using Sollevik.Core.Pipe.Native;
using Sollevik.OrnamentGenerator.Native;
using Sollevik.OrnamentGenerator.Native.Algorithm;
using UnityEngine;
using Xunit;

public class NativeOrnamentTests
{
    /// <summary>
    /// Reads the vertices of the shared mesh in the first slot of the generator's
    /// NativeMeshCombiner, hands them to Effects.Centres and returns the entry at index, so a
    /// pattern must already be built when it is called.
    /// </summary>
    static Vector3 PieceCentre(OrnamentGenerator_Native generator, int index)
    {
        return Effects.Centres(generator.GetComponent<NativeMeshCombiner>().Slots[0].sharedMesh.vertices)[index];
    }

    [Fact]
    public void NativeOrnamentBuildsWithEachAlgorithm()
    {
        // the jobs step one whole IterStep per piece
        var cases = new (Type type, Action<NativeAlgorithm> set, int index, Vector3 at)[]
        {
            (typeof(NativeCircle), a => { }, 3, new Vector3(5 * Mathf.Sin(3), 0, 5 * Mathf.Cos(3))),
            (typeof(NativeSphere), a => { }, 0, new Vector3(0, 5, 0)),
            (typeof(NativeSpiral), a => ((NativeSpiral)a).SpiralPower = 1, 3, new Vector3(8 * Mathf.Sin(3), 0, 8 * Mathf.Cos(3))),
            (typeof(NativeStar), a => ((NativeStar)a).Step = 7, 0, new Vector3(0, 1, 5)),
            (typeof(NativeMagicStar), a => { }, 0, new Vector3(5, 1, 0)),
            (typeof(NativeCurve), a => ((NativeCurve)a).Points = new List<Vector3> { new Vector3(), new Vector3(10, 0, 0) }, 1, new Vector3(10, 0, 0)),
        };
        var generators = new OrnamentGenerator_Native[cases.Length];
        Effects.Load(() =>
        {
            for (int i = 0; i < cases.Length; i++)
            {
                GameObject go = Effects.Node(cases[i].type.Name);
                generators[i] = go.AddComponent<OrnamentGenerator_Native>();
                generators[i].BasicShape = Effects.Quad();
                generators[i].TargetMeshCount = 10;
                // The case's settings go onto the new algorithm before Algorithms is filled, so
                // they are in place when the generator reads it.
                cases[i].set((NativeAlgorithm)go.AddComponent(cases[i].type));
                generators[i].Algorithms = go.GetComponents<NativeAlgorithm>();
            }
        });

        for (int i = 0; i < cases.Length; i++)
        {
            generators[i].CreatePattern();
            // Ten pieces of four vertices each are expected, so every algorithm here must yield
            // exactly TargetMeshCount pieces.
            Assert.Equal(10 * 4, generators[i].GetComponent<NativeMeshCombiner>().Slots[0].sharedMesh.vertexCount);
            // Worked example for the circle: piece 3 is expected at radius 5 and angle 3 rad,
            // about (0.71, 0, -4.95).
            Effects.Near(cases[i].at, PieceCentre(generators[i], cases[i].index));
        }
    }

    [Fact]
    public void NativeUpdaterRebuildsOnChangeAndThePipeFollowsThePieces()
    {
        OrnamentGenerator_Native generator = null;
        NativeCircle circle = null;
        Effects.Load(() =>
        {
            GameObject go = Effects.Node("Ornament");
            generator = go.AddComponent<OrnamentGenerator_Native>();
            generator.BasicShape = Effects.Quad();
            generator.TargetMeshCount = 10;
            circle = go.AddComponent<NativeCircle>();
            generator.Algorithms = new NativeAlgorithm[] { circle };
            go.AddComponent<PipeExtruder_Native>();
            go.AddComponent<OrnamentGenerator_NativeUpdater>();
        });

        // Nothing calls CreatePattern here; the updater is expected to build both the ornament and
        // the pipe within these 0.2 s of frames.
        Play.Wait(0.2f);
        Vector3 piece = PieceCentre(generator, 3);
        Effects.Near(new Vector3(5 * Mathf.Sin(3), 0, 5 * Mathf.Cos(3)), piece);
        Vector3[] tube = generator.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(10 * 8, tube.Length);
        // Vertices 24 to 31 are the eight belonging to piece 3, and each is expected to lie 0.1
        // from that piece's centre, to four decimals.
        Assert.All(tube.Skip(3 * 8).Take(8), v => Assert.Equal(0.1f, (v - piece).magnitude, 4));

        // Only Radius changes, and nothing calls CreatePattern, so the updater must notice the
        // change itself for piece 3 to reach radius 7 after the wait.
        circle.Radius = 7;
        Play.Wait(0.2f);
        Effects.Near(new Vector3(7 * Mathf.Sin(3), 0, 7 * Mathf.Cos(3)), PieceCentre(generator, 3));
    }
}
