using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

namespace Sollevik.Core.LMS
{
    /// <summary>
    /// Builds meshes from native buffers in numbered slots, one child object per slot. The buffers
    /// are copied, so the caller may reuse or free them right after the call.
    /// </summary>
    public class NativeMeshCombiner : MonoBehaviour
    {
        /// <summary>
        /// Slot meshes get a MeshCollider while this is set.
        /// </summary>
        public bool HasCollision = true;

        [HideInInspector]
        public List<MeshFilter> Slots = new List<MeshFilter>();

        public void CreateMeshFromNative(ref NativeArray<Vector3> vertices, ref NativeArray<int> triangles, ref NativeArray<Vector2> uv, ref NativeArray<Vector4> tangents, ref NativeArray<Vector3> normals, int slot, bool recalculateNormals = false)
        {
            while (Slots.Count <= slot) Slots.Add(null);
            if (!Slots[slot]) Slots[slot] = CombinedPart.Create(transform, "Slot " + slot);

            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uv.ToArray();
            mesh.tangents = tangents.ToArray();
            mesh.normals = normals.ToArray();
            if (recalculateNormals) mesh.RecalculateNormals();

            CombinedPart.SetMesh(Slots[slot], mesh, HasCollision);
        }

        public void RemoveMeshAtSlot(int slot)
        {
            if (slot >= Slots.Count || !Slots[slot]) return;

            Destroy(Slots[slot].gameObject);
            Slots[slot] = null;
        }

        public void Reset()
        {
            for (int i = 0; i < Slots.Count; i++) RemoveMeshAtSlot(i);
            Slots.Clear();
        }
    }
}
