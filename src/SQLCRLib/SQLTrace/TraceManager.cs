/*
 * Stops SQL trace collection left over from earlier server sessions. It finds the log path of the
 * most recent older session and asks a TraceCollector to remove that trace. ManageServerTracing
 * handles one server whose saver is working now, and leaves that saver's current log path alone.
 * ManageCollectionTracing walks every server with snapshots under a save path that has no entry in
 * Globals.DataKeeper. After removing a server's trace, it marks the server's last session so that
 * session is not handled again. Both paths end in Manage, and any failure is only logged as a
 * warning.
 */
namespace SQLCRLib.SQLTrace
{
    using SQLCRLib.ServerSessions;
    using SQLCRLib.ServerSessions.Version1;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public static class TraceManager
    {
        public static void ManageServerTracing(DataSaver dataSaver, ServerType serverType)
        {
            try
            {
                List<SQLCRLib.ServerSessions.Version1.ServerSession> serverSessions = ServerSessionFunctions.GetExistingServerSessions(dataSaver.SaveToDir, dataSaver.Edition);
                // Sessions are read from the saver's directory for its edition. With fewer than
                // two sessions, there is no earlier session to clean up.
                if (serverSessions.Count <= 1)
                {
                    return;
                }
                // The last entry is dropped so that GetRecentPathToLog searches only the earlier
                // sessions. With three sessions, only the first two are searched.
                serverSessions.RemoveAt(serverSessions.Count - 1);
                string pathToLog = ServerSessionFunctions.GetRecentPathToLog(serverSessions);
                // Nothing is done when no path is found, or when the path matches the log the
                // saver is writing now (ignoring case). This keeps the live trace from being
                // removed.
                if (string.IsNullOrEmpty(pathToLog) || pathToLog.Equals(dataSaver.PathToLog, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                Manage(dataSaver.ServerName, pathToLog, serverType);
            }
            catch (Exception exception)
            {
                // Any failure is logged and swallowed, so the caller never gets an exception from
                // this method.
                Trace.TraceWarning(string.Format("Server: {0} has disabled tracing {1}", dataSaver.ServerName, exception.ToString()));
            }
        }

        public static void ManageCollectionTracing(string LocalSavePath, string MOName)
        {
            try
            {
                string[] serverNames = SqlSnapshotFunction.GetAvailableSnapshotServer(LocalSavePath, MOName);
                foreach (string serverName in serverNames)
                {
                    // Each server has its own try block, so one failing server does not stop the
                    // rest of the loop.
                    try
                    {
                        // Servers that have an entry in Globals.DataKeeper, matched ignoring case,
                        // are left alone here.
                        if (Globals.DataKeeper.ContainsKey(serverName, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        List<SQLCRLib.ServerSessions.Version1.ServerSession> serverSessions = ServerSessionFunctions.GetExistingServerSessions(LocalSavePath, MOName, serverName, Globals.Edition);
                        // A server has nothing left to do if it has no sessions, or if its last
                        // session already has IsTraceRemoved set.
                        if (serverSessions.Count == 0 || serverSessions[serverSessions.Count - 1].ServerTrace.IsTraceRemoved)
                        {
                            continue;
                        }
                        string pathToLog = ServerSessionFunctions.GetRecentPathToLog(serverSessions);
                        if (string.IsNullOrEmpty(pathToLog))
                        {
                            continue;
                        }
                        SQLCRLib.ServerSessions.Version1.ServerSession lastSession = serverSessions[serverSessions.Count - 1];
                        Manage(serverName, pathToLog, lastSession.ServerType);
                        // The flag is set, and the session written back to its own file in the
                        // session directory, only after Manage returns. If Manage throws, the
                        // server is tried again on a later call.
                        lastSession.ServerTrace.IsTraceRemoved = true;
                        ServerSessionLoader.SaveToFile(lastSession, Funcs.Combine(ServerSessionFunctions.GetServerSessionDir(LocalSavePath, MOName, serverName, Globals.Edition), lastSession.FileName));
                    }
                    catch (Exception exception)
                    {
                        Trace.TraceWarning(string.Format(StringResolver.ResolveString(-815880286), serverName, exception.ToString()));
                    }
                }
            }
            catch (Exception exception)
            {
                // This outer catch covers listing the servers; a failure there ends the whole
                // pass.
                Trace.TraceWarning(string.Format(StringResolver.ResolveString(-815880327), exception.ToString()));
            }
        }

        /// <summary>
        /// Removes the trace at pathToLog through a TraceCollector built for the server and its
        /// type. Problems the collector reports in Warning are logged, not thrown.
        /// </summary>
        private static void Manage(string serverName, string pathToLog, ServerType serverType)
        {
            TraceCollector traceCollector = new TraceCollector(serverName, serverType);
            traceCollector.RemoveOldTrace(pathToLog);
            if (!string.IsNullOrEmpty(traceCollector.Warning))
            {
                Trace.TraceWarning(string.Format("Server: {0} has disabled tracing {1}", serverName, traceCollector.Warning));
            }
        }
    }
}
