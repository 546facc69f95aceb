/*
 * Texture creation modes and texture dimension kinds, each numbered from zero.
 */
namespace FENREVIA.Content.Texture
{
    public enum TextureContentCreationType
    {
        SingleImage = 0,
        MultiImageAnim,
        SpriteSheetAnim
    }

    public enum TextureType
    {
        Texture = 0,
        Texture2D,
        Texture3D,
        TextureCube
    }
}
