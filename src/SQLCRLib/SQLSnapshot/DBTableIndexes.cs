/*
 * Collects the indexes of every table in one database, with the included and key columns of each
 * index, into a list of Details records. GetDetails gates the work: it loads only when the
 * registry's LSSEnabled flag is false and the server type is MSSQL2005, and otherwise returns a
 * new empty list. LoadIndexes reads index rows from MainConnection. For each row the omit store
 * keeps, it runs two more queries on VersionConnection while MainReader stays open. All readers
 * and commands live on the shared Info instance, so each query closes the one before it, and a
 * failure stops the load, keeps the indexes already gathered and is appended to invalid.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public class DBTableIndexes
        {
            /// <summary>
            /// Database whose indexes are read; it is part of every path and every query.
            /// </summary>
            string databaseName;
            /// <summary>
            /// Shared connections, commands, readers, server name and omit store; LoadIndexes
            /// closes the readers on entry and on exit.
            /// </summary>
            Info snapshotContext;
            /// <summary>
            /// Set on any failure in LoadIndexes; invalid holds the newline-separated error texts.
            /// </summary>
            public bool isInvalid = false;
            public string invalid = string.Empty;
            /// <summary>
            /// Stores its arguments and resets the error state; no query runs until GetDetails.
            /// </summary>
            public DBTableIndexes(Info index, string dbname)
            {
                snapshotContext = index;
                databaseName = dbname;
                isInvalid = false;
                invalid = string.Empty;
            }

            /// <summary>
            /// Example: LSSEnabled true gives an empty list whatever the server type; LSSEnabled
            /// false with a server type other than MSSQL2005 also gives an empty list, through
            /// EmptyIndexes.
            /// </summary>
            public List<Details> GetDetails()
            {
                if (Globals.RegistryConfiguration.LSSEnabled == false)
                {
                    if (snapshotContext.ServerType == ServerType.MSSQL2005)
                    { return LoadIndexes(); }
                    else
                    { return EmptyIndexes(); }
                }
                return new List<Details>();
            }
            List<Details> EmptyIndexes()
            {
                return new List<Details>();
            }

            /// <summary>
            /// Returns the gathered indexes in reader order, plus at most one record flagged
            /// invalid for the index that was being read when an error occurred.
            /// </summary>
            List<Details> LoadIndexes()
            {
                List<Details> _DetailsList = new List<Details>();
                // Holds the text of the query last started, so the catch can log it.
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
                        // Both shared readers are closed first so both connections are free for
                        // the commands below.
                        snapshotContext.MainReader.Close();
                    }
                    if (snapshotContext.VersionReader != null)
                    {
                        snapshotContext.VersionReader.Close();
                    }
                    //Creates script to retrieve database tables indexes information from the server.
                    _sql = ScriptsDB.GetTableIndexes(snapshotContext.ServerType, databaseName);
                    //Stores query in command property of SqlConnection.
                    snapshotContext.cmd = new SqlCommand(_sql, snapshotContext.MainConnection);
                    //Sets execution timeout for database command to 10 minutes.
                    snapshotContext.cmd.CommandTimeout = 600; //10 minutes.
                    //Sends CommandText to Connection and builds SqlDataReader.
                    snapshotContext.MainReader = snapshotContext.cmd.ExecuteReader(System.Data.CommandBehavior.Default);

                    // One index per row; the record is built before the omit check because the
                    // path needs name, schema and table.
                    while (snapshotContext.MainReader.Read())
                    {
                        _details = new Details();
                        _details.db = databaseName;
                        _details.server = snapshotContext.Server;
                        _details.name = snapshotContext.MainReader[Details.PROPERTY_name].ToString();
                        // The object id on an index row is the owning table's id, so it is stored
                        // as table_object_id; it later keys both column queries.
                        _details.table_object_id = snapshotContext.MainReader[Details.PROPERTY_object_id].ToString();
                        _details.table_name = snapshotContext.MainReader[Details.PROPERTY_table_name].ToString();
                        _details.schema_name = snapshotContext.MainReader[Details.PROPERTY_schema_name].ToString();

                        // Example: schema dbo, table Orders and index IX_Date under prefix
                        // "SRV.Sales\" give "SRV.Sales\dbo.Orders\IX_Date".
                        _path = _pathExceptionType + _details.schema_name + @"." + _details.table_name + @"\" + _details.name;
                        //Determine if path is omitted.
                        if (!snapshotContext.omitStore.PathOmit(_path))
                        {
                            _details.path = _path;
                            _details.index_id = snapshotContext.MainReader[Details.PROPERTY_index_id].ToString();
                            _details.type = snapshotContext.MainReader[Details.PROPERTY_type].ToString();
                            _details.type_desc = snapshotContext.MainReader[Details.PROPERTY_type_desc].ToString();
                            _details.is_unique = snapshotContext.MainReader[Details.PROPERTY_is_unique].ToString();
                            _details.data_space_id = snapshotContext.MainReader[Details.PROPERTY_data_space_id].ToString();
                            _details.ignore_dup_key = snapshotContext.MainReader[Details.PROPERTY_ignore_dup_key].ToString();
                            _details.is_primary_key = snapshotContext.MainReader[Details.PROPERTY_is_primary_key].ToString();
                            // This column and is_disabled are converted to bool; the other flags
                            // stay as reader text.
                            _details.is_unique_constraint = Convert.ToBoolean(snapshotContext.MainReader[Details.PROPERTY_is_unique_constraint]);
                            _details.fill_factor = snapshotContext.MainReader[Details.PROPERTY_fill_factor].ToString();
                            _details.is_padded = snapshotContext.MainReader[Details.PROPERTY_is_padded].ToString();
                            _details.is_disabled = Convert.ToBoolean(snapshotContext.MainReader[Details.PROPERTY_is_disabled]);
                            _details.is_hipothetical = snapshotContext.MainReader[Details.PROPERTY_is_hipothetical].ToString();
                            _details.allow_row_locks = snapshotContext.MainReader[Details.PROPERTY_allow_row_locks].ToString();
                            _details.allow_page_locks = snapshotContext.MainReader[Details.PROPERTY_allow_page_locks].ToString();

                            //Creates script to retrieve database tables indexes information from the server.
                            _sql = ScriptsDB.GetTableIndexesColumns(snapshotContext.ServerType, databaseName, _details.table_object_id, _details.index_id, true);
                            //Stores query in command property of SqlConnection.
                            snapshotContext.VersionCommand = new SqlCommand(_sql, snapshotContext.VersionConnection);
                            //Sets execution timeout for database command to 10 minutes.
                            snapshotContext.VersionCommand.CommandTimeout = 600; //10 minutes.
                            //Sends CommandText to Connection and builds SqlDataReader.
                            snapshotContext.VersionReader = snapshotContext.VersionCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                            while (snapshotContext.VersionReader.Read())
                            {  _details.includedColumns.Add(snapshotContext.VersionReader[Details.PROPERTY_name].ToString());                            }
                            snapshotContext.VersionCommand = null;
                            // This reader must be closed before the second ExecuteReader on
                            // VersionConnection.
                            snapshotContext.VersionReader.Close();
                            _sql = ScriptsDB.GetTableIndexesColumns(snapshotContext.ServerType, databaseName, _details.table_object_id, _details.index_id, false);
                            snapshotContext.VersionCommand = new SqlCommand(_sql, snapshotContext.VersionConnection);
                            snapshotContext.VersionCommand.CommandTimeout = 600; //10 minutes.
                            snapshotContext.VersionReader = snapshotContext.VersionCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                            while (snapshotContext.VersionReader.Read())
                            {
                                _details.indexKeyColumns.Add(snapshotContext.VersionReader[Details.PROPERTY_name].ToString());
                            }
                            snapshotContext.VersionCommand = null;
                            snapshotContext.VersionReader.Close();
                            _sql = string.Empty;    //prevent further error info being written

                            // Reached only after both column queries succeed, so a record added
                            // here has both column lists filled.
                            _DetailsList.Add(_details);
                        }
                        // Cleared before the next Read so that a failure there leaves nothing for
                        // the catch to add.
                        _details = null;
                    }
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    // The first error is stored alone; each later one is appended after a newline.
                    invalid  += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(e, _sql, StringResolver.ResolveString(-815915617), snapshotContext.Server, databaseName);

                    // _details holds only a row that was neither added nor excluded, so the error
                    // row is the index that failed.
                    if (_details != null)
                    {
                        _details.isInvalid = true;
                        _details.invalid = FormatErrorStamp(e);
                        _DetailsList.Add(_details);
                    }
                }

                // Reached after success and after any caught failure, leaving both shared readers
                // closed for the next collector.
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
            /// One index; two lists collect column names, and the two bool fields come from
            /// Convert.ToBoolean.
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
                public string table_object_id = string.Empty;
                public string table_name = string.Empty;
                public string schema_name = string.Empty;
                public string index_id = string.Empty;
                public string type = string.Empty;
                public string type_desc = string.Empty;
                public string is_unique = "0";
                public string data_space_id = string.Empty;
                public string ignore_dup_key = "0";
                public string is_primary_key = "0";
                public bool is_unique_constraint = false;
                public string fill_factor = string.Empty;
                public string is_padded = "0";
                public bool is_disabled = false;
                public string is_hipothetical = "0";
                public string allow_row_locks = string.Empty;
                public string allow_page_locks = string.Empty;
                /// <summary>
                /// Filled from the query built with true, one name per row in reader order.
                /// </summary>
                public List<string> includedColumns = new List<string>();
                /// <summary>
                /// Filled from the query built with false, one name per row in reader order.
                /// </summary>
                public List<string> indexKeyColumns = new List<string>();

                public DetailsType detailsType = DetailsType.DB_TableIndexes;

                /// <summary>
                /// Reader column names, resolved once; PROPERTY_name serves the index rows and both
                /// column queries.
                /// </summary>
                internal static readonly string PROPERTY_name = StringResolver.ResolveString(-815913013);
                internal static readonly string PROPERTY_object_id = StringResolver.ResolveString(-815912896);
                internal static readonly string PROPERTY_table_name = StringResolver.ResolveString(-815917355);
                internal static readonly string PROPERTY_schema_name = StringResolver.ResolveString(-815912728);
                internal static readonly string PROPERTY_index_id = StringResolver.ResolveString(-815918803);
                internal static readonly string PROPERTY_type = StringResolver.ResolveString(-815914008);
                internal static readonly string PROPERTY_type_desc = StringResolver.ResolveString(-815914617);
                internal static readonly string PROPERTY_is_unique = StringResolver.ResolveString(-815918820);
                internal static readonly string PROPERTY_data_space_id = StringResolver.ResolveString(-815918836);
                internal static readonly string PROPERTY_ignore_dup_key = StringResolver.ResolveString(-815918856);
                internal static readonly string PROPERTY_is_primary_key = StringResolver.ResolveString(-815918886);
                internal static readonly string PROPERTY_is_unique_constraint = StringResolver.ResolveString(-815918905);
                internal static readonly string PROPERTY_fill_factor = StringResolver.ResolveString(-815918934);
                internal static readonly string PROPERTY_is_padded = StringResolver.ResolveString(-815915601);
                internal static readonly string PROPERTY_is_disabled = StringResolver.ResolveString(-815914633);
                internal static readonly string PROPERTY_is_hipothetical = StringResolver.ResolveString(-815918952);
                internal static readonly string PROPERTY_allow_row_locks = StringResolver.ResolveString(-815918974);
                internal static readonly string PROPERTY_allow_page_locks = StringResolver.ResolveString(-815918996);
            }
        }
    }
}
