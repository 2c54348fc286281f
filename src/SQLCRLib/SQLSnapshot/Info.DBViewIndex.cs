/*
 * Reads the indexes of views in one database into a list of Details objects, one for each returned
 * row whose path is not in the omit store. The two entry points only pass their server type to
 * ReadViewIndexes, which gets the matching query from ScriptsDB and runs it on the main connection
 * and reader shared through serverInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public partial class DBViewIndex
        {
            /// <summary>
            /// One index of a view; properties holds every further column of the row as
            /// "column=value", in the order the server returned them.
            /// </summary>
            public class Details
            {
                public bool isInvalid = false;
                public DetailsType detailsType = DetailsType.DB_ViewIndex;
                public string path = String.Empty;
                public string invalid = String.Empty;
                public string server = String.Empty;
                public string db = String.Empty;
                public string object_id = String.Empty;
                public string name = String.Empty;
                public string id = String.Empty;
                public List<string> properties = new List<string>();
            }

            /// <summary>
            /// Delegates with ServerType.MSSQL2005, which ScriptsDB.GetDBViewIndex uses to choose
            /// the query text.
            /// </summary>
            private List<Details> GetDetails_MSSQL05()
            {
                return ReadViewIndexes(ServerType.MSSQL2005);
            }

            /// <summary>
            /// Same as the method above, but with ServerType.MSSQL2000.
            /// </summary>
            private List<Details> GetDetails_MSSQL00()
            {
                return ReadViewIndexes(ServerType.MSSQL2000);
            }

            /// <summary>
            /// A failure stops the reading; the rows read so far are kept and the error is added
            /// to invalid.
            /// </summary>
            private List<Details> ReadViewIndexes(ServerType type)
            {
                List<Details> d = new List<Details>();
                string sql = string.Empty;
                Details detail = null;
                // Builds the path prefix: server SRV1 and database Sales give SRV1.Sales\, so an
                // index named IX1 becomes SRV1.Sales\IX1, which is the form checked against the
                // omit store.
                string pathNoName = this.serverInfo.Server + @"." + this.databaseName + @"\";
                try
                {
                    // Both shared readers are closed first so that no earlier reader is still open
                    // when the new command runs on the main connection.
                    if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                    if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                    sql = ScriptsDB.GetDBViewIndex(type, this.databaseName);
                    this.serverInfo.cmd = new SqlCommand(sql, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;
                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader(CommandBehavior.Default);

                    while (this.serverInfo.MainReader.Read())
                    {
                        detail = new Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;
                        detail.name = this.serverInfo.MainReader["name"].ToString();
                        string path = pathNoName + detail.name;
                        // Omitted indexes are dropped entirely; only kept rows get a path, ids and
                        // properties.
                        if (!this.serverInfo.omitStore.PathOmit(path))
                        {
                            detail.path = path;
                            detail.object_id = this.serverInfo.MainReader["object_id"].ToString();
                            detail.id = this.serverInfo.MainReader["id"].ToString();
                            // The loop covers every column, so name, object_id and id also appear
                            // in properties, for example as name=IX1.
                            for (int i = 0; i < this.serverInfo.MainReader.FieldCount; i++)
                            {
                                detail.properties.Add(this.serverInfo.MainReader.GetName(i) + "=" + this.serverInfo.MainReader[i].ToString());
                            }
                            d.Add(detail);
                        }
                    }
                }
                catch (Exception err)
                {
                    // Each message goes on a new line after any earlier text in invalid, so errors
                    // from several calls accumulate.
                    this.isInvalid = true;
                    this.invalid += (this.invalid.Length == 0 ? String.Empty : Environment.NewLine) + Info.LogAndFormatError(err, sql, "DBViewIndex", this.serverInfo.Server, this.databaseName);
                    // detail is the last row object created in the loop, if any; it is flagged
                    // with the error stamp and appended to the result.
                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(err);
                        d.Add(detail);
                    }
                }

                // Closing here as well leaves the shared readers closed for the next reader of
                // serverInfo, whether or not the read failed.
                if (this.serverInfo.MainReader != null) this.serverInfo.MainReader.Close();
                if (this.serverInfo.VersionReader != null) this.serverInfo.VersionReader.Close();

                return d;
            }
        }
    }
}
