/*
 * Geometry on single triangles: barycentric UV lookup, face normals, front-facing checks, segment
 * and ray intersection, and triangle-versus-box overlap. Normals and facing use (P1 - P0) × (P2 -
 * P0), so vertex winding sets their direction. GetTriangleIntersectPointFromRay keeps its
 * intermediates in static fields and runs under a lock; RayIntersectsTriangle uses only locals.
 */
using System;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;

namespace FENREVIA.Helper
{
    public static class Triangle
    {
        /// <summary>
        /// Barycentric weights come from sub-triangle areas: a is the area of (P2, P3, pPoint) over
        /// the whole area, b and c likewise, each signed by whether its sub-triangle winds like the
        /// whole. For pPoint = P1 the crosses that use v1 vanish, so b = c = 0, a = 1 and the
        /// result is pP1uv. Outside points get a negative weight and extrapolate.
        /// </summary>
        public static Vector2 GetUVPointInsideTriangle(
            ref Vector3 pP1, ref Vector2 pP1uv,
            ref Vector3 pP2, ref Vector2 pP2uv,
            ref Vector3 pP3, ref Vector2 pP3uv,
            ref Vector3 pPoint)
        {
            Vector3 v1 = pP1 - pPoint;
            Vector3 v2 = pP2 - pPoint;
            Vector3 v3 = pP3 - pPoint;

            // (P1 - P2) × (P1 - P3) equals (P2 - P1) × (P3 - P1): the face normal scaled by twice
            // the area.
            Vector3 v1v2 = Vector3.Cross(pP1 - pP2, pP1 - pP3);
            Vector3 v2v3 = Vector3.Cross(v2, v3);
            Vector3 v3v1 = Vector3.Cross(v3, v1);
            Vector3 v1v2Temp = Vector3.Cross(v1, v2);

            float area = v1v2.Length();
            float a = v2v3.Length() / area * System.Math.Sign(Vector3.Dot(v1v2, v2v3));
            float b = v3v1.Length() / area * System.Math.Sign(Vector3.Dot(v1v2, v3v1));
            float c = v1v2Temp.Length() / area * System.Math.Sign(Vector3.Dot(v1v2, v1v2Temp));

            Vector2 pUV = pP1uv * a + pP2uv * b + pP3uv * c;

            return pUV;
        }

        /// <summary>
        /// The normal follows the right-hand rule on P0 → P1 → P2, so swapping two vertices flips
        /// it.
        /// </summary>
        public static Vector3 GetNormalDirectionOfTriangle(ref Vector3 pP0, ref Vector3 pP1, ref Vector3 pP2)
        {
            Vector3 r = Vector3.Cross(pP1 - pP0, pP2 - pP0);
            r.Normalize();
            return r;
        }

        public static Vector3 GetNormalDirectionOfTriangle(Vector3 pP0, Vector3 pP1, Vector3 pP2)
        {
            Vector3 r = Vector3.Cross(pP1 - pP0, pP2 - pP0);
            r.Normalize();
            return r;
        }

        public static Vector3 GetNormalDirectionOfTriangle(ref Vector3[] pTri)
        {
            Vector3 r = Vector3.Cross(pTri[1] - pTri[0], pTri[2] - pTri[0]);
            r.Normalize();
            return r;
        }

        /// <summary>
        /// True when the normal points against pDir or is perpendicular to it; normalising does not
        /// change the sign of the dot product.
        /// </summary>
        public static bool IsTriangleFrontFacing(ref Vector3[] pTri, ref Vector3 pDir)
        {
            Vector3 N = Vector3.Cross(pTri[1] - pTri[0], pTri[2] - pTri[0]);
            N.Normalize();
            if (Vector3.Dot(N, pDir) <= 0.0f)   return true;
            return false;
        }

        public static bool IsTriangleFrontFacing(ref Vector3 pP0, ref Vector3 pP1, ref Vector3 pP2, ref Vector3 pDir)
        {
            Vector3 N = Vector3.Cross(pP1 - pP0, pP2 - pP0);
            N.Normalize();
            if (Vector3.Dot(N, pDir) <= 0.0f)   return true;
            return false;
        }

