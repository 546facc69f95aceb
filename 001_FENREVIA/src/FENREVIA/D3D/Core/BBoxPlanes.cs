/*
 * Builds the six face planes of a box, either from a min and max point or from eight
 * caller-supplied corners, and tests points and XNA bounding boxes against them. From min and max,
 * the constructor lays out eight corners and forms each plane from three corners on one face, so
 * every normal points into the box and DotCoordinate is zero or positive for inside points. Update
 * repeats that work in place through RecalcPlane, which uses the struct's scratch fields.
 * GetPlane, Compare and IsIntersect only read the planes array, so a default-constructed value
 * with null arrays is not usable, and Update throws once _lockMinMax is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    public struct BBoxPlanes
    {
        /// <summary>
        /// Order for the min/max layout is 0 near (z = min), 1 far (z = max), 2 left (x = min), 3
        /// right (x = max), 4 bottom (y = min), 5 top (y = max), matching GetPlane. The field is an
        /// array, so copies of this struct share it. An Update through one copy changes the planes
        /// seen by every copy, while each copy keeps its own _minPt and _maxPt.
        /// </summary>
        internal Plane[] planes;
        internal Vector3 _minPt;
        internal Vector3 _maxPt;

        /// <summary>
        /// Filled only on the min/max paths. Corner 0 is (max.X, max.Y, max.Z), corner 3 is (min.X,
        /// min.Y, min.Z), and the other indices mix the two as written below. The eight-corner
        /// constructor leaves it all zero, and Update(Vector3[]) does not touch it.
        /// </summary>
        private Vector3[] corners;

        // coef calc,
        // use for planes
        float invLength;
        /// <summary>
        /// Scratch values for RecalcPlane; they carry nothing from one call to the next.
        /// </summary>
        float tmpDot0;
        float tmpDot1;
        float tmpDot2;

        float coef0;
        float coef1;
        float coef2;

        float crossX;
        float crossY;
        float crossZ;

        float Distance;

        /// <summary>
        /// When true, both Update overloads throw ArgumentOutOfRangeException instead of changing
        /// the box. Both constructors start it false.
        /// </summary>
        internal bool _lockMinMax;

        /// <summary>
        /// Expects min no greater than max on each axis; then each normal faces inward. If min
        /// equals max on an axis, some planes get three collinear corners and a zero-length cross
        /// product, so their normals mean nothing.
        /// </summary>
        public BBoxPlanes(Vector3 min, Vector3 max)
        {
            _lockMinMax = false;
            _minPt = min; _maxPt = max;

            planes = new Plane[6];

            corners = new Vector3[8];

            Distance = 0f;
            crossZ = crossY = crossX = 0f;
            coef2 = coef1 = coef0 = 0f;
            tmpDot2 = tmpDot1 = tmpDot0 = 0f;
            invLength = 0f;
            Distance = 0f;

            corners[0].X = max.X;
            corners[0].Y = max.Y;
            corners[0].Z = max.Z;

            corners[1].X = max.X;
            corners[1].Y = max.Y;
            corners[1].Z = min.Z;

            corners[2].X = min.X;
            corners[2].Y = max.Y;
            corners[2].Z = min.Z;

            corners[3].X = min.X;
            corners[3].Y = min.Y;   
            corners[3].Z = min.Z;

            corners[4].X = max.X;
            corners[4].Y = min.Y;
            corners[4].Z = max.Z;

            corners[5].X = max.X;
            corners[5].Y = min.Y;
            corners[5].Z = min.Z;

            corners[6].X = min.X;
            corners[6].Y = max.Y;
            corners[6].Z = max.Z;

            corners[7].X = min.X;
            corners[7].Y = min.Y;
            corners[7].Z = max.Z;

            // Each triple lies on one face. For example, 3, 5, 2 are (min,min,min), (max,min,min)
            // and (min,max,min); the edge cross product (dx,0,0) × (0,dy,0) = (0,0,dx·dy) points
            // +Z, into the box from the z = min face.
            planes[0] = new Plane(corners[3], corners[5], corners[2]);
            planes[1] = new Plane(corners[7], corners[6], corners[4]);
            planes[2] = new Plane(corners[3], corners[2], corners[7]);
            planes[3] = new Plane(corners[1], corners[5], corners[0]);
            planes[4] = new Plane(corners[3], corners[7], corners[5]);
            planes[5] = new Plane(corners[2], corners[1], corners[0]);
        }

        /// <summary>
        /// Overwrites min, max and the corners, then rewrites the existing planes through
        /// RecalcPlane. It uses the same corner triples as the constructor, so plane order and
        /// inward facing stay the same. The arguments are taken by ref but only read.
        /// </summary>
        public void Update(ref Vector3 min, ref Vector3 max)
        {
            if (_lockMinMax) throw new ArgumentOutOfRangeException("BBoxPlanes.Update ", "Accessing a read only internal");

            _minPt.X = min.X;
            _minPt.Y = min.Y;
            _minPt.Z = min.Z;

            _maxPt.X = max.X;
            _maxPt.Y = max.Y;
            _maxPt.Z = max.Z;

            corners[0].X = max.X;
            corners[0].Y = max.Y;
            corners[0].Z = max.Z;
                        
            corners[1].X = max.X;
            corners[1].Y = max.Y;
            corners[1].Z = min.Z;
                        
            corners[2].X = min.X;
            corners[2].Y = max.Y;
            corners[2].Z = min.Z;
                        
            corners[3].X = min.X;
            corners[3].Y = min.Y;   
            corners[3].Z = min.Z;
                        
            corners[4].X = max.X;
            corners[4].Y = min.Y;
            corners[4].Z = max.Z;
                        
            corners[5].X = max.X;
            corners[5].Y = min.Y;
            corners[5].Z = min.Z;
                        
            corners[6].X = min.X;
            corners[6].Y = max.Y;
            corners[6].Z = max.Z;
                        
            corners[7].X = min.X;
            corners[7].Y = min.Y;
            corners[7].Z = max.Z;

            RecalcPlane(0, ref corners[3], ref corners[5], ref corners[2]);
            RecalcPlane(1, ref corners[7], ref corners[6], ref corners[4]);
            RecalcPlane(2, ref corners[3], ref corners[2], ref corners[7]);
            RecalcPlane(3, ref corners[1], ref corners[5], ref corners[0]);
            RecalcPlane(4, ref corners[3], ref corners[7], ref corners[5]);
            RecalcPlane(5, ref corners[2], ref corners[1], ref corners[0]);

        }

        /// <summary>
        /// Corner indices here follow a different layout from the min/max constructor; for example,
        /// plane 0 uses corners 2, 1, 0. Which face each plane is, and which way its normal points,
        /// therefore depend on the order the caller supplies. A null array, or any length other
        /// than eight, throws ArgumentOutOfRangeException.
        /// </summary>
        public BBoxPlanes(Vector3[] _8Corners)
        {
            if (_8Corners == null || _8Corners.Length != 8)
            {
                throw new ArgumentOutOfRangeException("BBoxPlanes", "Invalid index length");
            }

            _lockMinMax = false;
            // Min and max start at the first corner. Each corner then passes through the MinMax
            // helper, which writes them back through its out parameters.
            _minPt = _8Corners[0]; _maxPt = _8Corners[0];

            planes = new Plane[6];

            corners = new Vector3[8];

            Distance = 0f;
            crossZ = crossY = crossX = 0f;
            coef2 = coef1 = coef0 = 0f;
            tmpDot2 = tmpDot1 = tmpDot0 = 0f;
            invLength = 0f;
            Distance = 0f;

            for (int i = 0; i < 8; i++ )
            {
                FENREVIA.Helper.MinMax.GetMinMaxFromVec(_8Corners[i], _minPt, _maxPt, out _minPt, out _maxPt);
            }

            planes[0] = new Plane(_8Corners[2], _8Corners[1], _8Corners[0]);
            planes[1] = new Plane(_8Corners[5], _8Corners[6], _8Corners[4]);
            planes[2] = new Plane(_8Corners[7], _8Corners[6], _8Corners[2]);
            planes[3] = new Plane(_8Corners[1], _8Corners[5], _8Corners[0]);
            planes[4] = new Plane(_8Corners[4], _8Corners[3], _8Corners[0]);
            planes[5] = new Plane(_8Corners[2], _8Corners[5], _8Corners[1]);
        }

        /// <summary>
        /// Applies the same checks and plane triples as the eight-corner constructor, writing the
        /// planes in place with RecalcPlane. The lock is checked before the array, and the corners
        /// field is not refreshed.
        /// </summary>
        public void Update(Vector3[] _8Corners)
        {
            if (_lockMinMax) throw new ArgumentOutOfRangeException("BBoxPlanes.Update ", "Accessing a read only internal");
            if (_8Corners == null || _8Corners.Length != 8)
            {
                throw new ArgumentOutOfRangeException("BBoxPlanes", "Invalid index length");
            }

            _minPt = _8Corners[0]; _maxPt = _8Corners[0];

            for (int i = 0; i < 8; i++)
            {
                FENREVIA.Helper.MinMax.GetMinMaxFromVec(_8Corners[i], _minPt, _maxPt, out _minPt, out _maxPt);
            }

            RecalcPlane(0, ref _8Corners[2], ref _8Corners[1], ref _8Corners[0]);
            RecalcPlane(1, ref _8Corners[5], ref _8Corners[6], ref _8Corners[4]);
            RecalcPlane(2, ref _8Corners[7], ref _8Corners[6], ref _8Corners[2]);
            RecalcPlane(3, ref _8Corners[1], ref _8Corners[5], ref _8Corners[0]);
            RecalcPlane(4, ref _8Corners[4], ref _8Corners[3], ref _8Corners[0]);
            RecalcPlane(5, ref _8Corners[2], ref _8Corners[5], ref _8Corners[1]);
        }

        /// <summary>
        /// Takes the cross product of point2 − point1 and point3 − point1, normalises it and sets D
        /// = −(normal · point1). coef2, coef1 and coef0 hold the X, Y and Z of the first edge, in
        /// reverse index order. Example: point1 (0,0,0), point2 (2,0,0) and point3 (0,3,0) give
        /// cross (0,0,6), length 6, normal (0,0,1) and D 0. Collinear points give Distance 0, which
        /// makes invLength infinite and the normal components NaN.
        /// </summary>
        private void RecalcPlane(int plainIndex, ref Vector3 point1, ref Vector3 point2, ref Vector3 point3)
        {
            // form the plane by 3 points
            coef2 = (point2.X - point1.X);
            coef1 = (point2.Y - point1.Y);
            coef0 = (point2.Z - point1.Z);

            tmpDot0 = (point3.X - point1.X);
            tmpDot1 = (point3.Y - point1.Y);
            tmpDot2 = (point3.Z - point1.Z);

            crossX = coef1 * tmpDot2 - coef0 * tmpDot1;
            crossY = coef0 * tmpDot0 - coef2 * tmpDot2;
            crossZ = coef2 * tmpDot1 - coef1 * tmpDot0;

            Distance = crossX * crossX + crossY * crossY + crossZ * crossZ;
            invLength = 1f / (float)System.Math.Sqrt(Distance);

            planes[plainIndex].Normal.X = crossX * invLength;
            planes[plainIndex].Normal.Y = crossY * invLength;
            planes[plainIndex].Normal.Z = crossZ * invLength;

            // d = -(a * x0 + b * y0 + c * z0)
            // normal == a, b, c
            planes[plainIndex].D = -(planes[plainIndex].Normal.X * point1.X + planes[plainIndex].Normal.Y * point1.Y + planes[plainIndex].Normal.Z * point1.Z);

        }

        /// <summary>
        /// Compares only the six planes, index by index, with exact Plane equality on normal and D;
        /// min and max are ignored. The same box stored with a different plane order compares
        /// unequal.
        /// </summary>
        public static bool Compare(ref BBoxPlanes value1, ref BBoxPlanes value2)
        {
            if (value1.planes[0] == value2.planes[0] && value1.planes[1] == value2.planes[1] && value1.planes[2] == value2.planes[2] &&
                value1.planes[3] == value2.planes[3] && value1.planes[4] == value2.planes[4] && value1.planes[5] == value2.planes[5]) return true;
            else return false;
        }

        /// <summary>
        /// A value that matches none of the six sides returns default(Plane), with a zero normal
        /// and D 0, instead of throwing.
        /// </summary>
        public Plane GetPlane(BBoxPlaneSide type)
        {
            if (type == BBoxPlaneSide.Near) return planes[0];
            else if (type == BBoxPlaneSide.Far) return planes[1];
            else if (type == BBoxPlaneSide.Left) return planes[2];
            else if (type == BBoxPlaneSide.Right) return planes[3];
            else if (type == BBoxPlaneSide.Bottom) return planes[4];
            else if (type == BBoxPlaneSide.Top) return planes[5];
            else return default(Plane);
        }

        public Plane GetPlane(int index)
        {
            if (index < 0 || index > 5)
            {
                throw new ArgumentOutOfRangeException("BBoxPlanes", "Invalid index range value should be 0 to 5");
            }
            return planes[index];
        }

        public Vector3 Min
        {
            get { return _minPt; }
        }

        public Vector3 Max
        {
            get { return _maxPt; }
        }

        public Vector3 Center
        {
            // Midpoint; for example, min (0,0,0) and max (4,2,6) give (2,1,3).
            get { return (_minPt + _maxPt) / 2; }
        }

        public Vector3 Extent
        {
            // Full size, not half; the same box gives (4,2,6).
            get { return _maxPt - _minPt; }
        }

        /// <summary>
        /// A point is outside as soon as one plane gives a negative signed distance. Zero counts as
        /// inside, so points on a face pass. Example with min (0,0,0) and max (2,2,2): P (1,1,3)
        /// against plane 1, normal (0,0,−1) and D 2, gives −3 + 2 = −1, so the result is false.
        /// </summary>
        public bool IsIntersect(ref Vector3 P)
        {
            if (planes[0].DotCoordinate(P) < 0f)
                return false;
            else if (planes[1].DotCoordinate(P) < 0f)
                return false;
            else if (planes[2].DotCoordinate(P) < 0f)
                return false;
            else if (planes[3].DotCoordinate(P) < 0f)
                return false;
            else if (planes[4].DotCoordinate(P) < 0f)
                return false;
            else if (planes[5].DotCoordinate(P) < 0f)
                return false;
            else
                return true;
        }

        public bool IsIntersect(Vector3 P)
        {
            return IsIntersect(ref P);
        }

        public bool IsIntersect(ref Vector4 P)
        {
            // W is dropped; only X, Y and Z are tested.
            Vector3 dummy = new Vector3(P.X, P.Y, P.Z);
            return IsIntersect(ref dummy);
        }

        public bool IsIntersect(Vector4 P)
        {
            Vector3 dummy = new Vector3(P.X, P.Y, P.Z);
            return IsIntersect(ref dummy);
        }

        /// <summary>
        /// With inward normals, Back means the whole box lies outside that face, so the box is
        /// rejected. Front or Intersecting on all six planes returns true, which covers both
        /// overlap and full containment.
        /// </summary>
        public bool IsIntersect(ref BoundingBox pBB)
        {
            PlaneIntersectionType pIntPlane;

            // check if intersect 
            planes[0].Intersects(ref pBB, out pIntPlane);
            if (pIntPlane == PlaneIntersectionType.Back) return false;

            planes[1].Intersects(ref pBB, out pIntPlane);
            if (pIntPlane == PlaneIntersectionType.Back) return false;

            planes[2].Intersects(ref pBB, out pIntPlane);
            if (pIntPlane == PlaneIntersectionType.Back) return false;

            planes[3].Intersects(ref pBB, out pIntPlane);
            if (pIntPlane == PlaneIntersectionType.Back) return false;

            planes[4].Intersects(ref pBB, out pIntPlane);
            if (pIntPlane == PlaneIntersectionType.Back) return false;

            planes[5].Intersects(ref pBB, out pIntPlane);
            if (pIntPlane == PlaneIntersectionType.Back) return false;

            // intersected with all 6 planes
            // assumes inside
            return true;
        }

        public bool IsIntersect(BoundingBox pBB)
        {
            return IsIntersect(ref pBB);
        }

        public bool IsIntersect(ref BoundingSphere pBS)
        {
            return false;
        }

        public bool IsIntersect(BoundingSphere pBS)
        {
            return false;
        }

        public bool IsIntersect(BoundingFrustum pBF)
        {
            return false;
        }
    }
}
