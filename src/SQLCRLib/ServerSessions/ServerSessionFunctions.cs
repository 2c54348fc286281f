using EllaVanLib;
using SQLCRLib.ConfigVersion;
using SQLCRLib.ServerSessions.Version1;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SQLCRLib.ServerSessions
{
    public static class ServerSessionFunctions
    {
        /// <summary>
        /// Returns Server Session directory
        /// </summary>
        public static string GetServerSessionDir(
            string reposPath,
            string managedObjectName,
            string serverName,
            EditionType edition)
        {
            // The folder name comes from SqlSnapshotFunction.ServerNameToFolderName, so
            // CreateSessionFromDump later reads the server name back from this folder name rather
            // than from the original server name.
            return Funcs.Combine(
                SqlSnapshotFunction.GetManagedObjectDataDir(reposPath, managedObjectName, edition),
                SqlSnapshotFunction.ServerNameToFolderName(serverName));
        }

        /// <summary>
        /// Returns Server Session directory
        /// </summary>
        public static string GetAndCreateServerSessionDir(
            string reposPath,
            string managedObjectName,
            string serverName,
            EditionType edition)
        {
            string sessionDir = GetServerSessionDir(reposPath, managedObjectName, serverName, edition);

            // Creation is skipped when the directory already exists, so calling this repeatedly
            // for the same server is harmless.
            if (!Directory.Exists(sessionDir))
                Funcs.CreateDirectory(sessionDir);

            return sessionDir;
        }

        /// <summary>
        /// Returns list of snapshots exclusively for the given Server Sessions.
        /// </summary>
        public static List<string> GetSnapshotsBySessions(List<ServerSession> serverSessions)
        {
            var list = new List<string>();

            for (int i = 0; i < serverSessions.Count; ++i)
            {
                // Sessions with a null or empty Snapshot are dropped, so the result can be shorter
                // than the input and may be empty.
                if (!String.IsNullOrEmpty(serverSessions[i].Snapshot))
                    list.Add(serverSessions[i].Snapshot);
            }

            return list;
        }

        /// <summary>
        /// Returns list of snapshots exclusively for the given Server Sessions.
        /// </summary>
        public static List<string> GetSnapshotsBySessions(ServerSession firstServerSessions, ServerSession secondServerSessions)
        {
            // Both sessions go through the list overload, so a null Snapshot on either one is
            // skipped the same way.
            var list = new List<ServerSession>();
            list.Add(firstServerSessions);
            list.Add(secondServerSessions);

            return GetSnapshotsBySessions(list);
        }

        #region Existing Server Sessions

        /// <summary>
        /// Returns list of server sessions that exists in their location
        /// </summary>
        /// <param name="reposPath">Mothership directory</param>
        /// <param name="managedObjectName">Managed Object name</param>
        /// <param name="serverName">Server name</param>
        /// <param name="edition">Edition of Mothership</param>
        /// <returns>List of cession session file paths</returns>
        public static List<string> GetExistingServerSessionFiles(
            string reposPath,
            string managedObjectName,
            string serverName,
            EditionType edition)
        {
            return GetExistingServerSessionFiles(
                GetServerSessionDir(reposPath, managedObjectName, serverName, edition),
                edition);
        }

        /// <summary>
        /// Returns list of server sessions file path that exists in their location
        /// </summary>
        /// <param name="sessionDir">Server Session directory</param>
        /// <param name="edition">Edition of Mothership</param>
        /// <returns>List of cession session file paths</returns>
        public static List<string> GetExistingServerSessionFiles(string sessionDir, EditionType edition)
        {
            var result = new List<string>();

            // Any failure, such as a missing directory, is swallowed and yields an empty list,
            // unlike GetExistingServerSessions which lets Directory.GetFiles throw.
            try
            {
                result = new List<string>(Directory.GetFiles(
                    sessionDir, "*" + Globals.SessionFileExtension, SearchOption.TopDirectoryOnly));
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Returns list of existing server sessions
        /// </summary>
        /// <param name="reposPath">Mothership directory</param>
        /// <param name="managedObjectName">Managed Object name</param>
        /// <param name="serverName">Server name</param>
        /// <param name="edition">Edition of Mothership</param>
        /// <returns>List of cession sessions</returns>
        public static List<ServerSession> GetExistingServerSessions(
            string reposPath,
            string managedObjectName,
            string serverName,
            EditionType edition)
        {
            return GetExistingServerSessions(
                GetServerSessionDir(reposPath, managedObjectName, serverName, edition),
                edition);
        }

        /// <summary>
        /// Returns list of server sessions that exists in their location
        /// </summary>
        /// <param name="sessionDir">Server Session directory</param>
        /// <param name="edition">Edition of Mothership</param>
        /// <returns>List of cession sessions</returns>
        public static List<ServerSession> GetExistingServerSessions(string sessionDir, EditionType edition)
        {
            var result = new List<ServerSession>();

            string[] existedFileNames = Directory.GetFiles(
                sessionDir, "*" + Globals.SessionFileExtension, SearchOption.TopDirectoryOnly);

            // if no sessions in the folder, create sessions from dmp files
            if (existedFileNames.Length == 0)
            {
				try
                {
                    CreateSessionFromDump(sessionDir, edition);
                }
				catch (Exception exp)
                {
                    Trace.TraceInformation("ServerSessionFunctions.GetExistingServerSessions - Couldn't make server session from dump, dir " + sessionDir + " error " + exp.ToString());
                }
                // The folder is listed again so that session files written from dumps just now are
                // picked up.
                existedFileNames = Directory.GetFiles(
                    sessionDir, "*" + Globals.SessionFileExtension, SearchOption.TopDirectoryOnly);
            }

            foreach (var file in existedFileNames)
            {
                // A file that fails to load is skipped silently, so one damaged session file does
                // not hide the others.
                try
                {
                    var ss = ServerSessionLoader.LoadFromFileAndUpdate(file);
					// Sessions of another edition, or without a snapshot, are left out, so callers
					// only see sessions they can compare.
					if(ss != null && ss.Edition == edition && !String.IsNullOrEmpty(ss.Snapshot))
						result.Add(ss);
                }
                catch { }
            }

            // The later code indexes by position (GetPreviousSession, CutSessionsByTime,
            // ManageOldSessions), so the list must stay sorted by ServerSession's own ordering.
            result.Sort();
            return result;
        }

        private static void CreateSessionFromDump(string sessionDir, EditionType edition)
        {
            var di = new DirectoryInfo(sessionDir);
            // The server name is taken from the last folder segment, which is the folder-name form
            // of the server, not necessarily the original server name.
            string serverName = di.Name;

            string[] existedSessionFileNames = Directory.GetFiles(
                sessionDir, "*" + Globals.SessionFileExtension, SearchOption.TopDirectoryOnly);
            // if there are sessions in the folder - nothing to do
            if (existedSessionFileNames.Length != 0)
                return;

            string[] existedFileNames = Directory.GetFiles(
                sessionDir, "*" + Globals.DumpFileExt(edition), SearchOption.TopDirectoryOnly);

            foreach (var file in existedFileNames)
            {
                // The extension is passed without its leading character, so the dump extension is
                // expected to start with a dot.
                var date = SqlSnapshotFunction.ParseDateTime(file, Globals.DumpFileExt(edition).Substring(1));
                CreateSessionFromDump(date, serverName, sessionDir, edition);
            }
        }

        private static void CreateSessionFromDump(
            DateTime dateTime,
            string serverName,
            string sessionDir,
            EditionType edition)
        {
            var ss = new ServerSession();
            ss.ServerName = serverName;
            ss.Edition = edition;
            // A session rebuilt from a dump has zero length: start and end are both the dump time.
            ss.StartTime = dateTime;
            ss.EndTime = dateTime;
            // Every related file name shares the same unified date prefix, so each file can be
            // found from the session's start time.
            string dtStr = SqlSnapshotFunction.DateUnification(dateTime);
            ss.ErrorFile = SqlSnapshotFunction.GetFileName(sessionDir,
                dtStr + Globals.DumpFileExt(edition) + StringResolver.ResolveString(-815923023));
            ss.Snapshot = SqlSnapshotFunction.GetFileName(sessionDir,
                dtStr + Globals.DumpFileExt(edition));
            ss.History = SqlSnapshotFunction.GetFileName(sessionDir,
                dtStr + StringResolver.ResolveString(-815923012));
            ss.TraceLog = SqlSnapshotFunction.GetFileName(sessionDir,
                dtStr + StringResolver.ResolveString(-815908759));

            // The session is saved under its own FileName in the same directory, which gives it
            // the session extension that the next listing looks for.
            ServerSessionLoader.SaveToFile(ss, Funcs.Combine(sessionDir, ss.FileName));
        }

        #endregion Existing Server Sessions

        /// <summary>
        /// Gets sessions in list, appropriated for given time interval
        /// </summary>
        /// <param name="serverSessions"></param>
        /// <param name="start">Left limit for time interval</param>
        /// <param name="end">Right limit for time interval</param>
        /// <returns>Sorted list of sessions</returns>
        public static List<ServerSession> CutSessionsByTime(
            List<ServerSession> serverSessions,
            DateTime start,
            DateTime end)
        {
            var result = new List<ServerSession>();

            // sessions that exceed left border of time interval
            ServerSession lessSession = null;
            // sessions that exceed right border of time interval
            ServerSession moreSession = null;

            // Milliseconds are dropped from both bounds and from every start time, so 10:00:00.700
            // counts as equal to a bound of 10:00:00.
            DateTime lDt = Funcs.GetTimeWithoutMillisecond(start);
            DateTime rDt = Funcs.GetTimeWithoutMillisecond(end);

            // The input must be sorted by start time in ascending order. Only the last session
            // before the interval is kept, and the loop stops at the first session at or past the
            // end.
            for (int i = 0; i < serverSessions.Count; ++i)
            {
                DateTime dt = Funcs.GetTimeWithoutMillisecond(serverSessions[i].StartTime);

                if (dt < lDt)
                {
                    lessSession = serverSessions[i];
                }
                else if (dt == lDt)
                {
                    result.Add(serverSessions[i]);
                    // An exact match on the left bound already covers the start, so the earlier
                    // session is no longer needed.
                    lessSession = null;
                }
                else if (dt > lDt && dt < rDt)
                {
                    result.Add(serverSessions[i]);
                }
                else if (dt == rDt)
                {
                    result.Add(serverSessions[i]);
                    moreSession = null;
                    break;
                }
                else if (dt > rDt)
                {
                    moreSession = serverSessions[i];
                    break;
                }
            }

            // The extra sessions are added after the loop, so the list is sorted again to keep the
            // order callers expect.
            if (lessSession != null)
                result.Add(lessSession);
            if (moreSession != null)
                result.Add(moreSession);

            result.Sort();

            return result;
        }

        /// <summary>
        /// Gets previous session. Search points on directory with current session
        /// </summary>
        /// <param name="sessionDir"></param>
        /// <param name="currentSession"></param>
        /// <returns></returns>
        public static ServerSession GetPreviousSession(
            string sessionDir, ServerSession currentSession)
        {
            ServerSession result = null;
            // The directory is reread on every call; when walking back through many sessions this
            // means one full load per step.
            List<ServerSession> sList = GetExistingServerSessions(
                sessionDir, currentSession.Edition);
            if (sList.Count > 1)
            {
                // The current session is matched by an exact StartTime, milliseconds included. If
                // there is no match IndexOf returns -1 and the result is null.
                int index = sList.IndexOf(SearchSessionByDate(sList, currentSession.StartTime));
                if (index > 0)
                    result = sList[index - 1];
            }
            return result;
        }

        /// <summary>
        /// Searches session with the given start time. If no appropriate session null returns.
        /// </summary>
        /// <param name="sessionList"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static ServerSession SearchSessionByDate(List<ServerSession> sessionList, DateTime date)
        {
            foreach (ServerSession temp in sessionList)
            {
                if (temp.StartTime == date)
                    return temp;
            }
            return null;
        }

        /// <summary>
        /// Finds previous session that have snapshot file. If no appropriate sessions null returns.
        /// </summary>
        /// <param name="sessionDir"></param>
        /// <param name="currentSession"></param>
        /// <returns></returns>
        public static ServerSession GetPreviousSessionWithSnapshot(
            string sessionDir, ServerSession currentSession)
        {
            ServerSession result = null;

            ServerSession tempSession = currentSession;
            // This walks backwards until it finds a session with a Snapshot. Sessions returned by
            // GetExistingServerSessions always have one, so the first step settles it.
            do
            {
                tempSession = GetPreviousSession(sessionDir, tempSession);
            }
            while (tempSession != null && String.IsNullOrEmpty(tempSession.Snapshot));


            result = tempSession;
            return result;
        }

        /// <summary>
        /// Calls fucntion of sesssions removing
        /// </summary>
        /// <param name="sessionDir"></param>
        /// <param name="edition"></param>
        /// <param name="iNumDays"></param>
        public static void ManageOldSessions(string sessionDir, EditionType edition, int iNumDays)
        {
            // The two newest sessions are always kept whatever their age, so an older snapshot is
            // still there to compare against.
            List<ServerSession> sessions = GetExistingServerSessions(sessionDir, edition);
            // skip last two sessions
            if (sessions.Count <= 2)
                return;
            else
                sessions.RemoveRange(sessions.Count - 2, 2);

            // Start times are compared against UTC, so session times are expected to be stored in
            // UTC. For example, iNumDays = 30 removes sessions that started more than 30 days ago.
            DateTime removeDateLimit = DateTime.Now.ToUniversalTime().AddDays(-1 * iNumDays);

            // remove all sessions where StartTime is lower than removeDateLimit
            foreach (ServerSession session in sessions)
            {
                if (session.StartTime < removeDateLimit)
                    session.Remove(sessionDir);
            }
        }

        public static string GetRecentPathToLog(List<ServerSession> serverSessions)
        {
            // The search runs from newest to oldest and returns the first non-empty log path;
            // String.Empty means no session has one.
            for (int i = serverSessions.Count - 1; i >= 0; --i)
            {
                if (!String.IsNullOrEmpty(serverSessions[i].ServerTrace.PathToLog))
                    return serverSessions[i].ServerTrace.PathToLog;
            }

            return String.Empty;
        }
    }
}
