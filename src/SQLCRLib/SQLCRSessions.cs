/*
 * Records, reads and deletes session index files: small XML documents whose Session root holds a
 * Date attribute (a UTC file-time number) and one Dump child per snapshot path. The save methods
 * find the storage folder by walking up from a snapshot path with GetSessionsPath, then write the
 * document as "<filetime>.sqlcr.xml", creating the folder first. GetSessions reads the same layout
 * back from path/Sessions/<managed object>/PROV_NAME, which is the same folder GetSessionsPath
 * builds. DeleteSession rebuilds the file name from a date, so it relies on the saved Date
 * attribute and file name being the same number. Most methods swallow exceptions, so a failure
 * gives no file, no deletion, or a shorter list rather than an error.
 */
namespace SQLCRLib
{
    /// <summary>
    /// Provides methods and variables to work with SQL Server change reporter sessions in
    /// managed environments.
    /// </summary>
    public static class SQLCRSessions
    {
        /// <summary>
        /// Computed once, when the type is first used; it is both the last folder level of every
        /// session path and the argument GetSessions passes to IsFullVersion.
        /// </summary>
        public readonly static string PROV_NAME = ResourceStrings.GetFullVersionCheckText();

        /// <summary>
        /// GetSessions looks up these element and attribute names when reading, so renaming any of
        /// them makes files already on disk unreadable.
        /// </summary>
        public const string SESSION_XML_ELEMENT = "Session";
        public const string SESSION_XML_NODE = "Dump";

        public const string SESSION_ATT_DATE = "Date";
        public const string SESSION_ATT_FILE = "Path";

        public const string SESSION_REPOS_SUBDIR = "Sessions";
        /// <summary>
        /// A saved file is named by the decimal file time plus this extension, for example
        /// "133000000000000000.sqlcr.xml"; GetSessions lists files using this extension as the
        /// filter.
        /// </summary>
        public const string SESSION_FILE_EXT = ".sqlcr.xml";

        /// <summary>
        /// Saves SQLCR session information to repository.
        /// </summary>
        /// <param name="dataSavers">Data savers whose snapshots make up the session.</param>
        public static void SaveSessions(System.Collections.Generic.List<DataSaver> dataSavers) 
        {
            try
            {
                // An empty list writes nothing. Otherwise the first saver's snapshot path alone
                // decides the folder that all the listed snapshots are recorded in.
                if (dataSavers.Count == 0)
                    return;
                string PathRepository = GetSessionsPath(dataSavers[0].SnapshotFullName);
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                doc.AppendChild(dec);
                System.Xml.XmlElement dumpElement;
                System.Xml.XmlElement root = doc.CreateElement(SESSION_XML_ELEMENT);
                // The same string is used as the Date attribute and as the file name, which is
                // what lets DeleteSession find the file again from a date.
                string fileTime = System.DateTime.UtcNow.ToFileTime().ToString();
                root.SetAttribute(SESSION_ATT_DATE, fileTime);
                for (int i = 0; i < dataSavers.Count; i++)
                {
                    dumpElement = doc.CreateElement(SESSION_XML_NODE);
                    dumpElement.SetAttribute(SESSION_ATT_FILE, dataSavers[i].SnapshotFullName);
                    root.AppendChild(dumpElement);
                }
                doc.AppendChild(root);

                string dump_file = Funcs.Combine(PathRepository, fileTime + SESSION_FILE_EXT);
                // The folder is created before saving because XmlDocument.Save throws on a missing
                // directory, and that exception would be swallowed silently.
                if (!System.IO.Directory.Exists(PathRepository))
                    System.IO.Directory.CreateDirectory(PathRepository);
                doc.Save(dump_file);
                return;
            }
            catch { }
        }

        /// <summary>
        /// Deletes session information from repository.
        /// </summary>
        /// <param name="repositoryPath">Session repository.</param>
        /// <param name="managedObject">Name of managed object.</param>
        /// <param name="session">Session to delete.</param>
        public static void DeleteSession(string repositoryPath, string managedObject, sessioninterfaces.IChangeReporterSession session)
        {
            DeleteSession(repositoryPath, managedObject, session.DateTimeGenerated);
        }

