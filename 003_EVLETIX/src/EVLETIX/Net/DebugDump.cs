namespace EVLETIX.Net
{
    /// <summary>
    /// EVLETIX Debug Dump
    /// </summary>
    public static class STATIC_DEBUG_DUMP
    {
        /// <summary>
        /// These process-wide mutable fields are shared by every caller.
        /// </summary>
        public static int DumpValue = 0;
        public static string DumpText1 = "";
        public static string DumpText2 = "";
        public static string DumpText3 = "";
    } // end of 'STATIC_DEBUG_DUMP' class declaration
} // end of namespace
