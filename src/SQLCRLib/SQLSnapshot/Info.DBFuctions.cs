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
            public bool isInvalid = false;

            public string invalid = string.Empty;

            private string databaseName;

            private Info owner5;

            public DBFuctions(Info parent, string dbname)
            {
                this.owner5 = parent;
                this.databaseName = dbname;
                this.isInvalid = false;
                this.invalid = string.Empty;
            }

            public List<Details> GetDetails()
            {
                if (this.owner5.ServerType != SQLCRLib.ServerType.MSSQL2005)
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
                string originalPath = this.owner5.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815916063);
                string path = originalPath;

                try
                {
                    if (this.owner5.MainReader != null)
                        this.owner5.MainReader.Close();

                    if (this.owner5.VersionReader != null)
                        this.owner5.VersionReader.Close();                    
                    cmdStr = DatabaseManagment.ScriptsDB.GetFunctions(this.owner5.ServerType, this.databaseName);
                    this.owner5.cmd = new SqlCommand(cmdStr, this.owner5.MainConnection);
                    this.owner5.cmd.CommandTimeout = 600;
                    this.owner5.MainReader = this.owner5.cmd.ExecuteReader(CommandBehavior.Default);                    
                    tempCmd = cmdStr;
                    while (this.owner5.MainReader.Read())
                    {
                        cmdStr = tempCmd;
                        detail = new Info.DBFuctions.Details();
                        detail.server = this.owner5.Server;
                        detail.db = this.databaseName;
                        detail.name = this.owner5.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.object_id = this.owner5.MainReader[StringResolver.ResolveString(-815912746)].ToString();
                        detail.type = this.owner5.MainReader[StringResolver.ResolveString(-815916081)].ToString();
                        path = originalPath + detail.type + StringResolver.ResolveString(-815907835) + detail.name;                       
                        if (this.owner5.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;                        
                            detail.modify_date = Info.FormatDateValue(this.owner5.MainReader[StringResolver.ResolveString(-815913026)]);
                            detail.create_date = Info.FormatDateValue(this.owner5.MainReader[StringResolver.ResolveString(-815916100)]);                                 
                            cmdStr = StringResolver.ResolveString(-815913163);
                            list.Add(detail);
                        }
                        detail = null;
                    }
                }
                catch (System.Exception exInfo)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815918536), this.owner5.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(exInfo);
                        list.Add(detail);
                    }
                }

                if (this.owner5.MainReader != null)
                    this.owner5.MainReader.Close();

                if (this.owner5.VersionReader != null)
                    this.owner5.VersionReader.Close();

                return list;
            }
        }
    }
}
