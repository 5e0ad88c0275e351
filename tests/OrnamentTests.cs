/*
 * Exercises the ornament crystal family in several ways. An OrnamentUpdater builds a crystal for
 * each algorithm, and a pipe and a child aligner are built directly. A curve painter adds spaced
 * points and clears them, and two OrnamentGrowing components grow pieces over frames and raise
 * their events. The Crystal helper sets up every object, and setup always runs inside Effects.Load
 * before frames are run or CreatePattern is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sollevik.Core.LMS;
using Sollevik.OrnamentGenerator;
using Sollevik.OrnamentGenerator.Algorithm;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class OrnamentTests
{
    /// <summary>
    /// Sine and cosine of 0.03 rad, the angle at which several cases expect piece 3.
    /// </summary>
    static readonly float S3 = Mathf.Sin(.03f), C3 = Mathf.Cos(.03f);

    /// <summary>
    /// Creates a named node holding a T crystal with a quad shape, the given MeshCount and one
    /// component per algorithm type. Algorithms then takes every BasicAlgorithm on that node.
    /// </summary>
    static T Crystal<T>(string name, int meshCount, params Type[] algorithms) where T : OrnamentCrystal
    {
        GameObject go = Effects.Node(name);
        var crystal = go.AddComponent<T>();
        crystal.BasicShape = Effects.Quad();
        crystal.MeshCount = meshCount;
        foreach (Type algorithm in algorithms) go.AddComponent(algorithm);
        crystal.Algorithms = go.GetComponents<BasicAlgorithm>();
        return crystal;
    }

    [Fact]
    public void OrnamentUpdaterBuildsTheCrystalWithEachAlgorithm()
    {
        // algorithm, its settings, the pieces it makes of 10, and where one of them sits
        var cases = new (Type type, Action<BasicAlgorithm> set, int count, int index, Vector3 at)[]
        {
            (typeof(Circle), a => { }, 10, 3, new Vector3(5 * S3, 0, 5 * C3)),
            (typeof(CurvedCircle), a => ((CurvedCircle)a).curve = new AnimationCurve(new Keyframe(0, .5f), new Keyframe(1, .5f)), 10, 3, new Vector3(2.5f * S3, 0, 2.5f * C3)),
            (typeof(Star), a => ((Star)a).Step = 7, 510, 10, new Vector3(5 * Mathf.Sin(7 * Mathf.Deg2Rad), 1, 5 * Mathf.Cos(7 * Mathf.Deg2Rad))),
            (typeof(MagicStar), a => { }, 720, 0, new Vector3(5, 1, 0)),
            (typeof(Sphere), a => { }, 10, 0, new Vector3(0, 5, 0)),
            (typeof(Spiral), a => ((Spiral)a).SpiralPower = 100, 10, 3, new Vector3(8 * S3, 0, 8 * C3)),
            (typeof(Box), a => ((Box)a).autosquare = true, 10, 4, new Vector3(0, 0, 0)),
            (typeof(Curve), a => ((Curve)a).Points = new List<Vector3> { new Vector3(), new Vector3(10, 0, 0) }, 10, 1, new Vector3(10, 0, 0)),
            (typeof(Curve), a =>
            {
                ((Curve)a).MeshcountFit = true;
                ((Curve)a).Points = Enumerable.Range(0, 5).Select(x => new Vector3(x, 0, 0)).ToList();
                // The algorithm sits on the crystal's own node, so GetComponent reaches the
                // crystal to turn on ClampRange. With 5 points and MeshcountFit, this case expects
                // 5 pieces instead of 10.
                a.GetComponent<OrnamentCrystal>().ClampRange = true;
            }, 5, 3, new Vector3(3, 0, 0)),
            (typeof(HowToCreate), a => { }, 10, 0, new Vector3(5, 10, 5)),
            (typeof(Sphere_Wave), a => { }, 10, 0, new Vector3(0, 5, 0)),
        };
        var crystals = new OrnamentCrystal[cases.Length];
        Effects.Load(() =>
        {
            for (int i = 0; i < cases.Length; i++)
            {
                // Every crystal asks for 10 pieces; Star (510) and MagicStar (720) are expected to
                // make more and the fitted Curve fewer.
                crystals[i] = Crystal<OrnamentCrystal>(cases[i].type.Name, 10, cases[i].type);
                // Algorithms[0] is the single algorithm passed to Crystal.
                cases[i].set(crystals[i].Algorithms[0]);
                crystals[i].gameObject.AddComponent<OrnamentUpdater>().ornament = crystals[i];
            }
        });
        // The updaters build the crystals during these frames; nothing calls CreatePattern.
        Play.Wait(0.1f);

        for (int i = 0; i < cases.Length; i++)
        {
            Assert.Equal(cases[i].count, crystals[i].PatternObjects.Count);
            Assert.Equal(cases[i].count * 4, Effects.Vertices(crystals[i].GetComponent<LargeMeshCombiner>()).Length);
            // For Star with Step 7, piece 10 is expected at 7 degrees on radius 5 and height 1,
            // about (0.61, 1, 4.96).
            Effects.Near(cases[i].at, crystals[i].PatternObjects[cases[i].index].position);
        }
    }

    [Fact]
    public void PipeRunsThroughThePiecesAndAlignerPlacesTheChildrenOnThem()
    {
        OrnamentPipe pipe = null;
        OrnamentChildAligner aligner = null;
        Effects.Load(() =>
        {
            pipe = Crystal<OrnamentPipe>("Pipe", 10, typeof(Circle));
            pipe.ScaleMultiplier = 2;
            aligner = Crystal<OrnamentChildAligner>("Aligner", 9, typeof(Circle));
            aligner.Spread = true;
            for (int i = 0; i < 3; i++) Effects.Node("Child", aligner.gameObject);
        });

        pipe.CreatePattern();
        Vector3[] tube = pipe.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(10 * 8, tube.Length);
        // The first eight vertices ring piece 0, which a circle of radius 5 puts at (0, 0, 5);
        // with ScaleMultiplier 2 they are expected 0.2 from it.
        Assert.All(tube.Take(8), v => Assert.Equal(0.2f, (v - new Vector3(0, 0, 5)).magnitude, 4));

        // Three children spread over 9 pieces: child 1 is expected at piece 3's position, 9 / 3
        // pieces along.
        aligner.CreatePattern();
        Effects.Near(new Vector3(5 * S3, 0, 5 * C3), aligner.transform.GetChild(1).localPosition);
    }

    [Fact]
    public void CurvePainterSpacesThePointsAndClearEmptiesTheOrnament()
    {
        Curve_Painter painter = null;
        OrnamentCrystal crystal = null;
        Effects.Load(() =>
        {
            crystal = Crystal<OrnamentCrystal>("Painted", 10, typeof(Curve));
            painter = crystal.gameObject.AddComponent<Curve_Painter>();
            painter.ConstantDistance = true;
        });

        painter.PaintPoint(new Vector3());
        painter.PaintPoint(new Vector3(0.3f, 0, 0));
        painter.PaintPoint(new Vector3(1.7f, 0, 0));
        // With ConstantDistance the points come out every 0.5. The press at 0.3 adds nothing, and
        // the one at 1.7 fills in 0.5, 1 and 1.5 but no point at 1.7 itself.
        Assert.Equal(new[] { 0f, .5f, 1f, 1.5f }, painter.Points.Select(p => (float)Math.Round(p.x, 3)));

        painter.Clear();
        Assert.Empty(painter.Points);
        Assert.Equal(0, crystal.MeshCount);
    }

    [Fact]
    public void OrnamentGrowingAddsPiecesEachTickAndFiresItsEvents()
    {
        OrnamentGrowing cached = null, live = null;
        int caps = 0, maximums = 0;
        Effects.Load(() =>
        {
            foreach (bool useCache in new[] { true, false })
            {
                // The cached grower uses a Circle and the live one a Star, so the two also differ
                // in algorithm.
                OrnamentCrystal crystal = Crystal<OrnamentCrystal>(useCache ? "Cached" : "Live", 10, useCache ? typeof(Circle) : typeof(Star));
                OrnamentGrowing growing = crystal.gameObject.AddComponent<OrnamentGrowing>();
                growing.ornament = crystal;
                growing.combiner = crystal.gameObject.AddComponent<LargeMeshCombiner>();
                growing.CachedGrowth = useCache;
                growing.Repeat = false;
                growing.PiecesEachUpdate = 4;
                growing.MaximumPieces = 6;
                growing.OnHitGeneratorCap = new UnityEvent();
                growing.OnHitMaximum = new UnityEvent();
                growing.OnHitGeneratorCap.AddListener(() => caps++);
                growing.OnHitMaximum.AddListener(() => maximums++);
                growing.isPlaying = true;
                if (useCache) cached = growing; else live = growing;
            }
        });

        Play.Wait(0.05f);
        // After 0.05 s the cached grower is expected to hold 8 pieces, twice PiecesEachUpdate.
        Assert.Equal(8 * 4, Effects.Vertices(cached.combiner).Length);
        Play.Wait(0.2f);
        // By now the cached grower is expected to stop at the crystal's 10 pieces while the live
        // one stays at 8.
        Assert.Equal(10 * 4, Effects.Vertices(cached.combiner).Length);
        Assert.Equal(8 * 4, Effects.Vertices(live.combiner).Length);
        Effects.Near(new Vector3(0, 1, 5), Effects.Centres(Effects.Vertices(live.combiner))[0]);
        // Across both growers, each event is expected to have fired exactly once.
        Assert.Equal(1, caps);
        Assert.Equal(1, maximums);
    }
}
