namespace SQLCRLib.SQLSnapshot
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public partial class Info
    {
        public class DBDbRole
        {
            public bool isInvalid;
            public string invalid = string.Empty;
            private string databaseName;
            private Info owner4;

            public DBDbRole(Info parent, string dbname)
            {
                this.owner4 = parent;
                this.databaseName = dbname;
                this.isInvalid = false;
                this.invalid = string.Empty;
            }

            public List<Details> GetDetails()
            {
                if (this.owner4.ServerType != SQLCRLib.ServerType.MSSQL2005)
                    return ReadRolesLegacy();
                else
                    return ReadRoles2005();
            }

            private List<DBDbRole.Details> ReadRolesLegacy()
            {
                string tempCmd = null;
                List<DBDbRole.Details> list = new List<DBDbRole.Details>();
                string cmdStr = string.Empty;
                DBDbRole.Details detail = null;
                string path = this.owner4.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815912242);
                string originalPath = path;

                try
                {
                    if (this.owner4.MainReader != null)
                        this.owner4.MainReader.Close();

                    if (this.owner4.VersionReader != null)
                        this.owner4.VersionReader.Close();

                    cmdStr = DatabaseManagment.ScriptsDB.GetDBRoles(this.owner4.ServerType, this.databaseName);
                    this.owner4.cmd = new SqlCommand(cmdStr, this.owner4.MainConnection);
                    this.owner4.cmd.CommandTimeout = 600;
                    this.owner4.MainReader = this.owner4.cmd.ExecuteReader(CommandBehavior.Default);
                    tempCmd = cmdStr;

                    while (this.owner4.MainReader.Read())
                    {
                        cmdStr = tempCmd;
                        detail = new Info.DBDbRole.Details();
                        detail.server = this.owner4.Server;
                        detail.db = this.databaseName;
                        detail.name = this.owner4.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        path = originalPath + detail.name;
                        if (this.owner4.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;
                            detail.principal_id = this.owner4.MainReader[StringResolver.ResolveString(-815911584)].ToString();
                            detail.modify_date = Info.FormatDateValue(this.owner4.MainReader[StringResolver.ResolveString(-815914142)]);
                            detail.create_date = Info.FormatDateValue(this.owner4.MainReader[StringResolver.ResolveString(-815914157)]);
                            cmdStr = DatabaseManagment.ScriptsDB.GetDBID(this.owner4.ServerType, this.databaseName);
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            detail.database_id = this.owner4.VersionCommand.ExecuteScalar().ToString();
                            this.owner4.VersionCommand = null;
                            cmdStr = StringResolver.ResolveString(-815912043) + Info.EscapeBracketedName(this.databaseName) + StringResolver.ResolveString(-815911673) + Info.EscapeBracketedName(this.databaseName) + StringResolver.ResolveString(-815911708) + Info.EscapeBracketedName(this.databaseName) + StringResolver.ResolveString(-815912280) + DatabaseManagment.ScriptsDB.ConverToTSQLString(detail.name) + StringResolver.ResolveString(-815908926);
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            this.owner4.VersionReader = this.owner4.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.owner4.VersionReader.Read())
                            {
                                detail.members.Add(owner4.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                            }

                            this.owner4.VersionCommand = null;
                            this.owner4.VersionReader.Close();
                            cmdStr = Info.BuildVersionSpecificText(this.databaseName, 4, detail.principal_id, this.owner4.ServerType);
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            this.owner4.VersionReader = this.owner4.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (owner4.VersionReader.Read())
                            {
                                detail.ext_properties.Add(Info.JoinTwoColumns(this.owner4.VersionReader));
                            }

                            this.owner4.VersionCommand = null;
                            this.owner4.VersionReader.Close();
                            cmdStr = Info.GetFallbackValue(this.databaseName, detail.principal_id);
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            this.owner4.VersionReader = this.owner4.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (owner4.VersionReader.Read())
                            {
                                detail.securables.Add(Info.GetEmptyText(owner4.VersionReader));
                            }

                            this.owner4.VersionCommand = null;
                            this.owner4.VersionReader.Close();
                            cmdStr = StringResolver.ResolveString(-815913163);
                            list.Add(detail);
                        }                        
                    }

                }
                catch (System.Exception exInfo)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815912358), this.owner4.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(exInfo);
                        list.Add(detail);
                    }
                }

                if (this.owner4.MainReader != null)
                    this.owner4.MainReader.Close();

                if (this.owner4.VersionReader != null)
                    this.owner4.VersionReader.Close();

                return list;
            }

            private List<DBDbRole.Details> ReadRoles2005()
            {
                string tempCmd = null;
                List<DBDbRole.Details> list = new List<DBDbRole.Details>();
                string cmdStr = string.Empty;
                DBDbRole.Details detail = null;
                string path = this.owner4.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815912242);
                string originalPath = path;

                try
                {
                    if (this.owner4.MainReader != null)
                        this.owner4.MainReader.Close();

                    if (this.owner4.VersionReader != null)
                        this.owner4.VersionReader.Close();

                    cmdStr = DatabaseManagment.ScriptsDB.GetDBRoles(this.owner4.ServerType, this.databaseName);
                    this.owner4.cmd = new SqlCommand(cmdStr, this.owner4.MainConnection);
                    this.owner4.cmd.CommandTimeout = 600;
                    this.owner4.MainReader = this.owner4.cmd.ExecuteReader(CommandBehavior.Default);
                    tempCmd = cmdStr;
                    
                    while (owner4.MainReader.Read())
                    {
                        cmdStr = tempCmd;
                        detail = new Info.DBDbRole.Details();
                        detail.server = this.owner4.Server;
                        detail.db = this.databaseName;
                        detail.name = this.owner4.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        path = originalPath + detail.name;

                        if (this.owner4.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;
                            detail.principal_id = this.owner4.MainReader[StringResolver.ResolveString(-815914600)].ToString();
                            cmdStr = StringResolver.ResolveString(-815912385) + this.databaseName + StringResolver.ResolveString(-815912412) + this.owner4.MainReader[StringResolver.ResolveString(-815912464)].ToString();
                            SqlCommand cmd7 = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            cmd7.CommandTimeout = 600;
                            detail.owner = cmd7.ExecuteScalar().ToString();
                            detail.modify_date = Info.FormatDateValue(this.owner4.MainReader[StringResolver.ResolveString(-815913026)]);
                            detail.create_date = Info.FormatDateValue(this.owner4.MainReader[StringResolver.ResolveString(-815914651)]);
                            cmdStr = DatabaseManagment.ScriptsDB.GetDBID(this.owner4.ServerType, this.databaseName);
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            detail.database_id = this.owner4.VersionCommand.ExecuteScalar().ToString();
                            this.owner4.VersionCommand = null;
                            cmdStr = StringResolver.ResolveString(-815911968) + this.databaseName + StringResolver.ResolveString(-815911994) + detail.principal_id;
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            this.owner4.VersionReader = this.owner4.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.owner4.VersionReader.Read())
                            {
                                detail.schemas.Add(this.owner4.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                            }

                            this.owner4.VersionCommand = null;
                            this.owner4.VersionReader.Close();
                            cmdStr = StringResolver.ResolveString(-815912043) + this.databaseName + StringResolver.ResolveString(-815912065) + this.databaseName + StringResolver.ResolveString(-815912490) + detail.principal_id;
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            this.owner4.VersionReader = this.owner4.VersionCommand.ExecuteReader(CommandBehavior.Default);

                            while (this.owner4.VersionReader.Read())
                            {
                                detail.members.Add(this.owner4.VersionReader[StringResolver.ResolveString(-815913013)].ToString());
                            }

                            this.owner4.VersionCommand = null;
                            this.owner4.VersionReader.Close();
                            cmdStr = Info.BuildVersionSpecificText(this.databaseName, 4, detail.principal_id, this.owner4.ServerType);
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            this.owner4.VersionReader = this.owner4.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.owner4.VersionReader.Read())
                            {
                                detail.ext_properties.Add(Info.JoinTwoColumns(this.owner4.VersionReader));
                            }

                            this.owner4.VersionCommand = null;
                            this.owner4.VersionReader.Close();
                            cmdStr = Info.GetFallbackValue(this.databaseName, detail.principal_id);
                            this.owner4.VersionCommand = new SqlCommand(cmdStr, this.owner4.VersionConnection);
                            this.owner4.VersionCommand.CommandTimeout = 600;
                            this.owner4.VersionReader = this.owner4.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            while (this.owner4.VersionReader.Read())
                            {
                                detail.securables.Add(Info.GetEmptyText(this.owner4.VersionReader));
                            }

                            this.owner4.VersionCommand = null;
                            this.owner4.VersionReader.Close();
                            cmdStr = StringResolver.ResolveString(-815913163);
                            list.Add(detail);
                        }                        
                    }
                }
                catch (System.Exception exInfo)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815912358), this.owner4.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(exInfo);
                        list.Add(detail);
                    }
                }

                if (this.owner4.MainReader != null)
                    this.owner4.MainReader.Close();

                if (this.owner4.VersionReader != null)
                    this.owner4.VersionReader.Close();

                return list;
            }

            public class Details
            {
                public bool isInvalid;
                public DetailsType detailsType = DetailsType.DB_Db_Role;
                public string path = string.Empty;
                public string invalid = string.Empty;

                public string server = string.Empty;
                public string db = string.Empty;
                public string database_id = string.Empty;
                public string name = string.Empty;
                public string principal_id = string.Empty;
                public string owner = string.Empty;
                public string create_date = string.Empty;
                public string modify_date = string.Empty;

                public List<string> ext_properties = new List<string>();
                public List<string> securables = new List<string>();
                public List<string> schemas = new List<string>();
                public List<string> members = new List<string>();
            }
        }
    }
}
