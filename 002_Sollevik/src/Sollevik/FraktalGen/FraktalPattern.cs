/*
 * FraktalMeshPiece is an empty marker component, and FraktalPattern_EditorUpdater forwards editor
 * gizmo drawing while its object is selected to the generator components on it or its parents, so
 * editing the pattern triggers their update checks.
 */
using UnityEngine;
using Sollevik.FraktalGen.Native;

namespace Sollevik.FraktalGen
{
    public class FraktalMeshPiece : MonoBehaviour
    {
    }

    [RequireComponent(typeof(MeshFilter))]
    public class FraktalPattern_EditorUpdater : MonoBehaviour
    {
        private void OnDrawGizmosSelected()
        {
            if (GetComponentInParent<FraktalGenerator>())
                GetComponentInParent<FraktalGenerator>().DoAutoUpdate();

            if (GetComponentInParent<FraktalGenerator_NativeUpdater>())
                GetComponentInParent<FraktalGenerator_NativeUpdater>().CheckChange();
        }
    }
}
