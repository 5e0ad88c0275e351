using UnityEngine;

namespace Sollevik.Core.LMS
{
    /// <summary>
    /// A child object that shows one combined mesh, with a MeshCollider on it while collision is
    /// wanted. Shared by the combiners.
    /// </summary>
    public static class CombinedPart
    {
        public static MeshFilter Create(Transform parent, string name)
        {
            GameObject part = new GameObject(name);
            part.transform.SetParent(parent, false);
            part.AddComponent<MeshRenderer>();
            return part.AddComponent<MeshFilter>();
        }

        public static void SetMesh(MeshFilter part, Mesh mesh, bool collision)
        {
            part.sharedMesh = mesh;

            MeshCollider meshCollider = part.GetComponent<MeshCollider>();
            if (collision)
            {
                if (!meshCollider) meshCollider = part.gameObject.AddComponent<MeshCollider>();
                meshCollider.sharedMesh = mesh;
            }
            else if (meshCollider)
            {
                Object.Destroy(meshCollider);
            }
        }
    }
}
