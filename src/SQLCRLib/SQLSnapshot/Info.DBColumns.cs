/*
 * Reads every column of one database and emits one record per column, skipping any column whose
 * path the omit store rejects. LoadColumns streams the column list over the main connection. For
 * each kept row it runs a series of single-result lookups over the second connection to fill in
 * type, computed text, full-text, XML, default and rule details. It then marks primary keys by
 * consuming entries that LoadPrimaryKeys put into columns, and hands the record to the audit
 * manager and then the dumper. The command and reader fields live on the shared parent Info, so
 * these loaders must run one at a time.
 */
namespace SQLCRLib.SQLSnapshot
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public partial class Info
    {
        public partial class DBColumns
        {
            /// <summary>
            /// Returns nothing: a kept column leaves only through GenerateTriggerByColumnInfo and
            /// SaveDump. Any exception ends the loop, so rows after the failing one are never read,
            /// while records already handed on stay handed on.
            /// </summary>
            private void LoadColumns()
            {
                // cmdStr is reassigned before every query so that, when something throws, the
                // catch block logs the text of the command that was running.
                string cmdStr = string.Empty;
                // Declared outside the loop so the catch block can still reach the row that was
                // being filled when the exception hit.
                DBColumns.Details detail = null;
                // Prefix shared by every column path: server, a resolved separator, the database
                // name and another resolved separator. Each row appends its schema, table and
                // column to it.
                string originalPath = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815909443);
                string path = originalPath;

                try
                {                   
                    // These reader fields are shared with the other loaders on the parent Info.
                    // SqlClient will not run another command on a connection that still has an
                    // open reader unless multiple active result sets are enabled, so leftovers are
                    // closed first.
                    if (this.serverInfo.MainReader != null)
                        this.serverInfo.MainReader.Close();

                    if (this.serverInfo.VersionReader != null)
                        this.serverInfo.VersionReader.Close();

                    cmdStr = DatabaseManagment.ScriptsDB.GetColumns(this.serverInfo.ServerType, this.databaseName);                   
                    this.serverInfo.cmd = new SqlCommand(cmdStr, this.serverInfo.MainConnection);
                    // CommandTimeout is in seconds, so 600 allows ten minutes for this query;
                    // every lookup below uses the same limit.
                    this.serverInfo.cmd.CommandTimeout = 600;
                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader(CommandBehavior.Default);

                    // MainReader stays open on MainConnection for the whole loop, which is why
                    // every per-column lookup below goes through VersionConnection instead.
                    while (this.serverInfo.MainReader.Read())
                    {
                        detail = new Info.DBColumns.Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;
                        // Only the fields needed to build the path are read before the omit check;
                        // the remaining fields are read only for kept rows.
                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.table_object_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815912896)].ToString();
                        detail.table_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815917355)].ToString();
                        detail.schema_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815912728)].ToString();
                        // Example: server S, database D, schema dbo, table T and column C give the
                        // S/D prefix followed by dbo, T and C, joined by two resolved separators.
                        // PathOmit decides on that full string.
                        path = originalPath + detail.schema_name + StringResolver.ResolveString(-815909427) + detail.table_name + StringResolver.ResolveString(-815909460) + detail.name;
                        if (this.serverInfo.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;
                            detail.column_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917599)].ToString();
                            detail.system_type = this.serverInfo.MainReader[StringResolver.ResolveString(-815917615)].ToString();
                            detail.max_length = this.serverInfo.MainReader[StringResolver.ResolveString(-815917638)].ToString();
                            detail.precision = this.serverInfo.MainReader[StringResolver.ResolveString(-815917653)].ToString();
                            detail.scale = this.serverInfo.MainReader[StringResolver.ResolveString(-815917410)].ToString();
                            detail.collation_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815917669)].ToString();
                            detail.is_nullable = this.serverInfo.MainReader[StringResolver.ResolveString(-815917692)].ToString();
                            detail.is_ansi_padded = this.serverInfo.MainReader[StringResolver.ResolveString(-815917710)].ToString();
                            // is_computed is true only when the column's text equals the resolved
                            // value, ignoring case. Any other text gives false, including the
                            // empty text of a NULL.
                            detail.is_computed = this.serverInfo.MainReader[StringResolver.ResolveString(-815917729)].ToString().Equals(StringResolver.ResolveString(-815917472), StringComparison.OrdinalIgnoreCase);
                            detail.xml_collection_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917747)].ToString();
                            // The rule and default ids stay in locals because they only steer the
                            // lookups further down and are never stored on the record.
                            string rule_object_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917771)].ToString();
                            string default_object_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917794)].ToString();
                            if (detail.is_not_for_replication.Equals(StringResolver.ResolveString(-815917177)) == false)
                                detail.is_not_for_replication = StringResolver.ResolveString(-815912716);

                            detail.is_identity = Info.ToBooleanText(this.serverInfo.MainReader[StringResolver.ResolveString(-815917481)].ToString());
                            // Seed, increment and last value are read only when the identity text
                            // equals one of the two resolved values; otherwise they keep their
                            // empty defaults.
                            if (detail.is_identity.Equals(StringResolver.ResolveString(-815917177)) || detail.is_identity.Equals(StringResolver.ResolveString(-815914217)))
                            {
                                detail.seed_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917499)].ToString();
                                detail.increment_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917518)].ToString();
                                detail.last_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917540)].ToString();
                            }
                            // The raw type value read from MainReader goes into this query, and
                            // the scalar it returns overwrites system_type. If the query yields no
                            // row, ExecuteScalar returns null, ToString throws, and the catch
                            // block ends the whole load.
                            cmdStr = StringResolver.ResolveString(-815912385) + this.databaseName + StringResolver.ResolveString(-815917818) + detail.system_type + StringResolver.ResolveString(-815908926);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            detail.system_type = this.serverInfo.VersionCommand.ExecuteScalar().ToString();
                            this.serverInfo.VersionCommand = null;
                            // RemovePrimaryKey both tests and consumes: a matched entry is removed
                            // from columns, so each primary-key entry can mark at most one column
                            // over the whole load.
                            detail.primary_key = RemovePrimaryKey(detail.table_name , detail.name);
                            cmdStr = StringResolver.ResolveString(-815917859) + this.databaseName + StringResolver.ResolveString(-815917892) + detail.table_object_id + StringResolver.ResolveString(-815917939) + detail.column_id + StringResolver.ResolveString(-815908926);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            // computed_text stays empty when the lookup returns no row. A NULL
                            // value comes back as DBNull, whose text is empty too.
                            object oComputedText = this.serverInfo.VersionCommand.ExecuteScalar();

                            if (oComputedText != null)
                                detail.computed_text = oComputedText.ToString();

                            this.serverInfo.VersionCommand = null;
                            cmdStr = StringResolver.ResolveString(-815912043) + this.databaseName + StringResolver.ResolveString(-815917965) + detail.table_object_id + StringResolver.ResolveString(-815917939) + detail.column_id + StringResolver.ResolveString(-815908926);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            // Only whether a row comes back matters here. Any result, even DBNull,
                            // sets full_text to the resolved value, while no result leaves the
                            // default set in Details.
                            object oFullText = this.serverInfo.VersionCommand.ExecuteScalar();
                            if (oFullText != null)
                                detail.full_text = StringResolver.ResolveString(-815917177);

                            this.serverInfo.VersionCommand = null;
                            cmdStr = StringResolver.ResolveString(-815918022) + this.databaseName + StringResolver.ResolveString(-815918076) + this.databaseName + StringResolver.ResolveString(-815918117) + detail.xml_collection_id + StringResolver.ResolveString(-815918173);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            // Only the first row of this result is used, supplying the XML
                            // namespace name and schema.
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            if (this.serverInfo.VersionReader.Read())
                            {
                                detail.xml_namespace = this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString();
                                detail.xml_namespace_schema = this.serverInfo.VersionReader[StringResolver.ResolveString(-815912728)].ToString();
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            // The default lookup is skipped when default_object_id equals the
                            // resolved value. When it runs and returns several rows, the last one
                            // wins, because each pass overwrites default_constraint.
                            if (default_object_id.Equals(StringResolver.ResolveString(-815913155)) == false)
                            {
                                cmdStr = StringResolver.ResolveString(-815918218) + this.databaseName + StringResolver.ResolveString(-815918259) + default_object_id + StringResolver.ResolveString(-815908926);
                                this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                                this.serverInfo.VersionCommand.CommandTimeout = 600;
                                this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                                while (this.serverInfo.VersionReader.Read())
                                {
                                    detail.default_constraint = this.serverInfo.VersionReader[StringResolver.ResolveString(-815918317)].ToString();
                                }

                                this.serverInfo.VersionCommand = null;
                                this.serverInfo.VersionReader.Close();
                            }

                            // Unlike the default lookup, the rule lookup always runs; with no
                            // matching row, rule and rule_schema stay empty.
                            cmdStr = StringResolver.ResolveString(-815918336) + this.databaseName + StringResolver.ResolveString(-815918388) + this.databaseName + StringResolver.ResolveString(-815918414) + rule_object_id + StringResolver.ResolveString(-815918460);
                            this.serverInfo.VersionCommand = new SqlCommand(cmdStr, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;
                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            if (this.serverInfo.VersionReader.Read())
                            {
                                detail.rule = this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString();
                                detail.rule_schema = this.serverInfo.VersionReader[StringResolver.ResolveString(-815912728)].ToString();
                            }

                            this.serverInfo.VersionCommand = null;
                            this.serverInfo.VersionReader.Close();
                            // cmdStr is reset once this row's lookups are done, so a failure in
                            // the next Read is not logged against the last lookup query.
                            cmdStr = StringResolver.ResolveString(-815913163);

                            // Trigger generation sees the record before the dumper saves it, and
                            // both receive only kept rows whose lookups all succeeded.
                            this.auditManager.GenerateTriggerByColumnInfo(detail);
                            this.dumper.SaveDump(detail);
                        }
                    }
                }
                catch (System.Exception exInfo)
                {
                    // The error text accumulates: the first message is stored as is, and each
                    // later one is appended after a newline. For example, E1 becomes E1, newline,
                    // E2 after a second failure.
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815917571), this.serverInfo.Server, this.databaseName);

                    // detail is null only when the failure came before the first row was read;
                    // otherwise the row in progress is flagged with the error stamp.
                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(exInfo);
                    }
                }

                // The catch block takes every exception, so these closes run after both a full
                // read and a failure. That leaves no reader open on the shared Info for the next
                // loader.
                if (this.serverInfo.MainReader != null)
                    this.serverInfo.MainReader.Close();

                if (this.serverInfo.VersionReader != null)
                    this.serverInfo.VersionReader.Close();
            }           

            /// <summary>
            /// Scans columns linearly, comparing both table and column name case-insensitively,
            /// with no regard to schema. The first match is removed and true returned. Example: if
            /// columns holds (T, Id), RemovePrimaryKey("t", "ID") returns true and empties the
            /// list, and a repeat call returns false.
            /// </summary>
            private bool RemovePrimaryKey(string tableName,string columnName)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i].ColumnName().Equals(columnName, StringComparison.OrdinalIgnoreCase)
                        && columns[i].TableName().Equals(tableName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Returning right after RemoveAt means the index shift caused by the
                        // removal never matters.
                        columns.RemoveAt(i);
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Fills columns with table-and-column pairs for primary keys, the list that
            /// RemovePrimaryKey later consumes. Errors are only traced as warnings and isInvalid is
            /// never set here, so a failed key query just leaves those columns unmarked.
            /// </summary>
            private void LoadPrimaryKeys(List<DBTable.Details> tables, ServerType version)
            {
                // Any reader left on MainConnection by the previous loader has to go before a new
                // command can run there.
                if(this.serverInfo.MainReader != null)
                  this.serverInfo.MainReader.Close();

                // MSSQL2005 gets every key in one query that returns table and column per row.
                // Every other server type is queried table by table, with the table name taken
                // from the passed list.
                if (version == SQLCRLib.ServerType.MSSQL2005)
                {
                    try
                    {
                        string cmdStr = DatabaseManagment.ScriptsDB.GetAllPrimaryKeys(version, this.databaseName);
                        this.serverInfo.cmd = new SqlCommand(cmdStr, this.serverInfo.MainConnection);
                        // 6000 seconds, ten times the per-table limit, because this single query
                        // covers the whole database.
                        this.serverInfo.cmd.CommandTimeout = 6000;
                        this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader(CommandBehavior.Default);
                        while (serverInfo.MainReader.Read())
                        {
                            columns.Add(new ColumnRecord(serverInfo.MainReader[StringResolver.ResolveString(-815918499)].ToString(), serverInfo.MainReader[StringResolver.ResolveString(-815918518)].ToString()));
                        }
                    }
                    catch (System.Exception exSql)
                    {
                        System.Diagnostics.Trace.TraceWarning(this.databaseName + StringResolver.ResolveString(-815912989) + exSql.ToString());
                    }
                    finally
                    {
                        if (this.serverInfo.MainReader != null)
                        this.serverInfo.MainReader.Close();
                    }
                }
                else
                {
                    // Each table has its own try, so a failure on one table is traced and the loop
                    // moves on to the next. A table without a key simply adds nothing.
                    for (int i = 0; i < tables.Count; i++)
                    {
                        try
                        {
                            string cmdStr = DatabaseManagment.ScriptsDB.GetPrimaryKeys(version, this.databaseName, tables[i].name);
                            this.serverInfo.cmd = new SqlCommand(cmdStr, this.serverInfo.MainConnection);
                            this.serverInfo.cmd.CommandTimeout = 600;
                            this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader(CommandBehavior.Default);
                            while (serverInfo.MainReader.Read())
                            {
                                columns.Add(new ColumnRecord(tables[i].name, serverInfo.MainReader[StringResolver.ResolveString(-815918518)].ToString()));
                            }
                        }
                        catch (System.Exception exSql)
                        {
                            System.Diagnostics.Trace.TraceWarning(this.databaseName + StringResolver.ResolveString(-815912989) + exSql.ToString());
                        }
                        finally
                        {
                            // The finally closes this table's reader before the next iteration
                            // opens a new one on the same connection.
                            if (this.serverInfo.MainReader != null)
                                this.serverInfo.MainReader.Close();
                        }
                    }
                }
            }

            /// <summary>
            /// Immutable table and column name pair for one primary-key column. Names are kept as
            /// read; case is ignored only when RemovePrimaryKey compares them.
            /// </summary>
            internal sealed class ColumnRecord
            {
                private readonly string tableName;

                private readonly string columnName;

                public ColumnRecord(string tableName, string columnName)
                {
                    this.tableName = tableName;
                    this.columnName = columnName;
                }

                public string ColumnName()
                {
                    return this.columnName;
                }

                public string TableName()
                {
                    return this.tableName;
                }
            }

            /// <summary>
            /// Plain record for one column, handed to the audit manager and the dumper. Its string
            /// fields start empty, so fields that are never read don't hold null.
            /// </summary>
            public class Details
            {
                public bool isInvalid;
                public bool is_computed;
                public bool primary_key;
                public DetailsType detailsType = DetailsType.DB_Column;
                public string path = string.Empty;
                public string invalid = string.Empty;

                public string server = string.Empty;
                public string db = string.Empty;
                public string database_id = string.Empty;
                public string name = string.Empty;
                public string table_object_id = string.Empty;
                public string table_name = string.Empty;
                public string schema_name = string.Empty;
                public string column_id = string.Empty;
                public string system_type = string.Empty;
                public string max_length = string.Empty;
                public string precision = string.Empty;
                public string scale = string.Empty;
                public string collation_name = string.Empty;
                public string is_nullable = string.Empty;
                public string is_ansi_padded = string.Empty;
                public string computed_text = string.Empty;
                /// <summary>
                /// Starts at a resolved value and is replaced by another only when the full-text
                /// lookup returns a row.
                /// </summary>
                public string full_text = StringResolver.ResolveString(-815912716);
                public string xml_namespace = string.Empty;
                public string xml_namespace_schema = string.Empty;
                public string xml_collection_id = string.Empty;
                public string rule = string.Empty;
                public string rule_schema = string.Empty;
                public string default_constraint = string.Empty;
                public string modify_date = string.Empty;
                public string create_date = string.Empty;
                public string is_identity = string.Empty;
                public string seed_value = string.Empty;
                public string increment_value = string.Empty;
                public string last_value = string.Empty;
                public string is_not_for_replication = StringResolver.ResolveString(-815917177);
            }
        }
    }
}
