using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    public enum RenderState
    {
        SOLID_ALL = 0,
        SOLID_CCCW,
        SOLID_CCW,
        TRANSPARENT_ALPHA_BLEND,
        TRANSPARENT_ADDITIVE,
        WIREFRAME
    }
}
