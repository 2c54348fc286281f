/*
 * Reads the rows of a SQL trace query and turns each row into one or more text lines on a
 * StreamWriter supplied by the caller. Each line holds a node key, a node path and a series of
 * named fields. Export opens the connection, runs the query and hands the open reader to one of
 * three loops, chosen by LogType. The full loop parses the statement text in FullProcessStartUp
 * and then the event columns in a snapshot method picked by server type. The raw loop recognises
 * two statement forms, and the filtered loop leaves row parsing to an ISqlRowReader. Every handler
 * shares the current row in sqlDRData and the line buffer sbSaveString; a handler that emits
 * several records flushes all but the last and leaves the last for its caller.
 */
using EllaVanLib;
using SQLCRLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using DetailsType = SQLCRLib.SQLSnapshot.DetailsType;
using TraceCollector = SQLCRLib.SQLTrace.TraceCollector;
using TraceLogType = SQLCRLib.SQLTrace.TraceLogType;

/// <summary>
/// One instance runs one export at a time. The connection, command, reader, server type and line
/// buffer are all held in fields that every handler reads. Two Export calls running at once on the
/// same instance would overwrite each other's reader and buffer.
/// </summary>
internal sealed class SqlSnapshotExporter
{
    /// <summary>
    /// Set by the constructor. Export compares it with All and Filtered and sends any other value
    /// to the raw loop.
    /// </summary>
    public TraceLogType LogType;
    public string ReportName;
    public string ReportTitle;
    public string ReportAuthor;
    public string ReportDate;
    public string ReportComment;
    public string ReportVersion;
    /// <summary>
    /// Starts every nodePath that the handlers build and also appears in the Export error trace. If
    /// left null, string.Concat and the + operator treat it as empty, so node paths then begin with
    /// the resolved separator.
    /// </summary>
    public string SourceName;
    /// <summary>
    /// ToUniversalTimeString subtracts this many hours from each parsed event time before the UTC
    /// conversion. For example, a value of 3 turns 12:00 into 09:00 before conversion. The default
    /// of 0 leaves the parsed time unshifted.
    /// </summary>
    public int TimeOffsetHours;
    /// <summary>
    /// Holds the line being built. AppendPath and AppendField append to it, and AppendLogRecord
    /// writes it and replaces it with a new builder. Anything a handler leaves unflushed goes out
    /// with the caller's next flush.
    /// </summary>
    private StringBuilder sbSaveString;
    public int ResultCount;
    /// <summary>
    /// Export sets this from its argument before any row is processed. It selects the snapshot
    /// method, the table and procedure creation handlers, the ISqlRowReader, and the column that
    /// fills the last field in AppendAction.
    /// </summary>
    private ServerType SQLTraceServerType;
    private SqlConnection sqlConnServer;
    private SqlCommand sqlCmdServer;
    /// <summary>
    /// The processing loops position it on the current row. Every handler and AppendAction read
    /// columns by name from that row, so they are only valid between a successful Read and the next
    /// one.
    /// </summary>
    private SqlDataReader sqlDRData;

    /// <summary>
    /// Only LogType is set here. SourceName and TimeOffsetHours are public fields the caller
    /// assigns; until then they hold null and 0.
    /// </summary>
    public SqlSnapshotExporter(TraceLogType logType)
    {
        this.LogType = logType;
    }

    /// <summary>
    /// Uses sqlAccessLine as the connection string and sqlTraceLine as the command text, then feeds
    /// every result row to the processor chosen by LogType. The writer belongs to the caller;
    /// nothing here flushes or closes it. On any failure the exception text is traced, the reader
    /// and connection are closed if they were created, and the same exception object is thrown
    /// again.
    /// </summary>
    public void Export(string sqlTraceLine, string sqlAccessLine, ref StreamWriter saveFilesStreem, ServerType serverType)
    {
        try
        {
            this.sqlConnServer = new SqlConnection(sqlAccessLine);
            this.sqlConnServer.Open();
            this.sqlCmdServer = new SqlCommand(sqlTraceLine, this.sqlConnServer);
            // CommandTimeout is in seconds, so the query may run for up to ten minutes before
            // SqlClient stops waiting.
            this.sqlCmdServer.CommandTimeout = 600;
            // With CommandBehavior.Default, closing the reader does not close the connection, so
            // both are closed explicitly below.
            this.sqlDRData = this.sqlCmdServer.ExecuteReader(CommandBehavior.Default);
            // Assigned before dispatch because every processor branches on it. If opening or
            // ExecuteReader throws, the field keeps the value from an earlier call.
            this.SQLTraceServerType = serverType;
            if (this.LogType == TraceLogType.All)
            {
                this.ProcessFullLogs(ref saveFilesStreem);
            }
            else if (this.LogType == TraceLogType.Filtered)
            {
                this.ProcessFilteredLogs(ref saveFilesStreem);
            }
            else
            {
                this.ProcessRawLogs(ref saveFilesStreem);
            }
            // The command reference is only cleared. The reader is closed and disposed before the
            // connection it reads from.
            this.sqlCmdServer = null;
            this.sqlDRData.Close();
            this.sqlDRData.Dispose();
            this.sqlConnServer.Close();
            this.sqlConnServer.Dispose();
        }
        catch (Exception exception)
        {
            Trace.TraceError(this.SourceName + StringResolver.ResolveString(-815880366) + exception.ToString());
            // The cleanup checks the reader and connection for null because the failure may have
            // happened before either was assigned.
            this.sqlCmdServer = null;
            if (this.sqlDRData != null)
            {
                this.sqlDRData.Close();
                this.sqlDRData.Dispose();
            }
            if (this.sqlConnServer != null)
            {
                this.sqlConnServer.Close();
                this.sqlConnServer.Dispose();
            }
            // The caller receives the failure only after cleanup. Lines already written to the
            // stream stay there.
            throw exception;
        }
    }

    /// <summary>
    /// For each row, FullProcessStartUp first parses the statement text and its output is flushed.
    /// Then the snapshot method for the server type parses the event columns, so one row can
    /// produce lines from both passes. The bool results are not read; the output is whatever the
    /// handlers leave in sbSaveString. An exception in the first pass skips the second pass for
    /// that row. Any exception is swallowed, and the flush after the catch still writes what was
    /// buffered before the throw.
    /// </summary>
    private void ProcessFullLogs(ref StreamWriter saveFilesStreem)
    {
        while (this.sqlDRData.Read())
        {
            // A fresh buffer for each row keeps a half-built record from an earlier row out of
            // this one.
            this.sbSaveString = new StringBuilder();
            try
            {
                this.FullProcessStartUp(ref saveFilesStreem, this.SQLTraceServerType);
                // Flushing between the two passes puts the last record of FullProcessStartUp on
                // its own line before the snapshot method starts a new one.
                this.AppendLogRecord(saveFilesStreem);
                // Only MSSQL2005 uses FullProcessSnapshot2005; every other ServerType value goes
                // to FullProcessColumnSnapshot.
                if (this.SQLTraceServerType == ServerType.MSSQL2005)
                {
                    this.FullProcessSnapshot2005(ref saveFilesStreem);
                }
                else
                {
                    this.FullProcessColumnSnapshot(ref saveFilesStreem);
                }
            }
            catch
            {
            }
            // This flush runs after the catch. It writes the final record left by the snapshot
            // method, and also any record an exception cut short.
            this.AppendLogRecord(saveFilesStreem);
        }
    }

    /// <summary>
    /// Only statement text that starts with one of two keywords yields a record. Other rows leave
    /// the buffer empty, and AppendLogRecord then writes nothing. Exceptions are swallowed row by
    /// row, and the loop moves on.
    /// </summary>
    private void ProcessRawLogs(ref StreamWriter saveFilesStreem)
    {
        while (this.sqlDRData.Read())
        {
            this.sbSaveString = new StringBuilder();
            try
            {
                this.RawProcessAllLogs(ref saveFilesStreem, this.SQLTraceServerType);
            }
            catch
            {
            }
            this.AppendLogRecord(saveFilesStreem);
        }
    }

    /// <summary>
    /// Row parsing is delegated to NodeDispatcher for MSSQL2005 and to NodeNameResolver otherwise.
    /// Both are called through ISqlRowReader.ReadEntries with the open reader and SourceName.
    /// WriteItems writes each returned item as its own line. A failing row is traced with its
    /// exception text, and the loop then continues with the next row.
    /// </summary>
    private void ProcessFilteredLogs(ref StreamWriter saveFilesStreem)
    {
        ISqlRowReader sqlProcessing;
        if (this.SQLTraceServerType == ServerType.MSSQL2005)
        {
            sqlProcessing = new NodeDispatcher();
        }
        else
        {
            sqlProcessing = new NodeNameResolver();
        }
        while (this.sqlDRData.Read())
        {
            try
            {
                // WriteItems starts a new buffer itself, so nothing from an earlier row can leak
                // into these lines.
                this.WriteItems(sqlProcessing.ReadEntries(this.sqlDRData, this.SourceName), saveFilesStreem);
            }
            catch (Exception exception)
            {
                Trace.TraceError(StringResolver.ResolveString(-815880386) + exception.ToString());
            }
        }
    }

