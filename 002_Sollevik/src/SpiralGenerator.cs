using Sollevik.DreamStarGen;
using UnityEngine;

/// <summary>
/// The hypnotic spiral: a strip winding Turns times out from the centre to Radius, built in this
/// object's MeshFilter and coloured from colorStart at the centre to colorEnd at the rim. The colours
/// are applied every frame, so changes show at once.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class SpiralGenerator : MonoBehaviour
{
    public Color colorStart = Color.white;
    public Color colorEnd = Color.black;

    public float Radius = 5f;
    public float Turns = 3f;
    public int Resolution = 200;
    public float Width = 0.2f;

    Mesh mesh;

    void Start()
    {
        Vector3[] points = new Vector3[Resolution + 1];
        for (int i = 0; i <= Resolution; i++)
        {
            float t = (float)i / Resolution;
            float angle = t * Turns * 2 * Mathf.PI;
            points[i] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * Radius * t;
        }

        MeshGenerators.GenerateCurve(ref mesh, points, Width, transform);
        GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    void LateUpdate()
    {
        // Two vertices per point; both take the colour of their point's place along the strip.
        Color[] colors = new Color[mesh.vertexCount];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = Color.Lerp(colorStart, colorEnd, (float)(i / 2) / Resolution);
        }
        mesh.colors = colors;
    }
}
