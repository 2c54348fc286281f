/*
 * Collects the triggers defined on tables in one database into a list of Details records.
 * GetDetails loads them only for an MSSQL2005 server and otherwise returns a new empty list.
 * LoadTriggers runs a single query on the shared MainConnection and builds a record per row. It
 * skips rows whose path the omit store excludes and reads the remaining columns for the rest. The
 * shared readers are closed before the query and after it, whether or not it failed, and a failure
 * stops the loop, is appended to invalid and adds the row in progress as an invalid record.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public class DBTableTriggers
        {
            /// <summary>
            /// Database whose triggers are read; it appears in each path and in the query.
            /// </summary>
            string databaseName;
            /// <summary>
            /// Shared Info holding connections, readers, server name, server type and omit store.
            /// </summary>
            Info snapshotContext;
            /// <summary>
            /// Set when loading fails; invalid collects newline-separated error texts.
            /// </summary>
            public bool isInvalid = false;
            public string invalid = string.Empty;
            public DBTableTriggers(Info index, string dbname)
            {
                snapshotContext = index;
                databaseName = dbname;
                isInvalid = false;
                invalid = string.Empty;
            }
            public List<Details> GetDetails()
            {
                
                // Any server type other than MSSQL2005 gets an empty list without a query.
                if (snapshotContext.ServerType == ServerType.MSSQL2005)
                { return LoadTriggers(); }
                else
                { return EmptyTriggers(); }
            }
            List<Details> EmptyTriggers()
            {
                return new List<Details>();
            }
            /// <summary>
            /// Returns the triggers in reader order; the list is never null.
            /// </summary>
            List<Details> LoadTriggers()
            {
                List<Details> _DetailsList = new List<Details>();
                // Last query started, kept for the error log.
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
                        // Both shared readers are closed so MainConnection is free for the new
                        // command.
                        snapshotContext.MainReader.Close();
                    }
                    if (snapshotContext.VersionReader != null)
                    {
                        snapshotContext.VersionReader.Close();
                    }
                    //Creates script to retrieve database tables triggers information from the server.
                    _sql = ScriptsDB.GetTableTriggers(snapshotContext.ServerType, databaseName);
                    //Stores query in command property of SqlConnection.
                    snapshotContext.cmd = new SqlCommand(_sql, snapshotContext.MainConnection);
                    //Sets execution timeout for database command to 10 minutes.
                    snapshotContext.cmd.CommandTimeout = 600; //10 minutes.
                    //Sends CommandText to Connection and builds SqlDataReader.
                    snapshotContext.MainReader = snapshotContext.cmd.ExecuteReader(System.Data.CommandBehavior.Default);

                    // One trigger per row; the path fields are read before the omit check.
                    while (snapshotContext.MainReader.Read())
                    {
                        _details = new Details();
                        _details.server = snapshotContext.Server;
                        _details.db = databaseName;
                        _details.name = snapshotContext.MainReader[Details.PROPERTY_name].ToString();
                        _details.object_id = snapshotContext.MainReader[Details.PROPERTY_object_id].ToString();
                        // The parent column, as named for this class, is stored as
                        // table_object_id.
                        _details.table_object_id = snapshotContext.MainReader[Details.PROPERTY_parent_object_id].ToString();
                        _details.table_name = snapshotContext.MainReader[Details.PROPERTY_table_name].ToString();
                        _details.schema_name = snapshotContext.MainReader[Details.PROPERTY_schema_name].ToString();

                        // Example: schema dbo, table Orders and trigger TR_Audit under prefix
                        // "SRV.Sales\" give "SRV.Sales\dbo.Orders\TR_Audit".
                        _path = _pathExceptionType + _details.schema_name + @"." + _details.table_name + @"\" + _details.name;
                        //Determine if path is omitted.
                        if (!snapshotContext.omitStore.PathOmit(_path))
                        {
                            _details.path = _path;
                            // Read only for kept rows; dates go through FormatDateValue and the
                            // flags stay as reader text.
                            _details.create_date = FormatDateValue(snapshotContext.MainReader[Details.PROPERTY_create_date]);
                            _details.modify_date = FormatDateValue(snapshotContext.MainReader[Details.PROPERTY_modify_date]);
                            _details.is_ms_shipped = snapshotContext.MainReader[Details.PROPERTY_is_ms_shipped].ToString();
                            _details.is_disabled = snapshotContext.MainReader[Details.PROPERTY_is_disabled].ToString();
                            _details.is_not_for_replication = snapshotContext.MainReader[Details.PROPERTY_is_not_for_replication].ToString();
                            _details.is_instead_of_trigger = snapshotContext.MainReader[Details.PROPERTY_is_instead_of_trigger].ToString();
                            _sql = string.Empty;    //prevent further error info being written

                            _DetailsList.Add(_details);
                        }
                        // Cleared after each row so the catch sees only a record that was neither
                        // added nor omitted.
                        _details = null;
                    }
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    // The first message stands alone; later ones are added after a newline.
                    invalid  += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(e, _sql, StringResolver.ResolveString(-815916033), snapshotContext.Server, databaseName);

                    // Only a row that failed mid-read gets here; it is added with isInvalid set
                    // and its error stamp, so the caller can see which trigger was affected.
                    if (_details != null)
                    {
                        _details.isInvalid = true;
                        _details.invalid = FormatErrorStamp(e);
                        _DetailsList.Add(_details);
                    }
                }

                // Runs after success and after any caught failure.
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
            /// One trigger row; flags default to "0" and detailsType marks it as a table-trigger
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
                public string is_disabled = "0";
                public string is_not_for_replication = "0";
                public string is_instead_of_trigger = "0";

                public DetailsType detailsType = DetailsType.DB_TableTriggers;

                internal static readonly string PROPERTY_name = StringResolver.ResolveString(-815913013);
                internal static readonly string PROPERTY_object_id = StringResolver.ResolveString(-815912896);
                /// <summary>
                /// Unlike the constraint and key collectors, this class resolves the parent id
                /// column name from its own resolver key.
                /// </summary>
                internal static readonly string PROPERTY_parent_object_id = StringResolver.ResolveString(-815915974);
                internal static readonly string PROPERTY_table_name = StringResolver.ResolveString(-815917355);
                internal static readonly string PROPERTY_schema_name = StringResolver.ResolveString(-815912728);
                internal static readonly string PROPERTY_create_date = StringResolver.ResolveString(-815914651);
                internal static readonly string PROPERTY_modify_date = StringResolver.ResolveString(-815913026);
                internal static readonly string PROPERTY_is_ms_shipped = StringResolver.ResolveString(-815915724);
                internal static readonly string PROPERTY_is_disabled = StringResolver.ResolveString(-815914633);
                internal static readonly string PROPERTY_is_not_for_replication = StringResolver.ResolveString(-815915824);
                internal static readonly string PROPERTY_is_instead_of_trigger = StringResolver.ResolveString(-815916005);
            }
        }
    }
}
