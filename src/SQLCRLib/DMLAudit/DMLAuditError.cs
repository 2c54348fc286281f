/*
 * Holds one audit error as values fixed at construction and exposed through read-only properties.
 * It renders them as text in two forms: a short one that names the server, database and message,
 * and a full trace line that adds the table, message ID, workstation and application.
 */
using System;

namespace SQLCRLib.DMLAudit
{
    /// <summary>
    /// Instances cannot change after construction, because every field is readonly and no property
    /// has a setter.
    /// </summary>
    public class DMLAuditError
    {
        private readonly string _serverName;
        private readonly DateTime _errorTime;
        private readonly string _workstation;
        private readonly string _application;
        private readonly string _dataBaseName;
        private readonly string _tableName;
        private readonly int _messageID;
        private readonly string _message;

        /// <summary>
        /// Arguments are stored exactly as given, with no null or range checks; a null string later
        /// shows as empty text in both formatted outputs.
        /// </summary>
        public DMLAuditError(string serverName, DateTime errorTime, string workstation, string application,
            string dataBaseName, string tableName, int messageID, string message)
        {
            _serverName = serverName;
            _errorTime = errorTime;
            _workstation = workstation;
            _application = application;
            _dataBaseName = dataBaseName;
            _tableName = tableName;
            _messageID = messageID;
            _message = message;
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
        }

        public DateTime ErrorTime
        {
            get
            {
                return _errorTime;
            }
        }

        public string Workstation
        {
            get
            {
                return _workstation;
            }
        }

        public string Application
        {
            get
            {
                return _application;
            }
        }

        public string DataBaseName
        {
            get
            {
                return _dataBaseName;
            }
        }

        public string TableName
        {
            get
            {
                return _tableName;
            }
        }

        public int MessageID
        {
            get
            {
                return _messageID;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }


        /// <summary>
        /// Formats the time with the current culture, so a server named SRV and a database named DB
        /// give text such as "[time]  SRV.DB  Message:  text;".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]  {1}.{2}  Message:  {3};", ErrorTime.ToString(), ServerName,
                DataBaseName, Message);
        }


        /// <summary>
        /// Joins server, database and table with dots, then labels the message ID as the event.
        /// </summary>
        public string ToTrace()
        {
            return string.Format("[{0}]  {1}.{2}.{3} Event:  {4};  Message:  {5};  Workstation:  {6}; Application:  {7}", ErrorTime.ToString(),
                ServerName, DataBaseName, TableName, MessageID, Message, Workstation, Application);
        }
    }
}
