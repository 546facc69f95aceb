using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// One triangle face of a mesh being loaded: its three vertices, joints, tangents, binormals and bounds
    /// </summary>
    internal class TriFaceBuffer
    {
        internal VertexPNT P0, P1, P2;              // vertices
        internal int K0, K1, K2;                    // joint of each vertex
        internal Vector3 T0, T1, T2;                // tangents
        internal Vector3 B0, B1, B2;                // binormals
        internal Vector3 MinPoint, MaxPoint;        // bounds
        internal int Flag;
        internal int MaterialIndex;
        internal int SmoothingGroup;
        internal int ZU000000147;                   // frame the face belongs to

        // bounds of the three vertices
        internal void Calculate()
        {
            MinPoint = Vector3.Min(Vector3.Min(P0.Position, P1.Position), P2.Position);
            MaxPoint = Vector3.Max(Vector3.Max(P0.Position, P1.Position), P2.Position);
        }
    }
}
