using Microsoft.Xna.Framework;

namespace FENREVIA.D3D.Core
{
    // The three corners of a triangle face.
    public struct SFacePoints
    {
        public Vector3 P0;
        public Vector3 P1;
        public Vector3 P2;
    }
}
