using System;

namespace SQLCRLib.ServerSessions.Version1
{
    // This attribute applies to DMLRuleType below, since the region directive sits between them.
    [Serializable]
    #region DML Rule Type to be used in CObjectRule enum

    /// <summary>
    /// Include/exclude rule types for DML audit.
    /// </summary>
    public enum DMLRuleType
    {
        // Basic modes of filtration.
        Include,
        Exclude
    } 

    #endregion

    #region Defines Number of rows replated by DML audit

    /// <summary>
    /// Defines number of rows replated by DML audit.
    /// </summary>
    [Serializable]
    public enum DMLAuditMaximumRows
    {
        /// <summary>
        /// Explicit values keep stored numbers stable if members are reordered.
        /// </summary>
        Row10 = 0,
        Row100 = 1,
        Row1000 = 2,
        RowAll = 3
    } 
    #endregion

    /// <summary>
    /// HTML is 0 and CSV is 1, the same as in Version0.
    /// </summary>
    public enum ReportResultType
    {
        HTML, CSV
    }
}
