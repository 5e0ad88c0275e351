/*
 * Burst-compiled parallel job that stamps one source mesh once per node of a fractal tree in which
 * each node has the same number of children. Initialize copies the source mesh and allocates
 * persistent buffers; the caller fills fraktalChildren and cutoffborder before scheduling. Each
 * Execute index finds its node's level and child path, multiplies the matching matrices, and
 * writes transformed geometry plus offset triangle indices into its own slice of the output
 * arrays. CleanUp disposes the buffers.
 */
using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;
using UnityEngine;
using Unity.Mathematics;
using Unity.Collections.LowLevel.Unsafe;
using System.Runtime.CompilerServices;


namespace Sollevik.FraktalGen.Native
{
    /// <summary>
    /// FraktalCalculation Algorithm - Implementation for Unitys Job System
    /// </summary>
	[BurstCompile]
    public struct FraktalCalculationJob : IJobParallelFor
    {
        /// <summary>
        /// Cumulative node counts: entry i is the number of nodes on levels 0 to i, e.g. 1, 3, 7,
        /// 15 for two children.
        /// </summary>
        [ReadOnly] public NativeArray<int> iterationTable;
        [ReadOnly] public NativeArray<int> iterationborder;
        [ReadOnly] public NativeArray<int> cutoffborder;
        [ReadOnly] public NativeArray<int> meshCount;
        [ReadOnly] public NativeArray<int> childCount;

        /// <summary>
        /// Slot 0 holds the root matrix and slot c+1 the matrix of child c. Initialize leaves it
        /// uninitialized, so it must be filled before the job runs.
        /// </summary>
        [ReadOnly] public NativeArray<Matrix4x4> fraktalChildren;

        /// <summary>
        /// The attribute allows writes outside element [index]; each index writes only its own
        /// contiguous slice.
        /// </summary>
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> verticeArray;
        [NativeDisableParallelForRestriction] public NativeArray<int> triangleArray;
        [NativeDisableParallelForRestriction] public NativeArray<Vector2> uvArray;
        [NativeDisableParallelForRestriction] public NativeArray<Vector4> tangentsArray;
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> normalsArray;

        /// <summary>
        /// Holds iterationcount path entries per index, so the dispatch length must not exceed
        /// meshcount.
        /// </summary>
        [NativeDisableParallelForRestriction] public NativeArray<int> path;

        [NativeDisableParallelForRestriction] public NativeArray<Vector3> mesh_verticeArray;
        [NativeDisableParallelForRestriction] public NativeArray<int> mesh_triangleArray;
        [NativeDisableParallelForRestriction] public NativeArray<Vector2> mesh_uvArray;
        [NativeDisableParallelForRestriction] public NativeArray<Vector4> mesh_tangentsArray;
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> mesh_normalsArray;