        public static void DeleteSession(string repositoryPath, string managedObject, System.DateTime date)
        {
            string PathRepository = Funcs.Combine(repositoryPath, SESSION_REPOS_SUBDIR);
            string name = date.ToFileTime().ToString();
            PathRepository = Funcs.Combine(PathRepository, managedObject);
            PathRepository = Funcs.Combine(PathRepository, PROV_NAME);
            PathRepository = Funcs.Combine(PathRepository, name + SESSION_FILE_EXT);
            try
            {
                // Deleting a file that does not exist is not an error for File.Delete; any other
                // failure is ignored.
                System.IO.File.Delete(PathRepository);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares each session's full timestamp with midnight of the given day. So with a date at
        /// 15:00 on day D, a session at 23:00 on day D-1 is deleted, while one at 01:00 on day D is
        /// kept.
        /// </summary>
        public static void DeleteOldSessions(string repositoryPath, string managedObject, System.DateTime date)
        {
            // GetSessions also sets Globals.m_bFullVersion as a side effect.
            System.Collections.Generic.List<date_session> sessions = GetSessions(repositoryPath, managedObject);
            foreach (date_session session in sessions)
            {
                if (session.Date < date.Date)
                    DeleteSession(repositoryPath, managedObject, session.Date);
            }
        }

        /// <summary>
        /// Saves SQLCR session information to repository.
        /// </summary>
        /// <param name="lstPathDumps">Paths of the session dumps.</param>
        public static void SaveEmptySessions(System.Collections.Generic.List<string> lstPathDumps)
        {
            Resources2.GetMessage30();
            try
            {
                // An empty list makes this index throw, and the catch then leaves nothing written.
                // The saved Session element has a date but no Dump children.
                string PathRepository = GetSessionsPath(lstPathDumps[0]);
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                doc.AppendChild(dec);
                System.Xml.XmlElement root = doc.CreateElement(SESSION_XML_ELEMENT);
                string fileTime = System.DateTime.UtcNow.ToFileTime().ToString();
                root.SetAttribute(SESSION_ATT_DATE, fileTime);
                doc.AppendChild(root);
                string dump_file = Funcs.Combine(PathRepository, fileTime + SESSION_FILE_EXT);
                if (!System.IO.Directory.Exists(PathRepository))
                    System.IO.Directory.CreateDirectory(PathRepository);
                doc.Save(dump_file);
            }
            catch (System.Exception) { }

        }

        public static void SaveErrorSessions(SQLCRLib.ServerSessions.Version1.CTaskInfo m_TaskInfo, string error, bool mbFullVersion)
        {
            try
            {
                string PathRepository = string.Empty;
                string errorMessage = Resources2.GetMessage30();
                // With no snapshots there is no folder to derive, so both the error files and the
                // session file are skipped.
                if (Globals.DataKeeper.Count == 0)
                    return;
                // Only the first snapshot's path picks the session folder, as in SaveSessions.
                foreach (DataSaver snapshot in Globals.DataKeeper.Values)
                {
                    PathRepository = GetSessionsPath(snapshot.SnapshotFullName);
                    break;
                }
                foreach (DataSaver snapshot in Globals.DataKeeper.Values)
                {
                    // Each snapshot has its own try, so one unwritable error file does not stop
                    // the rest.
                    try
                    {
                        string tmpErrorName = snapshot.ErrorFullName;
                        if (System.IO.File.Exists(tmpErrorName))
                        {
                            System.IO.StreamReader sr = new System.IO.StreamReader(tmpErrorName, Globals.EncodingDumpErrorFile);
                            string existingText = sr.ReadToEnd();
                            sr.Close();
                            // Error text already in the file is kept; only a missing or empty file
                            // receives the message.
                            if (string.IsNullOrEmpty(existingText))
                            {
                                System.IO.StreamWriter sw = new System.IO.StreamWriter(tmpErrorName, false, Globals.EncodingDumpErrorFile);
                                sw.WriteLine(errorMessage);
                                sw.Close();
                            }
                        }
                        else
                        {
                            System.IO.StreamWriter sw = new System.IO.StreamWriter(tmpErrorName, false, Globals.EncodingDumpErrorFile);
                            sw.WriteLine(errorMessage);
                            sw.Close();
                        }
                    }
                    catch
                    {
                    }
                }

                // Error files are always written, but the session index is saved only when this
                // flag is true.
                if (!mbFullVersion)
                    return;

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                doc.AppendChild(dec);
                System.Xml.XmlElement root = doc.CreateElement(SESSION_XML_ELEMENT);
                string fileTime = System.DateTime.UtcNow.ToFileTime().ToString();
                root.SetAttribute(SESSION_ATT_DATE, fileTime);
                System.Xml.XmlElement dumpElement;
                foreach (DataSaver snapshot in Globals.DataKeeper.Values)
                {
                    dumpElement = doc.CreateElement(SESSION_XML_NODE);
                    dumpElement.SetAttribute(SESSION_ATT_FILE, snapshot.SnapshotFullName);
                    root.AppendChild(dumpElement);
                }
                doc.AppendChild(root);
                string dump_file = Funcs.Combine(PathRepository, fileTime + SESSION_FILE_EXT);
                if (!System.IO.Directory.Exists(PathRepository))
                    System.IO.Directory.CreateDirectory(PathRepository);
                doc.Save(dump_file);
            }
            catch { }

        }

        /// <summary>
        /// Gets the SQL Server change reporter sessions for specified path.
        /// </summary>
        /// <param name="path">Session repository.</param>
        /// <param name="MOName">Name of managed object.</param>
        /// <returns>List of SQL Server change reporter sessions for specified filter.</returns>
        public static System.Collections.Generic.List<date_session> GetSessions(string path, string MOName)
        {        
            string subpath;
            System.Collections.Generic.List<date_session> lst = new System.Collections.Generic.List<date_session>();
            // Refreshes the global full-version flag on every call, before and regardless of the
            // folder lookup.
            Globals.m_bFullVersion = EllaVanLib.AD_Utils.IsFullVersion(PROV_NAME);
            try
            {
                string PathRepository = Funcs.Combine(path, SESSION_REPOS_SUBDIR);
                subpath = Funcs.Combine(PathRepository, MOName);
                subpath = Funcs.Combine(subpath, PROV_NAME);

                // A missing folder returns an empty list; the order of the files found is not
                // sorted here.
                if (!System.IO.Directory.Exists(subpath))
                    return lst;
                string[] files = System.IO.Directory.GetFiles(subpath, "*" + SESSION_FILE_EXT);
                foreach (string file in files)
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(file);
                    System.Xml.XmlNodeList nl = doc.GetElementsByTagName(SESSION_XML_ELEMENT);
                    for (int i = 0; i < nl.Count; i++)
                    {
                        date_session date_st = new date_session();
                        // Reads the saved UTC file time and converts it to local time. A missing
                        // or non-numeric Date throws into the outer catch, which ends the whole
                        // scan and returns only the sessions already collected.
                        date_st.Date = System.DateTime.FromFileTimeUtc(System.Convert.ToInt64(nl[i].Attributes[SESSION_ATT_DATE].Value)).ToLocalTime();
                        System.Xml.XmlNodeList dumpNodes = nl[i].ChildNodes;
                        for (int j = 0; j < dumpNodes.Count; j++)
                        {
                            date_session.dump_server my_server = new date_session.dump_server();
                            string dumpPath = dumpNodes[j].Attributes[SESSION_ATT_FILE].Value;
                            // Entries whose extension is not the dump extension are dropped. The
                            // session is still added, so it can have no servers, as with the files
                            // SaveEmptySessions writes.
                            if (IsDumpFile(dumpPath))
                            {
                                my_server.pathDump = dumpPath;
                                my_server.server = SqlSnapshotFunction.GetServerNameByPathDamp(dumpPath);
                                try
                                {
                                    // The error file sits beside the dump, at the dump path plus
                                    // DUMP_FILE_EXT_ERR. Each of its lines is appended followed by
                                    // a newline.
                                    if (System.IO.File.Exists(dumpPath + Globals.DUMP_FILE_EXT_ERR))
                                    {
                                        System.IO.StreamReader sr = new System.IO.StreamReader(dumpPath + Globals.DUMP_FILE_EXT_ERR, Globals.EncodingDumpErrorFile);
                                        string line;
                                        while ((line = sr.ReadLine()) != null)
                                        {
                                            my_server.errorText = my_server.errorText + line + System.Environment.NewLine;
                                        }
                                        sr.Close();
                                    }
                                }
                                catch (System.Exception) { }
                                // The server is added even if reading its error file failed;
                                // errorText then holds whatever was read before the failure.
                                date_st.my_servers.Add(my_server);
                            }
                        }
                        lst.Add(date_st);
                    }
                }
            }
            catch (System.Exception) { }

            return lst;
        }

        /// <summary>
        /// Returns path to the directory where sessions are stored.
        /// </summary>
        /// <param name="fileName">Full name of a snapshot file.</param>
        /// <returns>Returns a string containing the full path to the directory where sessions are stored. </returns>
        private static string GetSessionsPath(string fileName)
        {
            // Walks up four levels from the file. For X\A\B\C\D\snap, D is the parent, C supplies
            // the name, and the result is X\A\Sessions\C\PROV_NAME. That is the folder
            // GetSessions(X\A, C) reads. A path too shallow for this ends in the catch and returns
            // an empty string.
            string path = string.Empty;
            string nameOfReposFolder = string.Empty;
            try
            {
                System.IO.DirectoryInfo sessionPath = System.IO.Directory.GetParent(fileName);
                System.IO.DirectoryInfo sessionsFolder = sessionPath.Parent;
                nameOfReposFolder = sessionsFolder.Name;
                System.IO.DirectoryInfo reposFolder = sessionsFolder.Parent;
                System.IO.DirectoryInfo sqlFolder = reposFolder.Parent;
                path = Funcs.Combine(sqlFolder.FullName, SESSION_REPOS_SUBDIR);
                path = Funcs.Combine(path, nameOfReposFolder);
                path = Funcs.Combine(path, PROV_NAME);
            }
            catch 
            { }
            return path;
        }

        private static bool IsDumpFile(string DumpPath)
        {
            try 
            {
                // GetExtension includes the leading dot, and == compares ordinally, so the case of
                // the extension must match exactly. Any exception counts as not a dump file.
                return System.IO.Path.GetExtension(DumpPath) == Globals.DumpFileExt();
            }
            catch (System.Exception) 
            {
                return false;
            }
        }
    }
}
