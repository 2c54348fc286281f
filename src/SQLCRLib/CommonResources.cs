/*
 * Exposes six named resource strings as static read-only properties. Five delegate to
 * ResourceStrings, which looks each key up through a lazily created ResourceManager using the
 * culture set by SetResourceCulture. The audit-trace-disable text comes from Resources2. Each
 * access performs a fresh lookup.
 */
namespace SQLCRLib
{
    /// <summary>
    /// Resources
    /// </summary>
    public static class CommonResources
    {
        /// <summary>
        /// SqlcrDb2000.sql
        /// </summary>
        public static string SqlcrDb2000Sql
        {
            get { return ResourceStrings.GetSqlcrDb2000Sql(); }
        }

        public static string STR_DEFAULT_PATH_LOG_2000
        {
            get { return ResourceStrings.GetDefaultPathLog2000(); }
        }

        public static string Tracename
        {
            get { return ResourceStrings.GetTracename(); }
        }

        public static string Tracefiltername
        {
            get { return ResourceStrings.GetTracefilterName(); }
        }

        public static string SelectGETUTCDATEAsDateutsGETDATEAsDate
        {
            get { return ResourceStrings.GetSelectGetUtcDateAsDate(); }
        }

        public static string STR_AUDIT_TRACE_DISABLE
        {
            get { return Resources2.GetMessage22(); }
        }
    }
}
