using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    /// <summary>
    /// XAxis, YAxis and ZAxis must be unit length and mutually perpendicular, or the dot products
    /// below are not distances along the box.
    /// </summary>
    public struct BBoxOBB
    {
        public Vector3 Center;
        public Vector3 XAxis;
        public Vector3 YAxis;
        public Vector3 ZAxis;

        public Vector3 HalfExtents;

        public Vector3 ClosestPointTo(Vector3 point)
        {
            Vector3 direction = point - Center;

            // Project vector from box center to p onto each axis, getting the distance
            // away from center on each axis

            float distX = Vector3.Dot(direction, XAxis);

            // Clamping per axis keeps an inside point unchanged; outside, distX 5 with
            // HalfExtents.X 2 becomes 2.
            if (distX > HalfExtents.X) distX = HalfExtents.X;
            else if (distX < -HalfExtents.X) distX = -HalfExtents.X;

            float distY = Vector3.Dot(direction, YAxis);

            if (distY > HalfExtents.Y) distY = HalfExtents.Y;
            else if (distY < -HalfExtents.Y) distY = -HalfExtents.Y;

            float distZ = Vector3.Dot(direction, ZAxis);

            if (distZ > HalfExtents.Z) distZ = HalfExtents.Z;
            else if (distZ < -HalfExtents.Z) distZ = -HalfExtents.Z;

            // We have distance on each axis, so get the closest point

            return Center + distX * XAxis + distY * YAxis +
                distZ * ZAxis;
        }
    }
}
