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
        PNTTBWI
    }
}
