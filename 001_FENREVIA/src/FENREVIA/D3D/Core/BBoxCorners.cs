/*
 * Holds an axis-aligned box both as a Min/Max pair and as an eight-element corner array, and keeps
 * the two in step. The min/max constructor and the Min and Max setters rebuild the array from the
 * pair, while the array constructor derives the pair from the corners. Corners always use one
 * layout: indices 0-3 lie on the min.Z face and 4-7 on the max.Z face, and each face runs
 * (max.X,min.Y), (max.X,max.Y), (min.X,max.Y), (min.X,min.Y). Equality looks only at Min and Max.
 * Because the array is a reference, copies of the struct share it until a setter replaces it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Helper;

namespace FENREVIA.D3D.Core
{
    /// <summary>
    /// 表示一个包围盒的八个角
    /// </summary>
    public struct BBoxCorners
    {
        #region 字段
        /// <summary>
        /// Null in a default-constructed value, so Corner and Corners need one of the constructors
        /// or a setter first; the setters allocate a fresh array rather than writing into a shared
        /// one.
        /// </summary>
        private Vector3[] m_Corners;
        /// <summary>
        /// The pair that equality, Center and Extent are computed from.
        /// </summary>
        private Vector3 m_Min, m_Max;
        #endregion
        #region 构造
        /// <summary>
        /// 用Min, Max值初始化结构
        /// </summary>
        public BBoxCorners(Vector3 min, Vector3 max)
        {
            m_Min = min;
            m_Max = max;
            m_Corners = new Vector3[8];
            // Example: min (0,0,0) and max (2,3,4) give corner 0 = (2,0,0), corner 1 = (2,3,0),
            // corner 6 = (0,3,4) and corner 7 = (0,0,4); min is not checked against max.
            m_Corners[0] = new Vector3(max.X, min.Y, min.Z);
            m_Corners[1] = new Vector3(max.X, max.Y, min.Z);
            m_Corners[2] = new Vector3(min.X, max.Y, min.Z);
            m_Corners[3] = new Vector3(min.X, min.Y, min.Z);
            m_Corners[4] = new Vector3(max.X, min.Y, max.Z);
            m_Corners[5] = new Vector3(max.X, max.Y, max.Z);
            m_Corners[6] = new Vector3(min.X, max.Y, max.Z);
            m_Corners[7] = new Vector3(min.X, min.Y, max.Z);
        }
        /// <summary>
        /// Fills a caller-owned array in place with the same layout and allocates nothing; min and
        /// max are passed by ref but only read.
        /// </summary>
        public static void UpdateCornersFromMinMax(Vector3[] pCorners, ref Vector3 min, ref Vector3 max)
        {
            // A null array and one shorter than eight both raise ArgumentNullException here;
            // longer arrays are accepted, and elements from index 8 on are left untouched.
            if (pCorners == null || pCorners.Length < 8)
                throw new ArgumentNullException();

            // Assigning components through the array element updates the stored Vector3 in place
            // rather than replacing it.
            pCorners[0].X = max.X; pCorners[0].Y = min.Y; pCorners[0].Z = min.Z;
            pCorners[1].X = max.X; pCorners[1].Y = max.Y; pCorners[1].Z = min.Z;
            pCorners[2].X = min.X; pCorners[2].Y = max.Y; pCorners[2].Z = min.Z;
            pCorners[3].X = min.X; pCorners[3].Y = min.Y; pCorners[3].Z = min.Z;
            pCorners[4].X = max.X; pCorners[4].Y = min.Y; pCorners[4].Z = max.Z;
            pCorners[5].X = max.X; pCorners[5].Y = max.Y; pCorners[5].Z = max.Z;
            pCorners[6].X = min.X; pCorners[6].Y = max.Y; pCorners[6].Z = max.Z;
            pCorners[7].X = min.X; pCorners[7].Y = min.Y; pCorners[7].Z = max.Z;
        }
        /// <summary>
        /// 使八个角的初始化并自动计算Min, Max值
        /// </summary>
        public BBoxCorners(Vector3[] _8Corners)
        {
            if (_8Corners == null)
            {
                throw new ArgumentNullException("corners");
            }
            // Only the first eight elements are read; any further ones are ignored.
            if (_8Corners.Length < 8)
            {
                throw new ArgumentOutOfRangeException("corners", "NotEnoughCorners");
            }
            // Copies into a new array, so later edits to the caller's array do not reach this box.
            m_Corners = new Vector3[8];
            // Copy the corners we were passed in
            m_Corners[0] = _8Corners[0];
            m_Corners[1] = _8Corners[1];
            m_Corners[2] = _8Corners[2];
            m_Corners[3] = _8Corners[3];
            m_Corners[4] = _8Corners[4];
            m_Corners[5] = _8Corners[5];
            m_Corners[6] = _8Corners[6];
            m_Corners[7] = _8Corners[7];
            // Calculate the max and min values
            m_Min = m_Corners[0];
            // Each axis is tracked separately, so Min and Max need not be input corners: with
            // (1,5,0) and (4,2,0) among the corners, Min takes X 1 from one and Y 2 from the
            // other. The corners are stored as given, so for a rotated box they differ from what
            // Min and Max would rebuild.
            m_Max = m_Corners[0];
            for (int i = 0; i < 8; i++)
            {
                if (m_Corners[i].X < m_Min.X)
                    m_Min.X = m_Corners[i].X;
                if (m_Corners[i].Y < m_Min.Y)
                    m_Min.Y = m_Corners[i].Y;
                if (m_Corners[i].Z < m_Min.Z)
                    m_Min.Z = m_Corners[i].Z;

                if (m_Corners[i].X > m_Max.X)
                    m_Max.X = m_Corners[i].X;
                if (m_Corners[i].Y > m_Max.Y)
                    m_Max.Y = m_Corners[i].Y;
                if (m_Corners[i].Z > m_Max.Z)
                    m_Max.Z = m_Corners[i].Z;
            }
        }
        #endregion
        #region 公共方法
        /// <summary>
        /// 比较两个角的值是否相同
        /// </summary>
        public static bool Compare(BBoxCorners left, BBoxCorners right)
        {
            // The corner array is not compared, so two boxes with different stored corners but the
            // same per-axis bounds are equal.
            return ((left.m_Min == right.m_Min) && (left.m_Max == right.m_Max));
        }

        public override bool Equals(object obj)
        {
            // A null or non-BBoxCorners argument gives false; otherwise the value is unboxed and
            // operator == decides.
            return obj is BBoxCorners ? (this == ((BBoxCorners)obj)) : false;
        }

        public bool Equals(BBoxCorners other)
        {
            return ((this.m_Min == other.m_Min) && (this.m_Max == other.m_Max));
        }
        /// <summary>
        /// 取出某个角
        /// </summary>
        public Vector3 Corner(BBoxCornerPoint corner)
        {
            // Near members map to indices 0-3 (min.Z) and Far members to 4-7 (max.Z).
            if (corner == BBoxCornerPoint.RightBottomNear)
                return m_Corners[0];
            else if (corner == BBoxCornerPoint.RightTopNear)
                return m_Corners[1];
            else if (corner == BBoxCornerPoint.LeftTopNear)
                return m_Corners[2];
            else if (corner == BBoxCornerPoint.LeftBottomNear)
                return m_Corners[3];
            else if (corner == BBoxCornerPoint.RightBottomFar)
                return m_Corners[4];
            else if (corner == BBoxCornerPoint.RightTopFar)
                return m_Corners[5];
            else if (corner == BBoxCornerPoint.LeftTopFar)
                return m_Corners[6];
            else if (corner == BBoxCornerPoint.LeftBottomFar)
                return m_Corners[7];
            else
                return Vector3.Zero;//当corner无效时使用，通常不应发生
        }
        /// <summary>
        /// 返回一个指定的角
        /// </summary>
        public Vector3 Corner(int index)
        {
            // Unlike the enum overload, an index outside 0-7 throws instead of returning a zero
            // vector.
            if (index < 0 || index > 7)
            {
                throw new ArgumentOutOfRangeException("index", "Invalid index range");
            }
            return m_Corners[index];
        }
        /// <summary>
        /// 返回角集合
        /// </summary>
        public Vector3[] Corners
        {
            // Returns the stored array itself, so writing into it changes this box's corners
            // without updating Min or Max, and the change shows in every struct copy sharing that
            // array.
            get { return m_Corners; }
        }
        /// <summary>
        /// 复制角数据到目标数组
        /// </summary>
        public void CopyToCorners(Vector3[] _8Corners)
        {
            // The output is rebuilt from Min and Max rather than copied from the stored array, so
            // after the array constructor with non-axis-aligned input, or after edits through
            // Corners, it gives the axis-aligned box instead of the stored corners.
            if (_8Corners == null)
            {
                throw new ArgumentNullException("_8Corners");
            }
            if (_8Corners.Length < 8)
            {
                throw new ArgumentOutOfRangeException("_8Corners", "Invalid index range");
            }
            _8Corners[0].X = this.Max.X;
            _8Corners[0].Y = this.Min.Y;
            _8Corners[0].Z = this.Min.Z;
            _8Corners[1].X = this.Max.X;
            _8Corners[1].Y = this.Max.Y;
            _8Corners[1].Z = this.Min.Z;
            _8Corners[2].X = this.Min.X;
            _8Corners[2].Y = this.Max.Y;
            _8Corners[2].Z = this.Min.Z;
            _8Corners[3].X = this.Min.X;
            _8Corners[3].Y = this.Min.Y;
            _8Corners[3].Z = this.Min.Z;
            _8Corners[4].X = this.Max.X;
            _8Corners[4].Y = this.Min.Y;
            _8Corners[4].Z = this.Max.Z;
            _8Corners[5].X = this.Max.X;
            _8Corners[5].Y = this.Max.Y;
            _8Corners[5].Z = this.Max.Z;
            _8Corners[6].X = this.Min.X;
            _8Corners[6].Y = this.Max.Y;
            _8Corners[6].Z = this.Max.Z;
            _8Corners[7].X = this.Min.X;
            _8Corners[7].Y = this.Min.Y;
            _8Corners[7].Z = this.Max.Z;
        }
        #endregion
        #region 属性
        /// <summary>
        /// 返回/设置Min值
        /// </summary>
        public Vector3 Min
        {
            get { return m_Min; }
            set
            {
                // The new value is not checked or reordered against Max, so a Min above Max yields
                // the corners of an inverted box and a negative Extent.
                m_Min = value;
                // A fresh array keeps struct copies that shared the old array unchanged.
                m_Corners = new Vector3[8];
                // Update the corners
                m_Corners[0] = new Vector3(m_Max.X, m_Min.Y, m_Min.Z);
                m_Corners[1] = new Vector3(m_Max.X, m_Max.Y, m_Min.Z);
                m_Corners[2] = new Vector3(m_Min.X, m_Max.Y, m_Min.Z);
                m_Corners[3] = new Vector3(m_Min.X, m_Min.Y, m_Min.Z);
                m_Corners[4] = new Vector3(m_Max.X, m_Min.Y, m_Max.Z);
                m_Corners[5] = new Vector3(m_Max.X, m_Max.Y, m_Max.Z);
                m_Corners[6] = new Vector3(m_Min.X, m_Max.Y, m_Max.Z);
                m_Corners[7] = new Vector3(m_Min.X, m_Min.Y, m_Max.Z);
            }
        }
        /// <summary>
        /// 返回/设置Max值
        /// </summary>
        public Vector3 Max
        {
            get { return m_Max; }
            set
            {
                // Same rebuild as the Min setter, using the new Max with the current Min.
                m_Max = value;
                m_Corners = new Vector3[8];
                // Update the corners
                m_Corners[0] = new Vector3(m_Max.X, m_Min.Y, m_Min.Z);
                m_Corners[1] = new Vector3(m_Max.X, m_Max.Y, m_Min.Z);
                m_Corners[2] = new Vector3(m_Min.X, m_Max.Y, m_Min.Z);
                m_Corners[3] = new Vector3(m_Min.X, m_Min.Y, m_Min.Z);
                m_Corners[4] = new Vector3(m_Max.X, m_Min.Y, m_Max.Z);
                m_Corners[5] = new Vector3(m_Max.X, m_Max.Y, m_Max.Z);
                m_Corners[6] = new Vector3(m_Min.X, m_Max.Y, m_Max.Z);
                m_Corners[7] = new Vector3(m_Min.X, m_Min.Y, m_Max.Z);
            }
        }
        /// <summary>
        /// 返回(Min+Max)/2的值
        /// </summary>
        public Vector3 Center
        {
            get
            {
                // Example: Min (0,0,0) and Max (2,4,6) give (1,2,3).
                return (m_Min + (m_Max)) / 2.0f;
            }
        }
        /// <summary>
        /// (Max-Min) 的值
        /// </summary>
        public Vector3 Extent
        {
            get
            {
                // This is the full size, not half of it: the same box gives (2,4,6).
                return m_Max - m_Min;
            }
        }
        #endregion
        #region 操作符重载
        /// <summary>
        /// 比较两个包围盒的Min, Max值是否相同
        /// </summary>
        public static bool operator ==(BBoxCorners value1, BBoxCorners value2)
        {
            // Vector3 equality compares components exactly with no tolerance, so values that
            // differ only by rounding compare unequal.
            return ((value1.m_Min == value2.m_Min) && (value1.m_Max == value2.m_Max));
        }
        /// <summary>
        /// 比较两个包围盒的Min, Max值是否不同
        /// </summary>
        public static bool operator !=(BBoxCorners value1, BBoxCorners value2)
        {
            // The exact negation of ==: true as soon as either Min or Max differs.
            return ((value1.m_Min != value2.m_Min) || (value1.m_Max != value2.m_Max));
        }
        #endregion
    }
}
