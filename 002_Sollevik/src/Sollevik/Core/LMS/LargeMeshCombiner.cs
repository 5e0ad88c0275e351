using System.Collections.Generic;
using UnityEngine;

namespace Sollevik.Core.LMS
{
    /// <summary>
    /// Combines many mesh instances into child objects, each holding at most MaxVertex vertices.
    /// The instances' matrices are in this object's local space.
    /// </summary>
    public class LargeMeshCombiner : MonoBehaviour
    {
        /// <summary>
        /// Vertices one child mesh may hold; 16-bit index buffers reach 65535.
        /// </summary>
        public int MaxVertex = 65000;

        /// <summary>
        /// Additive batches start a new child instead of being merged into the last one, so a growing
        /// mesh is not combined again on every step.
        /// </summary>
        public bool SupressMerges;

        [HideInInspector]
        public List<MeshFilter> CombinedMeshes = new List<MeshFilter>();

        /// <summary>
        /// Replaces all combined meshes by the given instances.
        /// </summary>
        public void CombineMesh(CombineInstance[] meshes, bool NoCollision)
        {
            Reset();
            Combine(meshes, NoCollision, false);
        }

        /// <summary>
        /// Adds the instances to the combined meshes.
        /// </summary>
        public void AdditiveCombineMesh(CombineInstance[] meshes, bool NoCollision)
        {
            Combine(meshes, NoCollision, !SupressMerges);
        }

        public void Reset()
        {
            foreach (MeshFilter part in CombinedMeshes)
            {
                if (part) Destroy(part.gameObject);
            }
            CombinedMeshes.Clear();
        }

        private void Combine(CombineInstance[] meshes, bool NoCollision, bool mergeWithLast)
        {
            MeshFilter target = null;
            int vertices = 0;
            if (mergeWithLast && CombinedMeshes.Count > 0 && CombinedMeshes[CombinedMeshes.Count - 1])
            {
                target = CombinedMeshes[CombinedMeshes.Count - 1];
                vertices = target.sharedMesh.vertexCount;
            }

            List<CombineInstance> batch = new List<CombineInstance>();
            foreach (CombineInstance instance in meshes)
            {
                if (!instance.mesh) continue;

                int count = instance.mesh.vertexCount;
                // A full child is closed and the batch goes on in a new one; a single instance
                // larger than MaxVertex gets a child of its own.
                if (vertices > 0 && vertices + count > MaxVertex)
                {
                    if (batch.Count > 0) Flush(target, batch, NoCollision);
                    target = null;
                    batch.Clear();
                    vertices = 0;
                }
                batch.Add(instance);
                vertices += count;
            }

            if (batch.Count > 0) Flush(target, batch, NoCollision);
        }

        private void Flush(MeshFilter target, List<CombineInstance> batch, bool NoCollision)
        {
            if (target == null)
            {
                target = CombinedPart.Create(transform, "Combined Mesh " + CombinedMeshes.Count);
                CombinedMeshes.Add(target);
            }
            else
            {
                batch.Insert(0, new CombineInstance() { mesh = target.sharedMesh, transform = Matrix4x4.identity });
            }

            Mesh mesh = new Mesh();
            mesh.CombineMeshes(batch.ToArray());
            CombinedPart.SetMesh(target, mesh, !NoCollision);
        }
    }
}
