/*
 * Two font kinds: Bitmap is 0 and TrueType is 1.
 */
namespace FENREVIA.Content.Font
{
    public enum FontType
    {
        Bitmap = 0,
        TrueType
    }
}
