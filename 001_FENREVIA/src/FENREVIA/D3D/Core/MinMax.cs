/*
 * Stores a min and max pair after passing both through FENREVIA.Helper.MinMax.FixMinMax; outside
 * the assembly the pair can only be read.
 */
using Microsoft.Xna.Framework;
using FENREVIA.Helper;

namespace FENREVIA.D3D.Core
{
    public struct MinMax//最简式
    {
        internal Vector3 ZU000000005, ZU000000006;   // min, max
        /// <summary>
        /// 用最大/最小值初始化，同时修正MinMax
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        internal MinMax(Vector3 min, Vector3 max)
        {
            // Fully qualified because inside this struct the bare name MinMax means the struct
            // itself.
            FENREVIA.Helper.MinMax.FixMinMax(ref min, ref max);
            ZU000000005 = min;
            ZU000000006 = max;
        }
        public Vector3 Min { get { return ZU000000005; } internal set { ZU000000005 = value; } }
        public Vector3 Max { get { return ZU000000006; } internal set { ZU000000006 = value; } }
    }
}
