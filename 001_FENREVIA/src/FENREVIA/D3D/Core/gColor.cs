/*
 * Seven named colours numbered 0 to 6, with Red first and White last.
 */
using Microsoft.Xna.Framework;

namespace FENREVIA.D3D.Core
{
    public enum RGBY_BGW_Color
    {
        Red = 0,
        Green,
        Blue,
        Yellow,
        Gray,
        Black,
        White
    }
}
