/*
 * Keeps one DataSaver per server name and drives them all together: creating their session
 * directories, preparing dump files, removing temporary files, loading a shared omit-type list and
 * saving every session. Each DataSaver owns one ServerSession and a directory, and after
 * StartSession it derives the names of its snapshot, history, trace log, error dump, triggers and
 * DML audit files from the session start time, storing each name in the session on first read.
 * Before StartSession every full-name property returns an empty string. SaveSession(true) stamps
 * the end time, clears any file name whose file is missing and writes the session through
 * ServerSessionLoader; SaveAll and the finalizer both call it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using EllaVanLib.DataBase;
using SQLCRLib.ServerSessions;
using SQLCRLib.ServerSessions.Version1;

namespace SQLCRLib
{
	#region Aggregation DataKepper

	/// <summary>
	/// No constructor is declared, so keys use the dictionary's default case-sensitive comparer;
	/// the ContainsKey overload below gives a case-insensitive check by scanning.
	/// </summary>
	public class DataKeeper : Dictionary<string, DataSaver> 
	{
		#region IDataServerCollection Members

		public void AddRange(List<string> servers, string localSavePath, string profileName) 
		{
		    foreach (var server in servers)
		    {
                // The session directory is resolved for every listed server, even one already
                // present; a duplicate name keeps its first DataSaver.
                string sessPath = ServerSessions.ServerSessionFunctions.GetAndCreateServerSessionDir(localSavePath, profileName, server, Globals.Edition);
                if (!ContainsKey(server))
                {
                    Add(server, new DataSaver(sessPath, server, Globals.Edition));
                }
		    }
		}

		/// <summary>
		/// For each saver this ensures an empty error dump file exists and then deletes its .log
		/// and .tmp files; any exception skips the rest of that saver silently.
		/// </summary>
		public void ManageDumpFiles()
		{
            foreach (var dataSaver in this.Values)
            {
                try
                {
                    // Before StartSession ErrorFullName is empty, so the StreamWriter throws and
                    // this saver is skipped, temporary-file removal included.
                    if (!File.Exists(dataSaver.ErrorFullName))
                    {
                        // The empty using block only creates the file and closes it again.
                        using (var emptyFile = new StreamWriter(dataSaver.ErrorFullName, false, Globals.EncodingDumpErrorFile))
                        {
                        }
                    }
                    dataSaver.RemoveTempFiles();
                }
                catch
                {
                }
            }

		}

		public void SaveAll() 
		{
            foreach (var dataSaver in this.Values)
            {
                // SaveSession throws on failure, so one failing saver stops the loop and leaves
                // the savers after it unsaved.
                dataSaver.SaveSession(true);
            }
		}

        /// <summary>
        /// Get DataSaver by server name (also create this DataSaver if it not exists).
        /// </summary>
        /// <param name="localSavePath"></param>
        /// <param name="profileName"></param>
        /// <param name="server"></param>
        /// <returns></returns>
        public DataSaver GetOrCreateDataServerByServer(string server, string localSavePath, string profileName)
        {
            if (!ContainsKey(server))
            {
                // Unlike AddRange, the directory is resolved only when the server is new.
                string sessPath = ServerSessions.ServerSessionFunctions.GetAndCreateServerSessionDir(localSavePath, profileName, server, Globals.Edition);
                Add(server, new DataSaver(sessPath, server, Globals.Edition));
            }

            return this[server];
        }

		public void CheckServersOnSessions() 
		{
            foreach (var dataSaver in this.Values)
            {
                dataSaver.CheckOnSesssions();
            }
		}


        public void FillNewTypesToFirstOmit()
        {
            //Check in the exe file folder
            try
            {
                
                // The file is looked up in the folder of the process's main executable, not the
                // working directory.
                var pathToFile = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "first_omit_types.xml");
                if (File.Exists(pathToFile))
                {
                    var xmlStr = EllaVanLib.XmlUtility.ReadFromFile(pathToFile);
                    System.Diagnostics.Trace.TraceInformation("FirstOmit_types.xml:\n" + xmlStr);
                    var typesToOmit =
                        EllaVanLib.XmlUtility.XmlStr2Obj
                            <List<SQLCRLib.ServerSessions.Version1.NewTypesToFirstOmit>>(xmlStr);
                    // A null result leaves every saver's current list as it was; otherwise the one
                    // deserialized list is handed to each saver.
                    if (typesToOmit != null)
                    {
                        foreach (var dataSaver in this.Values)
                        {
                            dataSaver.NewTypesToFirstOmit = typesToOmit;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                                // Missing-folder, read or XML errors are only logged, so callers
                                // never see them.
                                System.Diagnostics.Trace.TraceWarning("Exception during loading file onlyfirst_omit_types.xml: " + e.ToString() );
            }
        }

        /// <summary>
        /// Clean the exe file folder
        /// </summary>
        public void CleanNewTypesToFirstOmit()
        {
            //Check in the exe file folder
            try
            {

                // This deletes the same file FillNewTypesToFirstOmit reads, so a later fill finds
                // nothing and changes no saver.
                var pathToFile = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "first_omit_types.xml");
                if (File.Exists(pathToFile))
                {
                   File.Delete(pathToFile);

                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning("Exception during cleaning of  file only_first_omit_types.xml: " + e.ToString());
            }
        }

        public bool ContainsKey(string key, StringComparison comparisonType)
        {
            // Linear scan over all keys; the first match ends it.
            foreach (string k in this.Keys)
            {
                if (k.Equals(key, comparisonType))
                    return true;
            }

            return false;
        }

		#endregion
	}

	#endregion
	

	#region IDataServer

	public class DataSaver 
	{
		/// <summary>
		/// Folder that holds this server's session and its data files.
		/// </summary>
		readonly string _saveToDir;
        ServerSession _session;
        /// <summary>
        /// False until StartSession; it gates both the lazy naming of files and the full-name
        /// properties.
        /// </summary>
        bool _isSessionStarted;
		
#region Creation
        /// <summary>
        /// The session gets only edition and server name here; its start time is set later by
        /// StartSession.
        /// </summary>
        public DataSaver(string saveToDir, string serverName, EditionType edition)
        {
            _saveToDir = saveToDir;
            _session = new ServerSession();
            _session.Edition = edition;
            _session.ServerName = serverName;
            Funcs.CreateDirectory(saveToDir);
        }
#endregion Creation

#region IDataServer Members
        public string ServerName
        {
            get { return this._session.ServerName; }
        }

        public DateTime StartTime
        {
            get { return this._session.StartTime; }
        }
        public string SaveToDir
        {
            get { return this._saveToDir; }
        }

		public EditionType Edition
		{
			get{ return this._session.Edition;}
		}

        public ServerSession Session
        {
            // Returns what HelpFuncs.DeepCopy makes from the session rather than the session
            // object this saver keeps updating.
            get { return HelpFuncs.DeepCopy(this._session); }
        }

        public string SessionName
        {
            get { return this._session.FileName; }
        }

        public string SessionFullName
        {
            get
            {
                return Funcs.Combine(this._saveToDir, this.SessionName);
            }
        }

        public string Snapshot
        {
            get
            {
                // The name is fixed on the first read after StartSession and stored in the
                // session, so later reads and SaveSession see the same name; before StartSession
                // whatever the session already holds is returned.
                if (this._isSessionStarted && string.IsNullOrEmpty(_session.Snapshot))
                {
                    _session.Snapshot = SQLCRLib.SqlSnapshotFunction.ConstructFileName(this.StartTime);
                }
                return _session.Snapshot;
            }
        }
        public string SnapshotFullName
        {
            get
            {
                if (!this._isSessionStarted)
                    return string.Empty;
                else
                    return Funcs.Combine(this._saveToDir, this.Snapshot);
            }
        }

        public string History
        {
            get
            {
                if (this._isSessionStarted && string.IsNullOrEmpty(_session.History))
                {
                    // Name is the unified start time plus ".xml.gz"; the trace log, error dump,
                    // triggers and DML audit names follow the same pattern with their own
                    // suffixes.
                    _session.History = SQLCRLib.SqlSnapshotFunction.DateUnification(this.StartTime) + ".xml.gz";
                }
                return _session.History;
            }
        }
        public string HistoryFullName
        {
            get
            {
                if (!this._isSessionStarted)
                    return string.Empty;
                else
                    return Funcs.Combine(this._saveToDir, this.History);
            }
        }
        public string TraceLog
        {
            get
            {
                if (this._isSessionStarted && string.IsNullOrEmpty(_session.TraceLog))
                {
                    _session.TraceLog = SQLCRLib.SqlSnapshotFunction.DateUnification(this.StartTime) + ".log.gz";
                }
                return _session.TraceLog;
            }
        }
        public string TraceLogFullName
        {
            get
            {
                if (!this._isSessionStarted)
                    return string.Empty;
                else
                    return Funcs.Combine(this._saveToDir, this.TraceLog);
            }
        }

        public string ErrorFile
        {
            get
            {
                if (this._isSessionStarted && string.IsNullOrEmpty(_session.ErrorFile))
                {
                    // The dump extension depends on the edition, with ".gz" added after it.
                    _session.ErrorFile = SQLCRLib.SqlSnapshotFunction.DateUnification(this.StartTime) + Globals.DumpFileExt(Edition) + ".gz";
                }
                return _session.ErrorFile;
            }
        }
        public string ErrorFullName
        {
            get
            {
                if (!this._isSessionStarted)
                    return string.Empty;
                else
                    return Funcs.Combine(this._saveToDir, this.ErrorFile);
            }
        }

        public string TriggersFile
        {
            get
            {
                // Trigger and audit file names live in the session's DMLAuditInfo rather than
                // directly on the session.
                if (this._isSessionStarted && string.IsNullOrEmpty(_session.DMLAuditInfo.TriggersFileName))
                {
                    _session.DMLAuditInfo.TriggersFileName = SQLCRLib.SqlSnapshotFunction.DateUnification(this.StartTime) + "_triggers.xml.gz";
                }
                return _session.DMLAuditInfo.TriggersFileName;
            }
        }
        public string TriggersFullName
        {
            get
            {
                if (!this._isSessionStarted)
                    return string.Empty;
                else
                    return Funcs.Combine(this._saveToDir, this.TriggersFile);
            }
        }

        public string DMLAuditFile
        {
            get
            {
                if (this._isSessionStarted && string.IsNullOrEmpty(_session.DMLAuditInfo.AuditFileName))
                {
                    _session.DMLAuditInfo.AuditFileName = SQLCRLib.SqlSnapshotFunction.DateUnification(this.StartTime) + "_dmlaudit.txt.gz";
                }
                return _session.DMLAuditInfo.AuditFileName;
            }
        }
        public string DMLAuditFullName
        {
            get
            {
                if (!this._isSessionStarted)
                    return string.Empty;
                else
                    return Funcs.Combine(this._saveToDir, this.DMLAuditFile);
            }
        }

        public int Lcid
        {
            get
            {
                // Lcid, PathToLog and TraceLogVersion read and write the session's ServerTrace
                // values directly.
                return _session.ServerTrace.Lcid;
            }
            set
            {
                _session.ServerTrace.Lcid = value;
            }
        }

        public string PathToLog
        {
            get
            {
                return _session.ServerTrace.PathToLog;
            }
            set
            {
                _session.ServerTrace.PathToLog = value;
            }
        }

        public int TraceLogVersion
        {
            get
            {
                return _session.ServerTrace.Version;
            }
            set
            {
                _session.ServerTrace.Version = value;
            }
        }

        public List<NewTypesToFirstOmit> NewTypesToFirstOmit
        {
            get
            {
                return _session.NewTypesToFirstOmit;
            }
            set
            {
                _session.NewTypesToFirstOmit = value;
            }
        }

        public ServerType ServerType
        {
            get
            {
                return _session.ServerType;
            }
            set
            {
                _session.ServerType = value;
            }
        }

        public void StartSession()
        {
            // Repeated calls keep the first start time, and with it every file name already
            // derived from it.
            if (!this._isSessionStarted)
            {
                _session.StartTime = DateTime.Now.ToUniversalTime();
                this._isSessionStarted = true;
            }
        }

        /// <summary>
        /// Save session to file. This function throw Exceptions!
        /// </summary>
        /// <param name="updateEndTime">don't update time when trace or monitor can't start</param>
        public void SaveSession(bool updateEndTime)
        {
            // Passing false keeps the recorded end time and all file names as they are; the
            // session is still written below.
            if (updateEndTime)
            {
                this._session.EndTime = DateTime.UtcNow;
                //update FileName 

                if (!File.Exists(this.SnapshotFullName))
                    _session.Snapshot = string.Empty;

                if (!File.Exists(this.HistoryFullName))
                    _session.History = string.Empty;

                if (!File.Exists(this.TraceLogFullName))
                    _session.TraceLog = string.Empty;

                if (!File.Exists(this.ErrorFullName))
                    _session.ErrorFile = string.Empty;

                if (!File.Exists(this.TriggersFullName))
                    _session.DMLAuditInfo.TriggersFileName = string.Empty;

                if (!File.Exists(this.DMLAuditFullName))
                    _session.DMLAuditInfo.AuditFileName = string.Empty;

            }

            // Exceptions from writing are not caught here.
            ServerSessionLoader.SaveToFile(this._session, this.SessionFullName);
        }
		
        public string GetErrorText()
        {
            // Reads the whole error file as text; before StartSession the empty path makes
            // StreamReader throw.
            using (var sr = new StreamReader(this.ErrorFullName))
            {
                return sr.ReadToEnd();
            }
        }

		
		public void RemoveTempFiles()
		{
			// Only files directly in the session folder are checked; a missing folder throws here.
			FileInfo[] filenames = new DirectoryInfo(this._saveToDir).GetFiles();
			foreach (FileInfo f in filenames)
			{
				// Extension comparison is exact and case-sensitive, so the trace log "….log.gz"
				// has extension ".gz" and is kept, while "x.LOG" is kept too.
				if (f.Extension == ".log" || f.Extension == ".tmp")
				{
					try
					{
						// A file that cannot be deleted is left in place without error.
						File.Delete(f.FullName);
					    
					}
					catch{}
				}
			}
		}
#endregion IDataServer Members
		
#region IDataSaver Members
		/// <summary>
		/// Saving from the finalizer runs on the finalizer thread at an unpredictable time; an
		/// exception from SaveSession there is logged, since it would end the process.
		/// </summary>
		~DataSaver()
		{
			try
			{
				// Finalization counts as the session end, so the end time becomes the moment the
				// collector runs.
				this.SaveSession(true);
			}
			catch (Exception e)
			{
				Trace.TraceError(e.ToString());
			}
		}
#endregion IDataSaver Members
		
#region IDataServer Members
		public void CheckOnSesssions()
		{
			// Checks the existing sessions in this saver's folder for its edition.
			ServerSessionFunctions.GetExistingServerSessions(this.SaveToDir, this.Edition);
		}
#endregion
	}
#endregion IDataServer
}
