/*
 * Collects the users of one database into a list of Details records, each with its database id,
 * roles, extended properties and securables. GetDetails dispatches by server type, and LoadUsers
 * handles every type but MSSQL2005. LoadUsers keeps the user query's reader open on the shared
 * MainConnection. For each kept user it runs four follow-up queries on VersionConnection, closing
 * each VersionReader before the next starts. Users whose path the omit store excludes get no
 * follow-up queries, and a failure stops the loop, is appended to invalid and adds the user in
 * progress as an invalid record.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public partial class DBUser
        {
            /// <summary>
            /// Database whose users are read; it appears in paths and in each follow-up query.
            /// </summary>
            string databaseName;
            /// <summary>
            /// Shared Info: connections, commands, readers, server name, server type and omit
            /// store.
            /// </summary>
            Info serverInfo;
            /// <summary>
            /// Set when loading fails; invalid keeps newline-separated error texts.
            /// </summary>
            public bool isInvalid = false;
            public string invalid = string.Empty;
            public DBUser(Info index, string dbname)
            {
                serverInfo = index;
                databaseName = dbname;
                isInvalid = false;
                invalid = string.Empty;
            }

            public List<Details> GetDetails()
            {

                // MSSQL2005 goes through LoadUsers2005; every other server type goes through
                // LoadUsers.
                if (serverInfo.ServerType == ServerType.MSSQL2005)
                { return LoadUsers2005(); }
                else
                { return LoadUsers(); }
            }
            /// <summary>
            /// Returns users in reader order; the list is empty, not null, when nothing is read.
            /// </summary>
            List<Details> LoadUsers()
            {
                List<Details> _DetailsList = new List<Details>();
                string _sql = string.Empty;
                Details _details = null;
                //Object creation.
                string _path;
                // Every user path lies under a Users segment, e.g. "SRV.Sales\Users\".
                string _pathNoType = serverInfo.Server + @"." + databaseName + @"\Users\";
                try
                {
                    // close up any data readers
                    if (serverInfo.MainReader != null)
                    { serverInfo.MainReader.Close(); }
                    if (serverInfo.VersionReader != null)
                    { serverInfo.VersionReader.Close(); }

                    // set up SQL using db name
                    _sql = ScriptsDB.GetDBUsers(serverInfo.ServerType, databaseName);

                    // open up SQLCmd and Connect with CommandText
                    serverInfo.cmd = new SqlCommand(_sql, serverInfo.MainConnection);
                    serverInfo.cmd.CommandTimeout = 600; //10 minutes.

                    // execute the query
                    serverInfo.MainReader = serverInfo.cmd.ExecuteReader(System.Data.CommandBehavior.Default);
                    // Kept so each row can restore the user query as the text to log.
                    string _usersSql = _sql;

                    // begin loop to get all rows
                    while (serverInfo.MainReader.Read())
                    {
                        // Restores the user query text, which the previous kept row cleared, so an
                        // error before the next follow-up query logs the user query.
                        _sql = _usersSql;

                            _details = new Details();
                            _details.db = databaseName;
                            _details.server = serverInfo.Server;
                            _details.name = serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                            // The path wraps the user name in resolved prefix and suffix text
                            // after the Users segment.
                            _path = _pathNoType + StringResolver.ResolveString(-815908910) + _details.name + StringResolver.ResolveString(-815908918);

                            // now check if the path/filename/object type is omitted
                            if (!serverInfo.omitStore.PathOmit(_path))
                            {
                                // no omits move on with adding this node
                                _details.path = _path;
                                _details.principal_id = serverInfo.MainReader[StringResolver.ResolveString(-815911584)].ToString();
                                // Always set to empty text in this method.
                                _details.default_schema_name = string.Empty;
                                _details.modify_date = FormatDateValue(serverInfo.MainReader[StringResolver.ResolveString(-815914142)]);
                                _details.create_date = FormatDateValue(serverInfo.MainReader[StringResolver.ResolveString(-815914157)]);

                                // The database name goes into a quoted literal, so EscapeQuotes
                                // doubles its single quotes.
                                _sql = StringResolver.ResolveString(-815911594) + EscapeQuotes(databaseName) + "'";
                                serverInfo.VersionCommand = new SqlCommand(_sql, serverInfo.VersionConnection);
                                serverInfo.VersionCommand.CommandTimeout = 600; //10 minutes.
                                // ExecuteScalar returns the first column of the first row, and its
                                // text becomes database_id.
                                _details.database_id = serverInfo.VersionCommand.ExecuteScalar().ToString();
                                serverInfo.VersionCommand = null;
                                
                                // databaseName goes into the SQL as a bracketed name, so "]" is
                                // doubled; the user name literal has its quotes doubled.
                                _sql = StringResolver.ResolveString(-815911641) + EscapeBracketedName(databaseName) +
                                        StringResolver.ResolveString(-815911673) + EscapeBracketedName(databaseName) +
                                        StringResolver.ResolveString(-815911708) + EscapeBracketedName(databaseName) +
                                        StringResolver.ResolveString(-815911770) + EscapeQuotes(_details.name) + "'";

                                serverInfo.VersionCommand = new SqlCommand(_sql, serverInfo.VersionConnection);
                                serverInfo.VersionCommand.CommandTimeout = 600; //10 minutes.
                                // Each row adds one role name, in reader order.
                                serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                                while (serverInfo.VersionReader.Read())
                                { _details.roles.Add(serverInfo.VersionReader[StringResolver.ResolveString(-815913013)].ToString()); }
                                serverInfo.VersionCommand = null;
                                // Closing the reader frees VersionConnection for the next
                                // follow-up query.
                                serverInfo.VersionReader.Close();

                                // Built from the database, the value 4, principal_id and server
                                // type; each result row becomes one ext_properties entry through
                                // JoinTwoColumns.
                                _sql = BuildVersionSpecificText(databaseName, 4, _details.principal_id, serverInfo.ServerType);
                                serverInfo.VersionCommand = new SqlCommand(_sql, serverInfo.VersionConnection);
                                serverInfo.VersionCommand.CommandTimeout = 600; //10 minutes.
                                serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                                while (serverInfo.VersionReader.Read())
                                { _details.ext_properties.Add(JoinTwoColumns(serverInfo.VersionReader)); }
                                serverInfo.VersionCommand = null;
                                serverInfo.VersionReader.Close();

                                // Each row of this query adds one securables entry produced by
                                // GetEmptyText.
                                _sql = GetFallbackValue(databaseName, _details.principal_id);
                                serverInfo.VersionCommand = new SqlCommand(_sql, serverInfo.VersionConnection);
                                serverInfo.VersionCommand.CommandTimeout = 600; //10 minutes.
                                serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                                while (serverInfo.VersionReader.Read())
                                { _details.securables.Add(GetEmptyText(serverInfo.VersionReader)); }
                                serverInfo.VersionCommand = null;
                                serverInfo.VersionReader.Close();
                                
                                // reset sql for next cycle
                                _sql = string.Empty;
                                // Added only after all four follow-up queries succeed.
                                _DetailsList.Add(_details);
                            }
                        // Cleared so that a failure on the next Read adds no stale record.
                        _details = null;
                    }
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    // The first message stands alone; later ones come after a newline.
                    invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(e, _sql, StringResolver.ResolveString(-815911845), serverInfo.Server, databaseName);

                    if (_details != null)
                    {
                        _details.isInvalid = true;
                        _details.invalid = FormatErrorStamp(e);
                        _DetailsList.Add(_details);
                    }
                }

                // Runs after success and after any caught failure, leaving the shared readers
                // closed.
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
            /// Doubles each single quote for use inside a SQL literal, e.g. a'b becomes a''b; null
            /// stays null.
            /// </summary>
            static string EscapeQuotes(string value)
            {
                return value == null ? null : value.Replace("'", "''");
            }

        }
    }
}
