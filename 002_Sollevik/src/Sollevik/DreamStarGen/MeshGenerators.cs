/*
 * Builds flat ribbon meshes into a caller-owned Mesh passed by ref, creating it when null and
 * clearing it otherwise. GenerateLine makes one quad around a segment. GenerateCurve walks a
 * polyline in three passes (a start pair of vertices, one pair per interior point, an end pair),
 * joins each consecutive pair with two triangles, and lets Unity compute normals. Perpendiculars
 * everywhere come from rotating a segment 90° about Z.
 */
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.MeshAndMaterial;

namespace Sollevik.DreamStarGen
{
    public class MeshGenerators
    {

        /// <summary>
        /// Width is a half-width: the quad reaches Width to each side of the segment, 2·Width in
        /// total. Overlap stretches both ends outward along the segment.
        /// </summary>
        public static void GenerateLine(ref Mesh output, Vector3 StartPoint, Vector3 EndPoint, float Width, float Overlap = 0.0f)
        {
            if (output == null)
                output = new Mesh();

            output.Clear();

            Vector3 direction = (EndPoint - StartPoint);
            Vector3 overlap = direction.normalized * Overlap;

            // For a segment along +X the perpendicular is +Y. Equal start and end points give a
            // zero vector, which normalized keeps at zero, so the quad collapses onto the points.
            Vector3 normal = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * direction;
            normal = normal.normalized;

            // 0 = left down, 1 left up, 2 right up, 3 right down

            Vector3[] vertices = new Vector3[4];
            vertices[0] = StartPoint - overlap - normal * Width;
            vertices[1] = StartPoint - overlap + normal * Width;
            vertices[2] = EndPoint + overlap + normal * Width;
            vertices[3] = EndPoint + overlap - normal * Width;

            Vector2[] uv = new Vector2[4];
            uv[0] = new Vector2(0, 0);
            uv[1] = new Vector2(0, 1);
            uv[2] = new Vector2(1, 1);
            uv[3] = new Vector2(1, 0);

            // For a segment along +X, triangles 0-1-2 and 2-3-0 wind clockwise seen from negative
            // Z, the side Unity treats as front.
            int[] tris = new int[6] { 0, 1, 2, 2, 3, 0 };


            output.vertices = vertices;
            output.uv = uv;
            output.triangles = tris;
        }




        /// <summary>
        /// Vertex pair k belongs to point k, with index 2k on the +perpendicular side and 2k+1 on
        /// the other. Each pair after the first is joined to the one before, giving 2·(n−1)
        /// triangles for n points. With fewer than two points the mesh stays empty.
        /// </summary>
        public static void GenerateCurve(ref Mesh output, Vector3[] points, float Width, Transform transform, bool closed = false)
        {
            // Create or clear the mesh
            if (output == null)
                output = new Mesh();
            output.Clear();

            // Create dynamic arrays
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();


            /// PASS 1
            Vector3 A,B,dir1,dir2,mid;

            A = dir1 = dir2 = mid = new Vector3();

            // Closing applies only when the first and last points coincide; otherwise both ends
            // are cut square.
            if (points.Length < 2)
                closed = false;
            else if(points[0] != points[points.Length-1])
                    closed = false;


            // First, we calculate the directions (center) of each segment
            if (points.Length > 1)
            {
                A = points[0];
                uv.Add(new Vector2(0,0));
                uv.Add(new Vector2(0, 1));

                // dir1 comes from the reversed first segment, so it points to the −perpendicular
                // side; the branches below flip the sign back.
                dir1 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[0] - points[1]);

                if(closed && points.Length > 2)
                {
                    // Closed start: the pair lies on the bisector of the first and last segments'
                    // perpendiculars. This matches the pair the end pass places on the same point.
                    dir2 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[points.Length - 2] - points[points.Length - 1]);
                    mid = -(dir1 + dir2).normalized;
                    vertices.Add(A + mid * Width);
                    vertices.Add(A - mid * Width);
                }
                else if(points.Length > 2)
                {
                    dir2 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[1] - points[2]);

                    Vector3 unitVector = dir1.normalized;

