/*
 * Render modes are numbered 0 to 5. The aliases below each resolve to one of those six.
 */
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
        WIREFRAME,
        // names the game uses
        CULL_NORMAL = SOLID_CCW,
        /// <summary>
        /// DEFAULT and Opaque equal SOLID_CCW (2), not SOLID_ALL. CULL_NONE is the alias for
        /// SOLID_ALL (0).
        /// </summary>
        DEFAULT = SOLID_CCW,
        Opaque = SOLID_CCW,
        CULL_NONE = SOLID_ALL,
        TRANSPARENT = TRANSPARENT_ALPHA_BLEND,
        ALPHA_BLEND = TRANSPARENT_ALPHA_BLEND,
        ALPHA = TRANSPARENT_ALPHA_BLEND,
        Transparent = TRANSPARENT_ALPHA_BLEND,
        TRANSPARENT_BACKFACE = TRANSPARENT_ALPHA_BLEND,
        TransparentLesser = TRANSPARENT_ALPHA_BLEND,
        ADDITIVE = TRANSPARENT_ADDITIVE
    }
}