    /// <summary>
    /// Interprets the event-class column of the current row and builds records from the row's
    /// columns, not from parsed statement text. Each branch compares the event class with one
    /// resolved string. An empty class, an unrecognised class, or an empty column that a branch
    /// needs produces nothing and returns false. Branches that emit several records flush all but
    /// the last; ProcessFullLogs flushes the last one after this returns.
    /// </summary>
    private bool FullProcessSnapshot2005(ref StreamWriter saveFilesStreem)
    {
        bool flag = false;
        string eventClass = this.sqlDRData[StringResolver.ResolveString(-815880403)].ToString();
        if (string.IsNullOrEmpty(eventClass))
        {
            return false;
        }
        string serverName = this.sqlDRData[StringResolver.ResolveString(-815892765)].ToString();
        // Writes two records. The first is the database, with the login in its details; it is
        // flushed here. The second is the login, with the database in its details; the caller
        // flushes it. Both names pass through TraceCollector.RemoveString first, and an empty
        // database name stops the branch.
        if (eventClass == StringResolver.ResolveString(-815880422))
        {
            string databaseName = TraceCollector.RemoveString(this.sqlDRData[StringResolver.ResolveString(-815880432)].ToString());
            string loginName = TraceCollector.RemoveString(this.sqlDRData[StringResolver.ResolveString(-815880454)].ToString());
            if (string.IsNullOrEmpty(databaseName))
            {
                return false;
            }
            // One of two suffixes extends the action prefix, chosen by the subclass column. Any
            // other subclass keeps the bare prefix. Each record's details are this prefix followed
            // by the other object's name.
            string action = StringResolver.ResolveString(-815880467);
            if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815914217))
            {
                action += StringResolver.ResolveString(-815880507);
            }
            else if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815922423))
            {
                action += StringResolver.ResolveString(-815880520);
            }
            string path = string.Concat(StringResolver.ResolveString(-815880533), databaseName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815880548), databaseName, StringResolver.ResolveString(-815908918)));
            this.AppendAction(databaseName, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909137), string.Concat(action, loginName));
            this.AppendLogRecord(saveFilesStreem);
            path = string.Concat(StringResolver.ResolveString(-815880571), loginName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815910934), loginName));
            this.AppendAction(databaseName, StringResolver.ResolveString(-815910264), StringResolver.ResolveString(-815909137), string.Concat(action, databaseName));
            flag = true;
            return flag;
        }
        // This event class is matched here only to return without output.
        // FullProcessColumnSnapshot handles the same class as key 5 of EventClassIndexes and does
        // write a record for it.
        if (eventClass == StringResolver.ResolveString(-815880592))
        {
            return flag;
        }
        // Writes a role record with the member name in its details, then a member record with the
        // role name in its details. Both known subclass values build the same details text. Any
        // other subclass leaves details empty, and AppendAction then omits the details field.
        if (eventClass == StringResolver.ResolveString(-815880602))
        {
            string roleName = this.sqlDRData[StringResolver.ResolveString(-815880454)].ToString();
            if (string.IsNullOrEmpty(roleName))
            {
                return false;
            }
            string subClass = this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString();
            string memberName = this.sqlDRData[StringResolver.ResolveString(-815880612)].ToString();
            string details = string.Empty;
            if (subClass == StringResolver.ResolveString(-815914217))
            {
                details = string.Concat(StringResolver.ResolveString(-815891397), memberName);
            }
            else if (subClass == StringResolver.ResolveString(-815922423))
            {
                details = string.Concat(StringResolver.ResolveString(-815891397), memberName);
            }
            string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880631), roleName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912242), roleName));
            this.AppendAction(roleName, StringResolver.ResolveString(-815910395), StringResolver.ResolveString(-815909137), details);
            this.AppendLogRecord(saveFilesStreem);
            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880652), memberName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), memberName, StringResolver.ResolveString(-815908918)));
            this.AppendAction(memberName, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909137), string.Concat(StringResolver.ResolveString(-815891345), roleName));
            flag = true;
        }
        else if (eventClass == StringResolver.ResolveString(-815880692))
        {
            string text = this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName));
            this.AppendAction(serverName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), text);
            flag = true;
        }
        else if (eventClass == StringResolver.ResolveString(-815880702))
        {
            string text = this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string objectName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
            string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
            string objectType = this.sqlDRData[StringResolver.ResolveString(-815893281)].ToString();
            string path = string.Empty;
            if (objectType == null)
            {
                return flag;
            }
            // The map is built on first use and stored in StringSwitchMaps, so later rows and
            // later instances reuse it. Its eleven keys are the same type strings that the
            // statement-driven branch below and HandleSchemaTransfer compare against.
            // Dictionary.Add would throw if two of the resolved strings were equal.
            if (StringSwitchMaps.ObjectTypeIndexes == null)
            {
                Dictionary<string, int> map = new Dictionary<string, int>(11);
                map.Add(StringResolver.ResolveString(-815880727), 0);
                map.Add(StringResolver.ResolveString(-815880740), 1);
                map.Add(StringResolver.ResolveString(-815880749), 2);
                map.Add(StringResolver.ResolveString(-815880762), 3);
                map.Add(StringResolver.ResolveString(-815880774), 4);
                map.Add(StringResolver.ResolveString(-815880786), 5);
                map.Add(StringResolver.ResolveString(-815880798), 6);
                map.Add(StringResolver.ResolveString(-815880810), 7);
                map.Add(StringResolver.ResolveString(-815880822), 8);
                map.Add(StringResolver.ResolveString(-815880834), 9);
                map.Add(StringResolver.ResolveString(-815880846), 10);
                StringSwitchMaps.ObjectTypeIndexes = map;
            }
            int index;
            if (!StringSwitchMaps.ObjectTypeIndexes.TryGetValue(objectType, out index))
            {
                return flag;
            }
            // Indexes 0 to 2 each build an owner-qualified path (owner, a separator, object name)
            // with their own path segment and object type. Indexes 3 to 10 share one path built
            // from the object name alone, without the owner. None of these records carries
            // details.
            switch (index)
            {
                case 0:
                    path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880858), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), objectName));
                    this.AppendAction(string.Concat(owner, StringResolver.ResolveString(-815909427), objectName), StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909137));
                    flag = true;
                    break;
                case 1:
                    path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880873), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), objectName));
                    this.AppendAction(string.Concat(owner, StringResolver.ResolveString(-815909427), objectName), StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909137));
                    flag = true;
                    break;
                case 2:
                    path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880889), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909552), owner, StringResolver.ResolveString(-815909427), objectName));
                    this.AppendAction(string.Concat(owner, StringResolver.ResolveString(-815909427), objectName), StringResolver.ResolveString(-815909578), StringResolver.ResolveString(-815909137));
                    flag = true;
                    break;
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880918), objectName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880937), objectName));
                    this.AppendAction(objectName, StringResolver.ResolveString(-815907843), StringResolver.ResolveString(-815909137));
                    flag = true;
                    break;
            }
            return flag;
        }
        else if (eventClass == StringResolver.ResolveString(-815880957))
        {
            string text = this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            if (text.ToLower().Contains(StringResolver.ResolveString(-815880967)))
            {
                string objectName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909165), objectName, StringResolver.ResolveString(-815909080));
                this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909183), objectName));
                this.AppendAction(objectName, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909137), text);
                flag = true;
            }
        }
        else if (eventClass == StringResolver.ResolveString(-815880984))
        {
            string text = this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string objectType = this.sqlDRData[StringResolver.ResolveString(-815893281)].ToString();
            if (objectType == StringResolver.ResolveString(-815880740) && text.ToUpper().Contains(StringResolver.ResolveString(-815880994)) && text.ToUpper().Contains(StringResolver.ResolveString(-815881005)))
            {
                string objectName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                // The column name is taken from the text by TextParser.ExtractField, using two
                // resolved markers, then trimmed.
                string columnName = TextParser.ExtractField(text, StringResolver.ResolveString(-815881017), StringResolver.ResolveString(-815908878)).Trim();
                string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
                // DetailsType.DB_View is inserted into the path by its string form between
                // resolved separators.
                string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_View, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815881032), columnName, StringResolver.ResolveString(-815909080));
                this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815918749), columnName));
                this.AppendAction(columnName, StringResolver.ResolveString(-815906992), StringResolver.ResolveString(-815909501), text);
                flag = true;
            }
            else
            {
                // For the key-0 type, text that contains either marker pair produces four records.
                // Two go under the same path, then one under the constraints path and one under
                // the column path. Three are flushed here and the fourth by the caller, and the
                // method returns at once. Key-0 text that matches neither pair falls through to
                // the type chain below.
                if (objectType == StringResolver.ResolveString(-815880727))
                {
                    if ((text.ToUpper().Contains(StringResolver.ResolveString(-815880994)) && text.ToUpper().Contains(StringResolver.ResolveString(-815881005))) || (text.ToUpper().Contains(StringResolver.ResolveString(-815881051)) && text.ToUpper().Contains(StringResolver.ResolveString(-815881061))))
                    {
                        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                        string columnName = TextParser.ExtractField(text, StringResolver.ResolveString(-815881017), StringResolver.ResolveString(-815908878)).Trim();
                        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
                        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881080));
                        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881101)));
                        this.AppendAction(columnName, StringResolver.ResolveString(-815907382), StringResolver.ResolveString(-815909501), text);
                        this.AppendLogRecord(saveFilesStreem);
                        // The second record repeats the path and nodePath of the first and differs
                        // only in its action string.
                        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881101)));
                        this.AppendAction(columnName, StringResolver.ResolveString(-815907382), StringResolver.ResolveString(-815909137), text);
                        this.AppendLogRecord(saveFilesStreem);
                        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableConstraints);
                        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881120)));
                        this.AppendAction(columnName, StringResolver.ResolveString(-815907589), StringResolver.ResolveString(-815909501), text);
                        this.AppendLogRecord(saveFilesStreem);
                        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column);
                        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881139)));
                        this.AppendAction(columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909137), text);
                        flag = true;
                        return flag;
                    }
                }
                // In this chain, the subclass column picks one of three action strings, and the
                // same three values and strings recur in every branch. Any other subclass leaves
                // action empty. Only the path is then written, yet flag is still set to true.
                if (objectType == StringResolver.ResolveString(-815880749))
                {
                    string objectName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                    string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
                    string action = string.Empty;
                    string subClass = this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString();
                    if (subClass == StringResolver.ResolveString(-815914217))
                    {
                        action = StringResolver.ResolveString(-815909501);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922423))
                    {
                        action = StringResolver.ResolveString(-815909137);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922535))
                    {
                        action = StringResolver.ResolveString(-815909487);
                    }
                    string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_StoredProcedure, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909552), owner, StringResolver.ResolveString(-815909427), objectName));
                    if (!string.IsNullOrEmpty(action))
                    {
                        this.AppendAction(string.Concat(owner, StringResolver.ResolveString(-815909427), objectName), StringResolver.ResolveString(-815909578), action);
                    }
                    flag = true;
                }
                else if (objectType == StringResolver.ResolveString(-815881158))
                {
                    // This type string is not one of the ObjectTypeIndexes keys. Its record sits
                    // under the triggers path built from the owner and the object name.
                    // AppendAction receives an empty name, with the statement text as details.
                    string triggerName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                    string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
                    string action = string.Empty;
                    string subClass = this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString();
                    if (subClass == StringResolver.ResolveString(-815914217))
                    {
                        action = StringResolver.ResolveString(-815909501);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922423))
                    {
                        action = StringResolver.ResolveString(-815909137);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922535))
                    {
                        action = StringResolver.ResolveString(-815909487);
                    }
                    string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815881170), DetailsType.DB_TableTriggers, StringResolver.ResolveString(-815909435), triggerName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815881177), triggerName));
                    if (!string.IsNullOrEmpty(action))
                    {
                        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907795), action, text);
                    }
                    flag = true;
                }
                else if (objectType == StringResolver.ResolveString(-815880762) || objectType == StringResolver.ResolveString(-815880774) || objectType == StringResolver.ResolveString(-815880786) || objectType == StringResolver.ResolveString(-815880798) || objectType == StringResolver.ResolveString(-815880810) || objectType == StringResolver.ResolveString(-815880822) || objectType == StringResolver.ResolveString(-815880834) || objectType == StringResolver.ResolveString(-815880846))
                {
                    string functionName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                    string action = string.Empty;
                    string subClass = this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString();
                    if (subClass == StringResolver.ResolveString(-815914217))
                    {
                        action = StringResolver.ResolveString(-815909501);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922423))
                    {
                        action = StringResolver.ResolveString(-815909137);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922535))
                    {
                        action = StringResolver.ResolveString(-815909487);
                    }
                    string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880918), functionName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880937), functionName));
                    if (!string.IsNullOrEmpty(action))
                    {
                        this.AppendAction(functionName, StringResolver.ResolveString(-815907843), action);
                    }
                    flag = true;
                }
                else if (objectType == StringResolver.ResolveString(-815880740))
                {
                    string viewName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                    string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
                    string action = string.Empty;
                    string subClass = this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString();
                    if (subClass == StringResolver.ResolveString(-815914217))
                    {
                        action = StringResolver.ResolveString(-815909501);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922423))
                    {
                        action = StringResolver.ResolveString(-815909137);
                    }
                    else if (subClass == StringResolver.ResolveString(-815922535))
                    {
                        action = StringResolver.ResolveString(-815909487);
                    }
                    string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880873), owner, StringResolver.ResolveString(-815909427), viewName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), viewName));
                    if (!string.IsNullOrEmpty(action))
                    {
                        this.AppendAction(string.Concat(owner, StringResolver.ResolveString(-815909427), viewName), StringResolver.ResolveString(-815909539), action);
                    }
                    flag = true;
                }
            }
        }
        else if (eventClass == StringResolver.ResolveString(-815881195))
        {
            string text = this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string hostName = this.sqlDRData[StringResolver.ResolveString(-815881205)].ToString();
            string path = string.Concat(StringResolver.ResolveString(-815893704), hostName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, hostName);
            this.AppendAction(hostName, StringResolver.ResolveString(-815909649), StringResolver.ResolveString(-815909137), text);
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// Counterpart of FullProcessSnapshot2005 for server types other than MSSQL2005. The event
    /// class is mapped to an index through EventClassIndexes, and a switch chooses the records. The
    /// subclass is read once up front and each case compares against it. Cases that write several
    /// records flush all but the last; ProcessFullLogs flushes the last.
    /// </summary>
    private bool FullProcessColumnSnapshot(ref StreamWriter saveFilesStreem)
    {
        bool flag = false;
        string name = string.Empty;
        string path = string.Empty;
        string details = string.Empty;
        string eventClass = this.sqlDRData[StringResolver.ResolveString(-815880403)].ToString();
        // A database null in this column gives an empty string, which matches none of the subclass
        // tests below.
        string subClass = this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString();
        if (string.IsNullOrEmpty(eventClass))
        {
            return false;
        }
        string serverName = this.sqlDRData[StringResolver.ResolveString(-815892765)].ToString();
        // Built once and shared through StringSwitchMaps. Keys 0, 4, 5 and 6 are the same
        // event-class strings that FullProcessSnapshot2005 tests. Key 3 is also tested by
        // HandleDatabaseAltered, and keys 1, 2, 7 and 8 appear only here.
        if (StringSwitchMaps.EventClassIndexes == null)
        {
            Dictionary<string, int> map = new Dictionary<string, int>(9);
            map.Add(StringResolver.ResolveString(-815880692), 0);
            map.Add(StringResolver.ResolveString(-815881224), 1);
            map.Add(StringResolver.ResolveString(-815881234), 2);
            map.Add(StringResolver.ResolveString(-815881244), 3);
            map.Add(StringResolver.ResolveString(-815880422), 4);
            map.Add(StringResolver.ResolveString(-815880592), 5);
            map.Add(StringResolver.ResolveString(-815880602), 6);
            map.Add(StringResolver.ResolveString(-815881254), 7);
            map.Add(StringResolver.ResolveString(-815881264), 8);
            StringSwitchMaps.EventClassIndexes = map;
        }
        int index;
        if (!StringSwitchMaps.EventClassIndexes.TryGetValue(eventClass, out index))
        {
            return flag;
        }
        switch (index)
        {
            case 0:
                {
                    string text = this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString();
                    if (string.IsNullOrEmpty(text))
                    {
                        return false;
                    }
                    path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName));
                    this.AppendAction(serverName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), text);
                    flag = true;
                    break;
                }
            // Cases 1 and 2 write the same database record. A subclass equal to the resolved
            // value, ignoring case, gets one action string. Every other subclass, an empty one
            // included, gets the other.
            case 1:
            case 2:
                name = this.sqlDRData[StringResolver.ResolveString(-815880432)].ToString();
                if (string.IsNullOrEmpty(name))
                {
                    return false;
                }
                path = string.Concat(StringResolver.ResolveString(-815880533), name, StringResolver.ResolveString(-815909080));
                this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815880548), name, StringResolver.ResolveString(-815908918)));
                if (subClass.Equals(StringResolver.ResolveString(-815914217), StringComparison.OrdinalIgnoreCase))
                {
                    this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909501));
                }
                else
                {
                    this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909487));
                }
                flag = true;
                break;
            case 3:
                name = this.sqlDRData[StringResolver.ResolveString(-815880432)].ToString();
                if (string.IsNullOrEmpty(name))
                {
                    return false;
                }
                path = string.Concat(StringResolver.ResolveString(-815880533), name, StringResolver.ResolveString(-815909080));
                this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815880548), name, StringResolver.ResolveString(-815908918)));
                // These are ordinal, case-sensitive comparisons that choose one of four detail
                // strings. If none matches, details stays empty and the details field is left out.
                if (subClass.Equals(StringResolver.ResolveString(-815914217)))
                {
                    details += StringResolver.ResolveString(-815891215);
                }
                else if (subClass.Equals(StringResolver.ResolveString(-815922423)))
                {
                    details += StringResolver.ResolveString(-815891239);
                }
                else if (subClass.Equals(StringResolver.ResolveString(-815922543)))
                {
                    details += StringResolver.ResolveString(-815891287);
                }
                else if (subClass.Equals(StringResolver.ResolveString(-815922551)))
                {
                    details += StringResolver.ResolveString(-815891263);
                }
                this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909137), details);
                flag = true;
                break;
            // Produces the same two-record database and login output as the matching branch of
            // FullProcessSnapshot2005, but compares the subclass read at the top.
            case 4:
                {
                    name = TraceCollector.RemoveString(this.sqlDRData[StringResolver.ResolveString(-815880432)].ToString());
                    string loginName = TraceCollector.RemoveString(this.sqlDRData[StringResolver.ResolveString(-815880454)].ToString());
                    if (string.IsNullOrEmpty(name))
                    {
                        return false;
                    }
                    details = StringResolver.ResolveString(-815880467);
                    if (subClass.Equals(StringResolver.ResolveString(-815914217)))
                    {
                        details += StringResolver.ResolveString(-815880507);
                    }
                    else if (subClass.Equals(StringResolver.ResolveString(-815922423)))
                    {
                        details += StringResolver.ResolveString(-815880520);
                    }
                    path = string.Concat(StringResolver.ResolveString(-815880533), name, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815880548), name, StringResolver.ResolveString(-815908918)));
                    this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909137), string.Concat(details, loginName));
                    this.AppendLogRecord(saveFilesStreem);
                    path = string.Concat(StringResolver.ResolveString(-815880571), loginName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815910934), loginName));
                    this.AppendAction(name, StringResolver.ResolveString(-815910264), StringResolver.ResolveString(-815909137), string.Concat(details, name));
                    flag = true;
                    break;
                }
            // Keys the record on the member-name column and builds details from a resolved prefix
            // plus the database column. Only the member name is checked for emptiness.
            case 5:
                name = this.sqlDRData[StringResolver.ResolveString(-815880612)].ToString();
                if (string.IsNullOrEmpty(name))
                {
                    return false;
                }
                details = string.Concat(StringResolver.ResolveString(-815881274), this.sqlDRData[StringResolver.ResolveString(-815880432)].ToString());
                path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880652), name, StringResolver.ResolveString(-815909080));
                this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), name, StringResolver.ResolveString(-815908918)));
                this.AppendAction(name, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909501), details);
                flag = true;
                break;
            // Writes two records, as the role branch of FullProcessSnapshot2005 does: the role
            // with the member in its details, then the member with the role in its details.
            case 6:
                {
                    name = this.sqlDRData[StringResolver.ResolveString(-815880454)].ToString();
                    if (string.IsNullOrEmpty(name))
                    {
                        return false;
                    }
                    string memberName = this.sqlDRData[StringResolver.ResolveString(-815880612)].ToString();
                    if (subClass.Equals(StringResolver.ResolveString(-815914217)))
                    {
                        details = string.Concat(StringResolver.ResolveString(-815891397), memberName);
                    }
                    else if (subClass.Equals(StringResolver.ResolveString(-815922423)))
                    {
                        details = string.Concat(StringResolver.ResolveString(-815891397), memberName);
                    }
                    path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880631), name, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912242), name));
                    this.AppendAction(name, StringResolver.ResolveString(-815910395), StringResolver.ResolveString(-815909137), details);
                    this.AppendLogRecord(saveFilesStreem);
                    path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880652), memberName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), memberName, StringResolver.ResolveString(-815908918)));
                    this.AppendAction(memberName, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909137), string.Concat(StringResolver.ResolveString(-815891345), name));
                    flag = true;
                    break;
                }
            // One role record. Its action depends only on whether the subclass equals the first
            // resolved subclass value; anything else gets the alternative action.
            case 7:
                name = this.sqlDRData[StringResolver.ResolveString(-815880454)].ToString();
                if (string.IsNullOrEmpty(name))
                {
                    return false;
                }
                path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880631), name, StringResolver.ResolveString(-815909080));
                this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912242), name));
                this.AppendAction(name, StringResolver.ResolveString(-815910395), subClass.Equals(StringResolver.ResolveString(-815914217)) ? StringResolver.ResolveString(-815909501) : StringResolver.ResolveString(-815909487));
                flag = true;
                break;
            // Same logic as the statement-driven branch of FullProcessSnapshot2005, but one type
            // string serves both the view form and the table form. Reaching the else-if means the
            // type matched but the first marker pair was not both present. Only the second pair
            // can then allow the four-record table output.
            case 8:
                {
                    string text = this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString();
                    if (string.IsNullOrEmpty(text))
                    {
                        return false;
                    }
                    string objectType = this.sqlDRData[StringResolver.ResolveString(-815893281)].ToString();
                    if (objectType == StringResolver.ResolveString(-815881292) && text.ToUpper().Contains(StringResolver.ResolveString(-815880994)) && text.ToUpper().Contains(StringResolver.ResolveString(-815881005)))
                    {
                        string objectName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                        name = TextParser.ExtractField(text, StringResolver.ResolveString(-815881017), StringResolver.ResolveString(-815908878)).Trim();
                        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
                        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_View, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815881032), name, StringResolver.ResolveString(-815909080));
                        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), objectName, StringResolver.ResolveString(-815918749), name));
                        this.AppendAction(name, StringResolver.ResolveString(-815906992), StringResolver.ResolveString(-815909501), text);
                        flag = true;
                    }
                    else if (objectType == StringResolver.ResolveString(-815881292))
                    {
                        if ((text.ToUpper().Contains(StringResolver.ResolveString(-815880994)) && text.ToUpper().Contains(StringResolver.ResolveString(-815881005))) || (text.ToUpper().Contains(StringResolver.ResolveString(-815881051)) && text.ToUpper().Contains(StringResolver.ResolveString(-815881061))))
                        {
                            string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
                            name = TextParser.ExtractField(text, StringResolver.ResolveString(-815881017), StringResolver.ResolveString(-815908878)).Trim();
                            string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
                            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881080));
                            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881101)));
                            this.AppendAction(name, StringResolver.ResolveString(-815907382), StringResolver.ResolveString(-815909501), text);
                            this.AppendLogRecord(saveFilesStreem);
                            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881101)));
                            this.AppendAction(name, StringResolver.ResolveString(-815907382), StringResolver.ResolveString(-815909137), text);
                            this.AppendLogRecord(saveFilesStreem);
                            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableConstraints);
                            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881120)));
                            this.AppendAction(name, StringResolver.ResolveString(-815907589), StringResolver.ResolveString(-815909501), text);
                            this.AppendLogRecord(saveFilesStreem);
                            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column);
                            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881139)));
                            this.AppendAction(name, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909137), text);
                            flag = true;
                        }
                    }
                    break;
                }
        }
        return flag;
    }

    /// <summary>
    /// Normalises the statement-text column through TextParser.NormalizeText and routes it to one
    /// handler. Most tests look for a leading keyword; later ones look for a keyword anywhere in
    /// the text. Tests run in order and the first match returns, so reordering them can change
    /// which handler a statement reaches when keywords overlap. Empty text, or text matching
    /// nothing, adds nothing and returns false.
    /// </summary>
    private bool FullProcessStartUp(ref StreamWriter saveFilesStreem, ServerType serverType)
    {
        string text = TextParser.NormalizeText(this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString());
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        // The server-name column is read once here and passed to the handlers that build
        // server-rooted paths.
        string serverName = this.sqlDRData[StringResolver.ResolveString(-815892765)].ToString();
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881299)))
        {
            return this.HandleServerObjectCreated(text, saveFilesStreem);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881321)))
        {
            return this.HandleServerObjectDropped();
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881341)))
        {
            return this.HandleServerObjectAltered(text, saveFilesStreem);
        }
        // Only this test lowercases the text, so its resolved keyword can match only if it is
        // itself lowercase.
        if (text.ToLower().StartsWith(StringResolver.ResolveString(-815881364)))
        {
            return this.HandleServerObjectChanged();
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881402)))
        {
            return this.HandleDatabaseCreated();
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881419)))
        {
            return this.HandleDatabaseDropped();
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881438)))
        {
            return this.HandleDatabaseAltered(text, saveFilesStreem);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881456)))
        {
            return this.HandleServerPrincipalCreated();
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881480)))
        {
            return this.HandleServerPrincipalAltered(text);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881501)))
        {
            return this.HandleServerPrincipalDropped();
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881523)))
        {
            return this.HandleUserCreated(text, serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881541)))
        {
            return this.HandleUserAltered(text, serverName, saveFilesStreem);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881560)))
        {
            return this.HandleUserDropped(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881576)))
        {
            return this.HandleSchemaAltered(serverName, ref saveFilesStreem);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881612)))
        {
            return this.HandleRoleAltered(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881646)))
        {
            return this.HandleRoleCreated(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881664)))
        {
            return this.HandleRoleDropped(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881680)))
        {
            return this.HandleAppRoleCreated(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881710)))
        {
            return this.HandleAppRoleAltered(text, serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881737)))
        {
            return this.HandleAppRoleDropped(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881765)))
        {
            return this.HandleSchemaCreated(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881785)))
        {
            return this.HandleSchemaDropped(serverName);
        }
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881803)))
        {
            return this.HandleSchemaTransfer(text, serverName, ref saveFilesStreem);
        }
        // Table creation goes to HandleTableCreated for MSSQL2005, which takes names from columns,
        // and to HandleTableCreated2000 for other types, which parses the name out of the text.
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881824)))
        {
            if (serverType == ServerType.MSSQL2005)
            {
                return this.HandleTableCreated(text, serverName, saveFilesStreem);
            }
            return this.HandleTableCreated2000(text, serverName);
        }
        // Statements that start with this keyword are classified by the first of seven contained
        // markers. If none is present, the method returns false without trying the tests in the
        // else branch.
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881841)))
        {
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815881859)))
            {
                return this.HandleColumnDropped(text, serverName, ref saveFilesStreem, serverType);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815881877)))
            {
                return this.HandleConstraintAdded(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815881900)))
            {
                return this.HandleConstraintDropped(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815881922)))
            {
                return this.HandleKeyAdded(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815881944)))
            {
                // Passing false puts the record under the triggers path built from the owner and
                // the object name, not under a path ending in the trigger name.
                return this.HandleTriggerAltered(text, serverName, saveFilesStreem, false);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815881960)))
            {
                return this.HandleColumnAdded(text, serverName, ref saveFilesStreem, serverType);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815881969)))
            {
                return this.HandleColumnAltered(text, serverName, saveFilesStreem);
            }
        }
        else
        {
            if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815881990)))
            {
                return this.HandleTableDropped(serverName, serverType);
            }
            if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815882005)))
            {
                return this.HandleViewCreated(serverName, saveFilesStreem);
            }
            if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815882023)))
            {
                return this.HandleViewDropped(serverName);
            }
            if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815882039)))
            {
                return this.HandleViewAltered(text, serverName, saveFilesStreem);
            }
            // Either of two markers counts as procedure creation. As with tables, the 2005 handler
            // reads the name from columns and the other parses it from the text.
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815882058)) || text.ToUpper().Contains(StringResolver.ResolveString(-815882079)))
            {
                if (serverType == ServerType.MSSQL2005)
                {
                    return this.HandleProcedureCreated(serverName);
                }
                return this.HandleProcedureCreated2000(text, serverName);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815882097)) || text.ToUpper().Contains(StringResolver.ResolveString(-815882119)))
            {
                return this.HandleProcedureAltered(text, serverName);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815882138)) || text.ToUpper().Contains(StringResolver.ResolveString(-815882157)))
            {
                return this.HandleProcedureDropped(serverName, serverType);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815882173)))
            {
                return this.HandleIndexChanged(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815882191)))
            {
                return this.HandleIndexDropped(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815882210)))
            {
                return this.HandleTriggerCreated(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815882229)))
            {
                // Passing true selects the triggers path that ends in the object name.
                return this.HandleTriggerAltered(text, serverName, saveFilesStreem, true);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815878153)))
            {
                return this.HandleTriggerDropped(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815878174)))
            {
                return this.HandleFunctionCreated(text, serverName, saveFilesStreem);
            }
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815878196)))
            {
                return this.HandleFunctionDropped(text, serverName, saveFilesStreem);
            }
        }
        return false;
    }

    /// <summary>
    /// Recognises only two leading keywords in the normalised statement text and writes one
    /// server-level record for either. Anything else returns false with nothing buffered. Because
    /// of the &amp;&amp;, HandleRawStatementAdded runs only when its keyword matched.
    /// </summary>
    private bool RawProcessAllLogs(ref StreamWriter saveFilesStreem, ServerType serverType)
    {
        string text = TextParser.NormalizeText(this.sqlDRData[StringResolver.ResolveString(-815892786)].ToString());
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        string serverName = this.sqlDRData[StringResolver.ResolveString(-815892765)].ToString();
        if (text.ToUpper().StartsWith(StringResolver.ResolveString(-815890950)))
        {
            return this.HandleRawStatementRemoved(text, serverName);
        }
        return text.ToUpper().StartsWith(StringResolver.ResolveString(-815890969)) && this.HandleRawStatementAdded(text, serverName);
    }

    /// <summary>
    /// Looks for the name in the name column first, then in the first span between the opening and
    /// closing markers in the text, then in the word after the leading keyword. It gives up if all
    /// three are empty. It writes a record with no details, flushed here, and a second record under
    /// a nodePath with a resolved suffix, carrying the text, for the caller to flush.
    /// </summary>
    private bool HandleServerObjectCreated(string text, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            name = this.ExtractBracketed(text);
        }
        if (string.IsNullOrEmpty(name))
        {
            // FullProcessStartUp calls this only for text whose uppercased form starts with this
            // keyword, so the case-insensitive search in ExtractWordAfter finds it at position 0.
            name = this.ExtractWordAfter(text, StringResolver.ResolveString(-815881299));
        }
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = StringResolver.ResolveString(-815909051) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + name);
        this.AppendAction(name, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909501));
        this.AppendLogRecord(saveFilesStreem);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + name + StringResolver.ResolveString(-815893682));
        this.AppendAction(name, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), text);
        return true;
    }

    /// <summary>
    /// Reads the name from a different column than most handlers and does not check it, so an empty
    /// name still gives a record with an empty path piece.
    /// </summary>
    private bool HandleServerObjectDropped()
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815878216)].ToString();
        string path = StringResolver.ResolveString(-815909051) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + name);
        this.AppendAction(name, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// Details start at the first of six markers found in the uppercased text, tried in order.
    /// Without any of them, details are a resolved prefix plus the text from five characters past
    /// another marker. An exception while slicing leaves details empty, and the altered record is
    /// still written. A further marker in the text triggers the two extra records described below.
    /// </summary>
    private bool HandleServerObjectAltered(string text, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815878216)].ToString();
        string details = string.Empty;
        try
        {
            if (text.ToUpper().Contains(StringResolver.ResolveString(-815878231)))
            {
                // The index is found in the uppercased copy but applied to the original text. That
                // is only correct while ToUpper keeps the string length.
                details = text.Substring(text.ToUpper().IndexOf(StringResolver.ResolveString(-815878231)));
            }
            else if (text.ToUpper().Contains(StringResolver.ResolveString(-815878251)))
            {
                details = text.Substring(text.ToUpper().IndexOf(StringResolver.ResolveString(-815878251)));
            }
            else if (text.ToUpper().Contains(StringResolver.ResolveString(-815878276)))
            {
                details = text.Substring(text.ToUpper().IndexOf(StringResolver.ResolveString(-815878276)));
            }
            else if (text.ToUpper().Contains(StringResolver.ResolveString(-815878297)))
            {
                details = text.Substring(text.ToUpper().IndexOf(StringResolver.ResolveString(-815878297)));
            }
            else if (text.ToUpper().Contains(StringResolver.ResolveString(-815891590)))
            {
                details = text.Substring(text.ToUpper().IndexOf(StringResolver.ResolveString(-815891590)));
            }
            else if (text.ToUpper().Contains(StringResolver.ResolveString(-815878314)))
            {
                details = text.Substring(text.ToUpper().IndexOf(StringResolver.ResolveString(-815878314)));
            }
            else
            {
                details = StringResolver.ResolveString(-815891608) + text.Substring(text.ToUpper().IndexOf(StringResolver.ResolveString(-815878332)) + 5);
            }
        }
        catch
        {
        }
        string path = StringResolver.ResolveString(-815909051) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + name);
        this.AppendAction(name, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), details);
        // Three records are written in all: the altered one (flushed), one for the new name with
        // the action HandleServerObjectCreated uses (flushed), and one for the old name with the
        // action HandleServerObjectDropped uses (left for the caller). All three keep the old
        // name's path and change only the nodePath.
        if (text.ToUpper().Contains(StringResolver.ResolveString(-815878344)))
        {
            this.AppendLogRecord(saveFilesStreem);
            string newName = TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815878362));
            this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + newName);
            this.AppendAction(newName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909501));
            this.AppendLogRecord(saveFilesStreem);
            this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + name);
            this.AppendAction(name, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909487));
        }
        return true;
    }

    /// <summary>
    /// Writes one record with the same action as HandleServerObjectAltered. Its details are a
    /// resolved prefix plus the database column, and its name comes from the same column
    /// HandleServerObjectDropped reads.
    /// </summary>
    private bool HandleServerObjectChanged()
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815878216)].ToString();
        string path = StringResolver.ResolveString(-815909051) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + name);
        this.AppendAction(name, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), StringResolver.ResolveString(-815891097) + this.sqlDRData[StringResolver.ResolveString(-815880432)].ToString());
        return true;
    }

    /// <summary>
    /// Database records use a path made of a database prefix, the name and a suffix. The nodePath
    /// is SourceName, a segment, the name and a closing piece. An empty name column writes nothing
    /// and returns false.
    /// </summary>
    private bool HandleDatabaseCreated()
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = StringResolver.ResolveString(-815880533) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815880548) + name + StringResolver.ResolveString(-815908918));
        this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909501));
        return true;
    }

    /// <summary>
    /// Same path and nodePath as HandleDatabaseCreated; only the action string differs.
    /// </summary>
    private bool HandleDatabaseDropped()
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = StringResolver.ResolveString(-815880533) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815880548) + name + StringResolver.ResolveString(-815908918));
        this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// Details depend on the event class. For EventClassIndexes key 3, the subclass picks one of
    /// four prefixes, each followed by the first field TextParser.ExtractFirstField finds after
    /// that same prefix. For a second class, two subclasses each add a fixed string. Otherwise
    /// details stay empty. A rename marker in the text adds new-name and old-name records, as in
    /// HandleServerObjectAltered, all under the old path.
    /// </summary>
    private bool HandleDatabaseAltered(string text, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string details = string.Empty;
        string eventClass = this.sqlDRData[StringResolver.ResolveString(-815880403)].ToString();
        if (eventClass == StringResolver.ResolveString(-815881244))
        {
            if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815914217))
            {
                details = details + StringResolver.ResolveString(-815891215) + TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815891215));
            }
            else if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815922423))
            {
                details = details + StringResolver.ResolveString(-815891239) + TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815891239));
            }
            else if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815922543))
            {
                details = details + StringResolver.ResolveString(-815891287) + TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815891287));
            }
            else if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815922551))
            {
                details = details + StringResolver.ResolveString(-815891263) + TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815891263));
            }
        }
        else if (eventClass == StringResolver.ResolveString(-815878381))
        {
            if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815922543))
            {
                details += StringResolver.ResolveString(-815891190);
            }
            else if (this.sqlDRData[StringResolver.ResolveString(-815880487)].ToString() == StringResolver.ResolveString(-815922551))
            {
                details += StringResolver.ResolveString(-815891204);
            }
        }
        string path = StringResolver.ResolveString(-815880533) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815880548) + name + StringResolver.ResolveString(-815908918));
        this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909137), details);
        if (text.ToUpper().Contains(StringResolver.ResolveString(-815878391)))
        {
            this.AppendLogRecord(saveFilesStreem);
            string newName = TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815878406));
            this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815880548) + newName + StringResolver.ResolveString(-815908918));
            this.AppendAction(newName, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909501));
            this.AppendLogRecord(saveFilesStreem);
            this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815880548) + name + StringResolver.ResolveString(-815908918));
            this.AppendAction(name, StringResolver.ResolveString(-815910072), StringResolver.ResolveString(-815909487));
        }
        return true;
    }

    /// <summary>
    /// The three server-principal handlers share one path prefix and object type. They differ only
    /// in action and, for the altered case, in details.
    /// </summary>
    private bool HandleServerPrincipalCreated()
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = StringResolver.ResolveString(-815878418) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815911353) + name);
        this.AppendAction(name, StringResolver.ResolveString(-815910299), StringResolver.ResolveString(-815909501));
        return true;
    }

    /// <summary>
    /// Details are a resolved prefix plus the first field TextParser.ExtractFirstField returns for
    /// another resolved marker.
    /// </summary>
    private bool HandleServerPrincipalAltered(string text)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string details = StringResolver.ResolveString(-815891307) + TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815878436));
        string path = StringResolver.ResolveString(-815878418) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815911353) + name);
        this.AppendAction(name, StringResolver.ResolveString(-815910299), StringResolver.ResolveString(-815909137), details);
        return true;
    }

    private bool HandleServerPrincipalDropped()
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = StringResolver.ResolveString(-815878418) + name + StringResolver.ResolveString(-815909080);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815911353) + name);
        this.AppendAction(name, StringResolver.ResolveString(-815910299), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// The three user handlers use the same server-rooted path, object type and nodePath. Only the
    /// name column feeds the record.
    /// </summary>
    private bool HandleUserCreated(string text, string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880652), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), name, StringResolver.ResolveString(-815908918)));
        this.AppendAction(name, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909501));
        return true;
    }

    /// <summary>
    /// Details are a resolved prefix plus the text's first field after that same prefix. The rename
    /// markers are the ones HandleDatabaseAltered uses, and they trigger the same three-record
    /// sequence under the old user path.
    /// </summary>
    private bool HandleUserAltered(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string details = StringResolver.ResolveString(-815891323) + TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815891323));
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880652), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), name, StringResolver.ResolveString(-815908918)));
        this.AppendAction(name, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909137), details);
        if (text.ToUpper().Contains(StringResolver.ResolveString(-815878391)))
        {
            this.AppendLogRecord(saveFilesStreem);
            string newName = TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815878406));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), newName, StringResolver.ResolveString(-815908918)));
            this.AppendAction(newName, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909501));
            this.AppendLogRecord(saveFilesStreem);
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), name, StringResolver.ResolveString(-815908918)));
            this.AppendAction(name, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909487));
        }
        return true;
    }

    private bool HandleUserDropped(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880652), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880668), name, StringResolver.ResolveString(-815908918)));
        this.AppendAction(name, StringResolver.ResolveString(-815910331), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// Writes two records. The first is the schema, with a resolved prefix plus the owner column as
    /// details; it is flushed here. The second, left for the caller, is keyed by the owner under a
    /// separate server-level path, with the schema name in its details.
    /// </summary>
    private bool HandleSchemaAltered(string serverName, ref StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880612)].ToString();
        string details = StringResolver.ResolveString(-815891097) + owner;
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909165), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909183), name));
        this.AppendAction(name, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909137), details);
        this.AppendLogRecord(saveFilesStreem);
        path = StringResolver.ResolveString(-815909051) + serverName + StringResolver.ResolveString(-815878453);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + serverName + StringResolver.ResolveString(-815878469));
        this.AppendAction(owner, StringResolver.ResolveString(-815909124), StringResolver.ResolveString(-815909137), StringResolver.ResolveString(-815891968) + name);
        return true;
    }

    /// <summary>
    /// One role record whose details are a resolved prefix plus the member-name column.
    /// </summary>
    private bool HandleRoleAltered(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string details = StringResolver.ResolveString(-815891097) + this.sqlDRData[StringResolver.ResolveString(-815880612)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880631), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912242), name));
        this.AppendAction(name, StringResolver.ResolveString(-815910395), StringResolver.ResolveString(-815909137), details);
        return true;
    }

    /// <summary>
    /// Same path as HandleRoleAltered, with no details and a different action.
    /// </summary>
    private bool HandleRoleCreated(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880631), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912242), name));
        this.AppendAction(name, StringResolver.ResolveString(-815910395), StringResolver.ResolveString(-815909501));
        return true;
    }

    private bool HandleRoleDropped(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880631), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912242), name));
        this.AppendAction(name, StringResolver.ResolveString(-815910395), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// The three application-role handlers share a path segment and object type of their own,
    /// separate from the database-role ones.
    /// </summary>
    private bool HandleAppRoleCreated(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815878485), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912603), name));
        this.AppendAction(name, StringResolver.ResolveString(-815910415), StringResolver.ResolveString(-815909501));
        return true;
    }

    /// <summary>
    /// Details use the same prefix as HandleUserAltered but take the text's first field after a
    /// different marker.
    /// </summary>
    private bool HandleAppRoleAltered(string text, string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string details = StringResolver.ResolveString(-815891323) + TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815878505));
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815878485), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912603), name));
        this.AppendAction(name, StringResolver.ResolveString(-815910415), StringResolver.ResolveString(-815909137), details);
        return true;
    }

    private bool HandleAppRoleDropped(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815878485), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815912603), name));
        this.AppendAction(name, StringResolver.ResolveString(-815910415), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// The two schema handlers build the same path as the first record of HandleSchemaAltered and
    /// differ only in action.
    /// </summary>
    private bool HandleSchemaCreated(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909165), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909183), name));
        this.AppendAction(name, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909501));
        return true;
    }

    private bool HandleSchemaDropped(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909165), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909183), name));
        this.AppendAction(name, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// Handles the statement only when the event class equals the one the statement-driven snapshot
    /// branch tests; otherwise it returns false. The new owner is parsed from the text and the old
    /// owner comes from the owner column. For the ObjectTypeIndexes key-0 and key-1 types, it
    /// writes a record under the new owner (flushed) and one under the old owner (left for the
    /// caller). Any other type still returns true with nothing written.
    /// </summary>
    private bool HandleSchemaTransfer(string text, string serverName, ref StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string eventClass = this.sqlDRData[StringResolver.ResolveString(-815880403)].ToString();
        if (eventClass != StringResolver.ResolveString(-815880984))
        {
            return false;
        }
        string objectType = this.sqlDRData[StringResolver.ResolveString(-815893281)].ToString();
        // The new owner is the field TextParser.ExtractField takes between two resolved markers,
        // trimmed.
        string newOwner = TextParser.ExtractField(text, StringResolver.ResolveString(-815878529), StringResolver.ResolveString(-815908878)).Trim();
        string oldOwner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path;
        if (objectType == StringResolver.ResolveString(-815880727))
        {
            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880858), newOwner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), newOwner, StringResolver.ResolveString(-815909427), name));
            this.AppendAction(newOwner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909501));
            this.AppendLogRecord(saveFilesStreem);
            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880858), oldOwner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), oldOwner, StringResolver.ResolveString(-815909427), name));
            this.AppendAction(oldOwner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909487));
        }
        else if (objectType == StringResolver.ResolveString(-815880740))
        {
            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880873), newOwner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), newOwner, StringResolver.ResolveString(-815909427), name));
            this.AppendAction(newOwner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909501));
            this.AppendLogRecord(saveFilesStreem);
            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880873), oldOwner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), oldOwner, StringResolver.ResolveString(-815909427), name));
            this.AppendAction(oldOwner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909487));
        }
        return true;
    }

    /// <summary>
    /// Writes a record with the statement text under the owner-qualified table path, then a second
    /// record whose nodePath has a resolved suffix. A name that starts with a resolved prefix
    /// (compared ignoring case) adds a third record. The second record is flushed here only in that
    /// case; otherwise the caller flushes it.
    /// </summary>
    private bool HandleTableCreated(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880858), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909501), text);
        this.AppendLogRecord(saveFilesStreem);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815893682)));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909137), text);
        if (!name.StartsWith(StringResolver.ResolveString(-815878549), StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // Drops the first four characters, so a seven-character name gives a three-character short
        // name. The third record keeps the path and nodePath shape of the second.
        string shortName = name.Substring(4);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880858), owner, StringResolver.ResolveString(-815909427), shortName, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), shortName, StringResolver.ResolveString(-815893682)));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + shortName, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909137), text);
        return true;
    }

    /// <summary>
    /// The owner comes from a different column than HandleTableCreated uses. The name is parsed
    /// from the statement text instead of the name column.
    /// </summary>
    private bool HandleTableCreated2000(string text, string serverName)
    {
        string owner = this.sqlDRData[StringResolver.ResolveString(-815878562)].ToString();
        int end = text.IndexOf(StringResolver.ResolveString(-815909435));
        if (end <= 0)
        {
            return false;
        }
        // The name is the text between the end of the leading keyword and the first marker.
        // StripQualifiedName then removes the owner prefix and the outer markers. For example, a
        // six-character keyword and a marker at index 20 give the 14 characters starting at index
        // 6. A marker inside the keyword makes Substring throw, and ProcessFullLogs catches that.
        string name = this.StripQualifiedName(text.Substring(StringResolver.ResolveString(-815881824).Length, end - StringResolver.ResolveString(-815881824).Length), owner + StringResolver.ResolveString(-815909427));
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880858), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909501), text);
        return true;
    }

    /// <summary>
    /// One record under the same owner-qualified table path as HandleTableCreated, with no details.
    /// </summary>
    private bool HandleTableDropped(string serverName, ServerType serverType)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880858), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// Writes two records under the owner-qualified view path: one flushed here, and one with a
    /// suffixed nodePath and a second action, left for the caller. Neither carries details.
    /// </summary>
    private bool HandleViewCreated(string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880873), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909501));
        this.AppendLogRecord(saveFilesStreem);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815893682)));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909137));
        return true;
    }

    private bool HandleViewDropped(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880873), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// Same two-record shape as HandleViewCreated, but both records use one action string and carry
    /// the statement text as details.
    /// </summary>
    private bool HandleViewAltered(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880873), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909137), text);
        this.AppendLogRecord(saveFilesStreem);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815893682)));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909137), text);
        return true;
    }

    /// <summary>
    /// Needs both the name and the owner column; if either is empty, nothing is written.
    /// </summary>
    private bool HandleProcedureCreated(string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(owner))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880889), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909552), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909578), StringResolver.ResolveString(-815909501));
        return true;
    }

    /// <summary>
    /// Parses the name from the statement text. It removes the keyword, the owner-plus-separator
    /// form and a bracketed owner form, then trims. An empty remainder makes rest[0] throw, and
    /// ProcessFullLogs catches that, skipping the snapshot pass for the row.
    /// </summary>
    private bool HandleProcedureCreated2000(string text, string serverName)
    {
        string owner = this.sqlDRData[StringResolver.ResolveString(-815878562)].ToString();
        string rest = text.Replace(StringResolver.ResolveString(-815882058), string.Empty).Replace(owner + StringResolver.ResolveString(-815909427), string.Empty).Replace(StringResolver.ResolveString(-815908910) + owner + StringResolver.ResolveString(-815878577), string.Empty).Trim();
        string closing = rest[0] == '[' ? StringResolver.ResolveString(-815908918) : string.Empty;
        // When rest begins with '[', the split separators are the characters of the resolved
        // closing string. Otherwise the array is empty and String.Split splits on white space, so
        // the name is the first word. For example, a remainder of "abc def" gives "abc".
        string name = rest.TrimStart(StringResolver.ResolveString(-815908910).ToCharArray()).Split(closing.ToCharArray())[0];
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880889), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909552), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909578), StringResolver.ResolveString(-815909501));
        return true;
    }

    /// <summary>
    /// Same path and checks as HandleProcedureCreated, with a different action and the statement
    /// text as details.
    /// </summary>
    private bool HandleProcedureAltered(string text, string serverName)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(owner))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880889), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909552), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909578), StringResolver.ResolveString(-815909137), text);
        return true;
    }

    /// <summary>
    /// Same path and checks as HandleProcedureCreated, with a different action and no details.
    /// </summary>
    private bool HandleProcedureDropped(string serverName, ServerType serverType)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(owner))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815880889), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909552), owner, StringResolver.ResolveString(-815909427), name));
        this.AppendAction(owner + StringResolver.ResolveString(-815909427) + name, StringResolver.ResolveString(-815909578), StringResolver.ResolveString(-815909487));
        return true;
    }

    /// <summary>
    /// Writes one column record per added column under the owner-qualified table path. An empty
    /// table-name column writes nothing and returns false.
    /// </summary>
    private bool HandleColumnAdded(string text, string serverName, ref StreamWriter saveFilesStreem, ServerType serverType)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string[] columns = null;
        // Starts four characters past where the keyword begins, found ignoring case. If the
        // remainder contains the list separator, each piece becomes a column; otherwise a single
        // column is taken from the text with TextParser.ExtractField.
        string columnList = text.Substring(text.IndexOf(StringResolver.ResolveString(-815881960), StringComparison.OrdinalIgnoreCase) + 4);
        if (columnList.Contains(StringResolver.ResolveString(-815908902)))
        {
            columns = columnList.Split(StringResolver.ResolveString(-815908902).ToCharArray());
        }
        if (columns == null)
        {
            string columnName = TextParser.ExtractField(text, StringResolver.ResolveString(-815881960), StringResolver.ResolveString(-815908878)).Trim();
            string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column, StringResolver.ResolveString(-815909435), columnName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909460), columnName));
            this.AppendAction(columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909501));
        }
        else
        {
            for (int i = 0; i < columns.Length; i++)
            {
                try
                {
                    columns[i] = columns[i].Trim();
                    // The column name is the piece up to its first marker, with the opening and
                    // closing markers removed. A piece without that marker makes Substring throw,
                    // and the catch skips only that column.
                    string columnName = columns[i].Substring(0, columns[i].IndexOf(StringResolver.ResolveString(-815908878))).Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
                    string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column, StringResolver.ResolveString(-815909435), columnName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909460), columnName));
                    this.AppendAction(columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909501));
                    // There is no flush after the last column, so the flush in ProcessFullLogs
                    // writes its record. With three columns, two lines are written here and the
                    // third there.
                    if (i != columns.Length - 1)
                    {
                        this.AppendLogRecord(saveFilesStreem);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        return true;
    }

    /// <summary>
    /// One column record carrying the statement text. The column name is found like the
    /// single-column case of HandleColumnAdded, but after a different marker.
    /// </summary>
    private bool HandleColumnAltered(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string columnName = TextParser.ExtractField(text, StringResolver.ResolveString(-815881969), StringResolver.ResolveString(-815908878)).Trim();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column, StringResolver.ResolveString(-815909435), columnName, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909460), columnName));
        this.AppendAction(columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909137), text);
        return true;
    }

    /// <summary>
    /// Mirrors HandleColumnAdded, but starts twelve characters past a case-sensitive marker match.
    /// In the list case, each whole trimmed piece, with markers removed, is taken as a column name.
    /// </summary>
    private bool HandleColumnDropped(string text, string serverName, ref StreamWriter saveFilesStreem, ServerType serverType)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string[] columns = null;
        string columnList = text.Substring(text.IndexOf(StringResolver.ResolveString(-815878588)) + 12);
        if (columnList.Contains(StringResolver.ResolveString(-815908902)))
        {
            columns = columnList.Split(StringResolver.ResolveString(-815908902).ToCharArray());
        }
        if (columns == null)
        {
            // Without a list, the column name is the first field TextParser.ExtractFirstField
            // returns for a resolved marker.
            string columnName = TextParser.ExtractFirstField(text, StringResolver.ResolveString(-815878597)).Trim();
            string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column, StringResolver.ResolveString(-815909435), columnName, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909460), columnName));
            this.AppendAction(columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909487));
        }
        else
        {
            for (int i = 0; i < columns.Length; i++)
            {
                try
                {
                    columns[i] = columns[i].Trim();
                    string columnName = columns[i].Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
                    string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column, StringResolver.ResolveString(-815909435), columnName, StringResolver.ResolveString(-815909080));
                    this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909460), columnName));
                    this.AppendAction(columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909487));
                    if (i != columns.Length - 1)
                    {
                        this.AppendLogRecord(saveFilesStreem);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Writes six records for the table, each with an empty name: column (statement text),
    /// constraints twice (statement text), column (no details), and keys twice (no details). Five
    /// are flushed here and the last by the caller.
    /// </summary>
    private bool HandleConstraintAdded(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909460)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909501), text);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableConstraints);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881120)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907589), StringResolver.ResolveString(-815909501), text);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableConstraints);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881120)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907589), StringResolver.ResolveString(-815909137), text);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881139)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909137), string.Empty);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableKeys);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878618)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907704), StringResolver.ResolveString(-815909501), string.Empty);
        this.AppendLogRecord(saveFilesStreem);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878618)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907704), StringResolver.ResolveString(-815909137), string.Empty);
        return true;
    }

    /// <summary>
    /// Writes five records, each with an empty name: column and constraints carrying the statement
    /// text, then column, indexes and keys without details. Four are flushed here and the last by
    /// the caller.
    /// </summary>
    private bool HandleConstraintDropped(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909460)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909487), text);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableConstraints);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881120)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907589), StringResolver.ResolveString(-815909487), text);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_Column);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881139)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909137), string.Empty);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableIndexes);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881101)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907382), StringResolver.ResolveString(-815909487), string.Empty);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableKeys);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878618)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907704), StringResolver.ResolveString(-815909487), string.Empty);
        return true;
    }

    /// <summary>
    /// Writes three records keyed by the index name parsed from the text. The first reuses the path
    /// and nodePath pieces of the view-column record in FullProcessSnapshot2005. The second goes
    /// under a table index path and the third under the keys segment. All carry the statement text.
    /// </summary>
    private bool HandleIndexChanged(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string indexName = TextParser.ExtractField(text, StringResolver.ResolveString(-815881017), StringResolver.ResolveString(-815908878)).Trim();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881032), indexName, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815918749), indexName));
        this.AppendAction(indexName, StringResolver.ResolveString(-815906992), StringResolver.ResolveString(-815909137), text);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878632), indexName, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881101)));
        this.AppendAction(indexName, StringResolver.ResolveString(-815907382), StringResolver.ResolveString(-815909137), text);
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878656));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878618)));
        this.AppendAction(indexName, StringResolver.ResolveString(-815907704), StringResolver.ResolveString(-815909137), text);
        return true;
    }

    /// <summary>
    /// Writes two records keyed by the parsed index name. The second differs from the first in its
    /// path segment and object type and adds the statement text as details.
    /// </summary>
    private bool HandleIndexDropped(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string indexName = TextParser.ExtractField(text, StringResolver.ResolveString(-815881017), StringResolver.ResolveString(-815908878)).Trim();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815881032), indexName, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909525), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815918749), indexName));
        this.AppendAction(indexName, StringResolver.ResolveString(-815906992), StringResolver.ResolveString(-815909487));
        this.AppendLogRecord(saveFilesStreem);
        path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878632), indexName, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815918749), indexName));
        this.AppendAction(indexName, StringResolver.ResolveString(-815907382), StringResolver.ResolveString(-815909487), text);
        return true;
    }

    /// <summary>
    /// One record with an empty name under a triggers path built from the owner and a resolved
    /// tail. The name column is only checked for emptiness.
    /// </summary>
    private bool HandleTriggerCreated(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815878676));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815878699)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907795), StringResolver.ResolveString(-815909501), text);
        return true;
    }

    /// <summary>
    /// triggerPath chooses between two paths. True gives a path ending in the object name under the
    /// triggers segment; false gives the triggers segment of the owner-qualified table. Both forms
    /// write one record with an empty name and the statement text.
    /// </summary>
    private bool HandleTriggerAltered(string text, string serverName, StreamWriter saveFilesStreem, bool triggerPath)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path;
        if (triggerPath)
        {
            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815881170), DetailsType.DB_TableTriggers, StringResolver.ResolveString(-815909435), name, StringResolver.ResolveString(-815909080));
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815881177), name));
        }
        else
        {
            path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815909080), DetailsType.DB_TableTriggers);
            this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), name, StringResolver.ResolveString(-815878720)));
        }
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907795), StringResolver.ResolveString(-815909137), text);
        return true;
    }

    /// <summary>
    /// Same path as HandleTriggerAltered with triggerPath true, with a different action.
    /// </summary>
    private bool HandleTriggerDropped(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815881170), DetailsType.DB_TableTriggers, StringResolver.ResolveString(-815909435), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815881177), name));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907795), StringResolver.ResolveString(-815909487), text);
        return true;
    }

    /// <summary>
    /// One keys record with an empty name under the owner-qualified table, carrying the statement
    /// text.
    /// </summary>
    private bool HandleKeyAdded(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string tableName = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(tableName))
        {
            return false;
        }
        string owner = this.sqlDRData[StringResolver.ResolveString(-815880712)].ToString();
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Table, StringResolver.ResolveString(-815909435), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815909080), DetailsType.DB_TableKeys);
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815909443), owner, StringResolver.ResolveString(-815909427), tableName, StringResolver.ResolveString(-815878618)));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907704), StringResolver.ResolveString(-815909501), text);
        return true;
    }

    /// <summary>
    /// Functions go under the DB_Functions segment of the server path, without the owner. The
    /// record name is empty and the statement text is the details.
    /// </summary>
    private bool HandleFunctionCreated(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Functions, StringResolver.ResolveString(-815878738), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880937), name));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907843), StringResolver.ResolveString(-815909501), text);
        return true;
    }

    private bool HandleFunctionDropped(string text, string serverName, StreamWriter saveFilesStreem)
    {
        string name = this.sqlDRData[StringResolver.ResolveString(-815892750)].ToString();
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string path = string.Concat(StringResolver.ResolveString(-815909051), serverName, StringResolver.ResolveString(-815909080), DetailsType.DB_Functions, StringResolver.ResolveString(-815878738), name, StringResolver.ResolveString(-815909080));
        this.AppendPath(path, string.Concat(this.SourceName, StringResolver.ResolveString(-815909088), serverName, StringResolver.ResolveString(-815880937), name));
        this.AppendAction(string.Empty, StringResolver.ResolveString(-815907843), StringResolver.ResolveString(-815909487), text);
        return true;
    }

    /// <summary>
    /// The object type passed to AppendAction is the same resolved keyword RawProcessAllLogs
    /// matched on, and the record name is a fixed resolved string.
    /// </summary>
    private bool HandleRawStatementRemoved(string text, string serverName)
    {
        string path = StringResolver.ResolveString(-815909051) + serverName + StringResolver.ResolveString(-815878748);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + serverName + StringResolver.ResolveString(-815878765));
        this.AppendAction(StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815890950), StringResolver.ResolveString(-815909487), text);
        return true;
    }

    private bool HandleRawStatementAdded(string text, string serverName)
    {
        string path = StringResolver.ResolveString(-815909051) + serverName + StringResolver.ResolveString(-815878748);
        this.AppendPath(path, this.SourceName + StringResolver.ResolveString(-815909088) + serverName + StringResolver.ResolveString(-815878765));
        this.AppendAction(StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815890969), StringResolver.ResolveString(-815909501), text);
        return true;
    }

    /// <summary>
    /// Each SnapshotItem becomes one line: its title and path, then its action fields. Columns of
    /// the current row still fill the remaining fields, so items from one row share them. A null
    /// list throws in the foreach, and ProcessFilteredLogs catches and traces that.
    /// </summary>
    private void WriteItems(List<SnapshotItem> items, StreamWriter saveFilesStreem)
    {
        this.sbSaveString = new StringBuilder();
        foreach (SnapshotItem item in items)
        {
            this.AppendPath(item.GetTitle(), item.GetPath());
            this.AppendItem(item);
            this.AppendLogRecord(saveFilesStreem);
        }
    }

    /// <summary>
    /// Trims the name and removes every occurrence of the prefix. It then strips leading
    /// opening-marker characters and trailing closing-marker characters. Any exception, such as a
    /// null name, gives an empty string, which HandleTableCreated2000 treats as failure.
    /// </summary>
    private string StripQualifiedName(string name, string prefix)
    {
        string result = string.Empty;
        try
        {
            name = name.Trim();
            name = name.Replace(prefix, string.Empty);
            name = name.TrimStart(StringResolver.ResolveString(-815908910).ToCharArray()).TrimEnd(StringResolver.ResolveString(-815908918).ToCharArray());
            result = name;
        }
        catch (Exception)
        {
        }
        return result;
    }

    /// <summary>
    /// Returns the first space-separated word after the first case-insensitive match of the
    /// keyword. For example, a six-character keyword at index 0 followed by "  abc def" gives
    /// "abc". Exceptions give an empty string.
    /// </summary>
    private string ExtractWordAfter(string text, string keyword)
    {
        string result = string.Empty;
        try
        {
            int start = text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) + keyword.Length;
            string[] parts = text.Substring(start).Trim().Split(new char[] { ' ' });
            if (parts.Length > 0)
            {
                result = parts[0];
            }
        }
        catch (Exception)
        {
        }
        return result;
    }

    /// <summary>
    /// Returns the text between the first opening marker and the first closing marker. The +1 skips
    /// one character at the opening marker's position. For example, markers at indexes 2 and 6 give
    /// the three characters from index 3. A missing closing marker, or one before the opening
    /// marker, gives an empty string.
    /// </summary>
    private string ExtractBracketed(string text)
    {
        string result = string.Empty;
        try
        {
            int start = text.IndexOf(StringResolver.ResolveString(-815908910), StringComparison.OrdinalIgnoreCase) + 1;
            int end = text.IndexOf(StringResolver.ResolveString(-815908918), StringComparison.OrdinalIgnoreCase);
            result = start < end ? text.Substring(start, end - start) : string.Empty;
        }
        catch (Exception)
        {
        }
        return result;
    }

    /// <summary>
    /// Writes the buffer as one line only when it is non-empty, then always starts a new buffer.
    /// This is why callers can flush unconditionally, and why a handler that wrote nothing leaves
    /// no blank line.
    /// </summary>
    private void AppendLogRecord(StreamWriter saveFilesStreem)
    {
        string str = this.sbSaveString.ToString();
        if (!string.IsNullOrEmpty(str))
        {
            saveFilesStreem.WriteLine(str);
        }
        this.sbSaveString = new StringBuilder();
    }

    /// <summary>
    /// Appends the fields in a fixed order: object type, action, a column value, name, another
    /// column value, converted event time, details (only when non-empty), and a lowercased final
    /// column. Column values come from the current reader row; a database null turns into an empty
    /// string, not null, so those fields are still written.
    /// </summary>
    private void AppendAction(string name, string objectType, string action, string details)
    {
        this.AppendField(StringResolver.ResolveString(-815909631), objectType);
        this.AppendField(StringResolver.ResolveString(-815890987), action);
        this.AppendField(StringResolver.ResolveString(-815878791), this.sqlDRData[StringResolver.ResolveString(-815878810)].ToString());
        this.AppendField(StringResolver.ResolveString(-815909682), name);
        this.AppendField(StringResolver.ResolveString(-815891005), this.sqlDRData[StringResolver.ResolveString(-815878825)].ToString());
        // ToUniversalTimeString returns the column text unchanged if it cannot be parsed.
        this.AppendField(StringResolver.ResolveString(-815891015), this.ToUniversalTimeString(this.sqlDRData[StringResolver.ResolveString(-815897435)].ToString()));
        if (!string.IsNullOrEmpty(details))
        {
            this.AppendField(StringResolver.ResolveString(-815891028), details);
        }
        // MSSQL2000 rows read the last field from one column and all other server types from
        // another. Both are lowercased.
        if (this.SQLTraceServerType == ServerType.MSSQL2000)
        {
            this.AppendField(StringResolver.ResolveString(-815891042), this.sqlDRData[StringResolver.ResolveString(-815878841)].ToString().ToLower());
            return;
        }
        this.AppendField(StringResolver.ResolveString(-815891042), this.sqlDRData[StringResolver.ResolveString(-815878864)].ToString().ToLower());
    }

    /// <summary>
    /// Convenience overload; the empty details make the four-argument form skip the details field.
    /// </summary>
    private void AppendAction(string name, string objectType, string action)
    {
        this.AppendAction(name, objectType, action, string.Empty);
    }

    /// <summary>
    /// Maps the item onto a record: owner as the name, category as the object type, kind as the
    /// action, and script as the details.
    /// </summary>
    private void AppendItem(SnapshotItem item)
    {
        this.AppendAction(item.GetOwner(), item.GetCategory(), item.GetKind(), item.GetScript());
    }

    /// <summary>
    /// Starts a record as key#path#, passing both through AD_Utils.EscapeString. Fields added by
    /// AppendField follow, giving lines shaped like key#path#name~value#name~value#.
    /// </summary>
    private void AppendPath(string nodeKey, string nodePath)
    {
        this.sbSaveString.Append(AD_Utils.EscapeString(nodeKey, true));
        this.sbSaveString.Append('#');
        this.sbSaveString.Append(AD_Utils.EscapeString(nodePath, true));
        this.sbSaveString.Append('#');
    }

    /// <summary>
    /// A null value adds nothing, not even the field name, while an empty string still adds name~
    /// followed by #.
    /// </summary>
    private void AppendField(string fieldName, string value)
    {
        if (value == null)
        {
            return;
        }
        this.sbSaveString.Append(fieldName + '~');
        this.sbSaveString.Append(AD_Utils.EscapeString(value, true));
        this.sbSaveString.Append('#');
    }

    /// <summary>
    /// Parses the text with DateTime.Parse using the current culture and subtracts TimeOffsetHours.
    /// It then converts to UTC, treating an unspecified time as local to the machine, and formats
    /// the result with Repository_Utils.DateTimeToString. For example, 14:00 with an offset of 2
    /// becomes 12:00, then 11:00 UTC on a machine one hour ahead of UTC. Parse failures are traced
    /// and the original text is returned.
    /// </summary>
    private string ToUniversalTimeString(string text)
    {
        try
        {
            DateTime time = DateTime.Parse(text);
            time = time.AddHours((double)(this.TimeOffsetHours * -1));
            time = time.ToUniversalTime();
            text = Repository_Utils.DateTimeToString(time);
        }
        catch (Exception exception)
        {
            Trace.TraceInformation(StringResolver.ResolveString(-815878877) + text + StringResolver.ResolveString(-815908878) + exception.StackTrace);
        }
        return text;
    }
}
