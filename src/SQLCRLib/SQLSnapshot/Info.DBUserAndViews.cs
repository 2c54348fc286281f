/*
 * Reads database users, views and view columns from a SQL Server catalog into flat Details
 * records, one per object. Each loader runs one listing query on the shared Info's MainConnection.
 * While reading that listing, it runs follow-up queries for each row on VersionConnection through
 * VersionCommand and VersionReader, which also live on Info and are shared by every loader. Rows
 * whose built path is matched by omitStore.PathOmit are dropped before any follow-up query runs.
 * An exception ends the scan: the loader marks itself invalid, appends a logged message, keeps the
 * records already collected plus the current one if any, and closes both shared readers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        #region DBUser
        public partial class DBUser
        {
            /// <summary>
            /// Returns one Details for each listed user that passes the omit filter. Each record is
            /// filled from the listing row plus five follow-up queries run in a fixed order:
            /// database id, schemas, roles, ext_properties and securables. Errors are recorded on
            /// this object instead of being thrown, so callers must check isInvalid after the call.
            /// </summary>
            private List<Details> LoadUsers2005()
            {
                List<Details> d = new List<Details>();
                string sql = String.Empty;
                // detail is declared outside the try so the catch can still reach the record that
                // was being filled when the error occurred.
                Details detail = null;
                // path is the prefix shared by every user in this database. It is server +
                // resolved text + database name + resolved text, and each user's path_test appends
                // the user name between two further resolved pieces.
                string path = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + databaseName + StringResolver.ResolveString(-815911559);
                string path_test = path;

                try
                {
                    // Closes any reader a previous loader left open on the same Info. A
                    // SqlConnection with an open reader rejects new commands, so the ExecuteReader
                    // calls below would fail without this.
                    if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                    if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                    #region list users (sql)
                    // The listing SQL depends on ServerType. The column names read below must
                    // therefore match whatever ScriptsDB returns for that type.
                    sql = ScriptsDB.GetDBUsers(this.serverInfo.ServerType, databaseName);

                    this.serverInfo.cmd = new SqlCommand(sql, this.serverInfo.MainConnection);
                    // CommandTimeout is in seconds, so each statement may run for up to ten
                    // minutes before SqlClient aborts it. Every follow-up command below gets the
                    // same limit.
                    this.serverInfo.cmd.CommandTimeout = 600;

                    // MainReader stays open for the whole loop. MainConnection is therefore busy,
                    // and every per-user query has to go through VersionConnection.
                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader();
                    #endregion

                    // listSql keeps the listing text so sql can be reset to it at the top of each
                    // row. sql always holds the statement in flight, which the catch passes to
                    // LogAndFormatError.
                    string listSql = sql;

                    while (this.serverInfo.MainReader.Read())
                    {
                        sql = listSql;
                        detail = new Details();
                        detail.db = this.databaseName;
                        detail.server = this.serverInfo.Server;

                        // Only the name is read before the omit test, because the path needs
                        // nothing else. An omitted user costs no follow-up queries.
                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();

                        path_test = path + StringResolver.ResolveString(-815908910) + detail.name + StringResolver.ResolveString(-815908918);

                        // An omitted user is skipped with continue: it is neither added to d nor
                        // given a path.
                        if (this.serverInfo.omitStore.PathOmit(path_test))
                        {
                            continue;
                        }

                        detail.path = path_test;

                        detail.principal_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815914600)].ToString();
                        detail.default_schema_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815911865)].ToString();
                        // Dates pass through Info.FormatDateValue so they are stored as text, like
                        // every other Details field.
                        detail.modify_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815911891)]);
                        detail.create_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815914651)]);

                        sql = StringResolver.ResolveString(-815911909) + databaseName + StringResolver.ResolveString(-815908926);

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;
                        // ExecuteScalar returns null when the query yields no row. ToString would
                        // then throw into the catch, which ends the scan and records this user as
                        // invalid.
                        detail.database_id = this.serverInfo.VersionCommand.ExecuteScalar().ToString();
                        // The scalar query opens no reader, so only the command reference is
                        // dropped here. The reader-based queries below also close VersionReader
                        // before the connection is reused.
                        this.serverInfo.VersionCommand = null;

                        #region schemas (sql)
                        // Schemas are selected by the user's principal_id, so principal_id must be
                        // read from the listing before this point.
                        sql = StringResolver.ResolveString(-815911968) + databaseName + StringResolver.ResolveString(-815911994) + detail.principal_id;

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;
                        this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                        while (this.serverInfo.VersionReader.Read())
                        {
                            detail.schemas.Add(this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                        }

                        this.serverInfo.VersionCommand = null;
                        // VersionReader must be closed before the next ExecuteReader on
                        // VersionConnection, or the roles query would fail.
                        this.serverInfo.VersionReader.Close();
                        #endregion

                        #region roles (sql)
                        sql = StringResolver.ResolveString(-815912043) + databaseName + StringResolver.ResolveString(-815912065) + databaseName + StringResolver.ResolveString(-815912125) + detail.principal_id;

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;
                        this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                        while (this.serverInfo.VersionReader.Read())
                        {
                            detail.roles.Add(this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                        }

                        this.serverInfo.VersionCommand = null;
                        this.serverInfo.VersionReader.Close();
                        #endregion

                        #region ext_properties (sql)
                        // The text comes from Info.BuildVersionSpecificText with the database
                        // name, the literal 4, the principal id and the server type. Each result
                        // row is reduced to one string by Info.JoinTwoColumns.
                        sql = Info.BuildVersionSpecificText(databaseName, 4, detail.principal_id, this.serverInfo.ServerType);

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;
                        this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                        while (this.serverInfo.VersionReader.Read())
                        {
                            detail.ext_properties.Add(Info.JoinTwoColumns(this.serverInfo.VersionReader));
                        }

                        this.serverInfo.VersionCommand = null;
                        this.serverInfo.VersionReader.Close();
                        #endregion

                        #region security (sql)
                        sql = Info.GetFallbackValue(databaseName, detail.principal_id);

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;
                        this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                        while (this.serverInfo.VersionReader.Read())
                        {
                            // Each securables row becomes one list entry through
                            // Info.GetEmptyText.
                            detail.securables.Add(Info.GetEmptyText(this.serverInfo.VersionReader));
                        }

                        this.serverInfo.VersionCommand = null;
                        this.serverInfo.VersionReader.Close();
                        #endregion

                        // Once the user is complete, sql is set to a resolved text. An error
                        // raised by the next MainReader.Read is then logged with that text instead
                        // of with the last follow-up query.
                        sql = StringResolver.ResolveString(-815913163);
                        // A user is added here only after all its follow-up queries succeed. On
                        // failure the catch adds the partly filled record itself.
                        d.Add(detail);
                    }
                }
                catch (Exception err)
                {
                    // The flag and message accumulate across calls and are never cleared here.
                    // Each new message is joined with a newline only when text already exists: ""
                    // then A gives "A", and a later B gives "A" + NewLine + "B".
                    this.isInvalid = true;
                    this.invalid = this.invalid + ((this.invalid.Length == 0) ? String.Empty : Environment.NewLine) + Info.LogAndFormatError(err, sql, StringResolver.ResolveString(-815911845), this.serverInfo.Server, this.databaseName);

                    // detail is null only when the failure came before the first row was read, for
                    // example in the listing query. Otherwise the current, partly filled record is
                    // kept, marked invalid, and given its own stamp from Info.FormatErrorStamp.
                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(err);
                        d.Add(detail);
                    }
                }

                // These closes run after both success and failure, so the next loader finds no
                // reader open on the shared Info.
                if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                return d;
            }

            /// <summary>
            /// Flat record for one database user. Scalar fields start as String.Empty and lists
            /// start empty, so fields not reached before an error read as empty, not null, and
            /// lists can be enumerated without checks.
            /// </summary>
            public class Details
            {
                public bool isInvalid = false;
                /// <summary>
                /// detailsType is fixed for each record class, which lets consumers of mixed
                /// records tell users, views and view columns apart.
                /// </summary>
                public DetailsType detailsType = DetailsType.DB_User;
                public string path = String.Empty;
                public string invalid = String.Empty;
                public string server = String.Empty;
                public string name = String.Empty;
                public string db = String.Empty;
                public string database_id = String.Empty;
                public string principal_id = String.Empty;
                public string default_schema_name = String.Empty;
                public string create_date = String.Empty;
                public string modify_date = String.Empty;
                /// <summary>
                /// Each list entry is one row of the matching follow-up query, already reduced to a
                /// single string.
                /// </summary>
                public List<string> ext_properties = new List<string>();
                public List<string> securables = new List<string>();
                public List<string> schemas = new List<string>();
                public List<string> roles = new List<string>();
            }
        }
        #endregion
        #region DBView
        /// <summary>
        /// Loads the views of one database through the shared Info. The constructor only stores the
        /// Info and the database name; no query runs until GetDetails.
        /// </summary>
        public class DBView
        {
            private string databaseName;
            private Info serverInfo;

            /// <summary>
            /// These public fields report loader-level failures. They accumulate over repeated
            /// GetDetails calls on the same instance.
            /// </summary>
            public bool isInvalid = false;
            public string invalid = String.Empty;

            /// <summary>
            /// infoC's connections are used by the loaders without checks. SqlCommand requires an
            /// open connection, so both must be open before GetDetails is called.
            /// </summary>
            public DBView(Info infoC, string dbname)
            {
                this.serverInfo = infoC;
                this.databaseName = dbname;
                this.isInvalid = false;
                this.invalid = String.Empty;
            }

            /// <summary>
            /// Only MSSQL2005 gets the extended loader with its permission query for each view.
            /// Every other ServerType takes LoadViews, which leaves the four option fields and the
            /// permissions list empty.
            /// </summary>
            public List<Details> GetDetails()
            {
                if (this.serverInfo.ServerType == ServerType.MSSQL2005)
                {
                    return LoadViewsExtended();
                }
                else
                {
                    return LoadViews();
                }
            }

            /// <summary>
            /// Runs a single listing query with no follow-ups, so VersionConnection is never used.
            /// It still closes VersionReader at the start and end, leaving Info in the same state
            /// as the other loaders.
            /// </summary>
            private List<Details> LoadViews()
            {
                List<Details> d = new List<Details>();
                string sql = String.Empty;
                Details detail = null;
                // Views and view columns share this prefix. A column path is its view's path plus
                // one more resolved piece and the column name.
                string path = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815909525);
                string path_test = path;

                try
                {
                    if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                    if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                    #region list views (sql)
                    sql = ScriptsDB.GetView(this.serverInfo.ServerType, this.databaseName);

                    this.serverInfo.cmd = new SqlCommand(sql, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;

                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader();
                    #endregion

                    string listSql = sql;

                    while (this.serverInfo.MainReader.Read())
                    {
                        sql = listSql;
                        detail = new Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;

                        // Both the name and the schema are read before the omit test, because the
                        // path is prefix + schema + a resolved piece + name.
                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.schema_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815912728)].ToString();

                        path_test = path + detail.schema_name + StringResolver.ResolveString(-815909427) + detail.name;

                        if (this.serverInfo.omitStore.PathOmit(path_test))
                        {
                            continue;
                        }

                        detail.path = path_test;

                        detail.view_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815912746)].ToString();
                        detail.schema_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815911584)].ToString();
                        detail.modify_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815912753)]);
                        detail.create_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815912767)]);
                        // The listing used for non-2005 servers supplies none of these four
                        // values, so they are set to empty, which matches the field defaults.
                        detail.encrypted = String.Empty;
                        detail.uses_ansi_nulls = String.Empty;
                        detail.uses_quoted_indentifier = String.Empty;
                        detail.is_schema_bound = String.Empty;

                        sql = StringResolver.ResolveString(-815913163);
                        d.Add(detail);
                    }
                }
                catch (Exception err)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + ((this.invalid.Length == 0) ? String.Empty : Environment.NewLine) + Info.LogAndFormatError(err, sql, StringResolver.ResolveString(-815917190), this.serverInfo.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(err);
                        d.Add(detail);
                    }
                }

                if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                return d;
            }

            /// <summary>
            /// Follows the same flow as LoadViews, but also reads the four view option columns. For
            /// each kept view it then runs one permissions query on VersionConnection, keyed by
            /// view_id.
            /// </summary>
            private List<Details> LoadViewsExtended()
            {
                List<Details> d = new List<Details>();
                string sql = String.Empty;
                Details detail = null;
                string path = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815909525);
                string path_test = path;

                try
                {
                    if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                    if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                    #region list views (sql)
                    sql = ScriptsDB.GetView(this.serverInfo.ServerType, this.databaseName);

                    this.serverInfo.cmd = new SqlCommand(sql, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;

                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader();
                    #endregion

                    string listSql = sql;

                    while (this.serverInfo.MainReader.Read())
                    {
                        sql = listSql;
                        detail = new Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;

                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.schema_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815912728)].ToString();

                        path_test = path + detail.schema_name + StringResolver.ResolveString(-815909427) + detail.name;

                        if (this.serverInfo.omitStore.PathOmit(path_test))
                        {
                            continue;
                        }

                        detail.path = path_test;

                        // view_id and schema_id are read through different resolved column names
                        // than in LoadViews. Each loader depends on the listing shape
                        // ScriptsDB.GetView gives for its server type.
                        detail.view_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815912896)].ToString();
                        detail.schema_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815912678)].ToString();
                        detail.modify_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815913026)]);
                        detail.create_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815914651)]);
                        detail.encrypted = this.serverInfo.MainReader[StringResolver.ResolveString(-815917210)].ToString();
                        detail.uses_ansi_nulls = this.serverInfo.MainReader[StringResolver.ResolveString(-815912912)].ToString();
                        detail.uses_quoted_indentifier = this.serverInfo.MainReader[StringResolver.ResolveString(-815917226)].ToString();
                        detail.is_schema_bound = this.serverInfo.MainReader[StringResolver.ResolveString(-815917253)].ToString();

                        #region object permission (sql)
                        // The permission query is built from view_id, so view_id must be read from
                        // the listing first.
                        sql = ScriptsDB.GetSelectPermissions(this.serverInfo.ServerType, this.databaseName, 1, detail.view_id);

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;
                        this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                        while (this.serverInfo.VersionReader.Read())
                        {
                            // Each permission row is reduced to one string by
                            // Info.BuildDetailsText.
                            detail.permissions.Add(Info.BuildDetailsText(this.serverInfo.VersionReader));
                        }

                        this.serverInfo.VersionCommand = null;
                        // Closing the reader frees VersionConnection for the next view's
                        // permission query.
                        this.serverInfo.VersionReader.Close();
                        #endregion

                        sql = StringResolver.ResolveString(-815913163);
                        d.Add(detail);
                    }
                }
                catch (Exception err)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + ((this.invalid.Length == 0) ? String.Empty : Environment.NewLine) + Info.LogAndFormatError(err, sql, StringResolver.ResolveString(-815917190), this.serverInfo.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(err);
                        d.Add(detail);
                    }
                }

                if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                return d;
            }

            /// <summary>
            /// Record for one view. encrypted, uses_ansi_nulls, uses_quoted_indentifier,
            /// is_schema_bound and permissions are filled only by LoadViewsExtended.
            /// </summary>
            public class Details
            {
                public bool isInvalid = false;
                public DetailsType detailsType = DetailsType.DB_View;
                public string path = String.Empty;
                public string invalid = String.Empty;
                public string server = String.Empty;
                public string db = String.Empty;
                public string database_id = String.Empty;
                public string name = String.Empty;
                public string view_id = String.Empty;
                public string schema_id = String.Empty;
                public string create_date = String.Empty;
                public string modify_date = String.Empty;
                public string schema_name = String.Empty;
                public string encrypted = String.Empty;
                public string uses_ansi_nulls = String.Empty;
                public string uses_quoted_indentifier = String.Empty;
                public string is_schema_bound = String.Empty;
                public List<string> permissions = new List<string>();
            }
        }
        #endregion
        #region DBViewColumn
        /// <summary>
        /// Loads every column of every view in one database, one record per column, through the
        /// shared Info. As with DBView, ServerType picks between a listing-only loader and an
        /// extended loader with follow-up queries for each column.
        /// </summary>
        public class DBViewColumn
        {
            private string databaseName;
            private Info serverInfo;

            public bool isInvalid = false;
            public string invalid = String.Empty;

            public DBViewColumn(Info infoC, string dbname)
            {
                this.serverInfo = infoC;
                this.databaseName = dbname;
                this.isInvalid = false;
                this.invalid = String.Empty;
            }

            public List<Details> GetDetails()
            {
                if (this.serverInfo.ServerType == ServerType.MSSQL2005)
                {
                    return LoadColumnsExtended();
                }
                else
                {
                    return LoadColumns();
                }
            }

            #region LoadColumns
            /// <summary>
            /// Runs one listing query with no follow-ups. Identity values are read only for
            /// identity columns, and is_ansi_padded and xml_collection_id, which this listing does
            /// not supply, are set to empty.
            /// </summary>
            private List<Details> LoadColumns()
            {
                List<Details> d = new List<Details>();
                string sql = String.Empty;
                Details detail = null;
                string path = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815909525);
                string path_test = path;

                try
                {
                    if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                    if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                    #region list view columns (sql)
                    sql = ScriptsDB.GetDBViewColumns(this.serverInfo.ServerType, this.databaseName);

                    this.serverInfo.cmd = new SqlCommand(sql, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;

                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader();
                    #endregion

                    string listSql = sql;

                    while (this.serverInfo.MainReader.Read())
                    {
                        sql = listSql;
                        detail = new Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;

                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.view_object_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815912746)].ToString();
                        detail.view_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815918698)].ToString();
                        detail.schema_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815912728)].ToString();

                        // For schema s, view v and column c the path is prefix + s + piece + v +
                        // piece2 + c, where the pieces are resolved texts. The view's own path is
                        // therefore a leading part of it.
                        path_test = path + detail.schema_name + StringResolver.ResolveString(-815909427) + detail.view_name + StringResolver.ResolveString(-815909460) + detail.name;

                        if (this.serverInfo.omitStore.PathOmit(path_test))
                        {
                            continue;
                        }

                        detail.path = path_test;

                        detail.column_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917374)].ToString();
                        detail.system_type = this.serverInfo.MainReader[StringResolver.ResolveString(-815914008)].ToString();
                        detail.max_length = this.serverInfo.MainReader[StringResolver.ResolveString(-815917386)].ToString();
                        detail.precision = this.serverInfo.MainReader[StringResolver.ResolveString(-815917397)].ToString();
                        detail.scale = this.serverInfo.MainReader[StringResolver.ResolveString(-815917410)].ToString();
                        detail.collation_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815917422)].ToString();
                        detail.is_nullable = this.serverInfo.MainReader[StringResolver.ResolveString(-815917438)].ToString();
                        detail.is_ansi_padded = String.Empty;
                        // is_computed is normalized by Info.ToBooleanText, so the extended loader
                        // can later compare it against a single resolved value.
                        detail.is_computed = Info.ToBooleanText(this.serverInfo.MainReader[StringResolver.ResolveString(-815917453)].ToString());
                        detail.xml_collection_id = String.Empty;

                        if (!detail.is_not_for_replication.Equals(StringResolver.ResolveString(-815917177)))
                        {
                            detail.is_not_for_replication = StringResolver.ResolveString(-815912716);
                        }

                        detail.is_identity = this.serverInfo.MainReader[StringResolver.ResolveString(-815917481)].ToString();

                        // Seed, increment and last value are read only when is_identity equals one
                        // of two resolved values. Otherwise they stay empty.
                        if (detail.is_identity.Equals(StringResolver.ResolveString(-815917177)) || detail.is_identity.Equals(StringResolver.ResolveString(-815914217)))
                        {
                            detail.seed_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917499)].ToString();
                            detail.increment_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917518)].ToString();
                            detail.last_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917540)].ToString();
                        }

                        detail.system_type = this.serverInfo.MainReader[StringResolver.ResolveString(-815917555)].ToString();

                        // As in the other loaders, sql leaves the follow-up text before the next
                        // MainReader.Read, so errors in the listing itself are not logged under a
                        // column query.
                        sql = StringResolver.ResolveString(-815913163);
                        d.Add(detail);
                    }
                }
                catch (Exception err)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + ((this.invalid.Length == 0) ? String.Empty : Environment.NewLine) + Info.LogAndFormatError(err, sql, StringResolver.ResolveString(-815918714), this.serverInfo.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(err);
                        d.Add(detail);
                    }
                }

                if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                return d;
            }
            #endregion

            #region LoadColumnsExtended
            /// <summary>
            /// For each kept column, reads the extra listing columns and then runs follow-up
            /// queries on VersionConnection in a fixed order: data type, computed text (computed
            /// columns only), fulltext, xml collection, default constraint (only when
            /// default_cnst_id differs from a resolved value) and rule. Every reader is closed
            /// before the next query opens one.
            /// </summary>
            private List<Details> LoadColumnsExtended()
            {
                List<Details> d = new List<Details>();
                string sql = String.Empty;
                Details detail = null;
                string path = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815909525);
                string path_test = path;

                try
                {
                    if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                    if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                    #region list view columns (sql)
                    sql = ScriptsDB.GetDBViewColumns(this.serverInfo.ServerType, this.databaseName);

                    this.serverInfo.cmd = new SqlCommand(sql, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;

                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader();
                    #endregion

                    string listSql = sql;

                    while (this.serverInfo.MainReader.Read())
                    {
                        sql = listSql;
                        detail = new Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;

                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.view_object_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815912896)].ToString();
                        detail.view_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815918698)].ToString();
                        detail.schema_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815912728)].ToString();

                        path_test = path + detail.schema_name + StringResolver.ResolveString(-815909427) + detail.view_name + StringResolver.ResolveString(-815909460) + detail.name;

                        if (this.serverInfo.omitStore.PathOmit(path_test))
                        {
                            continue;
                        }

                        detail.path = path_test;

                        detail.column_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917599)].ToString();
                        detail.system_type = this.serverInfo.MainReader[StringResolver.ResolveString(-815917615)].ToString();
                        detail.max_length = this.serverInfo.MainReader[StringResolver.ResolveString(-815917638)].ToString();
                        detail.precision = this.serverInfo.MainReader[StringResolver.ResolveString(-815917653)].ToString();
                        detail.scale = this.serverInfo.MainReader[StringResolver.ResolveString(-815917410)].ToString();
                        detail.collation_name = this.serverInfo.MainReader[StringResolver.ResolveString(-815917669)].ToString();
                        detail.is_nullable = this.serverInfo.MainReader[StringResolver.ResolveString(-815917692)].ToString();
                        detail.is_ansi_padded = this.serverInfo.MainReader[StringResolver.ResolveString(-815917710)].ToString();
                        detail.is_computed = Info.ToBooleanText(this.serverInfo.MainReader[StringResolver.ResolveString(-815917729)].ToString());
                        detail.xml_collection_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917747)].ToString();

                        // These two ids are kept in locals, not on Details; they only feed the
                        // default constraint and rule queries below.
                        string computed_class_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917771)].ToString();
                        string default_cnst_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815917794)].ToString();

                        if (!detail.is_not_for_replication.Equals(StringResolver.ResolveString(-815917177)))
                        {
                            detail.is_not_for_replication = StringResolver.ResolveString(-815912716);
                        }

                        detail.is_identity = this.serverInfo.MainReader[StringResolver.ResolveString(-815917481)].ToString();

                        if (detail.is_identity.Equals(StringResolver.ResolveString(-815917177)) || detail.is_identity.Equals(StringResolver.ResolveString(-815914217)))
                        {
                            detail.seed_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917499)].ToString();
                            detail.increment_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917518)].ToString();
                            detail.last_value = this.serverInfo.MainReader[StringResolver.ResolveString(-815917540)].ToString();
                        }

                        #region data type (sql)
                        // The listing's system_type value is put into this query and then replaced
                        // by the scalar result, so afterwards system_type no longer holds the
                        // listing value. A null result throws into the catch through ToString.
                        sql = StringResolver.ResolveString(-815912385) + this.databaseName + StringResolver.ResolveString(-815917818) + detail.system_type + StringResolver.ResolveString(-815908926);
                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;

                        detail.system_type = this.serverInfo.VersionCommand.ExecuteScalar().ToString();

                        this.serverInfo.VersionCommand = null;
                        #endregion

                        // computed_text is queried only when is_computed equals this resolved
                        // value; otherwise it stays empty.
                        if (detail.is_computed.Equals(StringResolver.ResolveString(-815917177)))
                        {
                            #region is_computed->==true (sql)
                            // The computed text is looked up by the column's view_object_id and
                            // column_id, both read from the listing row above.
                            sql = StringResolver.ResolveString(-815917859) + this.databaseName + StringResolver.ResolveString(-815917892) + detail.view_object_id + StringResolver.ResolveString(-815917939) + detail.column_id + StringResolver.ResolveString(-815908926);

                            this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;

                            detail.computed_text = this.serverInfo.VersionCommand.ExecuteScalar().ToString();

                            this.serverInfo.VersionCommand = null;
                            #endregion
                        }

                        #region fulltext (sql)
                        sql = StringResolver.ResolveString(-815912043) + this.databaseName + StringResolver.ResolveString(-815917965) + detail.view_object_id + StringResolver.ResolveString(-815917939) + detail.column_id + StringResolver.ResolveString(-815908926);

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;

                        // ExecuteScalar returns null when no row comes back. In that case
                        // full_text keeps its default from Details; any returned row sets it to
                        // the resolved value.
                        if (this.serverInfo.VersionCommand.ExecuteScalar() != null)
                        {
                            detail.full_text = StringResolver.ResolveString(-815917177);
                        }

                        this.serverInfo.VersionCommand = null;
                        #endregion

                        #region xml_collection (sql)
                        sql = StringResolver.ResolveString(-815918022) + this.databaseName + StringResolver.ResolveString(-815918076) + this.databaseName + StringResolver.ResolveString(-815918117) + detail.xml_collection_id + StringResolver.ResolveString(-815918173);

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;

                        this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                        // Only the first row is used. With no row, xml_namespace and
                        // xml_namespace_schema stay empty.
                        if (this.serverInfo.VersionReader.Read())
                        {
                            detail.xml_namespace = this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString();
                            detail.xml_namespace_schema = this.serverInfo.VersionReader[StringResolver.ResolveString(-815912728)].ToString();
                        }

                        this.serverInfo.VersionCommand = null;

                        this.serverInfo.VersionReader.Close();
                        #endregion

                        #region default_constraint (sql)
                        // When default_cnst_id equals this resolved value, the query is skipped
                        // and VersionReader is not reopened for this column.
                        if (!default_cnst_id.Equals(StringResolver.ResolveString(-815913155)))
                        {
                            sql = StringResolver.ResolveString(-815918218) + this.databaseName + StringResolver.ResolveString(-815918259) + default_cnst_id + StringResolver.ResolveString(-815908926);

                            this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                            this.serverInfo.VersionCommand.CommandTimeout = 600;

                            this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                            // With several rows the field is overwritten each time, so the last
                            // row's value is kept.
                            while (this.serverInfo.VersionReader.Read())
                            {
                                detail.default_constraint = this.serverInfo.VersionReader[StringResolver.ResolveString(-815918317)].ToString();
                            }

                            this.serverInfo.VersionCommand = null;

                            this.serverInfo.VersionReader.Close();
                        }
                        #endregion

                        #region rule (sql)
                        // The rule lookup is keyed by computed_class_id from the listing. As with
                        // the xml collection, only the first row is read.
                        sql = StringResolver.ResolveString(-815918336) + this.databaseName + StringResolver.ResolveString(-815918388) + this.databaseName + StringResolver.ResolveString(-815918414) + computed_class_id + StringResolver.ResolveString(-815918460);

                        this.serverInfo.VersionCommand = new SqlCommand(sql, this.serverInfo.VersionConnection);
                        this.serverInfo.VersionCommand.CommandTimeout = 600;

                        this.serverInfo.VersionReader = this.serverInfo.VersionCommand.ExecuteReader();

                        if (this.serverInfo.VersionReader.Read())
                        {
                            detail.rule = this.serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString();
                            detail.rule_schema = this.serverInfo.VersionReader[StringResolver.ResolveString(-815912728)].ToString();
                        }

                        this.serverInfo.VersionCommand = null;

                        this.serverInfo.VersionReader.Close();
                        #endregion

                        sql = StringResolver.ResolveString(-815913163);
                        d.Add(detail);
                    }
                }
                catch (Exception err)
                {
                    this.isInvalid = true;
                    // Column failures are logged under their own resolved label, separate from the
                    // views' label, while the message accumulates on this loader exactly as in the
                    // other loaders.
                    this.invalid = this.invalid + ((this.invalid.Length == 0) ? String.Empty : Environment.NewLine) + Info.LogAndFormatError(err, sql, StringResolver.ResolveString(-815918714), this.serverInfo.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(err);
                        d.Add(detail);
                    }
                }

                if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                return d;
            }
            #endregion

            /// <summary>
            /// Record for one view column. Fields with no source in the chosen loader stay at their
            /// defaults. full_text and is_not_for_replication start with resolved values instead of
            /// empty, so a column whose fulltext query returns nothing still carries that value.
            /// </summary>
            public class Details
            {
                public bool isInvalid = false;
                public DetailsType detailsType = DetailsType.DB_ViewColumn;
                public string path = String.Empty;
                public string invalid = String.Empty;
                public string server = String.Empty;
                public string db = String.Empty;
                public string database_id = String.Empty;
                public string name = String.Empty;
                public string view_object_id = String.Empty;
                public string view_name = String.Empty;
                public string schema_name = String.Empty;
                public string column_id = String.Empty;
                public string system_type = String.Empty;
                public string max_length = String.Empty;
                public string precision = String.Empty;
                public string scale = String.Empty;
                public string collation_name = String.Empty;
                public string is_nullable = String.Empty;
                public string is_ansi_padded = String.Empty;
                public string is_computed = String.Empty;
                public string computed_text = String.Empty;
                public string full_text = StringResolver.ResolveString(-815912716);
                public string xml_namespace = String.Empty;
                public string xml_namespace_schema = String.Empty;
                public string xml_collection_id = String.Empty;
                public string rule = String.Empty;
                public string rule_schema = String.Empty;
                public string default_constraint = String.Empty;
                public string modify_date = String.Empty;
                public string create_date = String.Empty;
                public string is_identity = String.Empty;
                public string seed_value = String.Empty;
                public string increment_value = String.Empty;
                public string last_value = String.Empty;
                public string is_not_for_replication = StringResolver.ResolveString(-815917177);
            }
        }
        #endregion
        #region DBViewIndex
        public partial class DBViewIndex
        {
            private string databaseName;
            private Info serverInfo;

            /// <summary>
            /// Like the other loaders, these fields collect failures for the whole instance and are
            /// reset only by the constructor.
            /// </summary>
            public bool isInvalid = false;
            public string invalid = String.Empty;

            public DBViewIndex(Info infoC, string dbname)
            {
                this.serverInfo = infoC;
                this.databaseName = dbname;
                this.isInvalid = false;
                this.invalid = String.Empty;
            }

            /// <summary>
            /// Dispatches on ServerType like DBView and DBViewColumn: MSSQL2005 goes to
            /// GetDetails_MSSQL05, and every other value goes to GetDetails_MSSQL00.
            /// </summary>
            public List<Details> GetDetails()
            {
                if (this.serverInfo.ServerType == ServerType.MSSQL2005)
                {
                    return GetDetails_MSSQL05();
                }
                else
                {
                    return GetDetails_MSSQL00();
                }
            }
        }
        #endregion
    }
}
