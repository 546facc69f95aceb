using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.D3D.Core
{
    public enum VertexType
    {
        P = 0,
        PC,
        PT,
        PCT,
        PNT,
        PNT2,
        PNTT,
        PNTTB,
        PNTTWI,
        PNTTBWI,
        // names the game uses; the mesh loaders have no colour vertex, so the colour names load as PNT too
        POSITION_NORMAL_TEXTURE = PNT,
        VertexPositionNormalTexture = PNT,
        VERTEXNORMALTEXTURE = PNT,
        POSITION_COLOR_NORMAL_TEXTURE0 = PNT,
        VertexNormalColorTexture = PNT
    }
}
