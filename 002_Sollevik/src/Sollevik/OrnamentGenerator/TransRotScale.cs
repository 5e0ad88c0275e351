using UnityEngine;

namespace Sollevik.OrnamentGenerator
{
    /// <summary>
    /// Data object for datasets like Position, ERuler Angles and Scale
    /// </summary>
    [System.Serializable]
    public class TransRotScale
    {
        public Vector3 Position;
        public Vector3 EulerRotation;
        public Vector3 Scale;

        /// <summary>
        /// Default Object Constructor
        /// </summary>
        public TransRotScale()
        {
            Position = new Vector3();
            EulerRotation = new Vector3();
            // Scale defaults to one, so an algorithm that sets only Position still yields pieces
            // of size ScaleMultiplier.
            Scale = new Vector3(1, 1, 1);
        }
    }
}
