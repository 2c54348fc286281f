namespace SQLCRLib.SQLHistory
{
    /// <summary>
    /// Connection, column, type and log texts of the backup and restore history collectors.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The connection string is Trusted_Connection + server + Connection_Timeout_120.
        /// </summary>
        public const string Trusted_Connection = "Trusted_Connection=True;Server=";
        public const string Connection_Timeout_120 = ";Connection Timeout=120";

        /// <summary>
        /// Object path prefix of history items; {0} is the server.
        /// </summary>
        public const string DbPath = @"{0}\DATABASES\";

        /// <summary>
        /// The database name column of a backup history row.
        /// </summary>
        public const string Name = "database_name";

        public const string SQL_BACKUP = Globals.RESOURCE_NAME_DB_BACKUP;
        public const string SQL_RESTORE = Globals.RESOURCE_NAME_DB_RESTORE;

        /// <summary>
        /// Format of the start date given to the history queries.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Read back with no limit on the length of the values.
        /// </summary>
        public const string ChangeLength = "";

        public const string ServerCollect = "SQL history: server ";
        public const string ErrorWhileCollecting = " failed while collecting: ";
        public const string SQLWriteChangesInFile = "SQL history changes written to ";
        public const string SQLReadChanges = "SQL history changes read from ";
    }
}
