/*
 * Wraps degree values into a 0 to 360 range, converts between degrees and radians, and reads or
 * applies rotation angles for XNA vectors, matrices and quaternions. Most operations come in three
 * forms that share the same arithmetic: by value, by ref returning a result, and by ref with an
 * out parameter. The wrap in ClampAngle(float) is reused by the radian-to-degree converters and by
 * GetXYAngleDegFromToPoints. The matrix readers depend on Math.V4MatrixCol and on the Math
 * constants cRADDEGREE and cDEGREERAD. The class holds no fields; ClampAngles(ref Vector3) and
 * ClampAngle(ref float) are the methods that also rewrite the caller's variable.
 */
#region using
using System;

#region Using Xna Framework


using Microsoft.Xna.Framework;
#endregion 
#endregion

namespace FENREVIA.Helper
{
    public static class Angle
    {
        #region Static "Getter" & "Setter" & Methods Deg Rad (for 360°)
        #region (Public) Methods & (Public) Functions
        /// <summary>
        /// Wraps a degree value into 0 to 360 with both ends included. Values already in that range
        /// come back unchanged, and others are shifted by whole turns. Because the negative branch
        /// adds one extra turn, a negative whole multiple of 360 lands on 360 rather than 0, and
        /// 360 itself is kept.
        /// </summary>
        public static float ClampAngle(float angle)
        {
            if (angle < 0)
            {
                // Example: -30 gives (int)(-30/360) = 0, so one turn is added and the result is
                // 330. -400 gives -1, so two turns are added and the result is 320.
                return angle += 360 * (-(int)(angle / 360) + 1);
            } 
            else
            {
                if (angle > 360)
                {
                    // Example: 400 gives (int)(400/360) = 1, leaving 40, and 720 gives 2, leaving
                    // 0. The cast truncates toward zero, so only the fractional turn remains.
                    return angle -= 360 * (int)(angle / 360);
                }
                else
                {
                    return angle;
                }
            }
        }
        /// <summary>
        /// Applies the same wrap as ClampAngle to each component of a copy. The result starts at
        /// zero, so a zero component is simply skipped, since it would wrap to zero anyway.
        /// </summary>
        public static Vector3 ClampAngles(Vector3 angles)
        {
            Vector3 clampedAngles = Vector3.Zero;
            if (angles.X != 0)
            {
                if (angles.X < 0)
                {
                    clampedAngles.X = angles.X + 360 * (-(int)(angles.X / 360) + 1);
                }
                else
                {
                    if (angles.X > 360)
                    {
                        clampedAngles.X = angles.X - 360 * (int)(angles.X / 360);
                    }
                    else
                    {
                        clampedAngles.X = angles.X;
                    }
                }
            }
            if (angles.Y != 0)
            {
                if (angles.Y < 0)
                {
                    clampedAngles.Y = angles.Y + 360 * (-(int)(angles.Y / 360) + 1);
                }
                else
                {
                    if (angles.Y > 360)
                    {
                        clampedAngles.Y = angles.Y - 360 * (int)(angles.Y / 360);
                    }
                    else
                    {
                        clampedAngles.Y = angles.Y;
                    }
                }
            }
            if (angles.Z != 0)
            {
                if (angles.Z < 0)
                {
                    clampedAngles.Z = angles.Z + 360 * (-(int)(angles.Z / 360) + 1);
                }
                else
                {
                    if (angles.Z > 360)
                    {
                        clampedAngles.Z = angles.Z - 360 * (int)(angles.Z / 360);
                    }
                    else
                    {
                        clampedAngles.Z = angles.Z;
                    }
                }
            }
            return clampedAngles;
        }
        /// <summary>
        /// In-place variant. Components that are zero or already within 0 to 360 are left as they
        /// are, and the rest are overwritten in the caller's vector.
        /// </summary>
        public static void ClampAngles(ref Vector3 angles)
        {
            if (angles.X != 0)
            {
                if (angles.X < 0)
                {
                    angles.X = angles.X + 360 * (-(int)(angles.X / 360) + 1);
                }
                else
                {
                    if (angles.X > 360)
                    {
                        angles.X = angles.X - 360 * (int)(angles.X / 360);
                    }
                }
            }
            if (angles.Y != 0)
            {
                if (angles.Y < 0)
                {
                    angles.Y = angles.Y + 360 * (-(int)(angles.Y / 360) + 1);
                }
                else
                {
                    if (angles.Y > 360)
                    {
                        angles.Y = angles.Y - 360 * (int)(angles.Y / 360);
                    }
                }
            }
            if (angles.Z != 0)
            {
                if (angles.Z < 0)
                {
                    angles.Z = angles.Z + 360 * (-(int)(angles.Z / 360) + 1);
                }
                else
                {
                    if (angles.Z > 360)
                    {
                        angles.Z = angles.Z - 360 * (int)(angles.Z / 360);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the wrapped components to anglesTarget without touching anglesSource. Every
        /// branch assigns its component, which the out parameter requires before return.
        /// </summary>
        public static void ClampAngles(ref Vector3 anglesSource, out Vector3 anglesTarget)
        {
            if (anglesSource.X < 0)
            {
                anglesTarget.X = anglesSource.X + 360 * (-(int)(anglesSource.X / 360) + 1);
            }
            else
            {
                if (anglesSource.X > 360)
                {
                    anglesTarget.X = anglesSource.X - 360 * (int)(anglesSource.X / 360);
                }
                else
                {
                    anglesTarget.X = anglesSource.X;
                }
            }
            if (anglesSource.Y < 0)
            {
                anglesTarget.Y = anglesSource.Y + 360 * (-(int)(anglesSource.Y / 360) + 1);
            }
            else
            {
                if (anglesSource.Y > 360)
                {
                    anglesTarget.Y = anglesSource.Y - 360 * (int)(anglesSource.Y / 360);
                }
                else
                {
                    anglesTarget.Y = anglesSource.Y;
                }
            }
            if (anglesSource.Z < 0)
            {
                anglesTarget.Z = anglesSource.Z + 360 * (-(int)(anglesSource.Z / 360) + 1);
            }
            else
            {
                if (anglesSource.Z > 360)
                {
                    anglesTarget.Z = anglesSource.Z - 360 * (int)(anglesSource.Z / 360);
                }
                else
                {
                    anglesTarget.Z = anglesSource.Z;
                }
            }
        }
        /// <summary>
        /// Because angle is a ref parameter, the compound assignments in both shifting branches
        /// also store the wrapped value back into the caller's variable, not only return it.
        /// </summary>
        public static float ClampAngle(ref float angle)
        {
            if (angle < 0)
            {
                return angle += 360 * (-(int)(angle / 360) + 1);
            } 
            else
            {
                if (angle > 360)
                {
                    return angle -= 360 * (int)(angle / 360);
                }
                else
                {
                    return angle;
                }
            }
        }
        /// <summary>
        /// Leaves angle unchanged and delivers the wrapped value only through clampedAngle.
        /// </summary>
        public static void ClampAngle(ref float angle, out float clampedAngle)
        {
            if (angle < 0)
            {
                clampedAngle = angle + 360 * (-(int)(angle / 360) + 1);
            }
            else
            {
                if (angle > 360)
                {
                    clampedAngle = angle - 360 * (int)(angle / 360);
                }
                else
                {
                    clampedAngle = angle;
                }
            }
        }
        /// <summary>
        /// Wraps to 0 to 360 degrees first and then converts to radians, so the result lies between
        /// 0 and 2π. Example: -90 wraps to 270 and returns about 4.712.
        /// </summary>
        public static float ClampAngleToRadians(float angle)
        {
            float degree = 0;
            if (angle < 0)
            {
                degree = angle + 360 * (-(int)(angle / 360) + 1);
            }
            else
            {
                if (angle > 360)
                {
                    degree = angle - 360 * (int)(angle / 360);
                }
                else
                {
                    degree = angle;
                }
            }
            return MathHelper.ToRadians(degree);
        }
        /// <summary>
        /// Gives the same result as the by-value overload. The wrapped degrees are held in a local,
        /// so the caller's angle is not changed.
        /// </summary>
        public static float ClampAngleToRadians(ref float angle)
        {
            float degree = 0;
            if (angle < 0)
            {
                degree = angle + 360 * (-(int)(angle / 360) + 1);
            }
            else
            {
                if (angle > 360)
                {
                    degree = angle - 360 * (int)(angle / 360);
                }
                else
                {
                    degree = angle;
                }
            }
            return MathHelper.ToRadians(degree);
        }
        /// <summary>
        /// The out parameter radians first holds the wrapped degree value and is converted in place
        /// on the last line, so it carries radians only once the method returns.
        /// </summary>
        public static void ClampAngleToRadians(ref float angle, out float radians)
        {
            if (angle < 0)
            {
                radians = angle + 360 * (-(int)(angle / 360) + 1);
            }
            else
            {
                if (angle > 360)
                {
                    radians = angle - 360 * (int)(angle / 360);
                }
                else
                {
                    radians = angle;
                }
            }
            radians = MathHelper.ToRadians(radians);
        }
        /// <summary>
        /// Converts each radian component to degrees and wraps it with ClampAngle, so results lie
        /// in 0 to 360. Example: (-π/2, π, 0) becomes about (270, 180, 0).
        /// </summary>
        public static Vector3 Vec3RadToDeg(Vector3 pVecRadians)
        {
            Vector3 vecEuler = new Vector3(MathHelper.ToDegrees(pVecRadians.X), MathHelper.ToDegrees(pVecRadians.Y), MathHelper.ToDegrees(pVecRadians.Z));
            vecEuler.X = ClampAngle(vecEuler.X);
            vecEuler.Y = ClampAngle(vecEuler.Y);
            vecEuler.Z = ClampAngle(vecEuler.Z);
            return vecEuler;
        }
        public static Vector3 Vec3RadToDeg(ref Vector3 pVecRadians)
        {
            Vector3 vecEuler = new Vector3(MathHelper.ToDegrees(pVecRadians.X), MathHelper.ToDegrees(pVecRadians.Y), MathHelper.ToDegrees(pVecRadians.Z));
            vecEuler.X = ClampAngle(vecEuler.X);
            vecEuler.Y = ClampAngle(vecEuler.Y);
            vecEuler.Z = ClampAngle(vecEuler.Z);
            return vecEuler;
        }
        /// <summary>
        /// Writes the converted, wrapped components into pVecDegree; pVecRadians is only read.
        /// </summary>
        public static void Vec3RadToDeg(ref Vector3 pVecRadians, out Vector3 pVecDegree)
        {
            pVecDegree = new Vector3(MathHelper.ToDegrees(pVecRadians.X), MathHelper.ToDegrees(pVecRadians.Y), MathHelper.ToDegrees(pVecRadians.Z));
            pVecDegree.X = ClampAngle(pVecDegree.X);
            pVecDegree.Y = ClampAngle(pVecDegree.Y);
            pVecDegree.Z = ClampAngle(pVecDegree.Z);
        }
        /// <summary>
        /// Converts each component with no wrapping, so out-of-range degrees stay out of range in
        /// radians. Example: 450 degrees becomes about 7.854, not π/2.
        /// </summary>
        public static Vector3 Vec3DegToRad(Vector3 pVecDegree)
        {
            Vector3 vecRad = new Vector3(MathHelper.ToRadians(pVecDegree.X), MathHelper.ToRadians(pVecDegree.Y), MathHelper.ToRadians(pVecDegree.Z));
            return vecRad;
        }
        public static Vector3 Vec3DegToRad(ref Vector3 pVecDegree)
        {
            Vector3 vecRad = new Vector3(MathHelper.ToRadians(pVecDegree.X), MathHelper.ToRadians(pVecDegree.Y), MathHelper.ToRadians(pVecDegree.Z));
            return vecRad;
        }
        public static void Vec3DegToRad(ref Vector3 pVecDegree, out Vector3 pVecRad)
        {
            pVecRad.X = MathHelper.ToRadians(pVecDegree.X);
            pVecRad.Y = MathHelper.ToRadians(pVecDegree.Y);
            pVecRad.Z = MathHelper.ToRadians(pVecDegree.Z);
        }
        /// <summary>
        /// Returns angles in degrees for looking from pPointA towards pPointB. X comes from the Y
        /// and Z differences, Y comes from the X and Z differences, and Z stays 0. Both angles are
        /// negated and then wrapped into 0 to 360.
        /// </summary>
        public static Vector3 GetXYAngleDegFromToPoints(ref Vector3 pPointA, ref Vector3 pPointB)
        {
            Vector3 objectPos = Vector3.Zero;
            Vector3 ov = Vector3.Zero;
            Double zx;
            Double zy;
            Double zz;
            zx = pPointB.X - pPointA.X;
            zy = pPointB.Y - pPointA.Y;
            zz = pPointB.Z - pPointA.Z;
            // Example: with B - A = (1, 0, 0), Atan2(1, 0) is 90 degrees, so Y becomes -90 and
            // wraps to 270, while X is Atan2(0, 0) = 0. With B - A = (0, 0, 1) both angles are 0.
            ov.X = (float)(-System.Math.Atan2((zy),(zz))*Math.cRADDEGREE);	
			ov.Y = (float)(-System.Math.Atan2((zx),(zz))*Math.cRADDEGREE);
		
			ov.X = ClampAngle(ov.X);
			ov.Y = ClampAngle(ov.Y);
			return ov;
        }
        /// <summary>
        /// Returns a heading in degrees, from 0 up to but not including 360, in a plane made of X
        /// and a second axis passed as the YZ values. fa is the source-minus-target offset on the
        /// second axis, and fo is the target-minus-source offset on X. The four axis directions
        /// give 0, 90, 180 and 270, and every other direction falls in the matching quadrant
        /// between them.
        /// </summary>
        public static System.Double GetRotationYFacingTarget(System.Double sourcePosX,
                                          System.Double sourcePosYZ,
                                          System.Double targetPosX,
                                          System.Double targetPosYZ)
        {
            System.Double fa = sourcePosYZ - targetPosYZ;
            System.Double fo = targetPosX - sourcePosX;
            System.Double fHypotenuse = System.Math.Sqrt(fa*fa+fo*fo);
            // When source and target coincide, the length is 0 and normalization is skipped. fa
            // and fo are then both 0, which the next check maps to 0 degrees.
            if (fHypotenuse != 0)
            {
                fHypotenuse = 1.0 / fHypotenuse;
                fa *= fHypotenuse;
                fo *= fHypotenuse;
            }
            // With a zero X offset, a target beyond the source on the second axis (fa < 0) gives
            // 180, otherwise 0. With a zero second-axis offset, a target at smaller X gives 90 and
            // one at larger X gives 270.
            if ( fo == 0 )   // Case: 0, 90, 180 or 270 Degree
            {
                if ( fa < 0 ) 
				{
					return 180;
				}
                else
				{
					return 0;
				}
            }
            else if ( fa == 0 ) 
            {
                if ( fo < 0 ) 
				{
					return 90;
				}
                else
				{
					return 270;
				}

            }
            else
            {
				// After normalization the divisor is about 1, so fTanTetha is the X share of the
				// unit offset. Sqrt(1 - f²) is then the magnitude of fa, and Atan(|fa| / fo)
				// yields an angle between -90 and 90 whose sign follows fo.
				System.Double fTanTetha = fo;
                fTanTetha /= System.Math.Sqrt(fa*fa + fo*fo);

				fTanTetha = System.Math.Atan(System.Math.Sqrt(1-fTanTetha*fTanTetha) / fTanTetha);
				fTanTetha *= Math.cRADDEGREE;

                // Worked values: fa = 1, fo = 1 gives 45 and returns 315. fa = 1, fo = -1 gives
                // -45 and returns 45. fa = -1, fo = -1 gives -45 and returns 135. fa = -1, fo = 1
                // gives 45 and returns 225.
                if ((fa > 0 && fo > 0))
				{
					return fTanTetha + 270;
				}
				else if((fa > 0 && fo < 0))
				{
					return fTanTetha + 90;
				}
				else if((fa < 0 && fo < 0))
				{
					return 90 - fTanTetha;
				}
				else if((fa < 0 && fo > 0)) 
				{
					return 270 - fTanTetha;
				}
				else
				{
					return fTanTetha;
				}
            }
        }
		/// <summary>
		/// Compares the current X rotation, which the branches expect within 0 to 90 or 270 to 360,
		/// with the elevation needed to face pTarget. It returns how many degrees to turn, with the
		/// direction in oClockWise, and uses only X and Y of the positions. For a current rotation
		/// between 90 and 270, no branch matches, so the current rotation is returned with
		/// oClockWise still true.
		/// </summary>
		public static float GetRotationXTowardsTarget(Vector3 pPosition, Vector3 pTarget, float pCurrentRotX, out bool oClockWise)
		{
			oClockWise = true;
			// The absolute differences make the needed angle an unsigned elevation between 0 and
			// 90 degrees, while above or below is decided later from the Y comparison. Example:
			// position (0,0,0) and target (1,1,0) need 45.
			Double fTa = pTarget.X > pPosition.X ? pTarget.X - pPosition.X : pPosition.X - pTarget.X;
			Double fTo = pTarget.Y > pPosition.Y ? pTarget.Y - pPosition.Y : pPosition.Y - pTarget.Y ;
			Double dND = System.Math.Atan2(fTo,fTa)*Math.cRADDEGREE;
			float fAngNeededDeg = System.Math.Abs((float)dND);

			// For a level target, on the 0 to 90 side the whole current rotation is undone
			// clockwise. On the 270 to 360 side, the remaining 360 minus the rotation is turned
			// counter-clockwise.
			if(pTarget.Y == pPosition.Y)
			{	
				if(pCurrentRotX <= 90)
				{
					oClockWise = true;
					fAngNeededDeg = 0;
					return pCurrentRotX;
				}
				if(pCurrentRotX >= 270)
				{
					oClockWise = false;
					return 360 - pCurrentRotX;
				}
			}
			// For a target above, on the 0 to 90 side the turn is the difference to the needed
			// angle, clockwise when the current rotation is larger. Example with need 45: current
			// 60 returns 15 clockwise, and current 10 returns 35 counter-clockwise. From 270 to
			// 360 the turn passes 0 counter-clockwise, so current 300 returns 105.
			if(pTarget.Y > pPosition.Y)
			{
				if(pCurrentRotX <= 90)
				{
					if(pCurrentRotX > fAngNeededDeg)
					{
						oClockWise = true;
						return pCurrentRotX - fAngNeededDeg;
					}
					else
					{
						oClockWise = false;
						return fAngNeededDeg - pCurrentRotX;
					}
				}
				if(pCurrentRotX >= 270)
				{
					oClockWise = false;
					return 360 - pCurrentRotX + fAngNeededDeg;
				}
			}else
			{
				// For a target below, from 0 to 90 the turn goes clockwise by rotation plus need,
				// so 10 with need 45 returns 55. From 270 to 360 the turn is counter-clockwise
				// while the gap to 360 exceeds the need, otherwise clockwise by the overshoot.
				// Example: 300 returns 15 counter-clockwise and 340 returns 25 clockwise.
				if(pCurrentRotX <= 90)
				{
					oClockWise = true;
					return pCurrentRotX + fAngNeededDeg;
				}
				if(pCurrentRotX >= 270)
				{
					if(360 - pCurrentRotX > fAngNeededDeg)
					{
						oClockWise = false;
						return 360 - pCurrentRotX - fAngNeededDeg;
					}
					else
					{	
						oClockWise = true;
						return fAngNeededDeg - (360 - pCurrentRotX);
					}
				}
			}
			return pCurrentRotX;
		}
        /// <summary>
        /// Copies the matrix and forwards to the ref overload.
        /// </summary>
        public static Vector3 V3GetAngleXYZ360(Matrix pMat)
        {
            return V3GetAngleXYZ360(ref pMat);
        }
        /// <summary>
        /// Reads three angles in degrees from the matrix columns returned by Math.V4MatrixCol, each
        /// folded into the 0 to 360 range. The value computed as y goes to the result's X, x goes
        /// to Y, and zrt goes to Z.
        /// </summary>
        public static Vector3 V3GetAngleXYZ360(ref Matrix pMat)
        {
			// The first angle comes from the Z entries of columns 1 and 2. A negative Atan2 result
			// is moved up by a full turn, since 360 - |y| equals 360 + y for negative y.
			double y = System.Math.Atan2(
				-Math.V4MatrixCol(1, ref pMat).Z,
				Math.V4MatrixCol(2, ref pMat).Z) * Math.cRADDEGREE;
			if (y < 0.0)
				y = 360.0 - System.Math.Abs(y);
			// z is the length of the X and Y entries of column 0 and is never negative. Both Atan2
			// calls below therefore return values within -90 to 90, and the sign of x1 follows the
			// sign of column 0's X entry.
			double z = System.Math.Sqrt(
				System.Math.Pow(Math.V4MatrixCol(0, ref pMat).X, 2) +
				System.Math.Pow(Math.V4MatrixCol(0, ref pMat).Y, 2));
			double x = System.Math.Atan2(
				Math.V4MatrixCol(0, ref pMat).Z,
				z) * Math.cRADDEGREE;
			double x1 = System.Math.Atan2(
				Math.V4MatrixCol(0, ref pMat).X,
				z) * Math.cRADDEGREE;
			// The sign of x1 picks the half-turn. Positive x with negative x1 maps to 180 - x, and
			// non-positive x maps to 360 + x when x1 is positive and to 180 - x otherwise.
			// Example: x = 30, x1 = -20 gives 150, and x = -30, x1 = 10 gives 330.
			if (x > 0.0)
			{
				if (x1 < 0.0)
					x = 180.0 - x;
			}
			else
				if (x1 > 0.0)
					x = 360.0 - System.Math.Abs(x);
				else
					x = 180.0 - x;

			// The third angle combines the X and Y entries of columns 1 and 2 using the cosine and
			// sine of the first angle y, and is then wrapped the same way as y.
			double yr = System.Math.Sin(y * Math.cDEGREERAD);
			double z2 = System.Math.Cos(y * Math.cDEGREERAD);
			double zrt = System.Math.Atan2(
				z2 * Math.V4MatrixCol(1, ref pMat).X + yr * Math.V4MatrixCol(2, ref pMat).X,
				 z2 * Math.V4MatrixCol(1, ref pMat).Y + yr * Math.V4MatrixCol(2, ref pMat).Y) * Math.cRADDEGREE;
			if (zrt < 0.0)
				zrt = 360.0 - System.Math.Abs(zrt);
			return new Vector3((float)y, (float)x, (float)zrt);
        }
        /// <summary>
        /// Extracts degree angles from M23, from M13 and M33, and from M21 and M22, then reverses
        /// the sign of each nonzero component modulo 360. A negative value becomes its magnitude
        /// and a positive one becomes 360 minus it. Example: -30 becomes 30 and 30 becomes 330, so
        /// X, which comes from Asin, ends in 0 to 90 or 270 to 360.
        /// </summary>
        public static Vector3 GetRotationFromMatrixInDeg(ref Matrix pMatrix)
        {
            Vector3 vecEuler = new Vector3(MathHelper.ToDegrees((float)(System.Math.Asin(-pMatrix.M23))),
                MathHelper.ToDegrees((float)System.Math.Atan2(pMatrix.M13, pMatrix.M33)),
                MathHelper.ToDegrees((float)(System.Math.Atan2(pMatrix.M21, pMatrix.M22))));
            if (vecEuler.X != 0)
            {
                if (vecEuler.X < 0)
                {
                    vecEuler.X = System.Math.Abs(vecEuler.X);
                }
                else
                {
                    vecEuler.X = 360-vecEuler.X;
                }
            }

            if (vecEuler.Y != 0)
            {
                if (vecEuler.Y < 0)
                {
                    vecEuler.Y = System.Math.Abs(vecEuler.Y);
                }
                else
                {
                    vecEuler.Y = 360-vecEuler.Y;
                }
            }

            if (vecEuler.Z != 0)
            {
                if (vecEuler.Z < 0)
                {
                    vecEuler.Z = System.Math.Abs(vecEuler.Z);
                }
                else
                {
                    vecEuler.Z = 360-vecEuler.Z;
                }
            }
            return vecEuler;
        }
        /// <summary>
        /// Performs the same extraction and sign reversal as the returning overload, written with
        /// conditional expressions directly into the out vector.
        /// </summary>
        public static void GetRotationFromMatrixInDeg(ref Matrix pMatrix, out Vector3 pVec)
        {
            pVec.X = MathHelper.ToDegrees((float)(System.Math.Asin(-pMatrix.M23)));
            pVec.Y = MathHelper.ToDegrees((float)System.Math.Atan2(pMatrix.M13, pMatrix.M33));
            pVec.Z = MathHelper.ToDegrees((float)(System.Math.Atan2(pMatrix.M21, pMatrix.M22)));

            if (pVec.X != 0) pVec.X = pVec.X < 0 ? System.Math.Abs(pVec.X) : 360 - pVec.X;
            if (pVec.Y != 0) pVec.Y = pVec.Y < 0 ? System.Math.Abs(pVec.Y) : 360 - pVec.Y;
            if (pVec.Z != 0) pVec.Z = pVec.Z < 0 ? System.Math.Abs(pVec.Z) : 360 - pVec.Z;
        }

        /// <summary>
        /// Copies the matrix and forwards to the ref overload.
        /// </summary>
        public static Vector3 GetRotationFromMatrixInDeg(Matrix pMatrix)
        {
            return GetRotationFromMatrixInDeg(ref pMatrix);
        }
        /// <summary>
        /// Returns raw radian angles from the same matrix entries as the degree variants, without
        /// sign reversal or wrapping. X lies within -π/2 to π/2, and Y and Z within -π to π.
        /// </summary>
        public static Vector3 GetRotationFromMatrixInRad(ref Matrix pMatrix)
        {
            return new Vector3((float)(System.Math.Asin(-pMatrix.M23)),
                (float)System.Math.Atan2(pMatrix.M13, pMatrix.M33),
                (float)(System.Math.Atan2(pMatrix.M21, pMatrix.M22)));
        }

        public static void GetRotationFromMatrixInRad(ref Matrix pMatrix, out Vector3 pVec)
        {
            pVec.X = (float)(System.Math.Asin(-pMatrix.M23));
            pVec.Y = (float)System.Math.Atan2(pMatrix.M13, pMatrix.M33);
            pVec.Z = (float)(System.Math.Atan2(pMatrix.M21, pMatrix.M22));
        }

        public static Vector3 GetRotationFromMatrixInRad(Matrix pMatrix)
        {
            return GetRotationFromMatrixInRad(ref pMatrix);
        }
        /// <summary>
        /// Computes three angles in radians from the quaternion, with no wrapping. The middle one
        /// comes from Asin of 2(xy + zw), so it lies within -π/2 to π/2.
        /// </summary>
        public static Vector3 QuaternionToEuler(Quaternion q)
        {
            Vector3 euler;

            euler.X = (Single)System.Math.Atan2(2f * q.Y * q.W - 2f * q.X * q.Z,
                            1 - 2d * System.Math.Pow(q.Y, 2) - 2d * System.Math.Pow(q.Z, 2)); // Roll
            euler.Y = (Single)System.Math.Asin(2f * q.X * q.Y + 2f * q.Z * q.W);             // Pitch
            euler.Z = (Single)System.Math.Atan2(2f * q.X * q.W - 2f * q.Y * q.Z,
                            1 - 2d * System.Math.Pow(q.X, 2) - 2d * System.Math.Pow(q.Z, 2)); // Yaw

            // Handling Gimbal lock
            if ((q.X * q.Y + q.Z * q.W) == 0.5)
            {
                // When xy + zw is exactly ±0.5, the Asin argument is ±1 and the middle angle is
                // ±π/2. The first angle is then rebuilt from X and W alone and the last is set to
                // 0. A value merely close to ±0.5 keeps the general formulas.
                euler.X = (Single)(2 * System.Math.Atan2(q.X, q.W));
                euler.Z = 0;
            }
            else if ((q.X * q.Y + q.Z * q.W) == -0.5)
            {
                euler.X = (Single)(-2 * System.Math.Atan2(q.X, q.W));
                euler.Z = 0;
            }

            return euler;
        }
        #endregion

        /// <summary>
        /// Rotates the origin, not an arbitrary point, around center in the XZ plane by the given
        /// degrees; Y of the result stays 0. Example: center (1,0,0) and 180 degrees give about
        /// (2,0,0).
        /// </summary>
        public static Vector3 V3RotateXZ(double degrees, Vector3 center)
        {
            Vector3 target = Vector3.Zero;

            degrees *= Math.cDEGREERAD;
            double cosValue = System.Math.Cos(degrees);
            double sinValue = System.Math.Sin(degrees);

            // Moving to center-relative coordinates turns the zero start into minus center. That
            // point is rotated with x' = x·cos − z·sin and z' = x·sin + z·cos, then shifted back.
            target.X -= center.X;
            target.Z -= center.Z;

            float oldX = target.X;
            target.X =  (float)(target.X * cosValue - target.Z * sinValue);
            target.Z = (float)(oldX * sinValue + target.Z * cosValue);

            target.X += center.X;
            target.Z += center.Z;
            return target;
        }
        /// <summary>
        /// Uses the same scheme as V3RotateXZ in the XY plane, leaving Z at 0. Example: center
        /// (0,1,0) and 90 degrees give about (1,1,0).
        /// </summary>
        public static Vector3 V3RotateXY(double degrees, Vector3 center)
        {
            Vector3 target = Vector3.Zero;

            degrees *= Math.cDEGREERAD;
            double cosValue = System.Math.Cos(degrees);
            double sinValue = System.Math.Sin(degrees);

            target.X -= center.X;
            target.Y -= center.Y;

            float oldX = target.X;
            target.X =  (float)(target.X * cosValue - target.Y * sinValue);
            target.Y = (float)(oldX * sinValue + target.Y * cosValue);

            target.X += center.X;
            target.Y += center.Y;
            return target;
       }
        /// <summary>
        /// Uses the same scheme in the YZ plane, with Y taking the role of the first axis; X of the
        /// result stays 0.
        /// </summary>
        public static Vector3 V3RotateYZ(double degrees, Vector3 center)
        {
            Vector3 target = Vector3.Zero;

            degrees *= Math.cDEGREERAD;
            double cosValue = System.Math.Cos(degrees);
            double sinValue = System.Math.Sin(degrees);

            target.Z -= center.Z;
            target.Y -= center.Y;

            float oldY = target.Y;
            target.Y =  (float)(target.Y * cosValue - target.Z * sinValue);
            target.Z = (float)(oldY * sinValue + target.Z * cosValue);

            target.Z += center.Z;
            target.Y += center.Y;
            return target;
       }
        /// <summary>
        /// Turns a direction into a heading and an elevation in degrees. Y is Atan2(X, Z), so +Z
        /// gives 0 and +X gives 90. X is the angle from vertical minus 90, so level directions give
        /// 0, straight up gives 270 and straight down gives 90. Both are folded into 0 up to but
        /// not including 360, and Z of the result stays 1.
        /// </summary>
        public static Vector3 V3HorizontalAngle(Vector3 pTarget)
        {
            Vector3 tmp = pTarget;
            Vector3 outVec = new Vector3(0,0,1);
            double temp = System.Math.Atan2(tmp.X, tmp.Z) * Math.cRADDEGREE;
            outVec.Y = (float)temp;
            if (outVec.Y < 0)
            {
                outVec.Y += 360;
			}
            // A tiny negative Atan2 result plus 360 can round to exactly 360 in float, and this
            // second check folds it back to 0.
            if (outVec.Y >= 360)
            {
                outVec.Y -= 360;
			}
            
			double tmpX=System.Math.Sqrt(tmp.X * tmp.X + tmp.Z * tmp.Z);

            outVec.X = (float)(System.Math.Atan2(tmpX, tmp.Y) * Math.cRADDEGREE - 90.0);

            if (outVec.X < 0)
			{
				outVec.X += 360;
			}
			
            if (outVec.X >= 360)
			{
				outVec.X -=360;
			}
			
            return outVec;
       }
        /// <summary>
        /// Returns spherical angles in degrees. Y is the azimuth Atan2(Z, X), within -180 to 180,
        /// and X is the polar angle between the vector and +Y, within 0 to 180. A zero vector
        /// returns all zeros, and Z of the result stays 0.
        /// </summary>
        public static Vector3 V3SphericalCoordianteAngles(Vector3 p)
        {
            Vector3 angle = Vector3.Zero; 
			double validLengh = p.X * p.X + p.Y * p.Y + p.Z * p.Z;
            if (validLengh > 0)
			{
				// When X is 0, Atan2 is not called and the azimuth is set directly from the sign
				// of Z, staying 0 when Z is also 0.
				if (p.X!=0)
				{
					angle.Y = (float)(System.Math.Atan2(p.Z,p.X) * Math.cRADDEGREE);
				}
				else
				{
					if (p.Z<0)
					{
						angle.Y = -90;
					}
					else if (p.Z>0) angle.Y = 90; // Atan2(Z, X) on the Z axis
				}
                // Divides Y by the vector length before Acos, and the length check above keeps the
                // divisor nonzero. Example: (1,0,0) gives 90 and (0,1,0) gives 0.
                angle.X = (float)(System.Math.Acos(p.Y * (1/System.Math.Sqrt(validLengh)))* Math.cRADDEGREE);
			}
			
            return angle;
		}

        /// <summary>
        /// Rotates pDirection by the degree angles in pRotation, whose X, Y and Z act as rotations
        /// about the X, Y and Z axes. Example: rotation (0,0,90) turns (1,0,0) into about (0,1,0),
        /// and a zero rotation returns the direction unchanged.
        /// </summary>
        public static Vector3 V3RotationToDirection(Vector3 pRotation, Vector3 pDirection)
        {

            Double cr = System.Math.Cos(Math.cDEGREERAD*(pRotation.X)); 
            Double sr = System.Math.Sin(Math.cDEGREERAD*(pRotation.X)); 
            Double cp = System.Math.Cos(Math.cDEGREERAD*(pRotation.Y)); 
            Double sp = System.Math.Sin(Math.cDEGREERAD*(pRotation.Y)); 
            Double cy = System.Math.Cos(Math.cDEGREERAD*(pRotation.Z)); 
            Double sy = System.Math.Sin(Math.cDEGREERAD*(pRotation.Z));

            Double srsp = sr*sp;
            Double crsp = cr*sp;

            // pos holds a 3×3 rotation row by row. The sums below multiply pDirection as a row
            // vector by it, so each target component reads one column: indices 0/3/6, 1/4/7 and
            // 2/5/8.
            double[] pos =
            {
                cp*cy,
                cp*sy,
                -sp,
                srsp*cy-cr*sy, 
                srsp*sy+cr*cy, 
                sr*cp, 
                crsp*cy+sr*sy, 
                crsp*sy-sr*cy, 
                cr*cp
            };
            Vector3 target = Vector3.Zero;
            target.X = pDirection.X * (float)pos[0] +
                 pDirection.Y * (float)pos[3] +
                pDirection.Z * (float)pos[6];

            target.Y = pDirection.X * (float)pos[1] +
                     pDirection.Y * (float)pos[4] +
                     pDirection.Z * (float)pos[7]; 

            target.Z = pDirection.X * (float)pos[2] +
                     pDirection.Y * (float)pos[5] +
                     pDirection.Z * (float)pos[8];
            return target;
       }
        #endregion
    }
}
