/*
 * Keeps one 3D line segment (two endpoints and a color) in step with a vertex list registered with
 * the global line renderer, and offers geometry queries on the segment. Setting start, end or
 * color writes into element 0 of vertexList.lines and then asks ZGLOBAL._LineRenderer to refresh
 * the list by vertexList._UID. Turning visible on hands the list to the renderer and keeps the id
 * it returns, and turning it off removes the list. Destroy hands removal to ZGLOBAL._LineEntMngr
 * by uid, while Release only clears the flags.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using FENREVIA;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;

using Math = System.Math;

namespace FENREVIA.D3D.Line
{
	public class LineEntity
	{
		#region internal variables
		internal Vector3 startPoint;
		internal Vector3 endPoint;
		internal Color lineColor;

		internal UInt32 uid;
		/// <summary>
		/// After construction vertexList.lines is still null, so the start, end and color setters
		/// need it to hold at least one element before they are used.
		/// </summary>
		internal SLinesVpcList vertexList;

		internal bool isVisible = false;
		/// <summary>
		/// A new entity counts as destroyed, so Destroy does nothing until this flag is cleared.
		/// </summary>
		internal bool isDestroyed = true;
		internal String entityName = "";
		internal bool _needsUpdate = false;

		// the same members under the names LineMngr uses
		internal ref UInt32 _entityUID => ref uid;
		internal ref String _name => ref entityName;
		internal ref Vector3 _start => ref startPoint;
		internal ref Vector3 _end => ref endPoint;
		internal ref Color _color => ref lineColor;
		internal ref bool _isReleased => ref isDestroyed;
		internal ref SLinesVpcList _vpcList => ref vertexList;
		#endregion

		#region internal methods
		internal LineEntity()
		{
			vertexList = new SLinesVpcList();
		}

		/// <summary>
		/// This is an internal method to be called from the respective Mngr
		/// </summary>
		internal void Release()
		{
			isDestroyed = true;
			isVisible = false;
		}
		#endregion

		#region public methods
		public void Destroy()
		{
			if (isDestroyed)
				return;
			ZGLOBAL._LineEntMngr.Remove(uid);
		}
		#endregion

		#region public properties
		public bool IsDestroyed
		{
			get
			{
				return isDestroyed;
			}
		}
		public Vector3 start
		{
			set
			{
				startPoint = value;
				vertexList.lines[0].Start.Position = startPoint;
				ZGLOBAL._LineRenderer.Update(vertexList._UID);
			}
			get
			{
				return startPoint;
			}
		}
		public Vector3 end
		{
			set
			{
				endPoint = value;
				vertexList.lines[0].End.Position = endPoint;
				ZGLOBAL._LineRenderer.Update(vertexList._UID);
			}
			get
			{
				return endPoint;
			}
		}
		public Color color
		{
			set
			{
				lineColor = value;
				vertexList.lines[0].Start.Color = color;
				vertexList.lines[0].End.Color = color;
				ZGLOBAL._LineRenderer.Update(vertexList._UID);
			}
			get
			{
				return lineColor;
			}
		}
		public String name
		{
			set
			{
				if (entityName == value)
					return;

				entityName = ZGLOBAL._LineEntMngr.GetUniqueName(value, uid);
			}
			get
			{
				return entityName;
			}
		}
		public UInt32 UID
		{
			get
			{
				return uid;
			}
		}
		public bool visible
		{
			set
			{
				// Each branch returns when the requested state already holds, so the renderer gets
				// exactly one RemoveLines for each AddLines.
				if (isVisible)
				{
					if (value == true)
						return;

					vertexList._UID = ZGLOBAL._LineRenderer.RemoveLines(vertexList._UID);

                    isVisible = false;
				}
				else
				{
					if (value == false)
						return;

					vertexList._UID = ZGLOBAL._LineRenderer.AddLines(vertexList);

                    isVisible = true;
				}
			}
			get
			{
				return isVisible;
			}
		}
		public float Distance
		{
			get
			{
				// For example, start (0,0,0) and end (3,4,0) give a sum of 9+16=25 and a length of
				// 5.
				float dist = (startPoint.X - endPoint.X) * (startPoint.X - endPoint.X)
					+ (startPoint.Y - endPoint.Y) * (startPoint.Y - endPoint.Y)
					+ (startPoint.Z - endPoint.Z) * (startPoint.Z - endPoint.Z);

				return (float)Math.Sqrt((double)dist);
			}
		}
		public float DistanceSquared
		{
			get
			{
				float dx = startPoint.X - endPoint.X;
				float dy = startPoint.Y - endPoint.Y;
				float dz = startPoint.Z - endPoint.Z;
				return (float)(dx * dx + dy * dy + dz * dz);
			}
		}
		public Vector3 Direction
		{
			get
			{	
				Vector3 dir = endPoint - startPoint;
				dir.Normalize();
				return dir;
			}
		}
		#endregion

		#region public method
		/// <summary>
		/// Treats startPoint and endPoint as vectors from the origin, not as the segment. The
		/// unsigned angle is acos of their normalized dot product, and it turns negative when
		/// startPoint points away from right. Example: start (1,0,0), end (0,1,0) and right
		/// (-1,0,0) give a dot product of 0 and acos π/2, and the dot product with right is -1, so
		/// the result is -π/2.
		/// </summary>
		public float Angle(Vector3 right)
		{
			Vector3 dir01 = startPoint;
			dir01.Normalize();

			Vector3 dir02 = endPoint;
			dir02.Normalize();

			Vector3 rdir = right;
			rdir.Normalize();

			float dot01 = Vector3.Dot(dir01, dir02);
			float dot02 = Vector3.Dot(dir01, rdir);
			// Clamping stops rounding results such as 1.0000001 from making Acos return NaN.
			dot01 = MathHelper.Clamp(dot01, -1.0f, 1.0f);

			float angle = (float)Math.Acos((float)dot01);
			if (dot02 < 0)
				angle = angle * -1.0f;
			return angle;
		}

/*
Sphere-Line Deep Penetration Test
This function tests for  line-sphere intersection with the line specified parametrically by
P(t) = P + t*d where d is normalized,
and intersection P(t) satisfies |P(t) - C| = r, for a sphere with center C and radius r.
The intersection occurs "deeply" when transitioning from outside the sphere to inside the sphere. 
*/
		public bool Intersects(ref BoundingSphere sphere)
		{
			// v runs from startPoint to the sphere center and c is its squared length, so a start
			// on or inside the sphere is rejected.
			float vx = sphere.Center.X - startPoint.X;
			float vy = sphere.Center.Y - startPoint.Y;
			float vz = sphere.Center.Z - startPoint.Z;
			float c = vx * vx + vy * vy + vz * vz;
			float radiusSquared = sphere.Radius * sphere.Radius;
			if (c <= radiusSquared) 
				return false;

            Vector3 dir = endPoint - startPoint;
            dir.Normalize();

			// a is the distance along the direction to the point nearest the center, and a
			// negative value means the sphere lies behind startPoint.
			float a = vx * dir.X + vy * dir.Y + vz * dir.Z;
			if (a < 0.0f) 
				return false;

			// underSqrt is the squared distance from the center to the line, and a value above r²
			// means a miss.
			float underSqrt = c - a * a;
			if (underSqrt > radiusSquared) 
				return false;

			// b is half the chord, so t is the distance to the entry point. Example: start
			// (0,0,0), end (10,0,0), center (5,0,0) and radius 1 give c 25, a 5, b 1 and t 4, so
			// the result is true. Only the direction toward endPoint is used.
			float b = (float)Math.Sqrt(radiusSquared - underSqrt);
			float t = a - b;
			if (t > 0.0f) 
				return true;					// deeply intersects

			return false;	// line does not intersect sphere, or
							// line is outside the sphere (not deep),
							// intersected with start point.
		}
		#endregion
	}
}
