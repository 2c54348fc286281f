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

            private List<Details> GetDetails_MSSQL05()
            {
                return ReadViewIndexes(ServerType.MSSQL2005);
            }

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
                string pathNoName = this.owner9.Server + @"." + this.databaseName + @"\";
                try
                {
                    if (this.owner9.MainReader != null) this.owner9.MainReader.Close();
                    if (this.owner9.VersionReader != null) this.owner9.VersionReader.Close();

                    sql = ScriptsDB.GetDBViewIndex(type, this.databaseName);
                    this.owner9.cmd = new SqlCommand(sql, this.owner9.MainConnection);
                    this.owner9.cmd.CommandTimeout = 600;
                    this.owner9.MainReader = this.owner9.cmd.ExecuteReader(CommandBehavior.Default);

                    while (this.owner9.MainReader.Read())
                    {
                        detail = new Details();
                        detail.server = this.owner9.Server;
                        detail.db = this.databaseName;
                        detail.name = this.owner9.MainReader["name"].ToString();
                        string path = pathNoName + detail.name;
                        if (!this.owner9.omitStore.PathOmit(path))
                        {
                            detail.path = path;
                            detail.object_id = this.owner9.MainReader["object_id"].ToString();
                            detail.id = this.owner9.MainReader["id"].ToString();
                            for (int i = 0; i < this.owner9.MainReader.FieldCount; i++)
                            {
                                detail.properties.Add(this.owner9.MainReader.GetName(i) + "=" + this.owner9.MainReader[i].ToString());
                            }
                            d.Add(detail);
                        }
                    }
                }
                catch (Exception err)
                {
                    this.isInvalid = true;
                    this.invalid += (this.invalid.Length == 0 ? String.Empty : Environment.NewLine) + Info.LogAndFormatError(err, sql, "DBViewIndex", this.owner9.Server, this.databaseName);
                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(err);
                        d.Add(detail);
                    }
                }

                if (this.owner9.MainReader != null) this.owner9.MainReader.Close();
                if (this.owner9.VersionReader != null) this.owner9.VersionReader.Close();

                return d;
            }
        }
    }
}
