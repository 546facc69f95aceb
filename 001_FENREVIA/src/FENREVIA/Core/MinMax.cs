using Microsoft.Xna.Framework;
using FENREVIA.Helper;

namespace FENREVIA.D3D.Core
{
    public struct MinMax//最简式
    {
        internal Vector3 m_Min, m_Max;
        /// <summary>
        /// 用最大/最小值初始化，同时修正MinMax
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        internal MinMax(Vector3 min, Vector3 max)
        {
            FENREVIA.Helper.MinMax.FixMinMax(ref min, ref max);
            m_Min = min;
            m_Max = max;
        }
        public Vector3 Min { get { return m_Min; } }
        public Vector3 Max { get { return m_Max; } }
    }
}
