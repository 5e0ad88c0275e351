// Stand-in for UnityEngine.Vector2Int.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Prints as its type name here, unlike Unity's.
    /// </summary>
    [Serializable]
    public struct Vector2Int
    {
        public int x, y;

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    }
}