        /// <summary>
        /// Scratch values for GetTriangleIntersectPointFromRay, shared by all callers and touched
        /// only inside the lock.
        /// </summary>
        private static object m_lock_ro = new object();
        private static Plane m_tPlane = new Plane();
        private static bool m_tP0P1 = false;
        private static bool m_tP1P2 = false;
        private static Vector3 m_tRayDir = new Vector3(0);
        private static Vector3 m_tSideN = new Vector3(0);
        private static Vector3 m_tSideQ = new Vector3(0);
        private static Vector3 m_tSideR = new Vector3(0);
        private static Vector3 m_tSideT = new Vector3(0);
        private static float m_tScale = 0;
        private static float m_t1 = 0;
        private static float m_t2 = 0;
        private static float m_t3 = 0;

        /// <summary>
        /// Tests the segment from pS to pE against the triangle. The endpoints must lie on opposite
        /// sides of the plane; the crossing point is then kept only if it passes three edge tests.
        /// </summary>
        public static bool GetTriangleIntersectPointFromRay(ref Vector3 pS, ref Vector3 pE, ref SFacePoints pT, out Vector3 pI)
        {
            lock (m_lock_ro)
            {
                pI.X = 0f;
                pI.Y = 0f;
                pI.Z = 0f;
                m_tPlane = new Plane(pT.P0, pT.P1, pT.P2);

                // The sign of N·X + D is taken for each endpoint. A point exactly on the plane
                // counts as not positive, so pS on the plane with pE below it returns false.
                m_tP0P1 = m_tPlane.Normal.X * pS.X + m_tPlane.Normal.Y * pS.Y + m_tPlane.Normal.Z * pS.Z + m_tPlane.D > 0;
                m_tP1P2 = m_tPlane.Normal.X * pE.X + m_tPlane.Normal.Y * pE.Y + m_tPlane.Normal.Z * pE.Z + m_tPlane.D > 0;
                // Comparison is >= both TRUE || both FALSE;
                if (m_tP0P1 == m_tP1P2) return false;

                m_tRayDir = pE - pS;
                m_tSideN = Vector3.Cross(pT.P1 - pT.P0, pT.P2 - pT.P0);
                // If the Ray is parallel to the plane surface so it 'may' never intersect;
                if (Vector3.Dot(m_tSideN, m_tRayDir) == 0f) return false;

                // Find the point in the triangle plane where the ray intersect it;
                m_t1 = Vector3.Dot(pT.P0, m_tSideN);
                // Solves N·(pS + t·dir) = N·P0 for t; since the endpoints lie on opposite sides, t
                // is in [0, 1].
                m_t2 = -(Vector3.Dot(m_tSideN, pS) - m_t1);
                m_t3 = m_t2 / Vector3.Dot(m_tSideN, m_tRayDir);
                pI = pS + m_tRayDir * m_t3;

                // Each test checks that pI and the vertex opposite the edge lie on the same side
                // of that edge (non-negative dot); points on an edge pass. pI keeps the plane
                // crossing even when a test returns false.
                m_tSideQ = pT.P2 - pT.P1;
                m_tSideR = Vector3.Cross(m_tSideQ, pI - pT.P1);
                m_tSideT = Vector3.Cross(m_tSideQ, pT.P0 - pT.P1);
                m_tScale = Vector3.Dot(m_tSideR, m_tSideT);
                if (m_tScale < 0) return false;

                m_tSideQ = pT.P2 - pT.P0;
                m_tSideR = Vector3.Cross(m_tSideQ, pI - pT.P0);
                m_tSideT = Vector3.Cross(m_tSideQ, pT.P1 - pT.P0);
                m_tScale = Vector3.Dot(m_tSideR, m_tSideT);
                if (m_tScale < 0) return false;

                m_tSideQ = pT.P1 - pT.P0;
                m_tSideR = Vector3.Cross(m_tSideQ, pI - pT.P0);
                m_tSideT = Vector3.Cross(m_tSideQ, pT.P2 - pT.P0);
                m_tScale = Vector3.Dot(m_tSideR, m_tSideT);
                if (m_tScale < 0) return false;

                return true;
            }
        }

        /// <summary>
        /// Tolerance for treating the determinant as zero and for rejecting hits at or behind the
        /// origin.
        /// </summary>
        private static float m_tuRT = 0.0000001f;

