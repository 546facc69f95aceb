/*
 * Names the four axes and the eight corners and six faces of a bounding box. It also declares a
 * struct holding two triangles per face, twelve in all.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Camera;

namespace FENREVIA.D3D.Core
{
    public enum Axes
    {
        X = 0,
        Y,
        Z,
        W
    }

    public enum BBoxCornerPoint
    {
        /// <summary>
        /// Corners 0 to 3 lie on the near face and corners 4 to 7 on the far face, each in the same
        /// order. So corner i and corner i+4 share their right/left and top/bottom position.
        /// </summary>
        RightBottomNear = 0,
        RightTopNear,
        LeftTopNear,
        LeftBottomNear,
        RightBottomFar,
        RightTopFar,
        LeftTopFar,
        LeftBottomFar
    }

    public enum BBoxPlaneSide
    {
        Near = 0,
        Far,
        Left,
        Right,
        Top,
        Bottom
    }

    public struct BBoxTris
    {
        /// <summary>
        /// Each face is split into two triangles, T1 and T2, one SFacePoints apiece.
        /// </summary>
        private SFacePoints _NearT1;
        private SFacePoints _NearT2;
        private SFacePoints _FarT1;
        private SFacePoints _FarT2;
        private SFacePoints _LeftT1;
        private SFacePoints _LeftT2;
        private SFacePoints _RightT1;
        private SFacePoints _RightT2;
        private SFacePoints _BottomT1;
        private SFacePoints _BottomT2;
        private SFacePoints _TopT1;
        private SFacePoints _TopT2;
    }
}
