/*
 * Builds one combined mesh from many copies of a template mesh in a parallel Burst job.
 * SetMeshShape copies the template into persistent native arrays. Initialize then sizes the
 * per-piece transform inputs and the combined output arrays from that template, so it has to run
 * second. Each Execute index transforms the whole template by its own position, rotation and scale
 * and writes the result into its own block of the outputs. It then resets that piece's transform
 * inputs. CleanUp releases the native arrays, and the template copy only on request.
 */
using Unity.Jobs;
using UnityEngine;
using Unity.Collections;
using Unity.Burst;



namespace Sollevik.OrnamentGenerator.Native
{


    [BurstCompile()]
    public struct OrnamentCrystal_NativeFinisher : IJobParallelFor
    {
        /// <summary>
        /// Single-element array holding the piece count written by Initialize; CleanUp releases it.
        /// </summary>
        [ReadOnly()] public NativeArray<int> meshCount;   // Number Of Elements

        /// <summary>
        /// Execute reads only element 0, for ScaleMultiplier. This struct never allocates it, so it
        /// must be assigned before scheduling, yet CleanUp disposes it.
        /// </summary>
        [ReadOnly()] public NativeArray<NativeGenerator_Data> gdata;
        /// <summary>
        /// The output arrays are sized as template length times piece count. The parallel
        /// restriction is lifted because index k writes only its own contiguous block, and no two
        /// blocks overlap.
        /// </summary>
        [NativeDisableParallelForRestriction()] public NativeArray<Vector3> verticeArray;
        [NativeDisableParallelForRestriction()] public NativeArray<int> triangleArray;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector2> uvArray;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector4> tangentsArray;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector3> normalsArray;

        /// <summary>
        /// Per-piece inputs, one entry per index; rotation is Euler angles in degrees, turned into
        /// a quaternion by Quaternion.Euler.
        /// </summary>
        [NativeDisableParallelForRestriction()] public NativeArray<Vector3> positionData;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector3> rotationData;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector3> scaleData;


        /// <summary>
        /// Template copy made by SetMeshShape and read by every index.
        /// </summary>
        [NativeDisableParallelForRestriction()] public NativeArray<Vector3> mesh_verticeArray;
        [NativeDisableParallelForRestriction()] public NativeArray<int> mesh_triangleArray;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector2> mesh_uvArray;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector4> mesh_tangentsArray;
        [NativeDisableParallelForRestriction()] public NativeArray<Vector3> mesh_normalsArray;

        /// <summary>
        /// Previous template arrays are disposed first so that repeated calls do not leave them
        /// allocated. Execute reads uv, tangents and normals at every vertex index, so each must
        /// have at least as many entries as vertices.
        /// </summary>
        public void SetMeshShape(Mesh meshshape)
        {
            if (mesh_verticeArray.IsCreated) mesh_verticeArray.Dispose();
            if (mesh_triangleArray.IsCreated) mesh_triangleArray.Dispose();
            if (mesh_uvArray.IsCreated) mesh_uvArray.Dispose();
            if (mesh_tangentsArray.IsCreated) mesh_tangentsArray.Dispose();
            if (mesh_normalsArray.IsCreated) mesh_normalsArray.Dispose();


            mesh_verticeArray = new NativeArray<Vector3>(meshshape.vertices, Allocator.Persistent);
            mesh_triangleArray = new NativeArray<int>(meshshape.triangles, Allocator.Persistent);
            mesh_uvArray = new NativeArray<Vector2>(meshshape.uv, Allocator.Persistent);
            mesh_tangentsArray = new NativeArray<Vector4>(meshshape.tangents, Allocator.Persistent);
            mesh_normalsArray = new NativeArray<Vector3>(meshshape.normals, Allocator.Persistent);

        }