        /// <summary>
        /// Execute reads tangents, normals and UVs once per vertex, so the source mesh must supply
        /// each with one entry per vertex.
        /// </summary>
        public void Initialize(int meshcount, int children, int iterationcount, Mesh fraktalMesh)
        {
            mesh_verticeArray = new NativeArray<Vector3>(fraktalMesh.vertices, Allocator.Persistent);
            mesh_triangleArray = new NativeArray<int>(fraktalMesh.triangles, Allocator.Persistent);
            mesh_uvArray = new NativeArray<Vector2>(fraktalMesh.uv, Allocator.Persistent);
            mesh_tangentsArray = new NativeArray<Vector4>(fraktalMesh.tangents, Allocator.Persistent);
            mesh_normalsArray = new NativeArray<Vector3>(fraktalMesh.normals, Allocator.Persistent);


            int vertexcount = mesh_verticeArray.Length;
            int tribuffercount = mesh_triangleArray.Length;

            // Index k owns vertices from k·vertexcount and triangle entries from k·tribuffercount.
            verticeArray = new NativeArray<Vector3>(vertexcount * meshcount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            triangleArray = new NativeArray<int>(tribuffercount * meshcount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            uvArray = new NativeArray<Vector2>(vertexcount * meshcount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            tangentsArray = new NativeArray<Vector4>(vertexcount * meshcount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            normalsArray = new NativeArray<Vector3>(vertexcount * meshcount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);

            iterationTable = new NativeArray<int>(iterationcount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);

            if(iterationTable.Length > 0)
                iterationTable[0] = 1;

            for (int i = 1; i < iterationcount; i++)
            {
                // With three children the table is 1, 1 + 3 = 4, 4 + 9 = 13.
                iterationTable[i] = (int)Mathf.Pow(children, i) + iterationTable[i - 1];
            }

            iterationborder = new NativeArray<int>(1, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            cutoffborder = new NativeArray<int>(1, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            meshCount = new NativeArray<int>(1, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            meshCount[0] = meshcount;
            childCount = new NativeArray<int>(1, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            childCount[0] = children;

            fraktalChildren = new NativeArray<Matrix4x4>(children + 1, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);

            path = new NativeArray<int>(iterationcount * meshcount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        }

        public void Execute(int index)
        {
            // cutoffborder[0] shifts the dispatch into the tree, so a run can start past the first
            // nodes.
            int actualIndex = index + cutoffborder[0];
            int iterationlevel = 0;
            int children = childCount[0];
            int iterationcount = iterationTable.Length;

            // The level counts how many cumulative totals actualIndex reaches: with two children,
            // index 0 is level 0, 1–2 level 1, and 3–6 level 2.
            for (int i = 0; i < iterationcount; i++)
            {
                if (actualIndex >= iterationTable[i])
                    iterationlevel += 1;

            }

            int Currentindex = actualIndex;
           
           // Derives one child slot per level, with C# division truncating toward zero. With two
           // children, actualIndex 5 gives slot 1, then (5−2)/2 = 1 gives slot 1 again, so the
           // path is [1, 1].
           for (int i = 0; i < iterationlevel; i++)
            {
                int next = (Currentindex % children);
                path[index * iterationcount + i] = next;
                Currentindex -= children;
                Currentindex /= children;
            }


            int vertexlength = mesh_verticeArray.Length;

            for (int i = 0; i < vertexlength; i++)
            {

              
                // The root matrix is outermost and path entry 0 comes next; the product is the
                // same for every vertex of this instance.
                Matrix4x4 matrix = fraktalChildren[0];


                for (int i2 = 0; i2 < iterationlevel; i2++)
                {
                    matrix *= fraktalChildren[path[index * iterationcount + i2]+1];

                }


                Vector3 vertice = matrix.MultiplyPoint3x4(mesh_verticeArray[i]);
                verticeArray[index * vertexlength + i] = vertice;


                // Normals and tangents take only the rotation part of the matrix, so pattern scale
                // does not reach them; the tangent's w handedness is kept.
                Quaternion rotation = matrix.rotation;

                Vector4 transformed = mesh_tangentsArray[i];
                float W = transformed.w;
                transformed = rotation * (Vector3)transformed;
                transformed.w = W;
                tangentsArray[index * vertexlength + i] = transformed;

                normalsArray[index * vertexlength + i] = rotation * mesh_normalsArray[i];
                uvArray[index * vertexlength + i] = mesh_uvArray[i];
            }

            int triLength = mesh_triangleArray.Length;

            for (int i = 0; i < triLength; i++)
            {
                // Triangle indices are offset into this instance's vertex slice: with 24 vertices
                // per mesh, index 3 adds 72.
                triangleArray[index * triLength + i] = mesh_triangleArray[i] + index * vertexlength;
            }

        }



        /// <summary>
        /// BurstDiscard keeps this method out of Burst-compiled code. Each array is disposed only
        /// when IsCreated reports it allocated.
        /// </summary>
        [BurstDiscard]
        public void CleanUp(bool CleanMesh)
        {
            if (verticeArray.IsCreated)
                verticeArray.Dispose();

            if (triangleArray.IsCreated)
                triangleArray.Dispose();

            if (uvArray.IsCreated)
                uvArray.Dispose();

            if (tangentsArray.IsCreated)
                tangentsArray.Dispose();

            if (normalsArray.IsCreated)
                normalsArray.Dispose();

            if (mesh_verticeArray.IsCreated)
                mesh_verticeArray.Dispose();

            if (mesh_triangleArray.IsCreated)
                mesh_triangleArray.Dispose();

            if (mesh_uvArray.IsCreated)
                mesh_uvArray.Dispose();

            if (mesh_tangentsArray.IsCreated)
                mesh_tangentsArray.Dispose();


            if (mesh_normalsArray.IsCreated)
                mesh_normalsArray.Dispose();

            if (iterationborder.IsCreated)
                iterationborder.Dispose();

            if (cutoffborder.IsCreated)
                cutoffborder.Dispose();

            if (meshCount.IsCreated)
                meshCount.Dispose();

            if (childCount.IsCreated)
                childCount.Dispose();

            if (fraktalChildren.IsCreated)
                fraktalChildren.Dispose();

            if (iterationTable.IsCreated)
                iterationTable.Dispose();

            if (path.IsCreated)
                path.Dispose();
        }
    }

}