                    mid = (dir1 + dir2).normalized;
                    Vector3 widthVector = mid * Width;
                    // Projecting onto the first segment's perpendicular squares the start cap. Its
                    // half-width is Width times the cosine of half the bend, so a 90° bend gives
                    // about 0.71·Width.
                    Vector3 projectedVector = Vector3.Dot(unitVector, widthVector) * unitVector;
                    vertices.Add(A - projectedVector);
                    vertices.Add(A + projectedVector);
                }
                else
                {
                    // Two points: the pairs stand square to the one segment; the end pair below
                    // takes this mid too.
                    mid = -dir1.normalized;
                    vertices.Add(A + mid * Width);
                    vertices.Add(A - mid * Width);
                }
            }

            int vertexcounter = 0;

            // SECOND, we calculate the new points
            for (int i = 1; i < points.Length - 1; i++)
            {
                A = points[i - 1];
                B = points[i];


                Vector3 segment = B - A; 

                if (i < points.Length - 1)
                    dir2 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[i + 1] - B);
                else
                    dir2 = new Vector3();


                dir1 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (segment);
                // mid bisects the incoming and outgoing perpendiculars. At a left turn from +X to
                // +Y, (0,1) and (−1,0) give (−0.71, 0.71); the offset stays Width along that line.
                mid = (dir1 + dir2).normalized;

                // add the new vertices and UVs
                vertices.Add(B + mid * Width);
                vertices.Add(B - mid * Width);


                // u alternates 0, 1, 0… per point, starting at 0 on the first pair, so a texture
                // spans one segment and runs back mirrored on the next.
                if (i % 2 == 0)
                {
                    uv.Add(new Vector2(0, 0));
                    uv.Add(new Vector2(0, 1));
                }
                else
                {
                    uv.Add(new Vector2(1, 0));
                    uv.Add(new Vector2(1, 1));
                }

                // The six indices form (2i−1, 2i−2, 2i) and (2i, 2i+1, 2i−1); for i = 1 that is
                // (1,0,2) and (2,3,1), the quad between points 0 and 1.
                vertexcounter = i;
                

                // and finally: triangles!
                triangles.Add(vertexcounter + vertexcounter - 1);
                triangles.Add(vertexcounter + vertexcounter - 2);
                triangles.Add(vertexcounter + vertexcounter);
                triangles.Add(vertexcounter + vertexcounter);
                triangles.Add(vertexcounter + vertexcounter + 1);
                triangles.Add(vertexcounter + vertexcounter - 1);


            }

            // Generation THIRD - handling the ending
            if (points.Length > 1)
            {
                A = points[points.Length - 2];
                B = points[points.Length - 1];

                Vector3 segment = (B - A);

                dir1 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * segment;

                if(closed)
                {
                    // dir2 is the first segment's perpendicular, so this pair lands exactly on the
                    // start pair, leaving duplicate seam vertices whose u may differ.
                    dir2 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[1] - points[0]);
                    mid = (dir1 + dir2).normalized;
                    vertices.Add(B + mid * Width);
                    vertices.Add(B - mid * Width);
                }
                else if (points.Length > 2)
                {
                    // dir2 is the previous segment's perpendicular; as at the start, projecting
                    // the offset squares the cap, here to the last segment.
                    dir2 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[points.Length-2] - points[points.Length - 3]);

                    Vector3 unitVector = dir1.normalized;

                    mid = (dir1 + dir2).normalized;
                    Vector3 widthVector = mid * Width;
                    Vector3 projectedVector = Vector3.Dot(unitVector, widthVector) * unitVector;
                    vertices.Add(B + projectedVector);
                    vertices.Add(B - projectedVector);
                }
                else
                {
                    vertices.Add(B + mid * Width);
                    vertices.Add(B - mid * Width);
                }
               

                if ((points.Length - 1) % 2 == 0)
                {
                    uv.Add(new Vector2(0, 0));
                    uv.Add(new Vector2(0, 1));
                }
                else
                {
                    uv.Add(new Vector2(1, 0));
                    uv.Add(new Vector2(1, 1));
                }

                // For n = 3 this joins pair 1 (vertices 2, 3) to pair 2 (vertices 4, 5) with
                // (3,2,4) and (4,5,3).
                vertexcounter = points.Length - 1;

                triangles.Add(vertexcounter + vertexcounter - 1);
                triangles.Add(vertexcounter + vertexcounter - 2);
                triangles.Add(vertexcounter + vertexcounter);
                triangles.Add(vertexcounter + vertexcounter);
                triangles.Add(vertexcounter + vertexcounter + 1);
                triangles.Add(vertexcounter + vertexcounter - 1);
            }

            output.SetVertices(vertices);
            output.SetUVs(0, uv);
            output.SetTriangles(triangles, 0);

            output.RecalculateNormals();
        }

    }
}
