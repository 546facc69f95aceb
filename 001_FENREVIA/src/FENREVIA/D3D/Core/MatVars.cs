using Microsoft.Xna.Framework;

namespace FENREVIA.D3D.Core
{
    // Scratch matrices and vectors the entity transform code shares (one update runs at a time).
    internal static class MatVars
    {
        internal static Matrix _MatPosOffSetToParent;
        internal static Matrix _MatRotOffSetToParent;
        internal static Matrix _MatPosRotOffSetWorld;
        internal static Matrix _MatToWorld;
        internal static Matrix _MatToMul0;
        internal static Matrix _MatToMul1;
        internal static Matrix _MatToFace;
        internal static Vector3 _RotVect;
        internal static Vector3 _QuadTrans;
        internal static Vector3 _FaceForward;
    }
}
