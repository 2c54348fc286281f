namespace SQLCRLib.ServerSessions.Version0
{
    /// <summary>
    /// DML Rule Type to be used in CObjectRule enum
    /// </summary>
    public enum DMLRuleType
    {
        /// <summary>
        /// Unlike Version1, these values have implicit numbers and no Serializable attribute.
        /// </summary>
        Include,
        Exclude
    }

    /// <summary>
    /// Defines number of rows replated by DML audit
    /// </summary>
    public enum DMLAuditMaximumRows
    {
        /// <summary>
        /// Values follow declaration order, 0 to 3, matching the explicit values in Version1.
        /// </summary>
        Row10,
        Row100,
        Row1000,
        RowAll
    };

    public enum ReportResultType
    {
        HTML, CSV
    };
}
