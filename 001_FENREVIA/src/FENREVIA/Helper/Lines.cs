/*
 * Tests whether a line segment meets an axis-aligned XNA bounding box, and builds or refreshes
 * SLinesVpcList line sets for boxes and spheres. IsLineIntersectBBox turns the segment into a
 * midpoint, a unit direction and a half length, and the box into a center and half size. It stores
 * these in static scratch fields and then calls TestSeparatingAxes, which reads them. Both steps
 * run under one lock, so concurrent callers cannot mix their values.
 * IsBoxEdgeLinesIntersectWithOtherBox sends the twelve edges from GetBoxEdgeLine through that same
 * test.
 */
using System;

namespace FENREVIA.Helper
{
    public static class Lines
    {
        /// <summary>
        /// Guards all the static scratch fields below; any code that writes them or calls
        /// TestSeparatingAxes has to hold this lock.
        /// </summary>
        private static object SyncRoot = new object();
        private static Microsoft.Xna.Framework.Vector3 LineCenter = new Microsoft.Xna.Framework.Vector3(0.0f);
        private static Microsoft.Xna.Framework.Vector3 LineDirection = new Microsoft.Xna.Framework.Vector3(0.0f);
        private static Microsoft.Xna.Framework.Vector3 BoxHalfSize = new Microsoft.Xna.Framework.Vector3(0.0f);
        private static Microsoft.Xna.Framework.Vector3 CenterOffset = new Microsoft.Xna.Framework.Vector3(0.0f);
        /// <summary>
        /// Holds the full start-to-end distance right after Vector3.Distance and only half of it
        /// after the later multiply; TestSeparatingAxes expects the halved value.
        /// </summary>
        private static float HalfLength = 0.0f;
        /// <summary>
        /// Box radii projected onto the axes formed by crossing the segment direction with a box
        /// axis; TestSeparatingAxes compares each one against the center offset projected on the
        /// same axis.
        /// </summary>
        private static float AxisExtentXY;
        private static float AxisExtentYZ;
        private static float AxisExtentXZ = 0.0f;

