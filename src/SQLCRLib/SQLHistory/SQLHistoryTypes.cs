#region Using Directives


#endregion

namespace SQLCRLib.SQLHistory
{
    /// <summary>
    /// Defines possible SQL History Report types
    /// </summary>
    public enum SQLHistoryTypes
    {
        /// <summary>
        /// Backup report
        /// </summary>
        Backup,

        /// <summary>
        /// Restore report
        /// </summary>
        Restore
    }
}
