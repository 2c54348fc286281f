/*
 * Collects the keys of every table in one database into a list of Details records. GetDetails
 * loads them only when the server type is MSSQL2005 and otherwise returns a new empty list.
 * LoadKeys runs one query on the shared MainConnection and builds a record for each row. It drops
 * rows whose path the omit store excludes and reads the remaining columns for the rest. Readers
 * are closed before the query and again at the end, so the shared Info state is free for the next
 * collector, and a failure stops the loop, keeps the keys already added and is appended to
 * invalid.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public class DBTableKeys
        {
            /// <summary>
            /// Database whose keys are read; part of every path and of the query.
            /// </summary>
            string databaseName;
            /// <summary>
            /// Shared Info supplying server name, server type, MainConnection, cmd, readers and
            /// omit store.
            /// </summary>
            Info snapshotContext;
            /// <summary>
            /// Set once a load fails; invalid keeps the error texts, newline-separated.
            /// </summary>
            public bool isInvalid = false;
            public string invalid = string.Empty;
            /// <summary>
            /// Only stores its arguments and resets the error state; no query runs until
            /// GetDetails.
            /// </summary>
            public DBTableKeys(Info index, string dbname)
            {
                snapshotContext = index;
                databaseName = dbname;
                isInvalid = false;
                invalid = string.Empty;
            }

            public List<Details> GetDetails()
            {
                
                // Example: an MSSQL2005 server goes through LoadKeys, while any other server type
                // gets an empty list without touching the connection.
                if (snapshotContext.ServerType == ServerType.MSSQL2005)
                { return LoadKeys(); }
                else
                { return EmptyKeys(); }
            }
            List<Details> EmptyKeys()
            {
                return new List<Details>();
            }
            /// <summary>
            /// Returns keys in reader order, plus at most one invalid record for the row in
            /// progress when an error occurred.
            /// </summary>
            List<Details> LoadKeys()
            {
                List<Details> _DetailsList = new List<Details>();
                // Tracks the last query started so the catch can log it.
                string _sql = string.Empty;
                Details _details = null;
                //Object creation.
                string _path;
                string _pathNoType = snapshotContext.Server + @"." + databaseName + @"\";
                string _pathExceptionType = _pathNoType;
                try
                {
                    //Stops SqlDataReader if its open.
                    if (snapshotContext.MainReader != null)
                    {
                        // Closing both shared readers frees the connections before the new command
                        // executes.
                        snapshotContext.MainReader.Close();
                    }
                    if (snapshotContext.VersionReader != null)
                    {
                        snapshotContext.VersionReader.Close();
                    }
                    //Creates script to retrieve database tables keys information from the server.
                    _sql = ScriptsDB.GetTableKeys(snapshotContext.ServerType, databaseName);
                    //Stores query in command property of SqlConnection.
                    snapshotContext.cmd = new SqlCommand(_sql, snapshotContext.MainConnection);
                    //Sets execution timeout for database command to 10 minutes.
                    snapshotContext.cmd.CommandTimeout = 600; //10 minutes.
                    //Sends CommandText to Connection and builds SqlDataReader.
                    snapshotContext.MainReader = snapshotContext.cmd.ExecuteReader(System.Data.CommandBehavior.Default);

                    // Each row is one key; name, ids, table and schema are read first because the
                    // path needs them.
                    while (snapshotContext.MainReader.Read())
                    {
                        _details = new Details();
                        _details.db = databaseName;
                        _details.server = snapshotContext.Server;
                        _details.name = snapshotContext.MainReader[Details.PROPERTY_name].ToString();
                        _details.object_id = snapshotContext.MainReader[Details.PROPERTY_object_id].ToString();
                        // The parent object id column is stored as table_object_id.
                        _details.table_object_id = snapshotContext.MainReader[Details.PROPERTY_parent_object_id].ToString();
                        _details.table_name = snapshotContext.MainReader[Details.PROPERTY_table_name].ToString();
                        _details.schema_name = snapshotContext.MainReader[Details.PROPERTY_schema_name].ToString();

                        // Example: schema dbo, table Orders and key PK_Orders under prefix
                        // "SRV.Sales\" give "SRV.Sales\dbo.Orders\PK_Orders".
                        _path = _pathExceptionType + _details.schema_name + @"." + _details.table_name + @"\" + _details.name;
                        //Determine if path is omitted.
                        if (!snapshotContext.omitStore.PathOmit(_path))
                        {
                            _details.path = _path;
                            // Only rows kept by the omit check read these columns; dates go
                            // through FormatDateValue and everything else keeps the reader's text.
                            _details.create_date = FormatDateValue(snapshotContext.MainReader[Details.PROPERTY_create_date]);
                            _details.modify_date = FormatDateValue(snapshotContext.MainReader[Details.PROPERTY_modify_date]);
                            _details.is_ms_shipped = snapshotContext.MainReader[Details.PROPERTY_is_ms_shipped].ToString();
                            _details.is_published = snapshotContext.MainReader[Details.PROPERTY_is_published].ToString();
                            _details.is_schema_published = snapshotContext.MainReader[Details.PROPERTY_is_schema_published].ToString();
                            _details.is_disabled = snapshotContext.MainReader[Details.PROPERTY_is_disabled].ToString();
                            _details.is_not_for_replication = snapshotContext.MainReader[Details.PROPERTY_is_not_for_replication].ToString();
                            _details.is_not_trusted = snapshotContext.MainReader[Details.PROPERTY_is_not_trusted].ToString();
                            // Both referential action descriptions are stored as text and stay
                            // empty until set here.
                            _details.delete_referential_action_desc = snapshotContext.MainReader[Details.PROPERTY_delete_referential_action_desc].ToString();
                            _details.update_referential_action_desc = snapshotContext.MainReader[Details.PROPERTY_update_referential_action_desc].ToString();
                            _details.is_system_name = snapshotContext.MainReader[Details.PROPERTY_is_system_named].ToString();
                           _sql = string.Empty;    //prevent further error info being written

                            _DetailsList.Add(_details);
                        }
                        // Cleared so that an error in the next Read finds no record to add.
                        _details = null;
                    }
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    // The first message stands alone; later ones follow a newline.
                    invalid  += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(e, _sql, StringResolver.ResolveString(-815915948), snapshotContext.Server, databaseName);

                    // After a failure the row being read is added, flagged invalid. A row already
                    // added or excluded has been let go, so it is not added again.
                    if (_details != null)
                    {
                        _details.isInvalid = true;
                        _details.invalid = FormatErrorStamp(e);
                        _DetailsList.Add(_details);
                    }
                }

                // Reached on success and after any caught failure, leaving the shared readers
                // closed.
                if (snapshotContext.MainReader != null)
                {
                    snapshotContext.MainReader.Close();
                }
                if (snapshotContext.VersionReader != null)
                {
                    snapshotContext.VersionReader.Close();
                }
                return _DetailsList;
            }

            /// <summary>
            /// One key row; flag fields default to "0" and detailsType marks it as a table-key
            /// record.
            /// </summary>
            public class Details
            {
                public string path = string.Empty;
                public bool isInvalid = false;
                public string invalid = string.Empty;
                public string server = string.Empty;
                public string db = string.Empty;
                public string database_id = string.Empty;
                public string name = string.Empty;
                public string object_id = string.Empty;
                public string table_object_id = string.Empty;
                public string table_name = string.Empty;
                public string schema_name = string.Empty;
                public string create_date = string.Empty;
                public string modify_date = string.Empty;
                public string is_ms_shipped = "0";
                public string is_published = "0";
                public string is_schema_published = "0";
                public string is_disabled = "0";
                public string is_not_for_replication = "0";
                public string is_not_trusted = "0";
                public string delete_referential_action_desc = string.Empty;
                public string update_referential_action_desc = string.Empty;
                public string is_system_name = "0";

                public DetailsType detailsType = DetailsType.DB_TableKeys;

                /// <summary>
                /// Column names for the reader, resolved once when Details is first used; most use
                /// the same resolver keys as the constraint collector's.
                /// </summary>
                internal static readonly string PROPERTY_name = StringResolver.ResolveString(-815913013);
                internal static readonly string PROPERTY_object_id = StringResolver.ResolveString(-815912896);
                internal static readonly string PROPERTY_parent_object_id = StringResolver.ResolveString(-815915679);
                internal static readonly string PROPERTY_table_name = StringResolver.ResolveString(-815917355);
                internal static readonly string PROPERTY_schema_name = StringResolver.ResolveString(-815912728);
                internal static readonly string PROPERTY_create_date = StringResolver.ResolveString(-815914651);
                internal static readonly string PROPERTY_modify_date = StringResolver.ResolveString(-815913026);
                internal static readonly string PROPERTY_is_ms_shipped = StringResolver.ResolveString(-815915724);
                internal static readonly string PROPERTY_is_published = StringResolver.ResolveString(-815915744);
                internal static readonly string PROPERTY_is_schema_published = StringResolver.ResolveString(-815915761);
                internal static readonly string PROPERTY_is_disabled = StringResolver.ResolveString(-815914633);
                internal static readonly string PROPERTY_is_not_for_replication = StringResolver.ResolveString(-815915824);
                internal static readonly string PROPERTY_is_not_trusted = StringResolver.ResolveString(-815915851);
                internal static readonly string PROPERTY_delete_referential_action_desc = StringResolver.ResolveString(-815915874);
                internal static readonly string PROPERTY_update_referential_action_desc = StringResolver.ResolveString(-815915909);
                internal static readonly string PROPERTY_is_system_named = StringResolver.ResolveString(-815915787);
            }
        }
    }
}
