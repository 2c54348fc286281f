/*
 * Caches lists of server sessions for each managed object and server, reloading a list from the
 * session directory when the number of session files on disk differs from the cached count. The
 * one-argument Get uses the managed object name given to the constructor. The shorter constructor
 * leaves that name null, so only the two-argument Get can be used with it.
 */
using System.Collections.Generic;
using System.Linq;
using SQLCRLib.ServerSessions.Version1;
using System;

namespace SQLCRLib.ServerSessions
{
    public class ServerSessionKeeper
    {
        private readonly string m_RepositoryPath;
        private string m_ManagedObject;
        private EditionType m_Edition;
        /// <summary>
        /// The outer key, the managed object name, ignores case. Each inner dictionary uses the
        /// default comparer, so server names there are matched case-sensitively.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<ServerSession>>> m_Sessions =
            new Dictionary<string, Dictionary<string,List<ServerSession>>>(StringComparer.OrdinalIgnoreCase);

        public ServerSessionKeeper(string repositoryPath, EditionType edition)
        {
            m_RepositoryPath = repositoryPath;
            m_Edition = edition;
        }

        public ServerSessionKeeper(string repositoryPath, string managedObject, EditionType edition)
            : this(repositoryPath, edition)
        {
            m_ManagedObject = managedObject;
        }

        public string RepositoryPath { get { return m_RepositoryPath; } }

        public List<ServerSession> Get(string serverName)
        {
            return Get(m_ManagedObject, serverName);
        }

        public List<ServerSession> Get(string managedObjectName, string serverName)
        {
            if (!m_Sessions.ContainsKey(managedObjectName))
                m_Sessions[managedObjectName] = new Dictionary<string, List<ServerSession>>();

            List<string> sessionFiles = ServerSessionFunctions.GetExistingServerSessionFiles(
                RepositoryPath, managedObjectName, serverName, m_Edition);
            // Staleness is judged by count alone. The list is reloaded when the server has no
            // entry yet or the file count changed. A set of files with the same count but
            // different contents keeps the old list. The loaded list drops files of another
            // edition or without a snapshot, so its count can be lower than the file count, and
            // then the list is reloaded on every call.
            if (!m_Sessions[managedObjectName].ContainsKey(serverName) ||
                m_Sessions[managedObjectName][serverName].Count != sessionFiles.Count)
            {
                m_Sessions[managedObjectName][serverName] = ServerSessionFunctions.GetExistingServerSessions(
                    m_RepositoryPath, managedObjectName, serverName, m_Edition);
            }

            return m_Sessions[managedObjectName][serverName];
        }
    }
}
