namespace SQLCRLib.DatabaseManagment
{
    /// <summary>
    /// Column names of the DML audit rows returned by the audit procedure; the error query uses
    /// the user, server, database and schema columns too.
    /// </summary>
    public class ScriptsSnapshot
    {
        public const string columnModifyTime = "ModifyTime";
        public const string columnTypeChange = "TypeChange";
        public const string columnGuid = "Guid";
        public const string columnLoginName = "LoginName";
        public const string columnUserName = "UserName";
        public const string columnServerName = "ServerName";
        public const string columnDBName = "DBName";
        public const string columnSchemaName = "SchemaName";
        public const string columnTableName = "TableName";
        public const string columnSysColumnName = "SysColumnName";
        public const string columnSysColumnValue = "SysColumnValue";
        public const string columnColumnValue = "ColumnValue";
        public const string columnIsBulk = "IsBulk";
    }

    /// <summary>
    /// Column names of the DML audit error rows.
    /// </summary>
    public class ScriptsDMLAudit
    {
        public const string columnModifyTime = "ModifyTime";
        public const string columnNumber = "Number";
        public const string columnDescription = "Description";
    }

    /// <summary>
    /// Column names of the main information row of an audited database.
    /// </summary>
    public class ScriptsSnapshotDBMain
    {
        public const string columnName = "Name";
        public const string columnOwner = "Owner";
        public const string columnOwnerIsSysAdmin = "OwnerIsSysAdmin";
        public const string columnCompatibilityLevel = "CompatibilityLevel";
    }

    /// <summary>
    /// Names of the audit objects created in a database.
    /// </summary>
    public class SqlEmp
    {
        /// <summary>
        /// {0} is the audit table name; the result is bare, DropTable adds the brackets.
        /// </summary>
        public const string DMLAuditTableName = "{0}";
    }
}
