namespace SQLCRLib.SQLSnapshot
{
    /// <summary>
    /// Defines what type of snapshot results should be shown.
    /// </summary>
    public enum DetailsType
    {
        // Instance Level Details
        Server_Instance,
        /// <summary>
        /// Instance-level items. The DB_ prefix marks database-level items.
        /// </summary>
        Database,
        Login,
        Server_Role,
        Credential,

        // Database Level Details

        /// <summary>
        /// Database Users
        /// </summary>
        DB_User,
        DB_Db_Role,
        DB_App_Role,
        DB_Schema,

        DB_Table,
        DB_View,
        DB_Column,
        DB_StoredProcedure,
        DB_ViewColumn,

        DB_ViewIndex,
        DB_ViewIndexColumn,
        DB_TableIndexes,
        DB_TableConstraints,
        DB_TableKeys,
        DB_TableTriggers,
        DB_Functions,

        /// <summary>
        /// SQL Agent job items are grouped at the end of the list.
        /// </summary>
        SQLAgent_Job,
        SQLAgent_Job_Step,
        SQLAgent_Jobs_Schedules
    }
}
