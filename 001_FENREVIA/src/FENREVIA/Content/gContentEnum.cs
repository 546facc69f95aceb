/*
 * Content storage scopes and load kinds, numbered from zero.
 */
namespace FENREVIA.Content
{
    public enum ContentStorageType
    {
        Global = 0,
        Scene,
        Self,
        /// <summary>
        /// Internal is an alias of Global, and both are 0.
        /// </summary>
        Internal = Global
    }

    public enum ContentLoadType
    {
        Xnb = 0,
        Znb,
        Ext
    }
}
