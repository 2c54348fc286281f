/*
 * Gathers the constraints of every table in one database into a flat list of Details records.
 * CollectConstraints runs two catalog queries in turn, the table-constraint script and then the
 * check-constraint script. It hands each one to ReadConstraints, which appends one record per row
 * to the same list. Both methods work through the shared serverInfo state (MainConnection, cmd and
 * MainReader), and VersionReader is closed but not read. A row whose path the omit store excludes
 * is dropped before its remaining columns are read, and any exception ends collection, keeps the
 * rows already gathered and appends its message to invalid.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public partial class DBTableConstraints
        {
            /// <summary>
            /// Returns the rows of both queries in query order; the list is empty, not null, when
            /// nothing is found or the first query fails.
            /// </summary>
            private List<Details> CollectConstraints()
            {
                List<Details> _DetailsList = new List<Details>();

                string _sql = string.Empty;
                Details _details = null;
                // Prefix shared by every path, e.g. server SRV and database Sales give
                // "SRV.Sales\"; _pathExceptionType starts as the same text.
                string _pathNoType = serverInfo.Server + @"." + databaseName + @"\";
                string _pathExceptionType = _pathNoType;
                try
                {
                    //Creates script to retrieve database tables constraint information from the server.
                    _sql = ScriptsDB.GetTableConstraints(serverInfo.ServerType, databaseName);
                    // Must finish before the check-constraint query, since both use MainConnection
                    // and ReadConstraints closes the previous reader before starting the next one.
                    ReadConstraints(_sql, _pathExceptionType, _pathNoType, _DetailsList);
                    //Creates script to retrieve all check constraints for each table
                    _sql = ScriptsDB.GetTableCheckConstraints(serverInfo.ServerType, databaseName);
                    ReadConstraints(_sql, _pathExceptionType, _pathNoType, _DetailsList);
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    // Messages accumulate: the first error is stored alone and a later one is
                    // added after a newline; _sql still holds the script that was running, so the
                    // log names it.
                    invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(e, _sql, StringResolver.ResolveString(-815915648), serverInfo.Server, databaseName);

                    if (_details != null)
                    {
                        _details.isInvalid = true;
                        _details.invalid = FormatErrorStamp(e);
                        _DetailsList.Add(_details);
                    }
                }

                // Runs after success and after a caught failure alike, so the shared readers are
                // left closed for the next collector.
                if (serverInfo.MainReader != null)
                {
                    serverInfo.MainReader.Close();
                }
                if (serverInfo.VersionReader != null)
                {
                    serverInfo.VersionReader.Close();
                }
                return _DetailsList;
            }
            /// <summary>
            /// Runs one query on MainConnection and appends a Details for each non-omitted row to
            /// the caller's list; it catches nothing, so a failure goes to CollectConstraints with
            /// the rows already added kept.
            /// </summary>
            void ReadConstraints(string _sql, string _pathExceptionType, string _pathNoType, List<Details> _DetailsList)
            {
                //Close any open readers.
                if (serverInfo.MainReader != null)
                {
                    // Closing the earlier reader frees MainConnection, which by default takes only
                    // one open reader, before the new command executes.
                    serverInfo.MainReader.Close();
                }
                if (serverInfo.VersionReader != null)
                {
                    serverInfo.VersionReader.Close();
                }

                //Stores query in command property of SqlConnection.
                serverInfo.cmd = new SqlCommand(_sql, serverInfo.MainConnection);
                //Sets execution timeout for database command to 10 minutes.
                serverInfo.cmd.CommandTimeout = 600; //10 minutes.
                //Sends CommandText to Connection and builds SqlDataReader.
                serverInfo.MainReader = serverInfo.cmd.ExecuteReader(System.Data.CommandBehavior.Default);

                while (serverInfo.MainReader.Read())
                {
                    Details _details = new Details();
                    _details.server = serverInfo.Server;
                    _details.db = databaseName;
                    // Only the columns needed for the path are read before the omit check; the
                    // parent object id column is stored as table_object_id.
                    _details.name = serverInfo.MainReader[Details.PROPERTY_name].ToString();
                    _details.object_id = serverInfo.MainReader[Details.PROPERTY_object_id].ToString();
                    _details.table_object_id = serverInfo.MainReader[Details.PROPERTY_parent_object_id].ToString();
                    _details.table_name = serverInfo.MainReader[Details.PROPERTY_table_name].ToString();
                    _details.schema_name = serverInfo.MainReader[Details.PROPERTY_schema_name].ToString();

                    // Example: schema dbo, table Orders and constraint CK_Qty under prefix
                    // "SRV.Sales\" give "SRV.Sales\dbo.Orders\CK_Qty".
                    string _path = _pathExceptionType + _details.schema_name + @"." + _details.table_name + @"\"+ _details.name;
                    //Determine if path is omitted.
                    if (!serverInfo.omitStore.PathOmit(_path))
                    {
                        _details.path = _path;
                        // Dates pass through FormatDateValue; the flag columns and the definition
                        // keep the text the reader returns.
                        _details.create_date = FormatDateValue(serverInfo.MainReader[Details.PROPERTY_create_date]);
                        _details.modify_date = FormatDateValue(serverInfo.MainReader[Details.PROPERTY_modify_date]);
                        _details.is_ms_shipped = serverInfo.MainReader[Details.PROPERTY_is_ms_shipped].ToString();
                        _details.is_published = serverInfo.MainReader[Details.PROPERTY_is_published].ToString();
                        _details.is_schema_published = serverInfo.MainReader[Details.PROPERTY_is_schema_published].ToString();
                        _details.definition = serverInfo.MainReader[Details.PROPERTY_definition].ToString();
                        _details.is_system_name = serverInfo.MainReader[Details.PROPERTY_is_system_named].ToString();
                        _sql = string.Empty;    //prevent further error info being written

                        _DetailsList.Add(_details);
                    }
                }
            }
            /// <summary>
            /// One constraint row; the string flags default to "0" and detailsType marks it as a
            /// table-constraint record.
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
                public string definition = string.Empty;
                public string is_system_name = "0";


                public DetailsType detailsType = DetailsType.DB_TableConstraints;

                /// <summary>
                /// Column names used to index the reader, resolved once when Details is first used.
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
                internal static readonly string PROPERTY_definition = StringResolver.ResolveString(-815918317);
                internal static readonly string PROPERTY_is_system_named = StringResolver.ResolveString(-815915787);
            }
        }
    }
}
