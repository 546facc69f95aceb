/*
 * Helpers for axis-aligned bounds kept as separate min and max vectors. They put the bounds in
 * order and pad flat axes, grow the bounds to include a point, and test overlap or point
 * containment. The tests use strict comparisons, so shared faces and boundary points do not count.
 */
using System;
using Microsoft.Xna.Framework;

namespace FENREVIA.Helper
{
    public static class MinMax
    {
        /// <summary>
        /// Sorts each component so that pMin ≤ pMax, then pads any zero-width axis by 0.01 on each
        /// side so the bounds keep some thickness. Example: min (5,0,0) and max (1,0,2) become min
        /// (1,-0.01,0) and max (5,0.01,2).
        /// </summary>
        public static void FixMinMax(ref Vector3 pMin, ref Vector3 pMax)
        {
            float temp;
            if (pMin.X > pMax.X)
            {
                temp = pMin.X;
                pMin.X = pMax.X;
                pMax.X = temp;
            }

            if (pMin.Y > pMax.Y)
            {
                temp = pMin.Y;
                pMin.Y = pMax.Y;
                pMax.Y = temp;
            }

            if (pMin.Z > pMax.Z)
            {
                temp = pMin.Z;
                pMin.Z = pMax.Z;
                pMax.Z = temp;
            }

            // After the swaps the difference is never negative, so this condition holds only when
            // both values are exactly equal.
            if (System.Math.Abs(pMin.X - pMax.X) <= 0.0f)
            {
                pMin.X -= 0.01f;
                pMax.X += 0.01f;
            }

            if (System.Math.Abs(pMin.Y - pMax.Y) <= 0.0f)
            {
                pMin.Y -= 0.01f;
                pMax.Y += 0.01f;
            }

            if (System.Math.Abs(pMin.Z - pMax.Z) <= 0.0f)
            {
                pMin.Z -= 0.01f;
                pMax.Z += 0.01f;
            }

        }

        /// <summary>
        /// Grows the bounds per component to include pPoint and returns them through oMin and oMax.
        /// pMin and pMax are copies, so the caller's variables change only when they are also
        /// passed as the outputs.
        /// </summary>
        public static void GetMinMaxFromVec(Microsoft.Xna.Framework.Vector3 pPoint,
            Microsoft.Xna.Framework.Vector3 pMin, Microsoft.Xna.Framework.Vector3 pMax,
            out Microsoft.Xna.Framework.Vector3 oMin, out Microsoft.Xna.Framework.Vector3 oMax)
        {
            if (pPoint.X < pMin.X) pMin.X = pPoint.X;
            if (pPoint.Y < pMin.Y) pMin.Y = pPoint.Y;
            if (pPoint.Z < pMin.Z) pMin.Z = pPoint.Z;

            if (pPoint.X > pMax.X) pMax.X = pPoint.X;
            if (pPoint.Y > pMax.Y) pMax.Y = pPoint.Y;
            if (pPoint.Z > pMax.Z) pMax.Z = pPoint.Z;

            oMin = pMin;
            oMax = pMax;
        }

        public static bool IsMinMaxIntersect(ref Microsoft.Xna.Framework.Vector3 pAMin,
            ref Microsoft.Xna.Framework.Vector3 pAMax, ref Microsoft.Xna.Framework.Vector3 pBMin,
            ref Microsoft.Xna.Framework.Vector3 pBMax)
        {
            // Strict overlap on all three axes; boxes that share only a face, such as A max X 1
            // and B min X 1, fall through.
            if (pAMin.X < pBMax.X && pAMin.Y < pBMax.Y && pAMin.Z < pBMax.Z &&
                pAMax.X > pBMin.X && pAMax.Y > pBMin.Y && pAMax.Z > pBMin.Z)
                return true;

            // Can hold only when A's min exceeds its max on every axis, as with bounds not passed
            // through FixMinMax; B must then lie strictly between those values.
            if (pAMin.X > pBMax.X && pAMin.Y > pBMax.Y && pAMin.Z > pBMax.Z &&
                pAMax.X < pBMin.X && pAMax.Y < pBMin.Y && pAMax.Z < pBMin.Z)
                return true;

            return false;
        }

        /// <summary>
        ///     Check if point value is in open bounds (min,max).
        /// </summary>
        public static bool IsPointInsideMinMax(ref Vector3 pPoint, ref Vector3 pMin, ref Vector3 pMax)
        {
            // A point on a face, such as one with X equal to pMax.X, returns false; if min exceeds
            // max on any axis, no point passes.
            if (pPoint.X < pMax.X &&
                pPoint.Y < pMax.Y &&
                pPoint.Z < pMax.Z &&
                pPoint.X > pMin.X &&
                pPoint.Y > pMin.Y &&
                pPoint.Z > pMin.Z)
            {
                return true;
            }

            return false;
        }

    }
}