        /// <summary>
        /// Returns true when the segment from pStart to pEnd meets the box; a segment that only
        /// touches a face counts, because every check uses strict greater-than. Example: start
        /// (0,0,0), end (4,0,0), box (1,-1,-1)..(3,1,1) gives HalfLength 2, center (2,0,0) and a
        /// zero offset, so every check passes.
        /// </summary>
        public static bool IsLineIntersectBBox(ref Microsoft.Xna.Framework.Vector3 pStart, ref Microsoft.Xna.Framework.Vector3 pEnd, ref Microsoft.Xna.Framework.BoundingBox pBBox)
        {
            lock (SyncRoot)
            {
                // Writes the full length into HalfLength; it is halved only after the center and
                // direction are computed.
                Microsoft.Xna.Framework.Vector3.Distance(ref pStart, ref pEnd, out HalfLength);

                LineCenter = Microsoft.Xna.Framework.Vector3.Multiply(pStart + pEnd, 0.5f);
                LineDirection = pEnd - pStart;
                LineDirection.Normalize();
                BoxHalfSize = Microsoft.Xna.Framework.Vector3.Multiply(pBBox.Max - pBBox.Min, 0.5f);
                // Vector from the segment midpoint to the box center; all six separating tests
                // project this vector.
                CenterOffset = Microsoft.Xna.Framework.Vector3.Subtract(pBBox.Min + BoxHalfSize, LineCenter);

                HalfLength *= 0.5f;

                // Box radius on the axis Z cross direction, matching the X·dir.Y − Y·dir.X test;
                // the next two lines do the same for the X and Y crosses.
                AxisExtentXY = BoxHalfSize.X * System.Math.Abs(LineDirection.Y) +
                              BoxHalfSize.Y * System.Math.Abs(LineDirection.X);
                AxisExtentYZ = BoxHalfSize.Y * System.Math.Abs(LineDirection.Z) +
                              BoxHalfSize.Z * System.Math.Abs(LineDirection.Y);
                AxisExtentXZ = BoxHalfSize.X * System.Math.Abs(LineDirection.Z) +
                              BoxHalfSize.Z * System.Math.Abs(LineDirection.X);


                // Has to run before the lock is released, or another thread could overwrite the
                // fields it reads.
                if (TestSeparatingAxes())
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// By-value overload that repeats the steps of the ref overload; keep the two in step so
        /// they return the same results.
        /// </summary>
        public static bool IsLineIntersectBBox(Microsoft.Xna.Framework.Vector3 pStart, Microsoft.Xna.Framework.Vector3 pEnd,
            Microsoft.Xna.Framework.BoundingBox pBBox)
        {
            lock (SyncRoot)
            {
                Microsoft.Xna.Framework.Vector3.Distance(ref pStart, ref pEnd, out HalfLength);

                LineCenter = Microsoft.Xna.Framework.Vector3.Multiply(pStart + pEnd, 0.5f);
                LineDirection = pEnd - pStart;
                LineDirection.Normalize();
                BoxHalfSize = Microsoft.Xna.Framework.Vector3.Multiply(pBBox.Max - pBBox.Min, 0.5f);
                CenterOffset = Microsoft.Xna.Framework.Vector3.Subtract(pBBox.Min + BoxHalfSize, LineCenter);

                HalfLength *= 0.5f;

                AxisExtentXY = BoxHalfSize.X * System.Math.Abs(LineDirection.Y) +
                              BoxHalfSize.Y * System.Math.Abs(LineDirection.X);
                AxisExtentYZ = BoxHalfSize.Y * System.Math.Abs(LineDirection.Z) +
                              BoxHalfSize.Z * System.Math.Abs(LineDirection.Y);
                AxisExtentXZ = BoxHalfSize.X * System.Math.Abs(LineDirection.Z) +
                              BoxHalfSize.Z * System.Math.Abs(LineDirection.X);


                if (TestSeparatingAxes())
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true at the first edge of pBBox that meets pOtherBBox. Only edges are tested, so
        /// if pOtherBBox lies wholly inside pBBox without touching any of its edges, the result is
        /// false. Each edge test takes the lock separately.
        /// </summary>
        public static bool IsBoxEdgeLinesIntersectWithOtherBox(ref Microsoft.Xna.Framework.BoundingBox pBBox,
            ref Microsoft.Xna.Framework.BoundingBox pOtherBBox)
        {
            Microsoft.Xna.Framework.Vector3 rayStart, rayEnd;

            // One pass for each of the twelve box edges defined in GetBoxEdgeLine.
            for (var i = 0; i < 12; i++)
            {
                GetBoxEdgeLine(i, ref pBBox, out rayStart, out rayEnd);

                if (IsLineIntersectBBox(ref rayStart, ref rayEnd, ref pOtherBBox))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps an edge index to two corners from BoundingBox.GetCorners. Indices 0–3 walk around
        /// corners 0,1,2,3; indices 4–7 join each of those corners to the corner four places later;
        /// indices 8–11 walk around corners 4,5,6,7.
        /// </summary>
        private static void GetBoxEdgeLine(int pLineNo, ref Microsoft.Xna.Framework.BoundingBox pBBox,
            out Microsoft.Xna.Framework.Vector3 oRayStart, out Microsoft.Xna.Framework.Vector3 oRayEnd)
        {
            // Out parameters must be set on every path; an index outside 0–11 therefore returns a
            // zero-length segment at the origin.
            oRayStart = Microsoft.Xna.Framework.Vector3.Zero;
            oRayEnd = Microsoft.Xna.Framework.Vector3.Zero;

            if (pLineNo < 0 || pLineNo > 11)
            {
            }

            else if (pLineNo == 11)
            {
                oRayStart = pBBox.GetCorners()[7];
                oRayEnd = pBBox.GetCorners()[4];
            }

            else if (pLineNo == 10)
            {
                oRayStart = pBBox.GetCorners()[6];
                oRayEnd = pBBox.GetCorners()[7];
            }

            else if (pLineNo == 9)
            {
                oRayStart = pBBox.GetCorners()[5];
                oRayEnd = pBBox.GetCorners()[6];
            }

            else if (pLineNo == 8)
            {
                oRayStart = pBBox.GetCorners()[4];
                oRayEnd = pBBox.GetCorners()[5];
            }

            else if (pLineNo == 7)
            {
                oRayStart = pBBox.GetCorners()[2];
                oRayEnd = pBBox.GetCorners()[6];
            }

            else if (pLineNo == 6)
            {
                oRayStart = pBBox.GetCorners()[3];
                oRayEnd = pBBox.GetCorners()[7];
            }

            else if (pLineNo == 5)
            {
                oRayStart = pBBox.GetCorners()[1];
                oRayEnd = pBBox.GetCorners()[5];
            }

            else if (pLineNo == 4)
            {
                oRayStart = pBBox.GetCorners()[0];
                oRayEnd = pBBox.GetCorners()[4];
            }

            else if (pLineNo == 3)
            {
                oRayStart = pBBox.GetCorners()[3];
                oRayEnd = pBBox.GetCorners()[0];
            }

            else if (pLineNo == 2)
            {
                oRayStart = pBBox.GetCorners()[2];
                oRayEnd = pBBox.GetCorners()[3];
            }

            else if (pLineNo == 1)
            {
                oRayStart = pBBox.GetCorners()[1];
                oRayEnd = pBBox.GetCorners()[2];
            }

            else if (pLineNo == 0)
            {
                oRayStart = pBBox.GetCorners()[0];
                oRayEnd = pBBox.GetCorners()[1];
            }
        }

        /// <summary>
        /// Returns false as soon as one of six axes separates the segment and the box, and true
        /// otherwise. The first three axes are the box face normals: the box reaches its half size
        /// there, and the segment reaches HalfLength times the matching direction component.
        /// Example: box (10,-1,-1)..(12,1,1) and segment (0,0,0)-(4,0,0) give offset X 9, which
        /// exceeds 1 + 2·1 = 3, so the result is false.
        /// </summary>
        private static bool TestSeparatingAxes()
        {
            if (System.Math.Abs(CenterOffset.X) > BoxHalfSize.X + HalfLength * System.Math.Abs(LineDirection.X))

                return false;

            if (System.Math.Abs(CenterOffset.Y) > BoxHalfSize.Y + HalfLength * System.Math.Abs(LineDirection.Y))
                return false;

            if (System.Math.Abs(CenterOffset.Z) > BoxHalfSize.Z + HalfLength * System.Math.Abs(LineDirection.Z))
                return false;

            // The last three axes are box axes crossed with the direction; the segment is
            // perpendicular to them and projects to a single point, so only the precomputed box
            // extent is compared.
            if (System.Math.Abs(CenterOffset.X * LineDirection.Y - CenterOffset.Y * LineDirection.X) > AxisExtentXY)
                return false;

            if (System.Math.Abs(CenterOffset.Y * LineDirection.Z - CenterOffset.Z * LineDirection.Y) > AxisExtentYZ)
                return false;

            if (System.Math.Abs(CenterOffset.Z * LineDirection.X - CenterOffset.X * LineDirection.Z) > AxisExtentXZ)
                return false;

            return true;

        }

        /// <summary>
        /// Solves a1 + t·da = b1 + u·db for two 2D segments. dp is the cross product of the two
        /// directions, so zero means parallel or collinear, and that case returns false even when
        /// collinear segments overlap. Example: a (0,0)-(2,2) and b (0,2)-(2,0) give dp −8, t = u =
        /// 0.5 and an intersection at (1,1).
        /// </summary>
        private static bool Is2DLinesIntersect(Microsoft.Xna.Framework.Vector2 a1, Microsoft.Xna.Framework.Vector2 a2,
            Microsoft.Xna.Framework.Vector2 b1, Microsoft.Xna.Framework.Vector2 b2,
            out Microsoft.Xna.Framework.Vector2 intersection)
        {
            intersection = Microsoft.Xna.Framework.Vector2.Zero;

            var da = Microsoft.Xna.Framework.Vector2.Subtract(a2, a1);
            var db = Microsoft.Xna.Framework.Vector2.Subtract(b2, b1);
            var dp = da.X * db.Y - da.Y * db.X;

            if (dp == 0.0f)

                return false;

            var diff = Microsoft.Xna.Framework.Vector2.Subtract(b1, a1);
            var t = (diff.X * db.Y - diff.Y * db.X) / dp;

            // Parameters of exactly 0 or 1 are accepted, so segments that meet at an endpoint
            // count as intersecting.
            if (t < 0 || t > 1)

                return false; // not intersecting

            var u = (diff.X * da.Y - diff.Y * da.X) / dp;

            if (u < 0 || u > 1)

                return false; // not intersecting

            intersection = Microsoft.Xna.Framework.Vector2.Add(a1, Microsoft.Xna.Framework.Vector2.Multiply(da, t));

            return true;
        }

        /// <summary>
        /// Throws when fewer than eight corners are given; any extra entries are ignored. Builds
        /// the twelve box edges in pColor, using the same corner pairs and order that
        /// UpdateLinesVpcFromBoxCorners writes, so a list created here can be refreshed in place
        /// later.
        /// </summary>
        public static FENREVIA.D3D.Line.SLinesVpcList CreateLinesVpcFromBoxCorners(Microsoft.Xna.Framework.Vector3[] pCorners,
            Microsoft.Xna.Framework.Color pColor)
        {
            if (pCorners.Length < 8)
            {
                throw new Exception("Index index BoxCorners");
            }


            var a = new FENREVIA.D3D.Line.SLinesVpcList();
            a.DLines = new FENREVIA.D3D.Line.SLineVPC[12];
            // Edges 0–3 join corners 4–7, edges 4–7 join each of those corners to the corner four
            // below it, and edges 8–11 join corners 0–3.
            a.DLines[0] = new FENREVIA.D3D.Line.SLineVPC(pCorners[7], pCorners[4], pColor);
            a.DLines[1] = new FENREVIA.D3D.Line.SLineVPC(pCorners[6], pCorners[5], pColor);
            a.DLines[2] = new FENREVIA.D3D.Line.SLineVPC(pCorners[6], pCorners[7], pColor);
            a.DLines[3] = new FENREVIA.D3D.Line.SLineVPC(pCorners[5], pCorners[4], pColor);
            a.DLines[4] = new FENREVIA.D3D.Line.SLineVPC(pCorners[7], pCorners[3], pColor);
            a.DLines[5] = new FENREVIA.D3D.Line.SLineVPC(pCorners[4], pCorners[0], pColor);
            a.DLines[6] = new FENREVIA.D3D.Line.SLineVPC(pCorners[6], pCorners[2], pColor);
            a.DLines[7] = new FENREVIA.D3D.Line.SLineVPC(pCorners[5], pCorners[1], pColor);
            a.DLines[8] = new FENREVIA.D3D.Line.SLineVPC(pCorners[2], pCorners[3], pColor);
            a.DLines[9] = new FENREVIA.D3D.Line.SLineVPC(pCorners[1], pCorners[0], pColor);
            a.DLines[10] = new FENREVIA.D3D.Line.SLineVPC(pCorners[2], pCorners[1], pColor);
            a.DLines[11] = new FENREVIA.D3D.Line.SLineVPC(pCorners[3], pCorners[0], pColor);

            return a;
        }

        /// <summary>
        /// Overwrites the positions and colours of an existing list instead of creating one. DLines
        /// needs at least 12 entries and pCorners at least 8; neither is checked, so shorter arrays
        /// throw IndexOutOfRangeException part way through, after earlier lines have already
        /// changed.
        /// </summary>
        public static void UpdateLinesVpcFromBoxCorners(FENREVIA.D3D.Line.SLinesVpcList pLines,
            Microsoft.Xna.Framework.Vector3[] pCorners, Microsoft.Xna.Framework.Color pColor)
        {
            pLines.DLines[0].Start.Position = pCorners[7];
            pLines.DLines[0].End.Position = pCorners[4];
            pLines.DLines[1].Start.Position = pCorners[6];
            pLines.DLines[1].End.Position = pCorners[5];
            pLines.DLines[2].Start.Position = pCorners[6];
            pLines.DLines[2].End.Position = pCorners[7];
            pLines.DLines[3].Start.Position = pCorners[5];
            pLines.DLines[3].End.Position = pCorners[4];
            pLines.DLines[4].Start.Position = pCorners[7];
            pLines.DLines[4].End.Position = pCorners[3];
            pLines.DLines[5].Start.Position = pCorners[4];
            pLines.DLines[5].End.Position = pCorners[0];
            pLines.DLines[6].Start.Position = pCorners[6];
            pLines.DLines[6].End.Position = pCorners[2];
            pLines.DLines[7].Start.Position = pCorners[5];
            pLines.DLines[7].End.Position = pCorners[1];
            pLines.DLines[8].Start.Position = pCorners[2];
            pLines.DLines[8].End.Position = pCorners[3];
            pLines.DLines[9].Start.Position = pCorners[1];
            pLines.DLines[9].End.Position = pCorners[0];
            pLines.DLines[10].Start.Position = pCorners[2];
            pLines.DLines[10].End.Position = pCorners[1];
            pLines.DLines[11].Start.Position = pCorners[3];
            pLines.DLines[11].End.Position = pCorners[0];

            // Colours are applied in a separate pass to all twelve lines, both ends of each.
            for (var i = 0; i < 12; i++)
            {
                pLines.DLines[i].Start.Color = pColor;
                pLines.DLines[i].End.Color = pColor;
            }
        }

        /// <summary>
        /// Builds three diameters of length 2·pRadius through pCenterPos, one per axis. Index 0 is
        /// the Y line in pColorY, index 1 the X line in pColorX, and index 2 the Z line in pColorZ.
        /// The ref parameters are only read.
        /// </summary>
        public static FENREVIA.D3D.Line.SLinesVpcList CreateLinesVpcFromSphere(ref Microsoft.Xna.Framework.Vector3 pCenterPos,
            ref float pRadius, ref Microsoft.Xna.Framework.Color pColorX, ref Microsoft.Xna.Framework.Color pColorY,
            ref Microsoft.Xna.Framework.Color pColorZ)
        {
            var a = new FENREVIA.D3D.Line.SLinesVpcList();
            a.DLines = new FENREVIA.D3D.Line.SLineVPC[3];

            a.DLines[0] = new FENREVIA.D3D.Line.SLineVPC(
                new Microsoft.Xna.Framework.Vector3(pCenterPos.X, pCenterPos.Y + pRadius, pCenterPos.Z),
                new Microsoft.Xna.Framework.Vector3(pCenterPos.X, pCenterPos.Y - pRadius, pCenterPos.Z), pColorY);

            a.DLines[1] = new FENREVIA.D3D.Line.SLineVPC(
                new Microsoft.Xna.Framework.Vector3(pCenterPos.X + pRadius, pCenterPos.Y, pCenterPos.Z),
                new Microsoft.Xna.Framework.Vector3(pCenterPos.X - pRadius, pCenterPos.Y, pCenterPos.Z), pColorX);

            a.DLines[2] = new FENREVIA.D3D.Line.SLineVPC(
                new Microsoft.Xna.Framework.Vector3(pCenterPos.X, pCenterPos.Y, pCenterPos.Z + pRadius),
                new Microsoft.Xna.Framework.Vector3(pCenterPos.X, pCenterPos.Y, pCenterPos.Z - pRadius), pColorZ);

            return a;
        }
    }
}
