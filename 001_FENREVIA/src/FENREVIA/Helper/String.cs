using System.Globalization;
using FENREVIA.D3D.Entity;

namespace FENREVIA.Helper
{
    // Text to number helpers of the mesh loaders: invariant culture, 0 on text that is no number.
    public static class String
    {
        public static float StrToFloat(string pText)
        {
            float value;
            float.TryParse(pText, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public static int StrToInt(string pText)
        {
            int value;
            int.TryParse(pText, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        // the number before the delimiter ("12;" -> 12)
        public static int StrToInt(string pText, char pDelimiter)
        {
            return StrToInt(pText.Split(pDelimiter)[0]);
        }

        public static string EntityTypeToName(EntityType pEntityType)
        {
            return pEntityType.ToString();
        }
    }
}
