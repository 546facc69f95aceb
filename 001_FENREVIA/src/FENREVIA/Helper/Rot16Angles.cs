/*
 * Picks at random one of sixteen headings spaced 22.5 degrees apart, optionally avoiding a given
 * one. A static counter is advanced on every call and passed to Random.RANDOM_I along with the
 * table's index bounds, so all calls share that state.
 */
using System;

namespace FENREVIA.Helper
{
    public static class Rot16Angles
    {
        #region static "Getter" & "Setter" & Methods
        #region (public) constants
        /// <summary>
        /// The public constants repeat the table values exactly, so one can be passed as
        /// pExcludeAngle and match by equality.
        /// </summary>
        public const float A000 = 0f;
        public const float A022 = 22.5f;
        public const float A045 = 45f;
        public const float A067 = 67.5f;
        public const float A090 = 90f;
        public const float A112 = 112.5f;
        public const float A135 = 135f;
        public const float A157 = 157.5f;
        public const float A180 = 180f;
        public const float A202 = 202.5f;
        public const float A225 = 225f;
        public const float A247 = 247.5f;
        public const float A270 = 270f;
        public const float A292 = 292.5f;
        public const float A315 = 315f;
        public const float A337 = 337.5f;
        #endregion
        #region (private) constants
        private static float[] Angles = new float[16]
            {
                0f,
                22.5f,
                45f,
                67.5f,
                90f,
                112.5f,
                135f,
                157.5f,
                180f,
                202.5f,
                225f,
                247.5f,
                270f,
                292.5f,
                315f,
                337.5f,
            };
        #endregion
        #region (public) methods & functions
        public static float GetRandom()
        {
            _RandIter++;
            return Angles[Random.RANDOM_I(0, 15, _RandIter)];
        }
        /// <summary>
        /// Draws until the result differs from pExcludeAngle, adding the attempt number to the
        /// counter so each draw passes a different value. An angle not in the table never matches,
        /// so the first draw is returned.
        /// </summary>
        public static float GetRandom(float pExcludeAngle)
        {
            _RandIter++;
            float ret = 0f;
            int retryLoop = 0;
            while (true)
            {
                retryLoop++;
                ret = Angles[Random.RANDOM_I(0, 15, _RandIter + retryLoop)];
                if (ret == pExcludeAngle)
                {
                    continue;
                }
                return ret;
            }
        }
        #endregion
        #endregion
        #region (private) fields
        private static int _RandIter = 1;
        #endregion
    }
}
