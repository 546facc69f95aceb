/*
 * Samples quadratic Bézier curves into point arrays, in Vector3 and Vector4 versions, and turns a
 * polyline of control points into one smooth chain of such curves. Every sampler steps a parameter
 * from 0 towards 1 in steps of 1/segments through a private QuadraticBezier, optionally appends
 * the exact end point, and returns a new array. On the Vector4 path,
 * CreateCurveFromQuadraticPoints splits the polyline at edge midpoints,
 * CreateSegmentedPointsFromLine fills the straight end pieces, and CreateCurvePointsFromLine fills
 * each bend; the pieces are then joined in order. Overloads that take values forward to the ref
 * versions.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace FENREVIA.Helper
{
    public static class Bezier
    {
        /// <summary>
        /// Evaluates (1-S)^2·F + 2(1-S)S·C + S^2·T per component, with F the start, T the end and C
        /// the control point; S=0 gives F, S=1 gives T, and S=0.5 gives 0.25F + 0.5C + 0.25T.
        /// </summary>
        private static Vector3 QuadraticBezier(ref Vector3 F, ref Vector3 T, ref Vector3 C, float S)
        {
            Vector3 Result;
            Result.X =
                (1.0f - S) *
                (1.0f - S) *
                F.X +
                (2.0f - 2.0f * S) *
                S * C.X + S * S * T.X;
            Result.Y =
                (1.0f - S) *
                (1.0f - S) *
                F.Y +
                (2.0f - 2.0f * S) *
                S * C.Y + S * S * T.Y;
            Result.Z =
                (1.0f - S) *
                (1.0f - S) *
                F.Z +
                (2.0f - 2.0f * S) *
                S * C.Z + S * S * T.Z;

            return Result;
        }

        public static Vector3[] CreateCurvePointsFromLine(Vector3 pStart, Vector3 pEnd, Vector3 pContour, int pSegment, bool pIncludeStartPoint, bool pIncludeEndPoint)
        {
            return CreateCurvePointsFromLine(ref pStart, ref pEnd, ref pContour, pSegment, pIncludeStartPoint,pIncludeEndPoint);
        }

        public static Vector3[] CreateCurvePointsFromLine(ref Vector3 pStart, ref Vector3 pEnd, ref Vector3 pContour, int pSegment, bool pIncludeStartPoint, bool pIncludeEndPoint)
        {
            List<Vector3> m_pArr = new List<Vector3>();
            Vector3[] tPoint;
            
            float dIndex = 0;
            // Samples S = 0, 1/pSegment, 2/pSegment, ... while below 1, so the end point never
            // comes from the formula; pSegment 4 gives S = 0, 0.25, 0.5, 0.75, and pEnd is
            // appended afterwards only if requested.
            while (dIndex < 1.0f)
            {
                // Excluding the start point skips only the S = 0 sample; every later sample is
                // kept.
                if (dIndex == 0.0f && (!pIncludeStartPoint)) {  }
                else  m_pArr.Add(QuadraticBezier(ref pStart, ref pEnd, ref pContour, dIndex));
                // When pSegment is 0 the step is float infinity, so the loop runs once and yields
                // at most the start point.
                dIndex += 1f / pSegment;
            }
            // pEnd is added as given rather than evaluated, so the last point equals the caller's
            // end exactly.
            if (pIncludeEndPoint) m_pArr.Add(pEnd);
            tPoint = m_pArr.ToArray();
            m_pArr.Clear(); m_pArr = null;
            return tPoint;
        }

        public static Vector3 GetMidPointFromLine(ref Vector3 pFrom, ref Vector3 pTo)
        {
            Vector3 m_rVec = Vector3.Zero;
            Vector3.Lerp(ref pFrom, ref pTo, 0.5f, out m_rVec);
            return m_rVec;
        }

        public static Vector3 GetMidPointFromLine(Vector3 pFrom, Vector3 pTo)
        {
            return GetMidPointFromLine(ref pFrom, ref pTo);
        }

        #region Math-Related Vector4 Functions

        /// <summary>
        /// Same formula as the Vector3 version, but the control point has no W, so the result's W
        /// is set to 0 instead of being interpolated.
        /// </summary>
        private static Vector4 QuadraticBezier(ref Vector4 F, ref Vector4 T, ref Vector3 C, float S)
        {
            Vector4 Result;
            Result.X =
                (1.0f - S) *
                (1.0f - S) *
                F.X +
                (2.0f - 2.0f * S) *
                S * C.X + S * S * T.X;
            Result.Y =
                (1.0f - S) *
                (1.0f - S) *
                F.Y +
                (2.0f - 2.0f * S) *
                S * C.Y + S * S * T.Y;
            Result.Z =
                (1.0f - S) *
                (1.0f - S) *
                F.Z +
                (2.0f - 2.0f * S) *
                S * C.Z + S * S * T.Z;
            Result.W = 0f;
            return Result;
        }

        public static Vector4[] CreateCurvePointsFromLine(Vector4 pStart, Vector4 pEnd, Vector3 pContour, int pSegment, float pWTag, bool pIncludeStartPoint, bool pIncludeEndPoint)
        {
            return CreateCurvePointsFromLine(ref pStart, ref pEnd, ref pContour, pSegment, pWTag, pIncludeStartPoint, pIncludeEndPoint);
        }

        public static Vector4[] CreateCurvePointsFromLine(ref Vector4 pStart, ref Vector4 pEnd, ref Vector3 pContour, int pSegment, float pWTag, bool pIncludeStartPoint, bool pIncludeEndPoint)
        {
            List<Vector4> m_pArr = new List<Vector4>();
            float dIndex = 0;
            Vector4[] tPoint;

            // Sampling matches the Vector3 overload; curve samples have W = 0, while an appended
            // pEnd keeps its own W.
            while (dIndex < 1.0f)
            {
                if (dIndex == 0.0f && (!pIncludeStartPoint)) { }
                else m_pArr.Add(QuadraticBezier(ref pStart, ref pEnd, ref pContour, dIndex));
                dIndex += 1f / pSegment;
            }
            if (pIncludeEndPoint) m_pArr.Add(pEnd);
            tPoint = m_pArr.ToArray();
            m_pArr.Clear(); m_pArr = null;
            // A positive pWTag overwrites every W with a running index that starts at pWTag: with
            // pWTag 10 and five points, W is 10, 11, 12, 13, 14. Zero or a negative value leaves W
            // unchanged.
            if (pWTag > 0)
            {
                for(int i=0;i<tPoint.Length;i++)
                    tPoint[i].W = pWTag + i;
            }
            return tPoint;
        }

        public static Vector4[] CreateSegmentedPointsFromLine(Vector4 pStart, Vector4 pEnd, int pSegment, int pLengthSegmented, bool pIncludeStartPoint, bool pIncludeEndPoint)
        {
            return CreateSegmentedPointsFromLine(ref pStart, ref pEnd, pSegment, pLengthSegmented, pIncludeStartPoint, pIncludeEndPoint);
        }

        /// <summary>
        /// With the line's own midpoint as control, the quadratic reduces to pStart + S·(pEnd -
        /// pStart), so the samples are evenly spaced along the straight line. pSegment is taken as
        /// the count per pLengthSegmented units and rescaled to the line's length.
        /// </summary>
        public static Vector4[] CreateSegmentedPointsFromLine(ref Vector4 pStart, ref Vector4 pEnd, int pSegment, int pLengthSegmented, bool pIncludeStartPoint, bool pIncludeEndPoint)
        {
            Vector4 m_middle = Vector4.Zero;
            Vector4.Lerp(ref pStart, ref pEnd, 0.5f, out m_middle);
            // The control point drops W, while the distance below is measured on all four
            // components.
            Vector3 m_center = Math.V4toV3(m_middle);
            float m_length = 0;
            Vector4.Distance(ref pStart, ref pEnd, out m_length);
            // For a line longer than pLengthSegmented, the count is the truncated number of whole
            // lengths times pSegment: length 25, pLengthSegmented 10 and pSegment 4 give
            // (int)2.5·4 = 8. For a shorter line, length 5 with the same inputs gives (int)(5 /
            // 2.5) = 2. Equal lengths keep pSegment.
            if(m_length>pLengthSegmented)   pSegment = (int)(m_length/pLengthSegmented)*pSegment;
            else if(m_length<pLengthSegmented)   pSegment = (int)(m_length/((float)pLengthSegmented/pSegment));
            // W tagging is off (0f), so every curve sample has W = 0.
            return CreateCurvePointsFromLine(ref pStart, ref pEnd, ref m_center, pSegment, 0f, pIncludeStartPoint, pIncludeEndPoint);
        }

        /// <summary>
        /// Three points form one curve with the middle point as control. More points form a chain:
        /// a straight piece from the first point to the midpoint of the first edge, then one curve
        /// for each interior point, running between the midpoints of its two edges with that point
        /// as control, then a straight piece to the last point. Each curve ends heading along the
        /// edge that the next one starts on, so the joins have no kinks.
        /// </summary>
        public static Vector4[] CreateCurveFromQuadraticPoints(Vector4[] pPoint, int pSegment, int pLengthSegmented,bool pIncludeStartPoint, bool pIncludeEndPoint)
        {
            if(pPoint.Length < 3)  throw new Exception("CreateCurveFromPoints : Minimum of 3 points needed.");

            // El resultante
            List<Vector4> m_pArr = new List<Vector4>();
            Vector4[] tPoint = null;

            Vector4 F, T;
            Vector3 C;

            int tCount = pPoint.Length;
            float tLength = 0f;
            int tPListCount = 0;

            if (pPoint.Length == 3)
            {
                F = pPoint[0];
                C = Math.V4toV3(pPoint[1]);
                T = pPoint[2];

                #region Distancia Total de la Curva

                // The length is that of the control polyline, |P1-P0| + |P2-P1|, not the curve's
                // arc length; it sets the sample count by the same rule as
                // CreateSegmentedPointsFromLine.
                for (int i = 0; i < pPoint.Length;i++ )
                    if(i>0)   tLength += Vector4.Distance(pPoint[i], pPoint[i - 1]);

                #endregion
                // Cantidad de Puntos
                tPListCount = pSegment;
                if (tLength > pLengthSegmented) tPListCount = (int)(tLength / pLengthSegmented) * pSegment;
                else if (tLength < pLengthSegmented)    tPListCount = (int)(tLength / ((float)pLengthSegmented / pSegment));
                // Obtener Puntos
                float dIndex = 0;
                // Same sampling loop as CreateCurvePointsFromLine, written out here because the
                // count comes from the length; curve samples get W = 0.
                while (dIndex < 1.0f)
                {
                    if (dIndex == 0.0f && (!pIncludeStartPoint)) { }
                    else m_pArr.Add(QuadraticBezier(ref F, ref T, ref C, dIndex));
                    dIndex += 1f / tPListCount;
                }
                if (pIncludeEndPoint) m_pArr.Add(T);
                tPoint = m_pArr.ToArray();
                m_pArr.Clear(); m_pArr = null;

                return tPoint;
            }
            else
            {
                Vector4 tMiddleCtrlP1 = Vector4.Zero;
                Vector4 tMiddleCtrlP2 = Vector4.Zero;

                // For four points P0..P3 this piece runs from P0 to midpoint M01; curves M01–M12
                // around P1 and M12–M23 around P2 follow, and the last piece runs from M23 to P3.
                // This start piece never adds its own end point.
                tMiddleCtrlP1 = GetMidPointFromLine(ref pPoint[0], ref pPoint[1]);
                Vector4[] RealBegining = CreateSegmentedPointsFromLine(ref pPoint[0], ref tMiddleCtrlP1,pSegment, pLengthSegmented, pIncludeStartPoint, false);
                for (int i = 1; i < pPoint.Length - 1; i++)
                {
                    tMiddleCtrlP1 = GetMidPointFromLine(ref pPoint[i - 1], ref pPoint[i]);
                    tMiddleCtrlP2 = GetMidPointFromLine(ref pPoint[i], ref pPoint[i + 1]);

                    #region Distancia Total de la Curva

                    // Each bend's length is measured along its two control legs: midpoint to
                    // corner to midpoint.
                    tLength = Vector4.Distance(tMiddleCtrlP1, pPoint[i]);
                    tLength += Vector4.Distance(pPoint[i], tMiddleCtrlP2);

                    #endregion
                    // Cantidad de Puntos

                    tPListCount = pSegment;
                    if (tLength > pLengthSegmented) tPListCount = (int)(tLength / pLengthSegmented) * pSegment;
                    else if (tLength < pLengthSegmented) tPListCount = (int)(tLength / ((float)pLengthSegmented / pSegment));

                    // Each bend gets the caller's include flags, so a midpoint shared by two
                    // adjacent pieces appears once for each piece that includes it.
                    tPoint = CreateCurvePointsFromLine(tMiddleCtrlP1, tMiddleCtrlP2, Math.V4toV3(pPoint[i]), tPListCount, 0f, pIncludeStartPoint, pIncludeEndPoint);

                    for (int j = 0; j < tPoint.Length; j++)
                        m_pArr.Add(tPoint[j]);
                    tPoint = null;
                }

                tPoint = new Vector4[m_pArr.Count];
                m_pArr.CopyTo(tPoint);
                m_pArr.Clear(); m_pArr = null;

                tMiddleCtrlP1 = GetMidPointFromLine(ref pPoint[tCount - 2], ref pPoint[tCount - 1]);

                // The end piece uses pIncludeStartPoint for its own start and pIncludeEndPoint for
                // the final point.
                Vector4[] RealEnd = CreateSegmentedPointsFromLine(ref tMiddleCtrlP1, ref pPoint[tCount - 1], pSegment, pLengthSegmented, pIncludeStartPoint, pIncludeEndPoint);

                // Joins the start piece, the bends and the end piece, in that order, into one
                // array.
                Vector4[] RealPoint = new Vector4[RealBegining.Length + tPoint.Length + RealEnd.Length];
                RealBegining.CopyTo(RealPoint, 0);
                tPoint.CopyTo(RealPoint, RealBegining.Length);
                RealEnd.CopyTo(RealPoint, RealBegining.Length + tPoint.Length);
                RealBegining = null; tPoint = null; RealEnd = null;


                return RealPoint;
            }

        }

        public static Vector4 GetMidPointFromLine(ref Vector4 pFrom, ref Vector4 pTo)
        {
            Vector4 m_rVec = Vector4.Zero;
            Vector4.Lerp(ref pFrom, ref pTo, 0.5f,out m_rVec);
            return m_rVec;
        }

        public static Vector4 GetMidPointFromLine(Vector4 pFrom, Vector4 pTo)
        {
            return GetMidPointFromLine(ref pFrom, ref pTo);
        }
        #endregion
    }
}
