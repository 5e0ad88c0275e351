using System.Collections.Generic;
using UnityEngine;

namespace OrnamentGen
{
    /// <summary>
    /// The native combiner of the ornament generator's earlier versions, still on objects saved with
    /// them. OrnamentGenerator_Native replaces it by Sollevik.Core.LMS.NativeMeshCombiner.
    /// </summary>
    public class NativeMeshCombiner : MonoBehaviour
    {
        public bool HasCollision = true;

        [HideInInspector]
        public List<MeshFilter> Slots = new List<MeshFilter>();

        public void Reset()
        {
            foreach (MeshFilter slot in Slots)
            {
                if (slot) Destroy(slot.gameObject);
            }
            Slots.Clear();
        }

        /// <summary>
        /// Adds the new combiner to this object with this one's settings; removing this one is left
        /// to the caller.
        /// </summary>
        public Sollevik.Core.LMS.NativeMeshCombiner convertintonewcombiner()
        {
            Sollevik.Core.LMS.NativeMeshCombiner combiner = gameObject.AddComponent<Sollevik.Core.LMS.NativeMeshCombiner>();
            combiner.HasCollision = HasCollision;
            return combiner;
        }
    }
}
