// Stand-in for UnityEngine.Gizmos: the editor's debug drawing; keeps its matrix and draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
