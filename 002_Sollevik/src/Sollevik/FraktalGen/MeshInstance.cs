/*
 * Holds one placed copy of a mesh and turns it into a CombineInstance whose Matrix4x4.TRS matrix
 * scales, then rotates, then translates that mesh.
 */
using UnityEngine;

namespace Sollevik.FraktalGen
{
    [System.Serializable]
    public class MeshInstance
    {
        public Mesh mesh;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public MeshInstance(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.mesh = mesh;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }

        public CombineInstance GetCombineInstance()
        {
            return new CombineInstance() { mesh = mesh, transform = Matrix4x4.TRS(position, rotation, scale) };
        }
    }
}
