namespace FENREVIA.Content
{
    public enum ContentStorageType
    {
        Global = 0,
        Scene,
        Self
    }

    public enum ContentLoadType
    {
        Xnb = 0,
        Znb,
        Ext
    }
}
