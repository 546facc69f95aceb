using Microsoft.Xna.Framework;
using FENREVIA.D3D.Entity;

namespace FENREVIA.D3D.Core
{
    //############################################################################################
    // Axis aligned box of one model mesh group, transformed to world space when enabled.
    public class EntityBoundings
    {
        //########################################################################################
        internal Base3DEntity owner = null;
        internal Vector3 localMin, localMax;    //box in model space
        internal Vector3 worldMin, worldMax;    //box in world space
        public bool enable = true;

        internal EntityBoundings(Base3DEntity pOwner, Vector3 pMin, Vector3 pMax)
        {
            owner = pOwner;
            localMin = worldMin = pMin;
            localMax = worldMax = pMax;
        }

        //########################################################################################
        // transform the box (min, max) by the world matrix; the result is the box around its 8 corners
        internal void TransformBounds(ref Matrix pWorld, ref Vector3 pMin, ref Vector3 pMax)
        {
            localMin = pMin; localMax = pMax;
            Vector3 corner;
            worldMin = new Vector3(float.MaxValue);
            worldMax = new Vector3(float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                corner.X = (i & 1) == 0 ? pMin.X : pMax.X;
                corner.Y = (i & 2) == 0 ? pMin.Y : pMax.Y;
                corner.Z = (i & 4) == 0 ? pMin.Z : pMax.Z;
                Vector3.Transform(ref corner, ref pWorld, out corner);
                Vector3.Min(ref worldMin, ref corner, out worldMin);
                Vector3.Max(ref worldMax, ref corner, out worldMax);
            }
        }

        internal void Destroy()
        {
            owner = null;
        }
    }
}
