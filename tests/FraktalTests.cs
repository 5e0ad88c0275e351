/*
 * Checks the managed and native fractal generators on a small pattern: a quad with three half-size
 * children, so each iteration triples the piece count. Tests build the scene with Effects.Load,
 * then call CreateFractal or start growth. They count vertices in the combiner, four for each quad
 * piece, in the combiner's space. The native test also checks that its updater rebuilds after the
 * pattern's children change.
 */
using System.Collections.Generic;
using System.Linq;
using Sollevik.Core.LMS;
using Sollevik.FraktalGen;
using Sollevik.FraktalGen.Native;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class FraktalTests
{
    // a quad pattern with three children: right, up (turned about z) and forward, each at half size
    static MeshFilter Pattern(GameObject generator)
    {
        GameObject pattern = Effects.Node("Pattern", generator);
        MeshFilter filter = pattern.AddComponent<MeshFilter>();
        filter.sharedMesh = Effects.Quad();
        pattern.AddComponent<MeshRenderer>();
        foreach (Vector3 offset in new[] { new Vector3(2, 0, 0), new Vector3(0, 2, 0), new Vector3(0, 0, 2) })
        {
            GameObject child = Effects.Node("Child", pattern, offset);
            child.transform.localScale = Vector3.one * 0.5f;
        }
        // Child 1, the one at (0,2,0), is also turned 90 degrees about z.
        pattern.transform.GetChild(1).localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
        return filter;
    }

    static FraktalGenerator Managed(int iterations)
    {
        GameObject go = Effects.Node("Fraktal");
        var generator = go.AddComponent<FraktalGenerator>();
        generator.FraktalPattern = Pattern(go).transform;
        generator.Iterations = iterations;
        return generator;
    }

    [Fact]
    public void CreateFractalCombinesEveryPieceOfTheTree()
    {
        FraktalGenerator generator = null;
        Effects.Load(() => generator = Managed(2));
        generator.transform.position = new Vector3(5, 0, 0);

        generator.CreateFractal();

        // 1 + 3 + 9 pieces of 4 vertices; the child of the right child sits at 2 + 0.5 * 2, a quarter in size
        Vector3[] vertices = Effects.Vertices(generator.GetComponent<LargeMeshCombiner>());
        Assert.Equal(13 * 4, vertices.Length);
        // The grandchild at x 3 has scale .25, so its quad's corner lies .125 out from that
        // centre, at (3.125, .125, 0), even though the generator sits at x 5.
        Assert.Contains(vertices, v => (v - new Vector3(3.125f, 0.125f, 0)).magnitude < 1e-4f);
        Assert.False(generator.FraktalPattern.gameObject.activeSelf);
        Assert.Equal(new Vector3(5, 0, 0), generator.transform.position);

        // A cutoff of 2 keeps only the deepest level: 9 pieces, not 13.
        generator.Iteration_Cutoff = 2;
        generator.CreateFractal();
        Assert.Equal(9 * 4, Effects.Vertices(generator.GetComponent<LargeMeshCombiner>()).Length);

        // growing without a reset adds its pieces to the built ones, each once
        generator.StartGrowing(0, true);
        Play.Wait(0.5f);
        // The 9 pieces from the cutoff build plus the 9 grown give 18.
        Assert.Equal(18 * 4, Effects.Vertices(generator.GetComponent<LargeMeshCombiner>()).Length);
    }

    [Fact]
    public void FractalRefusesMissingPatternAndTooManyPiecesAndBuildsNothingPastItsDepth()
    {
        FraktalGenerator generator = null, empty = null;
        Effects.Load(() =>
        {
            // 11 iterations would mean 1 + 3 + ... + 3^11 = 265,720 pieces, enough to draw the
            // freeze warning and no build.
            generator = Managed(11);
            empty = Effects.Node("Empty").AddComponent<FraktalGenerator>();
        });
        var combiner = generator.GetComponent<LargeMeshCombiner>();

        empty.CreateFractal();
        Assert.Contains("No Pattern assigned", empty.Errors);

        generator.CreateFractal();
        Assert.Contains("freeze", generator.Warnings);
        Assert.Empty(Effects.Vertices(combiner));

        // growth is refused the same way unless warnings are ignored, and stopping ends it
        generator.StartGrowing();
        Assert.False(generator.IsGrowing);
        generator.ignoreWarnings = true;
        generator.StartGrowing();
        Assert.True(generator.IsGrowing);
        Assert.NotEmpty(Effects.Vertices(combiner));
        generator.StopGrowing();
        Assert.False(generator.IsGrowing);

        generator.Iterations = 2;
        generator.Iteration_Cutoff = 4;
        generator.CreateFractal();
        // A cutoff of 4 lies past Iterations 2, so no level is built.
        Assert.Empty(Effects.Vertices(combiner));
    }

    [Fact]
    public void FraktalGrowingGrowsInStepsPausesAndRepeats()
    {
        FraktalGenerator generator = null, bare = null;
        FraktalGrowing growing = null;
        Effects.Load(() =>
        {
            // a growing component that is given no generator finds the one beside it
            bare = Managed(2);
            FraktalGrowing found = bare.gameObject.AddComponent<FraktalGrowing>();
            found.OnFinishedGrowing = new UnityEvent();
            found.PlayOnAwake = true;
            generator = Managed(2);
            growing = generator.gameObject.AddComponent<FraktalGrowing>();
            growing.generator = generator;
            growing.combiner = generator.GetComponent<LargeMeshCombiner>();
            growing.OnFinishedGrowing = new UnityEvent();
            growing.PlayOnAwake = true;
            growing.GrowthCycle = 0.1f;
            growing.PiecesEachGrowth = 4;
        });
        var combiner = generator.GetComponent<LargeMeshCombiner>();
        var atFinish = new List<int>();
        growing.OnFinishedGrowing.AddListener(() => atFinish.Add(Effects.Vertices(combiner).Length));

        // Right after the scene wakes, PlayOnAwake has grown one step of 4 pieces.
        Assert.Equal(4 * 4, Effects.Vertices(combiner).Length);
        Assert.NotEmpty(Effects.Vertices(bare.GetComponent<LargeMeshCombiner>()));
        Play.Wait(0.15f);
        // One more cycle of .1 s fits in the .15 s wait: 8 pieces.
        Assert.Equal(8 * 4, Effects.Vertices(combiner).Length);

        growing._Pause();
        Play.Wait(0.5f);
        // While paused, half a second brings no growth and no finish.
        Assert.Equal(8 * 4, Effects.Vertices(combiner).Length);
        Assert.Empty(atFinish);

        growing._Resume();
        Play.Wait(1f);
        Assert.True(atFinish.Count >= 2, "grows again after the end");
        // From 8 pieces, two more steps (4, then the last 1) reach all 13. The second finish also
        // records 52 vertices, which shows that growth restarts rather than adding to what was
        // built.
        Assert.Equal(new[] { 13 * 4, 13 * 4 }, atFinish.Take(2));
    }

    [Fact]
    public void NativeFractalHasTheManagedPiecesAndRebuildsWhenThePatternMoves()
    {
        FraktalGenerator managed = null;
        FraktalGenerator_Native native = null;
        Effects.Load(() =>
        {
            managed = Managed(3);
            GameObject go = Effects.Node("NativeFraktal");
            native = go.AddComponent<FraktalGenerator_Native>();
            native.FraktalPattern = Pattern(go);
            go.AddComponent<FraktalGenerator_NativeUpdater>();
        });
        managed.CreateFractal();
        Play.Wait(0.1f);

        NativeMeshCombiner combiner = native.GetComponent<NativeMeshCombiner>();
        Vector3[] nativeVertices = combiner.Slots[0].sharedMesh.vertices;
        Vector3[] managedVertices = Effects.Vertices(managed.GetComponent<LargeMeshCombiner>());
        // 40 pieces, 1 + 3 + 9 + 27, the managed count at 3 iterations, all in the first slot's
        // mesh.
        Assert.Equal(40 * 4, nativeVertices.Length);
        Assert.All(managedVertices, m => Assert.Contains(nativeVertices, v => (v - m).magnitude < 1e-4f));

        // Moving child 0 to x 4 moves its half-size quad, whose corner then lies at (4.25, .25,
        // 0).
        native.FraktalPattern.transform.GetChild(0).localPosition = new Vector3(4, 0, 0);
        Play.Wait(0.1f);
        Assert.Contains(combiner.Slots[0].sharedMesh.vertices, v => (v - new Vector3(4.25f, 0.25f, 0)).magnitude < 1e-4f);

        // a fourth child: 1 + 4 + 16 + 64 pieces
        Effects.Node("Child", native.FraktalPattern.gameObject);
        Play.Wait(0.1f);
        Assert.Equal(85 * 4, combiner.Slots[0].sharedMesh.vertexCount);
    }
}
