/*
 * Collects the database roles of one database as a list of records, each with its members,
 * extended properties and securables, plus owner and schemas on MSSQL2005. GetDetails picks the
 * reader by server type. Both readers stream the role list over the main connection and, for every
 * role the omit store keeps, run follow-up queries over the second connection while that reader
 * stays open. A failure stops the scan, flags this object and returns what was gathered so far,
 * including the failing role marked invalid. The command and reader fields belong to the shared
 * parent Info.
 */
namespace SQLCRLib.SQLSnapshot
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public partial class Info
    {
        /// <summary>
        /// isInvalid and invalid gather failures across GetDetails calls on one instance; only the
        /// constructor clears them.
        /// </summary>
        public class DBDbRole
        {
            public bool isInvalid;
            public string invalid = string.Empty;
            private string databaseName;
            private Info serverInfo;

            public DBDbRole(Info parent, string dbname)
            {
                this.serverInfo = parent;
                this.databaseName = dbname;
                this.isInvalid = false;
                this.invalid = string.Empty;
            }

            /// <summary>
            /// Only MSSQL2005 takes the 2005 reader; every other ServerType value uses the legacy
            /// reader.
            /// </summary>
            public List<Details> GetDetails()
            {
                if (this.serverInfo.ServerType != SQLCRLib.ServerType.MSSQL2005)
                    return ReadRolesLegacy();
                else
                    return ReadRoles2005();
            }

            /// <summary>
            /// The role name, id and dates come from the main query. Database id, members, extended
            /// properties and securables come from four follow-up queries per kept role.
            /// </summary>
            private List<DBDbRole.Details> ReadRolesLegacy()
            {
                // tempCmd keeps the main query text so each pass can restore cmdStr. A failure in
                // Read is then logged against the query that reader belongs to.
                string tempCmd = null;
                List<DBDbRole.Details> list = new List<DBDbRole.Details>();
                string cmdStr = string.Empty;
                DBDbRole.Details detail = null;
                // Role paths are this prefix plus the role name. For example, server S, database D
                // and role R give S and D joined by resolved separators, followed by R.
                string path = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815912242);
                string originalPath = path;

                try
                {
                    if (this.serverInfo.MainReader != null)
                        this.serverInfo.MainReader.Close();

                    if (this.serverInfo.VersionReader != null)
                        this.serverInfo.VersionReader.Close();

                    cmdStr = DatabaseManagment.ScriptsDB.GetDBRoles(this.serverInfo.ServerType, this.databaseName);
                    this.serverInfo.cmd = new SqlCommand(cmdStr, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;
                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader(CommandBehavior.Default);
                    tempCmd = cmdStr;

                    while (this.serverInfo.MainReader.Read())
                    {
                        cmdStr = tempCmd;
                        detail = new Info.DBDbRole.Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;
                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        path = originalPath + detail.name;
                        // Omitted roles are never added to the list and trigger no follow-up
                        // queries.
                        if (this.serverInfo.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;
                            detail.principal_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815911584)].ToString();
                            detail.modify_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815914142)]);
                            detail.create_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815914157)]);
                            // Runs on VersionConnection because MainReader still holds
                            // MainConnection for the rest of the loop. A null scalar makes
                            // ToString throw, which ends the scan through the catch block.
                            cmdStr = DatabaseManagment.ScriptsDB.GetDBID(this.serverInfo.ServerType, this.databaseName);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            detail.database_id = this.serverInfo.VersionCommand.ExecuteScalar().ToString();
                            this.serverInfo.VersionCommand = null;
                            // The database name is bracket-escaped and the role name converted to
                            // a T-SQL literal before they are spliced into the member query.
                            cmdStr = StringResolver.ResolveString(-815912043) + Info.EscapeBracketedName(this.databaseName) + StringResolver.ResolveString(-815911673) + Info.EscapeBracketedName(this.databaseName) + StringResolver.ResolveString(-815911708) + Info.EscapeBracketedName(this.databaseName) + StringResolver.ResolveString(-815912280) + DatabaseManagment.ScriptsDB.ConverToTSQLString(detail.name) + StringResolver.ResolveString(-815908926);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.serverInfo.VersionReader.Read())
                            {
                                detail.members.Add(serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            // Each follow-up reader is closed before the next one opens, because
                            // they all share VersionConnection.
                            cmdStr = Info.BuildVersionSpecificText(this.databaseName, 4, detail.principal_id, this.serverInfo.ServerType);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.VersionReader.Read())
                            {
                                // Each extended-property row becomes one string through
                                // JoinTwoColumns; no rows leaves the list empty.
                                detail.ext_properties.Add(Info.JoinTwoColumns(this.serverInfo.VersionReader));
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            cmdStr = Info.GetFallbackValue(this.databaseName, detail.principal_id);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.VersionReader.Read())
                            {
                                detail.securables.Add(Info.GetEmptyText(serverInfo.VersionReader));
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            // cmdStr is reset only after all of this role's queries succeeded,
                            // just before the role is added.
                            cmdStr = StringResolver.ResolveString(-815913163);
                            list.Add(detail);
                        }                        
                    }

                }
                catch (System.Exception exInfo)
                {
                    // Any exception ends the scan: rows after the failing one are lost, while
                    // roles already in list stay. The error text grows by one line per failure,
                    // with no newline before the first.
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815912358), this.serverInfo.Server, this.databaseName);

                    // The role in progress is added flagged, so the caller can see which role
                    // failed along with whatever lists were filled before the failure. When the
                    // main query itself failed, detail is null and only this object is flagged.
                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(exInfo);
                        list.Add(detail);
                    }
                }

                if (this.serverInfo.MainReader != null)
                    this.serverInfo.MainReader.Close();

                if (this.serverInfo.VersionReader != null)
                    this.serverInfo.VersionReader.Close();

                // Empty when the database has no roles, when all of them were omitted, or when the
                // main query failed.
                return list;
            }

            /// <summary>
            /// Same flow as the legacy reader, except that principal id and dates come from other
            /// columns, the owner is resolved by a separate scalar, and a schemas list is added.
            /// </summary>
            private List<DBDbRole.Details> ReadRoles2005()
            {
                string tempCmd = null;
                List<DBDbRole.Details> list = new List<DBDbRole.Details>();
                string cmdStr = string.Empty;
                DBDbRole.Details detail = null;
                string path = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815912242);
                string originalPath = path;

                try
                {
                    if (this.serverInfo.MainReader != null)
                        this.serverInfo.MainReader.Close();

                    if (this.serverInfo.VersionReader != null)
                        this.serverInfo.VersionReader.Close();

                    cmdStr = DatabaseManagment.ScriptsDB.GetDBRoles(this.serverInfo.ServerType, this.databaseName);
                    this.serverInfo.cmd = new SqlCommand(cmdStr, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;
                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader(CommandBehavior.Default);
                    tempCmd = cmdStr;
                    
                    while (serverInfo.MainReader.Read())
                    {
                        cmdStr = tempCmd;
                        detail = new Info.DBDbRole.Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;
                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        path = originalPath + detail.name;

                        if (this.serverInfo.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;
                            detail.principal_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815914600)].ToString();
                            // The owner lookup uses its own SqlCommand rather than VersionCommand.
                            // It returns only a scalar, so no reader stays open on
                            // VersionConnection.
                            cmdStr = StringResolver.ResolveString(-815912385) + this.databaseName + StringResolver.ResolveString(-815912412) + this.serverInfo.MainReader[StringResolver.ResolveString(-815912464)].ToString();
                            SqlCommand ownerCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            ownerCommand.CommandTimeout = 600;
                            detail.owner = ownerCommand.ExecuteScalar().ToString();
                            detail.modify_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815913026)]);
                            detail.create_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815914651)]);
                            cmdStr = DatabaseManagment.ScriptsDB.GetDBID(this.serverInfo.ServerType, this.databaseName);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            detail.database_id = this.serverInfo.VersionCommand.ExecuteScalar().ToString();
                            this.serverInfo.VersionCommand = null;
                            // Schemas are looked up by principal id; each row adds one name.
                            cmdStr = StringResolver.ResolveString(-815911968) + this.databaseName + StringResolver.ResolveString(-815911994) + detail.principal_id;
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.serverInfo.VersionReader.Read())
                            {
                                detail.schemas.Add(this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            // Members are found by principal id here, whereas the legacy reader
                            // looks them up by the escaped role name.
                            cmdStr = StringResolver.ResolveString(-815912043) + this.databaseName + StringResolver.ResolveString(-815912065) + this.databaseName + StringResolver.ResolveString(-815912490) + detail.principal_id;
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);

                            while (this.serverInfo.VersionReader.Read())
                            {
                                detail.members.Add(this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            // The extended-property and securable queries are built by the same
                            // Info helpers as in the legacy reader, so both readers fill these
                            // lists the same way.
                            cmdStr = Info.BuildVersionSpecificText(this.databaseName, 4, detail.principal_id, this.serverInfo.ServerType);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.serverInfo.VersionReader.Read())
                            {
                                detail.ext_properties.Add(Info.JoinTwoColumns(this.serverInfo.VersionReader));
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            cmdStr = Info.GetFallbackValue(this.databaseName, detail.principal_id);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.serverInfo.VersionReader.Read())
                            {
                                detail.securables.Add(Info.GetEmptyText(this.serverInfo.VersionReader));
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            cmdStr = StringResolver.ResolveString(-815913163);
                            list.Add(detail);
                        }                        
                    }
                }
                catch (System.Exception exInfo)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815912358), this.serverInfo.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(exInfo);
                        list.Add(detail);
                    }
                }

                if (this.serverInfo.MainReader != null)
                    this.serverInfo.MainReader.Close();

                if (this.serverInfo.VersionReader != null)
                    this.serverInfo.VersionReader.Close();

                return list;
            }

            /// <summary>
            /// Record for one role. The four lists start empty and gain one entry per row of their
            /// lookup, so an empty list without isInvalid means the lookup found nothing.
            /// </summary>
            public class Details
            {
                public bool isInvalid;
                public DetailsType detailsType = DetailsType.DB_Db_Role;
                public string path = string.Empty;
                public string invalid = string.Empty;

                public string server = string.Empty;
                public string db = string.Empty;
                public string database_id = string.Empty;
                public string name = string.Empty;
                public string principal_id = string.Empty;
                public string owner = string.Empty;
                public string create_date = string.Empty;
                public string modify_date = string.Empty;

                public List<string> ext_properties = new List<string>();
                public List<string> securables = new List<string>();
                public List<string> schemas = new List<string>();
                public List<string> members = new List<string>();
            }
        }
    }
}