        /// <summary>
        /// u and v are the hit's barycentric coordinates and t its distance in units of pRayVector,
        /// so the vector need not be normalised. Both windings are accepted because the determinant
        /// may be negative.
        /// </summary>
        public static bool RayIntersectsTriangle(ref Vector3 pRayOrigin,
                                   ref Vector3 pRayVector,
                                   ref SFacePoints pInTriangle,
                                   out Vector3 pOutIntersectionPoint)
        {
            pOutIntersectionPoint.X = 0.0f;
            pOutIntersectionPoint.Y = 0.0f;
            pOutIntersectionPoint.Z = 0.0f;

            // Find vectors for two edges sharing triang0;
            Vector3 m_e1 = pInTriangle.P1 - pInTriangle.P0;
            Vector3 m_e2 = pInTriangle.P2 - pInTriangle.P0;

            // Begin calculating determinant - also used to calculate U parameter;
            Vector3 m_p;
            Vector3.Cross(ref pRayVector, ref m_e2, out m_p);

            float m_det;
            // if determinant is near zero, ray lies in plane of triangle;
            Vector3.Dot(ref m_e1, ref m_p, out m_det);

            if (m_det > -m_tuRT && m_det < m_tuRT) return false;

            float invDet = 1 / m_det;

            // Calculate distance from triang0[0] to ray origin;
            Vector3 tT = pRayOrigin - pInTriangle.P0;

            // Calculate U parameter and test bound;
            float m_u;
            Vector3.Dot(ref tT, ref m_p, out m_det);
            m_u = invDet * m_det;
            if (m_u < 0 || m_u > 1) return false;

            // Prepare to test V parameter;
            Vector3 m_q;
            Vector3.Cross(ref tT, ref m_e1, out m_q);

            // Calculate V parameter and test bound;
            float m_v;
            Vector3.Dot(ref pRayVector, ref m_q, out m_det);
            m_v = invDet * m_det;
            // u ≥ 0, v ≥ 0 and u + v ≤ 1 together place the hit inside the triangle, edges
            // included.
            if (m_v < 0 || m_u + m_v > 1) return false;

            float m_t;
            // Calculate T; ray intersection;
            Vector3.Dot(ref m_e2, ref m_q, out m_det);
            m_t = invDet * m_det;

            // Only hits with t above the tolerance count, so the ray runs forward from its origin
            // without limit.
            if (m_t > m_tuRT)
            {
                // ray intersection;
                pOutIntersectionPoint = pRayOrigin + pRayVector * m_t;
                return true;
            }

            // No hit;
            return false;
        }

        /// <summary>
        /// Returns true on the first check that passes: a vertex inside the box, a triangle edge
        /// crossing the box, or a box edge piercing the triangle. The last check catches a large
        /// triangle that slices through the box.
        /// </summary>
        public static bool IsTriangleIntersectBBox(ref Vector3 pP0, ref Vector3 pP1, ref Vector3 pP2, ref BoundingBox pBBox)
        {
            if (MinMax.IsPointInsideMinMax(ref pP0, ref pBBox.Min, ref pBBox.Max)) return true;
            if (MinMax.IsPointInsideMinMax(ref pP1, ref pBBox.Min, ref pBBox.Max)) return true;
            if (MinMax.IsPointInsideMinMax(ref pP2, ref pBBox.Min, ref pBBox.Max)) return true;
            if (Lines.IsLineIntersectBBox(ref pP0, ref pP1, ref pBBox)) return true;
            if (Lines.IsLineIntersectBBox(ref pP1, ref pP2, ref pBBox)) return true;
            if (Lines.IsLineIntersectBBox(ref pP2, ref pP0, ref pBBox)) return true;
            Vector3[] c = pBBox.GetCorners();
            SFacePoints f; f.P0 = pP0; f.P1 = pP1; f.P2 = pP2;
            Vector3 hit;
            // GetCorners lists one face's four corners, then the opposite face's four in matching
            // order. Each pass tests one edge on each face plus the edge joining them, so the four
            // passes cover all twelve box edges.
            for (int i = 0; i < 4; i++)
            {
                if (GetTriangleIntersectPointFromRay(ref c[i], ref c[(i + 1) % 4], ref f, out hit)) return true;
                if (GetTriangleIntersectPointFromRay(ref c[4 + i], ref c[4 + (i + 1) % 4], ref f, out hit)) return true;
                if (GetTriangleIntersectPointFromRay(ref c[i], ref c[i + 4], ref f, out hit)) return true;
            }
            return false;
        }
    }
}
