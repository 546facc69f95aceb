/*
 * Returns random floats, doubles, ints, a point on a circle and a point on a sphere. Each call
 * adds the current Environment.TickCount and the caller's addToSeed to the shared running seed
 * m_tick and builds a new System.Random from it. Because the seed accumulates, calls made within
 * the same tick still get different seeds.
 */
using System;
using FENREVIA.D3D.Core;
using Microsoft.Xna.Framework;

namespace FENREVIA.Helper
{
    public static class Random
    {
        private static System.Random m_random = new System.Random();
        private static int m_tick = Environment.TickCount;

        public static float RANDOM_F(float min, float max, int addToSeed)
        {
            // m_tick is shared static state, so each call changes the seed used by the next one.
            m_tick = m_tick + Environment.TickCount + addToSeed;
            m_random = null;
            m_random = new System.Random(m_tick);
            return (float)m_random.NextDouble() * (max - min) + min;
        }

        public static double RANDOM_D(double min, double max, int addToSeed)
        {
            m_tick = m_tick + Environment.TickCount + addToSeed;
            m_random = null;
            m_random = new System.Random(m_tick);
            return m_random.NextDouble() * (max - min) + min;
        }

        public static int RANDOM_I(int min, int max, int addToSeed)
        {
            m_tick = m_tick + Environment.TickCount + addToSeed;
            m_random = null;
            m_random = new System.Random(m_tick);
            // Next excludes max, so RANDOM_I(1, 360, s) yields 1 to 359.
            return m_random.Next(min, max);
        }

        public static SDPoint RANDOM_P(float radius, float length, int addToSeed)
        {
            m_tick = m_tick + Environment.TickCount + addToSeed;
            m_random = null;
            m_random = new System.Random(m_tick);
            double m_r1 = m_random.NextDouble() * System.Math.PI * 2.0;
            // A random angle on a circle of the given radius, whose centre is shifted by length
            // along Y.
            SDPoint m_pout = new SDPoint((float)System.Math.Cos(m_r1) * radius, (float)System.Math.Sin(m_r1) * radius + length);
            return m_pout;
        }

        public static Vector3 RANDOM_G(Vector3 center, float radius, int addToSeed)
        {
            int m_u, m_v;
            m_u = RANDOM_I(1, 360, addToSeed);
            m_v = RANDOM_I(1, 360, addToSeed);
            double theta = 2 * System.Math.PI * (m_u / 360.0);
            // Mapping v through acos(2v-1) makes cos(phi) even in (-1, 1), which spreads points by
            // area instead of bunching them at the poles; u picks the longitude in 1° steps.
            double phi = System.Math.Acos(2 * (m_v / 360.0) - 1);
            float x = center.X + (float)(radius * System.Math.Sin(phi) * System.Math.Cos(theta));
            float y = center.Y + (float)(radius * System.Math.Sin(phi) * System.Math.Sin(theta));
            float z = center.Z + (float)(radius * System.Math.Cos(phi));
            return new Vector3(x, y, z);
        }
    }
}
