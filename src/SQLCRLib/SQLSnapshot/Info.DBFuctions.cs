/*
 * Lists the functions of one database with name, object id, type and dates, skipping any whose
 * path the omit store rejects. GetDetails routes MSSQL2005 to GetFunctionDetails and every other
 * server type to the legacy reader. The legacy reader needs only the main query, with no follow-up
 * lookups. Both shared readers on the parent Info are closed before and after the scan.
 */
namespace SQLCRLib.SQLSnapshot
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public partial class Info
    {
        public partial class DBFuctions
        {
            /// <summary>
            /// Set when a read fails; invalid collects the messages, one per line, and only the
            /// constructor clears them.
            /// </summary>
            public bool isInvalid = false;

            public string invalid = string.Empty;

            private string databaseName;

            private Info serverInfo;

            public DBFuctions(Info parent, string dbname)
            {
                this.serverInfo = parent;
                this.databaseName = dbname;
                this.isInvalid = false;
                this.invalid = string.Empty;
            }

            public List<Details> GetDetails()
            {
                if (this.serverInfo.ServerType != SQLCRLib.ServerType.MSSQL2005)
                    return ReadFunctionsLegacy();
                else
                    return GetFunctionDetails();
            }

            private List<DBFuctions.Details> ReadFunctionsLegacy()
            {
                string tempCmd = null;
                List<DBFuctions.Details> list = new List<DBFuctions.Details>();
                string cmdStr = string.Empty;
                DBFuctions.Details detail = null;
                // Function paths append type and name to this prefix, so two functions with the
                // same name but different types get different paths.
                string originalPath = this.serverInfo.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815916063);
                string path = originalPath;

                try
                {
                    if (this.serverInfo.MainReader != null)
                        this.serverInfo.MainReader.Close();

                    if (this.serverInfo.VersionReader != null)
                        this.serverInfo.VersionReader.Close();                    
                    cmdStr = DatabaseManagment.ScriptsDB.GetFunctions(this.serverInfo.ServerType, this.databaseName);
                    this.serverInfo.cmd = new SqlCommand(cmdStr, this.serverInfo.MainConnection);
                    this.serverInfo.cmd.CommandTimeout = 600;
                    this.serverInfo.MainReader = this.serverInfo.cmd.ExecuteReader(CommandBehavior.Default);                    
                    tempCmd = cmdStr;
                    // A failure in this Read is logged against the main query text that tempCmd
                    // restored into cmdStr.
                    while (this.serverInfo.MainReader.Read())
                    {
                        cmdStr = tempCmd;
                        detail = new Info.DBFuctions.Details();
                        detail.server = this.serverInfo.Server;
                        detail.db = this.databaseName;
                        detail.name = this.serverInfo.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.object_id = this.serverInfo.MainReader[StringResolver.ResolveString(-815912746)].ToString();
                        detail.type = this.serverInfo.MainReader[StringResolver.ResolveString(-815916081)].ToString();
                        path = originalPath + detail.type + StringResolver.ResolveString(-815907835) + detail.name;                       
                        if (this.serverInfo.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;                        
                            detail.modify_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815913026)]);
                            detail.create_date = Info.FormatDateValue(this.serverInfo.MainReader[StringResolver.ResolveString(-815916100)]);                                 
                            cmdStr = StringResolver.ResolveString(-815913163);
                            list.Add(detail);
                        }
                        // Cleared after every row, kept or not, so a failure in the next Read is
                        // not pinned on a function already in the list or on one that was skipped.
                        detail = null;
                    }
                }
                catch (System.Exception exInfo)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815918536), this.serverInfo.Server, this.databaseName);

                    // Only a row that failed while its dates were being read is added with the
                    // error stamp. A failure in the main query or in Read leaves detail null, and
                    // only this object is flagged.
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
        }
    }
}
