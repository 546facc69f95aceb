/*
 * Holds four public Texture fields in two diffuse/_NormapMap pairs, with no behaviour of its own.
 */
namespace ZGDKWIN
{
    using Microsoft.Xna.Framework.Graphics;

    using FENREVIA;
    using FENREVIA.Content;

    public class ColorMap
    {

        public Texture _DiffuseMap;
        public Texture _NormapMap;

        public Texture _DiffuseMap1;
        public Texture _NormapMap1;
    }
}
