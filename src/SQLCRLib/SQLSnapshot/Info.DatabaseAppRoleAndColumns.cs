/*
 * Reads snapshot data for one database from the server: database properties, files, last backups,
 * permissions and extended properties; application roles with their extended properties,
 * securables and, for MSSQL2005, owned schemas; and columns, which are passed on to DML audit
 * trigger generation and to a dumper. Every reader shares the Info object's connections and
 * fields. An outer result set runs on MainConnection through MainReader, while the follow-up
 * queries for each row run on VersionConnection through VersionCommand and VersionReader, so each
 * follow-up reader is closed before the next one opens. Paths found in the omit store are skipped.
 * The role and column readers catch failures, append them to invalid and keep what was read;
 * ReadDatabase lets failures propagate.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using System.Data;
using SQLCRLib;
using DBBuilder;
using System.Diagnostics;

namespace SQLCRLib.SQLSnapshot
{
    #region "Info" Class
    /// <summary>
    /// this object contain all data and detail of all request
    /// </summary>
    public partial class Info
    {
        public partial class Database
        {
            #region Private methods
            /// <summary>
            /// Adds one Details for dbName to lstDb, built from several queries run in sequence on
            /// serverInfo.VersionConnection, each closing its reader before the next opens. path
            /// must already end with its separator, since dbName is appended to it directly.
            /// Nothing here catches exceptions, so a failed query leaves the method at once;
            /// because the add is the last step, lstDb then gets nothing for that database.
            /// </summary>
            private void ReadDatabase(List<Info.Database.Details> lstDb, string path, string dbName)
            {
                Details dbDetail;
                string strSQLCommand = string.Empty;
                string strDBPath;

                strDBPath = path + dbName;
                // An omitted database path returns before any query runs.
                if (serverInfo.omitStore.PathOmit(strDBPath))
                {
                    return;
                }

                // Four names, each given by a resolved string, are never read, and nothing is
                // added for them.
                if (dbName != StringResolver.ResolveString(-815913370) &&
                    dbName != StringResolver.ResolveString(-815913382) &&
                    dbName != StringResolver.ResolveString(-815913391) &&
                    dbName != StringResolver.ResolveString(-815913111))
                {
                    // Database detail
                    dbDetail = new Info.Database.Details();
                    dbDetail.server = serverInfo.Server;
                    dbDetail.name = dbName;
                    dbDetail.path = strDBPath;

                    // A reader left open on the version connection by an earlier call is closed
                    // before the first ExecuteReader here.
                    if (serverInfo.VersionReader != null)
                        serverInfo.VersionReader.Close();

                    // Runs a stored procedure named through the database itself, with dbName also
                    // passed as a VarChar(128) parameter. Only the first row is read, so the
                    // procedure must return at least one row or the column reads below throw.
                    strSQLCommand = StringResolver.ResolveString(-815908910) + dbName + StringResolver.ResolveString(-815913406);
                    serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                    serverInfo.VersionCommand.CommandTimeout = 600;
                    serverInfo.VersionCommand.CommandType = CommandType.StoredProcedure;
                    serverInfo.VersionCommand.Parameters.Add(StringResolver.ResolveString(-815913423), SqlDbType.VarChar, 128);
                    serverInfo.VersionCommand.Parameters[StringResolver.ResolveString(-815913423)].Value = dbName;
                    serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                    serverInfo.VersionReader.Read();

                    dbDetail.database_id = serverInfo.VersionReader[StringResolver.ResolveString(-815913437)].ToString();
                    dbDetail.owner = serverInfo.VersionReader[StringResolver.ResolveString(-815913450)].ToString();
                    dbDetail.compatibility = serverInfo.VersionReader[StringResolver.ResolveString(-815913462)].ToString();
                    // Options arrive as one comma-separated text and are split without trimming,
                    // so a,b gives [a, b] while a, b gives [a, " b"].
                    dbDetail.options = serverInfo.VersionReader[StringResolver.ResolveString(-815913100)].ToString().Split(new char[] { ',' });
                    // The command reference is dropped and the reader closed before the next
                    // command reuses the shared fields.
                    serverInfo.VersionCommand = null;
                    serverInfo.VersionReader.Close();

                    // For MSSQL2005 the query text takes both dbName and database_id; for other
                    // types it takes only database_id. Either way, database_id must already have
                    // been read above.
                    strSQLCommand = (serverInfo.ServerType == ServerType.MSSQL2005) ? StringResolver.ResolveString(-815913538) + dbName + StringResolver.ResolveString(-815913632) + dbDetail.database_id : StringResolver.ResolveString(-815913488) + dbDetail.database_id;
                    serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                    serverInfo.VersionCommand.CommandTimeout = 600;
                    // The single scalar becomes create_date, and modify_date is given the same
                    // value, so the two are always equal for a database.
                    dbDetail.create_date = Info.FormatDateValue(serverInfo.VersionCommand.ExecuteScalar());
                    dbDetail.modify_date = dbDetail.create_date;
                    serverInfo.VersionCommand = null;

                    // A second procedure run in the database; its first row gives the total size
                    // and the available space as text.
                    strSQLCommand = StringResolver.ResolveString(-815908910) + dbName + StringResolver.ResolveString(-815913671);
                    serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                    serverInfo.VersionCommand.CommandTimeout = 600;
                    serverInfo.VersionCommand.CommandType = CommandType.StoredProcedure;
                    serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                    serverInfo.VersionReader.Read();
                    dbDetail.database_size = serverInfo.VersionReader[StringResolver.ResolveString(-815913693)].ToString();
                    dbDetail.database_space_available = serverInfo.VersionReader[StringResolver.ResolveString(-815913713)].ToString();
                    serverInfo.VersionCommand = null;
                    serverInfo.VersionReader.Close();

                    // Every row of this procedure becomes one DatabaseFiles, with its eight
                    // columns passed in the constructor's parameter order; a result with no rows
                    // leaves database_files empty.
                    strSQLCommand = StringResolver.ResolveString(-815908910) + dbName + StringResolver.ResolveString(-815913737);
                    serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                    serverInfo.VersionCommand.CommandTimeout = 600;
                    serverInfo.VersionCommand.CommandType = CommandType.StoredProcedure;
                    serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);

                    while (serverInfo.VersionReader.Read())
                    {
                        dbDetail.database_files.Add(
                            new DatabaseFiles(
                            serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815913760)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815913771)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815913788)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815913804)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815913813)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815913827)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815913842)].ToString()
                            )
                            );
                    }
                    serverInfo.VersionCommand = null;
                    serverInfo.VersionReader.Close();

                    // Each backup row becomes a DatabaseLastBackup, whose constructor rewrites the
                    // type code.
                    strSQLCommand = StringResolver.ResolveString(-815913854) + dbName + StringResolver.ResolveString(-815913970);
                    serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                    serverInfo.VersionCommand.CommandTimeout = 600;
                    serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);

                    while (serverInfo.VersionReader.Read())
                    {
                        dbDetail.last_backup.Add(
                            new DatabaseLastBackup(
                            serverInfo.VersionReader[StringResolver.ResolveString(-815914008)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815914017)].ToString()
                            , serverInfo.VersionReader[StringResolver.ResolveString(-815914037)].ToString()
                            )
                            );
                    }
                    serverInfo.VersionCommand = null;
                    serverInfo.VersionReader.Close();


                    // get all permission
                    if (serverInfo.ServerType == ServerType.MSSQL2005)
                    {
                        strSQLCommand = SQLCRLib.DatabaseManagment.ScriptsDB.GetSelectPermissions(serverInfo.ServerType, dbDetail.name, 0, StringResolver.ResolveString(-815913155));
                        serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                        serverInfo.VersionCommand.CommandTimeout = 600;
                        serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                        while (serverInfo.VersionReader.Read())
                        {
                            // Info.BuildDetailsText turns each permission row into one text entry.
                            dbDetail.permissions.Add(Info.BuildDetailsText(serverInfo.VersionReader));
                        }
                        serverInfo.VersionCommand = null;
                        serverInfo.VersionReader.Close();
                    }

                    // Extended properties are read for every server type, using the same 0 and
                    // resolved name as the permission query; each row's two columns are joined
                    // into one entry.
                    strSQLCommand = Info.BuildVersionSpecificText(dbDetail.name, 0, StringResolver.ResolveString(-815913155), serverInfo.ServerType);
                    serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                    serverInfo.VersionCommand.CommandTimeout = 600;
                    serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                    while (serverInfo.VersionReader.Read())
                    {
                        dbDetail.ext_properties.Add(Info.JoinTwoColumns(serverInfo.VersionReader));
                    }
                    serverInfo.VersionCommand = null;
                    serverInfo.VersionReader.Close();


                    strSQLCommand = StringResolver.ResolveString(-815913163);

                    // Added only after every query above has succeeded.
                    lstDb.Add(dbDetail);
                }
            }
            #endregion

            #region Data Type Classes and Constructors
            /// <summary>
            /// One database file row, with every value kept as the text the server returned.
            /// </summary>
            public class DatabaseFiles
            {
                public string name;
                public string fileid;
                public string filename;
                public string filegroup;
                public string size;
                public string maxsize;
                public string growth;
                public string usage;

                public DatabaseFiles(string name, string fileid, string filename, string filegroup, string size, string maxsize, string growth, string usage)
                {
                    this.name = name;
                    this.fileid = fileid;
                    this.filename = filename;
                    this.filegroup = filegroup;
                    this.size = size;
                    this.maxsize = maxsize;
                    this.growth = growth;
                    this.usage = usage;
                }
            }
            public class DatabaseLastBackup
            {
                public string type;
                public string database_name;
                public string last_backup;

                public DatabaseLastBackup(string type, string database_name, string last_backup)
                {
                    // Three known codes are replaced by matching texts, and any other code leaves
                    // type null; database_name and last_backup are stored as given.
                    if (type == StringResolver.ResolveString(-815913253))
                    {
                        this.type = StringResolver.ResolveString(-815913261);
                    }
                    else if (type == StringResolver.ResolveString(-815913290))
                    {
                        this.type = StringResolver.ResolveString(-815913298);
                    }
                    else if (type == StringResolver.ResolveString(-815913331))
                    {
                        this.type = StringResolver.ResolveString(-815913339);
                    }

                    this.database_name = database_name;
                    this.last_backup = last_backup;
                }
            }
            /// <summary>
            /// Database-level result of ReadDatabase. options stays null until the options column
            /// is split, and the four lists start empty.
            /// </summary>
            public class Details
            {
                public bool isInvalid;
                public DetailsType detailsType = DetailsType.Database;
                public string path = string.Empty;
                public string invalid = string.Empty;

                public string server = string.Empty;
                public string name = string.Empty;
                public string database_id = string.Empty;
                public string owner = string.Empty;
                public string create_date = string.Empty;
                public string modify_date = string.Empty;
                public string compatibility = string.Empty;
                public string database_size = string.Empty;
                public string database_space_available = string.Empty;
                public string[] options;
                public List<DatabaseFiles> database_files = new List<DatabaseFiles>();
                public List<DatabaseLastBackup> last_backup = new List<DatabaseLastBackup>();
                public List<string> permissions = new List<string>();
                public List<string> ext_properties = new List<string>();
            }

            #endregion
        }

        /// <summary>
        /// Reads the application roles of one database through serverInfo; GetDetails picks the
        /// query path by server type, and failures are gathered in isInvalid and invalid.
        /// </summary>
        public class DBAppRole
        {
            #region Data Type Classes and Constructors
            /// <summary>
            /// One application role. default_schema_name and schemas are filled only by
            /// ReadRolesWithSchemas, and database_id holds the same database value for every role.
            /// </summary>
            public class Details
            {
                public bool isInvalid;
                public DetailsType detailsType = DetailsType.DB_App_Role;
                public string path = string.Empty;
                public string invalid = string.Empty;
                public string server = string.Empty;
                public string db = string.Empty;
                public string database_id = string.Empty;
                public string name = string.Empty;
                public string principal_id = string.Empty;
                public string default_schema_name = string.Empty;
                public string create_date = string.Empty;
                public string modify_date = string.Empty;
                public List<string> securables = new List<string>();
                public List<string> schemas = new List<string>();
                public List<string> ext_properties = new List<string>();
            }
            #endregion

            #region Private variables
            private string databaseName;
            private Info serverInfo;
            #endregion

            #region Constructor
            /// <summary>
            /// Stores the shared Info and the database name; no query runs until GetDetails is
            /// called.
            /// </summary>
            public DBAppRole(Info snapshotInfo, string dbname)
            {
                this.serverInfo = snapshotInfo;
                this.databaseName = dbname;
                isInvalid = false;
                invalid = string.Empty;
            }
            #endregion

            #region Public method
            /// <summary>
            /// MSSQL2005 roles also have a default schema and owned schemas, so they use
            /// ReadRolesWithSchemas; every other server type uses ReadRoles.
            /// </summary>
            public List<Details> GetDetails()
            {
                if (serverInfo.ServerType == ServerType.MSSQL2005)
                    return ReadRolesWithSchemas();
                else
                    return ReadRoles();
            }
            #endregion

            #region Private method
            /// <summary>
            /// Set by either reader on failure. invalid is cleared only by the constructor, so
            /// messages from repeated GetDetails calls pile up, one per line.
            /// </summary>
            public bool isInvalid;
            public string invalid = string.Empty;

            /// <summary>
            /// Walks the role rows on the main connection. For each role kept by the omit check, it
            /// runs three follow-up queries on the version connection while the main reader stays
            /// open. It returns the roles gathered, plus a flagged role when a failure interrupts
            /// one.
            /// </summary>
            private List<Details> ReadRoles()
            {
                List<Details> lstDetails = new List<Details>();
                string strSQLCommand = string.Empty;
                string savesql;
                Details details = null;
                // Prefix shared by every role path; each role's name is appended to it.
                string path = serverInfo.Server + StringResolver.ResolveString(-815909088) + databaseName + StringResolver.ResolveString(-815912603);
                string strPath = path;
                try
                {
                    if (serverInfo.MainReader != null) serverInfo.MainReader.Close();
                    if (serverInfo.VersionReader != null) serverInfo.VersionReader.Close();
                    strSQLCommand = DatabaseManagment.ScriptsDB.GetAPPRoles(serverInfo.ServerType, databaseName);
                    serverInfo.cmd = new SqlCommand(strSQLCommand, serverInfo.MainConnection);
                    serverInfo.cmd.CommandTimeout = 600;
                    serverInfo.MainReader = serverInfo.cmd.ExecuteReader(CommandBehavior.Default);
                    // savesql keeps the outer query and is restored at the start of each row, so a
                    // failure while reading the next outer row is logged with that query rather
                    // than with the last follow-up query.
                    savesql = strSQLCommand;
                    while (serverInfo.MainReader.Read())
                    {
                        strSQLCommand = savesql;
                        details = new Details();
                        details.server = serverInfo.Server;
                        details.db = databaseName;
                        details.name = serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();

                        strPath = path + details.name;

                        if (!serverInfo.omitStore.PathOmit(strPath))
                        {
                            details.path = strPath;
                            details.principal_id = serverInfo.MainReader[StringResolver.ResolveString(-815911584)].ToString();
                            // This server type gives no default schema, so it stays empty.
                            details.default_schema_name = string.Empty;
                            details.modify_date = Info.FormatDateValue(serverInfo.MainReader[StringResolver.ResolveString(-815914142)]);
                            details.create_date = Info.FormatDateValue(serverInfo.MainReader[StringResolver.ResolveString(-815914157)]);

                            // get database_id
                            strSQLCommand = DatabaseManagment.ScriptsDB.GetDBID(serverInfo.ServerType, databaseName);
                            serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                            serverInfo.VersionCommand.CommandTimeout = 600;
                            // ExecuteScalar returns null when the query yields no row, and
                            // ToString on it then throws, which ends the whole read through the
                            // catch below.
                            details.database_id = serverInfo.VersionCommand.ExecuteScalar().ToString();
                            serverInfo.VersionCommand = null;

                            // Extended properties of the role are selected by the 4 and the role's
                            // principal_id; each row joins two columns into one entry.
                            strSQLCommand = Info.BuildVersionSpecificText(databaseName, 4, details.principal_id, serverInfo.ServerType);
                            serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                            serverInfo.VersionCommand.CommandTimeout = 600;
                            serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.VersionReader.Read())
                            {
                                details.ext_properties.Add(Info.JoinTwoColumns(serverInfo.VersionReader));
                            }
                            serverInfo.VersionCommand = null;
                            serverInfo.VersionReader.Close();

                            // securables
                            strSQLCommand = Info.GetFallbackValue(databaseName, details.principal_id);
                            // The securables query comes from Info.GetFallbackValue with the
                            // database name and principal_id, and each row goes through
                            // Info.GetEmptyText into one entry.
                            serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                            serverInfo.VersionCommand.CommandTimeout = 600;
                            serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.VersionReader.Read())
                            {
                                details.securables.Add(Info.GetEmptyText(serverInfo.VersionReader));
                            }
                            serverInfo.VersionCommand = null;
                            serverInfo.VersionReader.Close();
                            strSQLCommand = StringResolver.ResolveString(-815913163);

                            lstDetails.Add(details);
                        }
                        // Clearing details after each row keeps the catch from adding a role a
                        // second time, or adding one the omit check skipped, when the failure
                        // comes while reading the next row.
                        details = null;
                    }
                }
                catch (Exception ex)
                {
                    isInvalid = true;
                    // The log entry carries the query text current at the failure and a resolved
                    // category name; the message is appended after a newline if invalid already
                    // holds text.
                    invalid = invalid + (invalid.Length == 0 ? string.Empty : Environment.NewLine) + Info.LogAndFormatError(ex, strSQLCommand, StringResolver.ResolveString(-815912646), serverInfo.Server, databaseName);
                    if (details != null)
                    {
                        // Only a role whose follow-up queries were running is flagged and added,
                        // with its fields filled up to the point of failure.
                        details.isInvalid = true;
                        details.invalid = Info.FormatErrorStamp(ex);
                        lstDetails.Add(details);
                    }
                }
                // Both readers are closed after success and after a failure alike, so serverInfo
                // is ready for the next reader.
                if (serverInfo.MainReader != null) serverInfo.MainReader.Close();
                if (serverInfo.VersionReader != null) serverInfo.VersionReader.Close();

                return lstDetails;

            }


            /********* SQL2005 Database Application Role **************/
            private List<Details> ReadRolesWithSchemas()
            {
                List<Details> lstDetails = new List<Details>();
                string strSQLCommand = string.Empty;
                string savesql;
                Details details = null;
                string path = serverInfo.Server + StringResolver.ResolveString(-815909088) + databaseName + StringResolver.ResolveString(-815912603);
                string strPath;
                try
                {
                    if (serverInfo.MainReader != null) serverInfo.MainReader.Close();
                    if (serverInfo.VersionReader != null) serverInfo.VersionReader.Close();
                    strSQLCommand = DatabaseManagment.ScriptsDB.GetAPPRoles(serverInfo.ServerType, databaseName);
                    serverInfo.cmd = new SqlCommand(strSQLCommand, serverInfo.MainConnection);
                    serverInfo.cmd.CommandTimeout = 600;
                    serverInfo.MainReader = serverInfo.cmd.ExecuteReader(CommandBehavior.Default);
                    savesql = strSQLCommand;

                    while (serverInfo.MainReader.Read())
                    {
                        strSQLCommand = savesql;
                        details = new Details();
                        details.server = serverInfo.Server;
                        details.db = databaseName;
                        details.name = serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();

                        strPath = path + details.name;
                        if (!serverInfo.omitStore.PathOmit(strPath))
                        {
                            details.path = strPath;
                            details.principal_id = serverInfo.MainReader[StringResolver.ResolveString(-815914600)].ToString();
                            // Unlike in ReadRoles, the role row carries a default schema name
                            // here.
                            details.default_schema_name = serverInfo.MainReader[StringResolver.ResolveString(-815911865)].ToString();
                            details.modify_date = Info.FormatDateValue(serverInfo.MainReader[StringResolver.ResolveString(-815913026)]);
                            details.create_date = Info.FormatDateValue(serverInfo.MainReader[StringResolver.ResolveString(-815914651)]);

                            // get database_id
                            strSQLCommand = DatabaseManagment.ScriptsDB.GetDBID(serverInfo.ServerType, databaseName);
                            serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                            serverInfo.VersionCommand.CommandTimeout = 600;
                            details.database_id = serverInfo.VersionCommand.ExecuteScalar().ToString();
                            serverInfo.VersionCommand = null;

                            // schemas owned by the role
                            strSQLCommand = StringResolver.ResolveString(-815911968) + databaseName + StringResolver.ResolveString(-815911994) + details.principal_id;
                            // The schemas query is built from the database name and the role's
                            // principal_id. Each row adds one schema name, and a role that owns
                            // none keeps an empty list.
                            serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                            serverInfo.VersionCommand.CommandTimeout = 600;
                            serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.VersionReader.Read())
                            {
                                details.schemas.Add(serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                            }
                            serverInfo.VersionCommand = null;
                            serverInfo.VersionReader.Close();

                            strSQLCommand = Info.BuildVersionSpecificText(databaseName, 4, details.principal_id, serverInfo.ServerType);
                            serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                            serverInfo.VersionCommand.CommandTimeout = 600;
                            serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.VersionReader.Read())
                            {
                                details.ext_properties.Add(Info.JoinTwoColumns(serverInfo.VersionReader));
                            }
                            serverInfo.VersionCommand = null;
                            serverInfo.VersionReader.Close();

                            // securables
                            strSQLCommand = Info.GetFallbackValue(databaseName, details.principal_id);
                            serverInfo.VersionCommand = new SqlCommand(strSQLCommand, serverInfo.VersionConnection);
                            serverInfo.VersionCommand.CommandTimeout = 600;
                            serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.VersionReader.Read())
                            {
                                details.securables.Add(Info.GetEmptyText(serverInfo.VersionReader));
                            }
                            serverInfo.VersionCommand = null;
                            serverInfo.VersionReader.Close();
                            strSQLCommand = StringResolver.ResolveString(-815913163);

                            lstDetails.Add(details);
                        }
                        // Cleared for the same reason as in ReadRoles, so the catch only ever adds
                        // the role that was being filled.
                        details = null;
                    }
                }
                catch (Exception ex)
                {
                    isInvalid = true;
                    invalid = invalid + (invalid.Length == 0 ? string.Empty : Environment.NewLine) + Info.LogAndFormatError(ex, strSQLCommand, StringResolver.ResolveString(-815912646), serverInfo.Server, databaseName);
                    if (details != null)
                    {
                        details.isInvalid = true;
                        details.invalid = Info.FormatErrorStamp(ex);
                        lstDetails.Add(details);
                    }
                }
                if (serverInfo.MainReader != null) serverInfo.MainReader.Close();
                if (serverInfo.VersionReader != null) serverInfo.VersionReader.Close();



                return lstDetails;

            }
            #endregion
        }

        public partial class DBColumns
        {
            #region Private variables
            private string databaseName;
            private Info serverInfo;
            public bool isInvalid;
            public string invalid = string.Empty;
            private List<ColumnRecord> columns = new List<ColumnRecord>();
            /// <summary>
            /// Every column kept by ReadColumns is handed to auditManager and then to dumper; this
            /// class keeps none of them itself.
            /// </summary>
            private SQLCRLib.DMLAudit.DMLAuditManager auditManager;
            private SqlDumper dumper;
            #endregion

            #region Constructor
            /// <summary>
            /// Only stores its arguments; no query runs until GetDetails is called.
            /// </summary>
            public DBColumns(Info snapshotInfo, string dbname, SQLCRLib.DMLAudit.DMLAuditManager dmlAuditManager, SqlDumper dumper)
            {
                this.serverInfo = snapshotInfo;
                this.databaseName = dbname;
                isInvalid = false;
                invalid = string.Empty;
                this.auditManager = dmlAuditManager;
                this.dumper = dumper;
            }
            #endregion

            #region Public method
            /// <summary>
            /// Primary keys from lstDBTable are loaded only when LSSEnabled is false, and always
            /// before the columns are read. The column read then goes to LoadColumns for MSSQL2005
            /// and to ReadColumns otherwise; nothing is returned to the caller.
            /// </summary>
            public void GetDetails(List<DBTable.Details> lstDBTable)
            {
                // The trace lines around the key load mark its start and end for this server and
                // database.
                Trace.TraceInformation(serverInfo.Server + StringResolver.ResolveString(-815912989) + databaseName + StringResolver.ResolveString(-815917275));
                if (!Globals.RegistryConfiguration.LSSEnabled)
                {
                    LoadPrimaryKeys(lstDBTable, serverInfo.ServerType);
                }
                Trace.TraceInformation(serverInfo.Server + StringResolver.ResolveString(-815912989) + databaseName + StringResolver.ResolveString(-815917324));

                if (serverInfo.ServerType == ServerType.MSSQL2005)
                {
                    this.LoadColumns();
                }
                else
                {
                    this.ReadColumns();
                }

            }
            #endregion

            #region SQL2000 method
            /// <summary>
            /// Reads every column of the database from one result set on the main connection. For
            /// each column whose path is not omitted, it fills a Details object and passes it first
            /// to auditManager.GenerateTriggerByColumnInfo and then to dumper.SaveDump. Nothing is
            /// collected or returned.
            /// </summary>
            private void ReadColumns()
            {
                string strSQLCommand = string.Empty;
                string savesql;
                Details details = null;
                // Path prefix; each column path appends the schema, a separator, the table,
                // another separator and the column name, all taken from the row.
                string path = serverInfo.Server + StringResolver.ResolveString(-815909088) + databaseName + StringResolver.ResolveString(-815909443);
                string strPath = path;

                try
                {
                    if (serverInfo.MainReader != null) serverInfo.MainReader.Close();
                    if (serverInfo.VersionReader != null) serverInfo.VersionReader.Close();
                    strSQLCommand = DatabaseManagment.ScriptsDB.GetColumns(serverInfo.ServerType, databaseName);

                    serverInfo.cmd = new SqlCommand(strSQLCommand, serverInfo.MainConnection);
                    serverInfo.cmd.CommandTimeout = 600;
                    serverInfo.MainReader = serverInfo.cmd.ExecuteReader(CommandBehavior.Default);
                    // Restored at the start of each row for the same reason as in the role
                    // readers, so an error on the outer read is logged with the outer query.
                    savesql = strSQLCommand;

                    while (serverInfo.MainReader.Read())
                    {
                        strSQLCommand = savesql;
                        details = new Details();
                        details.server = serverInfo.Server;
                        details.db = databaseName;
                        details.name = serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        details.table_object_id = serverInfo.MainReader[StringResolver.ResolveString(-815912746)].ToString();
                        details.table_name = serverInfo.MainReader[StringResolver.ResolveString(-815917355)].ToString();
                        details.schema_name = serverInfo.MainReader[StringResolver.ResolveString(-815912728)].ToString();


                        strPath = path + details.schema_name + StringResolver.ResolveString(-815909427) + details.table_name + StringResolver.ResolveString(-815909460) + details.name;
                        if (!serverInfo.omitStore.PathOmit(strPath))
                        {
                            details.path = strPath;
                            details.column_id = serverInfo.MainReader[StringResolver.ResolveString(-815917374)].ToString();
                            details.system_type = serverInfo.MainReader[StringResolver.ResolveString(-815914008)].ToString();
                            details.max_length = serverInfo.MainReader[StringResolver.ResolveString(-815917386)].ToString();
                            details.precision = serverInfo.MainReader[StringResolver.ResolveString(-815917397)].ToString();
                            details.scale = serverInfo.MainReader[StringResolver.ResolveString(-815917410)].ToString();
                            details.collation_name = serverInfo.MainReader[StringResolver.ResolveString(-815917422)].ToString();
                            details.is_nullable = serverInfo.MainReader[StringResolver.ResolveString(-815917438)].ToString();
                            // This result gives no padding flag and no XML collection, so both
                            // stay empty.
                            details.is_ansi_padded = string.Empty;
                            // is_computed is true only when the column text equals a fixed
                            // resolved value, ignoring case.
                            details.is_computed = serverInfo.MainReader[StringResolver.ResolveString(-815917453)].ToString().Equals(StringResolver.ResolveString(-815917472), StringComparison.OrdinalIgnoreCase);
                            details.xml_collection_id = string.Empty;

                            if (!details.is_not_for_replication.Equals(StringResolver.ResolveString(-815917177)))
                            {
                                details.is_not_for_replication = StringResolver.ResolveString(-815912716);
                            }

                            // is_identity holds the text that ToBooleanText returns for the row's
                            // value. Seed, increment and last value are read only when it matches
                            // one of two resolved texts; otherwise they keep their defaults.
                            details.is_identity = Info.ToBooleanText(serverInfo.MainReader[StringResolver.ResolveString(-815917481)].ToString());
                            if (details.is_identity.Equals(StringResolver.ResolveString(-815917177)) || details.is_identity.Equals(StringResolver.ResolveString(-815914217)))
                            {
                                details.seed_value = serverInfo.MainReader[StringResolver.ResolveString(-815917499)].ToString();
                                details.increment_value = serverInfo.MainReader[StringResolver.ResolveString(-815917518)].ToString();
                                details.last_value = serverInfo.MainReader[StringResolver.ResolveString(-815917540)].ToString();
                            }

                            // system_type is assigned again from another column, replacing the
                            // value read above; this second value is the one passed on.
                            details.system_type = serverInfo.MainReader[StringResolver.ResolveString(-815917555)].ToString();
                            // primary_key comes from RemovePrimaryKey for this table and column.
                            details.primary_key = RemovePrimaryKey(details.table_name, details.name);

                            strSQLCommand = StringResolver.ResolveString(-815913163);

                            // Generate DML Audit Trigger script
                            auditManager.GenerateTriggerByColumnInfo(details);

                            // Dump if any changes
                            dumper.SaveDump(details);
                        }

                    }
                }
                catch (Exception er)
                {
                    // The error is appended to invalid as in the role readers. The flagged details
                    // object is not passed to the audit manager or the dumper, and no later row is
                    // read.
                    isInvalid = true;
                    invalid = invalid + (invalid.Length == 0 ? string.Empty : Environment.NewLine) + Info.LogAndFormatError(er, strSQLCommand, StringResolver.ResolveString(-815917571), serverInfo.Server, databaseName);
                    if (details != null)
                    {
                        details.isInvalid = true;
                        details.invalid = Info.FormatErrorStamp(er);
                    }
                }

                // Both readers are closed whether or not the read failed, leaving the shared
                // connections free for the next reader.
                if (serverInfo.MainReader != null) serverInfo.MainReader.Close();
                if (serverInfo.VersionReader != null) serverInfo.VersionReader.Close();

            }
            #endregion
        }
    }
    #endregion
}