        /// <summary>
        /// Sizes come from the template lengths read below, so SetMeshShape must have run first.
        /// With 24 template vertices, 36 triangle indices and meshcount 10, the vertex-sized arrays
        /// get 240 entries and triangleArray 360.
        /// </summary>
        public void Initialize(int meshcount)
        {
            positionData = new NativeArray<Vector3>(meshcount, Allocator.Persistent);
            rotationData = new NativeArray<Vector3>(meshcount, Allocator.Persistent);
            scaleData = new NativeArray<Vector3>(meshcount, Allocator.Persistent);


            int meshShapeLoop = mesh_verticeArray.Length;
            int meshShapeTriangles = mesh_triangleArray.Length;

            verticeArray = new NativeArray<Vector3>(meshShapeLoop * meshcount, Allocator.Persistent);
            triangleArray = new NativeArray<int>(meshShapeTriangles * meshcount, Allocator.Persistent);
            uvArray = new NativeArray<Vector2>(meshShapeLoop * meshcount, Allocator.Persistent);
            tangentsArray = new NativeArray<Vector4>(meshShapeLoop * meshcount, Allocator.Persistent);
            normalsArray = new NativeArray<Vector3>(meshShapeLoop * meshcount, Allocator.Persistent);


            meshCount = new NativeArray<int>(1, Allocator.Persistent);

            meshCount[0] = meshcount; 
   
        }

        public void Execute(int index)
        {
            Matrix4x4 m = Matrix4x4.TRS(positionData[index], Quaternion.Euler(rotationData[index]), scaleData[index]);

            // Only the rotation part of m is applied to normals and tangents, so they are neither
            // translated nor scaled.
            Quaternion rot = m.rotation;

            //Create Mesh Data
            int meshShapeLoop = mesh_verticeArray.Length;
            for (int i = 0; i < meshShapeLoop; i++)
            {
                verticeArray[index * meshShapeLoop + i] = m.MultiplyPoint3x4(mesh_verticeArray[i]);

                uvArray[index * meshShapeLoop + i] = mesh_uvArray[i];

                Vector4 tan = mesh_tangentsArray[i];
                // Multiplying by the quaternion goes through an implicit Vector3 conversion, which
                // comes back with w = 0, so the handedness sign is saved here and restored below.
                float tanW = tan.w;

                tan = rot * tan;
                tan.w = tanW;
                tangentsArray[index * meshShapeLoop + i] = tan;

                normalsArray[index * meshShapeLoop + i] = rot * mesh_normalsArray[i];
            }

            //Offset triangle indices to this piece's vertices
            int meshShapeTriangles = mesh_triangleArray.Length;
            for (int i = 0; i < meshShapeTriangles; i++)
            {
                // With 24 template vertices, piece index 2 writes triangle entries 72 to 107, and
                // each template index gets 48 added so that it points at vertices 48 to 71.
                triangleArray[index * meshShapeTriangles + i] = mesh_triangleArray[i] + (index * meshShapeLoop);
            }



            // Inputs are reset once the piece is built, so a later run starts from zero position
            // and rotation and a uniform ScaleMultiplier scale unless new values are written.
            positionData[index] = new Vector3();
            
            rotationData[index] = new Vector3();

            scaleData[index] = new Vector3(1,1,1)*gdata[0].ScaleMultiplier;
        }

        /// <summary>
        /// Kept out of Burst compilation and called from managed code. With CleanMesh false the
        /// template arrays survive, so a later Initialize can reuse them without another
        /// SetMeshShape.
        /// </summary>
        [BurstDiscard()]
        public void CleanUp(bool CleanMesh)
        {
            if (verticeArray.IsCreated) verticeArray.Dispose();
            if (triangleArray.IsCreated) triangleArray.Dispose();
            if (uvArray.IsCreated) uvArray.Dispose();
            if (tangentsArray.IsCreated) tangentsArray.Dispose();
            if (normalsArray.IsCreated) normalsArray.Dispose();
            if (meshCount.IsCreated) meshCount.Dispose();
            if (gdata.IsCreated) gdata.Dispose();




            if (CleanMesh)
            {
                if (mesh_verticeArray.IsCreated) mesh_verticeArray.Dispose();
                if (mesh_triangleArray.IsCreated) mesh_triangleArray.Dispose();
                if (mesh_uvArray.IsCreated) mesh_uvArray.Dispose();
                if (mesh_tangentsArray.IsCreated) mesh_tangentsArray.Dispose();
                if (mesh_normalsArray.IsCreated) mesh_normalsArray.Dispose();
            }

            if (positionData.IsCreated) positionData.Dispose();
            if (rotationData.IsCreated) rotationData.Dispose();
            if (scaleData.IsCreated) scaleData.Dispose();
        }
    }
}
