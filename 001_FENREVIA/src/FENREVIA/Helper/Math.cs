/*
 * Holds shared numeric constants and small helpers for matrix products, Vector3/Vector4
 * conversion, interpolation and parity tests. Angle in this document uses its degree/radian
 * factors and V4MatrixCol. The only mutable state is the static scratch matrix matTmp, which both
 * MatMul3 overloads write before producing their result.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FENREVIA.Helper
{
    public static class Math
    {
        #region (Definition) Fields
        
        public const Double cPI = 3.14159265358979323846;
		public const float cE16Ms = 0.0016f;
		public const Double cPI2 = 6.283185307179586;
		/// <summary>
		/// These are degrees per radian and radians per degree; cGRAD_PI and cGRAD_PI2 below
		/// evaluate the same two expressions. Example: π/2 times cRADDEGREE gives 90.
		/// </summary>
		public const Double cRADDEGREE = 180 / cPI;
		public const Double cDEGREERAD = cPI / 180;
		public const Double cNEGINFINITE = -999999999999999;
		public const Double cPASINFINITE = 999999999999999;
		public const Double cCOLORDIV = 0.003921568859368563;
		public const string cUpCaseChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		public const string cLowerCaseChars = "abcdefghijklmnopqrstuvwxyz";
		public const string cNumericChars = "1234567890";

		public const double cGRAD_PI = 180.0/Math.cPI;
		public const double cGRAD_PI2 = Math.cPI/180.0;
        #endregion

        #region (Public) Methods & (Public) Functions
		/// <summary>
		/// Multiplies (mat1 × mat2) × mat3 in that order. The intermediate product is written to
		/// the static field matTmp, so every call overwrites that shared matrix.
		/// </summary>
		public static void MatMul3(out Matrix matOut, ref Matrix mat1, ref Matrix mat2, ref Matrix mat3)
		{
			Matrix.Multiply(ref mat1, ref mat2, out matTmp);
			Matrix.Multiply(ref matTmp, ref mat3, out matOut);
			
		}
		public static Matrix MatMul3(ref Matrix mat1, ref Matrix mat2, ref Matrix mat3)
		{
			Matrix matOut = Matrix.Identity;
			Matrix.Multiply(ref mat1, ref mat2, out matTmp);
			Matrix.Multiply(ref matTmp, ref mat3, out matOut);
			return matOut;

		}
		public static Vector3 V4toV3(Vector4 pV4)
		{
			return new Vector3(pV4.X,pV4.Y,pV4.Z);
		}
		public static void V4toV3(ref Vector4 pFrV4, ref Vector3 pToV3)
		{
			pToV3.X = pFrV4.X;
			pToV3.Y = pFrV4.Y;
			pToV3.Z = pFrV4.Z;
		}
		/// <summary>
		/// Extension method that sets W to 0, as the ref overload below also does, while V4toV3
		/// simply drops W.
		/// </summary>
		public static Vector4 V3toV4(this Vector3 pV3)
		{
			return new Vector4(pV3.X, pV3.Y, pV3.Z,0);
		}
		public static void V3toV4(ref Vector3 pFrV3, ref Vector4 pToV4)
		{
			pToV4.X = pFrV3.X;
			pToV4.Y = pFrV3.Y;
			pToV4.Z = pFrV3.Z;
			pToV4.W = 0;
		}

		/// <summary>
		/// The Lerp overloads return v0 + t·(v1 − v0) without clamping t: 0 gives v0, 1 gives v1,
		/// and values outside 0 to 1 extrapolate.
		/// </summary>
		public static float Lerp(ref float v0, ref float v1, ref float t)
		{
			return v0 + t * (v1 - v0);
		}
		public static float Lerp(float v0, float v1, float t)
		{
			return v0 + t * (v1 - v0);
		}
		/// <summary>
		/// The byte, int and long overloads compute in float and truncate on the cast. Example: 10
		/// to 20 at t = 0.25 gives 12.5, returned as 12.
		/// </summary>
		public static Byte Lerp(ref byte v0, ref Byte v1, ref float t)
		{
			return (Byte)(v0 + t * (v1 - v0));
		}
		public static Byte Lerp(Byte v0, Byte v1, ref float t)
		{
			return (Byte)(v0 + t * (v1 - v0));
		}
		public static int Lerp(ref int v0, ref int v1, ref float t)
		{
			return (int)(v0 + t * (v1 - v0));
		}
		public static long Lerp(ref long v0, ref long v1, ref float t)
		{
			return (long)(v0 + t * (v1 - v0));
		}
		public static double Lerp(ref double v0, ref double v1, ref float t)
		{
			return (double)(v0 + t * (v1 - v0));
		}
		public static float Abs(float value) { return System.Math.Abs(value); }
		public static double Sqrt(double value) { return System.Math.Sqrt(value); }
		public static float Min(float a, float b) { return System.Math.Min(a, b); }
		public static float Max(float a, float b) { return System.Math.Max(a, b); }
		public static double Pow(double x, double y) { return System.Math.Pow(x, y); }
		/// <summary>
		/// A negative odd number leaves remainder -1, which still differs from 0, so -3 counts as
		/// odd.
		/// </summary>
		public static bool IsOddNumber(int number)
		{
			if (number % 2 == 0)
				return false;

			return true;
		}
		public static bool IsEvenNumber(int number)
		{
			if (number % 2 == 0)
				return true;

			return false;
		}
		
		#endregion

        #region (Internal) Methods & (Internal) Functions
        /// <summary>
        /// Places the X, Y and Z vectors in the first three columns and W in the fourth row. M44 is
        /// 1 and the rest of the last column is 0.
        /// </summary>
        internal static void GetMatrixOfXYZW(ref Vector3 pVec3X, ref Vector3 pVec3Y, ref Vector3 pVec3Z, ref Vector3 pVec3W, ref Matrix pMat)
		{
			pMat.M11 = pVec3X.X; pMat.M12 =	pVec3Y.X; pMat.M13 = pVec3Z.X;  pMat.M14 = 0;
			pMat.M21 = pVec3X.Y; pMat.M22 =	pVec3Y.Y; pMat.M23 = pVec3Z.Y;	pMat.M24 = 0;
			pMat.M31 = pVec3X.Z; pMat.M32 =	pVec3Y.Z; pMat.M33 = pVec3Z.Z;	pMat.M34 = 0;
			pMat.M41 = pVec3W.X; pMat.M42 = pVec3W.Y; pMat.M43 = pVec3W.Z;  pMat.M44 = 1;
		}

		/// <summary>
		/// Reads indexer entries pCol, pCol+4 and pCol+8, which form one column when entries are
		/// numbered row by row. pCol must be 0 to 3 to stay inside the 16 entries.
		/// </summary>
		public static Vector3 V3MatrixCol(int pCol, ref Matrix pMat)
		{
			return new Vector3(pMat[pCol], pMat[pCol+4], pMat[pCol+8]);
		}
		public static Vector4 V4MatrixCol(int pCol, ref Matrix  pMat)
		{
			return new Vector4(pMat[pCol], pMat[pCol + 4], pMat[pCol + 8], pMat[pCol + 12]);
		}
        #endregion
		#region (Private) Fields
		/// <summary>
		/// Scratch matrix shared by both MatMul3 overloads.
		/// </summary>
		private static Matrix matTmp = Matrix.Identity;
		/// <summary>
		/// Each of these three is built as an identity matrix: scale 1, zero translation and zero
		/// rotation.
		/// </summary>
		internal static Matrix CMatScale1 = Matrix.CreateScale(1);
		internal static Matrix CMatPos0 = Matrix.CreateTranslation(0, 0, 0);
		internal static Matrix CMatRot0 = Matrix.CreateFromYawPitchRoll(0, 0, 0);
		#endregion
    }
}
