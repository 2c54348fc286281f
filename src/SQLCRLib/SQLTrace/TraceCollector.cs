/*
 * Collects SQL Server trace output into a log file and later uses that log to work out who changed
 * each database object and when. Run opens the shared connections and the log writer, exports
 * trace rows through three SqlSnapshotExporter instances, then closes everything and compresses
 * TraceFileName. For MSSQL2005 it reads named traces directly; for other server types it stops,
 * reads and deletes server-side trace files and then recreates the traces from a SQL script found
 * beside the running program. CompareEvent and LoadStmtEvents re-read every file in TraceListFile
 * into m_AuditTraceArray, and the Search and Filter methods match those events against each
 * SQLChangeElem by change type, object type, path and details text. Every match goes through
 * AddEvents, which stamps when and workstation on the element and records the user in arrEvents,
 * from which GetOwnerEvent builds the final who; most server calls open their own connection from
 * sConn, so InitializeConnection must run before them.
 */
namespace SQLCRLib.SQLTrace
{

    using System;
    using System.Text;
    using System.Data.SqlClient;
    using System.IO;
    using System.Diagnostics;
    using System.Data;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;

    using EllaVanLib;
    using EllaVanLib.DataBase.SQLCR;
    using EllaVanLib.DataBase;

    /// <summary>
    /// One instance holds one server's settings (SourceServer, ServerType, pathToLog, sConn) and
    /// the state used while matching, so successive CompareEvent calls on the same instance share
    /// m_AuditTraceArray, arrEvents and the date culture learned by ParseDate. No member takes a
    /// lock, so an instance is meant for one caller at a time.
    /// </summary>
    public class TraceCollector
    {
        /// <summary>
        /// Server name that InitializeConnection places between the two fixed fragments of sConn
        /// and that warnings and error traces quote. Only the two-argument constructor sets it;
        /// after the parameterless one it stays null, and concatenation then treats it as empty.
        /// </summary>
        string SourceServer;
        /// <summary>
        /// Opened by InitializeConnection and closed by DeinitializeConnection; the queries in this
        /// class open their own connections from sConn instead.
        /// </summary>
        private SqlConnection m_connection;
        /// <summary>
        /// Second connection opened by InitializeConnection; GetServerTimeString and
        /// GetFirstRolloverFile run their commands on it, so those two need InitializeConnection to
        /// have succeeded first.
        /// </summary>
        private SqlConnection m_backConnection;
        /// <summary>
        /// Command and reader fields used by CreateTrace; DeinitializeConnection closes m_reader
        /// when it is not null.
        /// </summary>
        private SqlCommand m_command;
        private SqlDataReader m_reader;
        /// <summary>
        /// Log file that InitializeLog overwrites, that CollectInfo passes to GetPreviousTraceDate
        /// and exports into, and that DeinitializeLog compresses. UpdateListTrace also adds it to
        /// TraceListFile, so it is read back during matching.
        /// </summary>
        public string TraceFileName;
        /// <summary>
        /// Writer created by InitializeLog and handed by reference to every exporter's Export call;
        /// DeinitializeLog flushes and closes it.
        /// </summary>
        StreamWriter logWriter;
        /// <summary>
        /// Accumulates warning and error messages from Run, RemoveOldTrace and CollectTrace.
        /// Nothing in this class clears it, so messages from several calls on one instance pile up
        /// until the caller resets it.
        /// </summary>
        public string Warning;
        /// <summary>
        /// Set once the missing-trace warning has been added, so across the filtered and unfiltered
        /// CollectTrace calls, and across later runs on the same instance, that warning appears at
        /// most once.
        /// </summary>
        bool AlreadyChecked;
        /// <summary>
        /// Connection string built by InitializeConnection; every query method opens a fresh
        /// SqlConnection from it, so it must be set before any of them runs.
        /// </summary>
        public string sConn;
        /// <summary>
        /// Copied into each exporter's ResultCount in CollectInfo.
        /// </summary>
        public int Lcid;
        /// <summary>
        /// One exporter per TraceLogType: AllEvents takes the unfiltered trace, TrcEvents the
        /// filtered one and StmtEvents the statement trace, which is only collected for MSSQL2005.
        /// </summary>
        private SqlSnapshotExporter AllEvents = new SqlSnapshotExporter(TraceLogType.All);
        private SqlSnapshotExporter TrcEvents = new SqlSnapshotExporter(TraceLogType.Filtered);
        private SqlSnapshotExporter StmtEvents = new SqlSnapshotExporter(TraceLogType.Stmt);
        /// <summary>
        /// Trace events parsed from the log files by UpdateListTrace, in file and row order; every
        /// Search and Filter method scans it from the start, so when several events match, the last
        /// one decides the element's time and workstation.
        /// </summary>
        private ArrayList m_AuditTraceArray = new ArrayList();
        /// <summary>
        /// Users found for the element currently being resolved, keyed by user name; CompareEvent
        /// clears it before each element and GetOwnerEvent turns it into the who text.
        /// </summary>
        private Dictionary<string, SnapshotStamp> arrEvents = new Dictionary<string, SnapshotStamp>();

        /// <summary>
        /// Log files read by UpdateListTrace, in this order; missing files are skipped and
        /// TraceFileName is appended once if it is not already listed.
        /// </summary>
        public List<string> TraceListFile = new List<string>();

        /// <summary>
        /// Culture that ParseDate tries first; it starts from LCID 1033 (en-US) and is replaced by
        /// whichever culture last parsed a date in the fallback loop, so the choice carries over to
        /// later calls.
        /// </summary>
        private CultureInfo dateInfo = new CultureInfo(1033);
        /// <summary>
        /// Any value other than MSSQL2005 sends RunTrace, RemoveOldTrace and the SQL text builders
        /// down the file-based path.
        /// </summary>
        public ServerType ServerType = SQLCRLib.ServerType.MSSQL2005;
        /// <summary>
        /// Folder prefix for the server-side trace file names; when empty, CollectTrace and
        /// CollectPreviousTrace use fixed names from ResourceStrings, and CreateTrace leaves the
        /// script unchanged.
        /// </summary>
        public string pathToLog = string.Empty;

        /// <summary>
        /// Leaves SourceServer null and ServerType at MSSQL2005; only the public fields can be set
        /// afterwards.
        /// </summary>
        public TraceCollector()
        {
        }

        public TraceCollector(string server, ServerType TypeServer)
        {
            this.SourceServer = server;
            this.ServerType = TypeServer;
        }

        /// <summary>
        /// Collects traces into TraceFileName in a fixed order: connections, then the log writer,
        /// then the collection itself. Any exception from these steps appends its message to
        /// Warning instead of propagating. The two version arguments take no part in the work shown
        /// here.
        /// </summary>
        public void Run(string traceName, string traceFilterName, string traceStmtName, int traceCountFile, int prevTraceVersion, int currentTraceVersion)
        {
            try
            {
                // Must come first: it sets sConn, which every later query uses to open its own
                // connection, and opens m_backConnection for the server time and rollover queries.
                // If it throws, the log writer is never created.
                InitializeConnection();
                // Overwrites any existing file at TraceFileName and produces the writer that
                // CollectInfo hands to each exporter.
                InitializeLog();
                RunTrace(traceName, traceFilterName, traceStmtName, traceCountFile);

            }
            catch (Exception e)
            {
                // Messages are appended without a separator, unlike the CollectTrace warnings,
                // which end with a newline.
                Warning += e.Message;

            }
            // Outside the try, so connections are closed and TraceFileName compressed even after a
            // failure, including when the log writer was never created.
            DeinitializeLog();

        }

        /// <summary>
        /// Deleting the old version files trace.
        /// </summary>
        public void RemoveOldTrace(string oldPathToLog)
        {
            // Builds the old trace file names from oldPathToLog with suffixes chosen by
            // ServerType, stops any trace still writing to them and, for servers other than
            // MSSQL2005, removes the files through the server. Failures append to Warning and the
            // connections are closed in every case; if InitializeConnection throws, no trace is
            // stopped.
            string nameTraceFile = string.Empty;
            string nameTraceFileFilter = string.Empty;
            try
            {
                InitializeConnection();
                nameTraceFile = this.ServerType == SQLCRLib.ServerType.MSSQL2005 ? oldPathToLog + ResourceStrings.GetResourceString038() : oldPathToLog + ResourceStrings.GetResourceString037();
                nameTraceFileFilter = this.ServerType == SQLCRLib.ServerType.MSSQL2005 ? oldPathToLog + ResourceStrings.GetResourceString034() : oldPathToLog + ResourceStrings.GetResourceString033();

                // StopTrace sends nothing when GetTraceID finds no id above zero for the path, so
                // a trace that is not running is simply passed over.
                StopTrace(nameTraceFile);
                StopTrace(nameTraceFileFilter);
                // For MSSQL2005 a third trace is stopped and no file is removed; otherwise the two
                // files are removed when FileExists answers true.
                if (this.ServerType == SQLCRLib.ServerType.MSSQL2005)
                {
                    StopTrace(oldPathToLog + ResourceStrings.GetResourceString035());
                }
                else
                {
                    // FileExists answers true whenever its query runs without an exception, so in
                    // practice the delete is attempted unless the server could not be queried.
                    if (FileExists(nameTraceFile))
                    {
                        DeleteTraceFile(nameTraceFile);
                    }

                    if (FileExists(nameTraceFileFilter))
                    {
                        DeleteTraceFile(nameTraceFileFilter);
                    }
                }

            }
            catch (Exception e)
            {
                Warning += e.Message;

            }
            DeinitializeConnection();

        }

        /// <summary>
        /// Fills in who, when, WhenChanged and Workstation for each element of arr that lacks a
        /// user or a time, using the events from the log files. It returns at once for a null list,
        /// and leaves every element unchanged when the log files could not be read. Elements that
        /// already have both a user and a time are not touched.
        /// </summary>
        public void CompareEvent(ref List<SQLChangeElem> arr)
        {
            if (arr == null)
            {
                return;
            }

            // Reloads m_AuditTraceArray from every listed file once for the whole list; every
            // element is then matched against the same in-memory events.
            if (!UpdateListTrace())
            {
                return;
            }

            for (int i = 0; i < arr.Count; i++)
            {
                SQLChangeElem currArrElm = arr[i];
                // An element is resolved when the user is missing or when still holds
                // DateTime.MinValue; an element with both values set is skipped.
                if (string.IsNullOrEmpty(currArrElm.who) || (currArrElm.when == DateTime.MinValue))
                {
                    // arrEvents must hold only the users found for this element, so it is emptied
                    // before each one; otherwise users from the previous element would be reported
                    // again.
                    arrEvents.Clear();

                    try
                    {
                        // Unescaped here because UpdateListTrace unescapes the event paths it
                        // reads, and the searches compare paths with == or through
                        // ext_object_prop.
                        currArrElm.strObjectPath = AD_Utils.UnescapeString(currArrElm.strObjectPath);
                        // Change types other than Created, Deleted and Modified run no search and
                        // leave arrEvents empty, so GetOwnerEvent returns an empty string and who
                        // changes only if it was already empty.
                        switch (currArrElm.ctChangeType)
                        {
                            case ChangeType.Created:
                                {
                                    // The returned element replaces the list item.
                                    arr[i] = CreatedChange(currArrElm);
                                    break;
                                }
                            case ChangeType.Deleted:
                                {
                                    arr[i] = DeletedChange(currArrElm);
                                    break;
                                }
                            case ChangeType.Modified:
                                {
                                    arr[i] = ModifiedChange(currArrElm);
                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure during matching is only traced; whatever AddEvents recorded
                        // before the failure stays on the element and in arrEvents.
                        Trace.TraceInformation(e.ToString());
                    }
                    // This runs even when resolution threw, so any owners collected before the
                    // failure are still reported. With no owner found a user already set stays.
                    string owner = GetOwnerEvent();
                    if (!string.IsNullOrEmpty(owner) || string.IsNullOrEmpty(currArrElm.who))
                    {
                        currArrElm.who = owner;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the log files and returns, in file and row order, each event whose object type
        /// equals one of two fixed type names, ignoring case. When the reload fails the list is
        /// empty. The result is a new list, so clearing m_AuditTraceArray on the next reload does
        /// not empty it.
        /// </summary>
        public List<SQLTraceEvent> LoadStmtEvents()
        {
            List<SQLTraceEvent> result = new List<SQLTraceEvent>();

            if (!UpdateListTrace())
            {
                return result;
            }

            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent trEvent = (SQLTraceEvent)m_AuditTraceArray[i];

                if (trEvent.strObjectType.Equals(StringResolver.ResolveString(-815890950), StringComparison.OrdinalIgnoreCase)
                    || trEvent.strObjectType.Equals(StringResolver.ResolveString(-815890969), StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(trEvent);
                }
            }
            return result;
        }

        /// <summary>
        /// Parses every existing file in TraceListFile into m_AuditTraceArray, in list order and
        /// row order, and returns true when the loop completes. A bad row inside a file is traced
        /// and ends the reading of that file only, keeping the rows already read; false comes only
        /// from an exception outside that inner handling, such as opening the compressed file, and
        /// callers then skip all matching.
        /// </summary>
        private bool UpdateListTrace()
        {
            try
            {
                // Each call reads the listed files afresh, and TraceFileName is listed once, so
                // repeated calls give each event once.
                m_AuditTraceArray.Clear();
                if (!string.IsNullOrEmpty(TraceFileName) && !TraceListFile.Contains(TraceFileName))
                {
                    TraceListFile.Add(TraceFileName);
                }
                for (int ii = 0; ii < TraceListFile.Count; ii++)
                {
                    // Listed files that do not exist are skipped without a message.
                    if (System.IO.File.Exists(TraceListFile[ii]))
                    {
                        // BeginUsing returns the path that is actually read; StopUsing in the
                        // finally releases it once this file is done.
                        CompressedFile cf = new CompressedFile(TraceListFile[ii]);
                        string file = cf.BeginUsing();
                        // The encoding is detected for each file, so files written with different
                        // encodings can sit in the same list.
                        System.IO.StreamReader traceReader = new StreamReader(file, AD_Utils.DetectEncoding(file));
                        try
                        {
                            //Trace rows in files.
                            string row = traceReader.ReadLine();
                            while (row != null)
                            {
                                SQLTraceEvent traceEvent = new SQLTraceEvent();
                                // Row layout: '#'-separated fields, the first two being the
                                // escaped guid and path and each later one a 'tag~value' cell.
                                // Example: fields g, p, t1~v1 and t2~v2 give guid g, path p and
                                // two tagged values. A row with fewer than two fields makes
                                // rows[1] throw, which stops reading this file.
                                string[] rows = row.Split('#');
                                traceEvent.strObjectGuid = AD_Utils.UnescapeString(rows[0]);
                                traceEvent.strObjectPath = AD_Utils.UnescapeString(rows[1]);
                                for (int i = 2; i < rows.Length; i++)
                                {
                                    string cell = rows[i];
                                    // Empty cells, such as those produced by consecutive '#'
                                    // characters, are skipped.
                                    if (cell.Length > 0)
                                    {
                                        string[] val = cell.Split('~');
                                        // Cells without '~' or with more than one are ignored, so
                                        // a value that itself holds '~' is dropped entirely rather
                                        // than cut.
                                        if (val.Length == 2)
                                        {
                                            string tag = val[0];
                                            // Tags are compared exactly and tested in this order;
                                            // an unknown tag is ignored, and a tag repeated in one
                                            // row overwrites its earlier value.
                                            if (tag == StringResolver.ResolveString(-815909631))
                                            {
                                                traceEvent.strObjectType = AD_Utils.UnescapeString(val[1]).Trim();
                                            }
                                            else if (tag == StringResolver.ResolveString(-815890987))
                                            {
                                                traceEvent.SetType(AD_Utils.UnescapeString(val[1]).Trim());
                                            }
                                            else if (tag == StringResolver.ResolveString(-815891005))
                                            {
                                                traceEvent.who = AD_Utils.UnescapeString(val[1]).Trim();
                                            }
                                            else if (tag == StringResolver.ResolveString(-815891015))
                                            {
                                                // The time is kept as text here; AddEvents parses it
                                                // only when the event is matched to an element.
                                                traceEvent.when = AD_Utils.UnescapeString(val[1]).Trim();
                                            }
                                            else if (tag == StringResolver.ResolveString(-815891028))
                                            {
                                                traceEvent.details = AD_Utils.UnescapeString(val[1]).Trim();
                                            }
                                            else if (tag == StringResolver.ResolveString(-815891042))
                                            {
                                                traceEvent.workstation = AD_Utils.UnescapeString(val[1]).Trim();
                                            }
                                        }
                                    }
                                }
                                // Every row is added, even one whose cells carried no known tag.
                                m_AuditTraceArray.Add(traceEvent);
                                row = traceReader.ReadLine();
                            }
                        }
                        catch (Exception e)
                        {
                            Trace.TraceInformation(StringResolver.ResolveString(-815891060) + e.ToString());
                        }
                        finally
                        {
                            // Runs whether or not a row failed, so the reader is closed and the
                            // compressed file released before the next file is opened.
                            traceReader.Close();
                            cf.StopUsing();
                        }
                    }
                }
                return true;
            }
            catch
            {
            }
            // Reached only through the outer catch.
            return false;
        }

        /// <summary>
        /// Turns the users collected in arrEvents for the current element into one string. With one
        /// user the result is just that user's label; with several, each label gets a bracketed
        /// suffix holding either the stamp's detail, when its time is DateTime.MinValue, or its
        /// time converted to local time, and the entries are joined with a fixed separator. An
        /// empty dictionary gives an empty string, and entries appear in the dictionary's
        /// enumeration order.
        /// </summary>
        private string GetOwnerEvent()
        {
            string result = string.Empty;
            // Decided once before the loop: the time suffix goes on every entry or on none.
            bool severalOwners = arrEvents.Count > 1;
            foreach (SnapshotStamp stamp in arrEvents.Values)
            {
                string owner = stamp.GetLabel();
                if (severalOwners)
                {
                    owner += StringResolver.ResolveString(-815891078);
                    // AddEvents stores DateTime.MinValue when neither parser accepted the time
                    // text, so the stamp's detail text is shown instead of a meaningless time.
                    if (stamp.GetCapturedAt() == DateTime.MinValue)
                    {
                        owner += stamp.GetDetail();
                    }
                    else
                    {
                        owner += stamp.GetCapturedAt().ToLocalTime().ToString();
                    }
                    owner += StringResolver.ResolveString(-815909080);
                }
                if (string.IsNullOrEmpty(result))
                {
                    result = owner;
                }
                else
                {
                    result = result + StringResolver.ResolveString(-815891085) + owner;
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses the matching strategy for a created object from its type name, compared exactly
        /// and case-sensitively with fixed type names; a null or unlisted type returns the element
        /// untouched. Several branches follow the main search with SearchObjectName or
        /// SearchDeletedEvents, so one element can collect users from events of other types at a
        /// matching path. Because every match overwrites when and Workstation, the search that runs
        /// last in a branch has the final say when several match.
        /// </summary>
        private SQLChangeElem CreatedChange(SQLChangeElem currArrElm)
        {
            string objectType = currArrElm.strObjectType;
            if (objectType == null)
            {
                return currArrElm;
            }
            if (objectType == StringResolver.ResolveString(-815909235)
                || objectType == StringResolver.ResolveString(-815907795)
                || objectType == StringResolver.ResolveString(-815908155))
            {
                // Events with the same change type and type at an equal or wildcard-matched path.
                currArrElm = SearchMatchingEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910072)
                || objectType == StringResolver.ResolveString(-815910299)
                || objectType == StringResolver.ResolveString(-815910264)
                || objectType == StringResolver.ResolveString(-815910331)
                || objectType == StringResolver.ResolveString(-815910395)
                || objectType == StringResolver.ResolveString(-815910415)
                || objectType == StringResolver.ResolveString(-815909210)
                || objectType == StringResolver.ResolveString(-815907859)
                || objectType == StringResolver.ResolveString(-815908335))
            {
                // Events with the same change type and type at exactly the same path, with no
                // details test.
                currArrElm = SearchEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815909513)
                || objectType == StringResolver.ResolveString(-815909539)
                || objectType == StringResolver.ResolveString(-815909578))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                // SearchObjectName returns nothing; its matches reach the element and arrEvents
                // only through AddEvents.
                SearchObjectName(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815906992))
            {
                currArrElm = SearchEvents(currArrElm);
                // Deleted events of the named type at a path matching this element's path are
                // added as well, whatever this element's change type.
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909539));
                SearchObjectName(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815907227))
            {
                // The server-role searches split the element path themselves and return the
                // element unchanged when its path cannot be split.
                currArrElm = SearchServerRoleCreatedEvent(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909539));
            }
            else if (objectType == StringResolver.ResolveString(-815906974))
            {
                currArrElm = SearchServerRoleDeleteEvent(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909539));
            }
            else if (objectType == StringResolver.ResolveString(-815909476)
                || objectType == StringResolver.ResolveString(-815907382))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                SearchObjectName(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909513));
            }
            else if (objectType == StringResolver.ResolveString(-815907589)
                || objectType == StringResolver.ResolveString(-815907704))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909513));
                SearchObjectName(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815907843))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                SearchObjectName(currArrElm);
            }
            return currArrElm;
        }

        /// <summary>
        /// For removed objects most types go to a Fill method that walks the element's arrDetails
        /// and searches for events whose details mention each changed property's value; the other
        /// types use the generic searches. Return values of the helpers are often not kept, since
        /// each match is recorded through AddEvents. A null or unlisted type leaves the element as
        /// it was.
        /// </summary>
        private SQLChangeElem DeletedChange(SQLChangeElem currArrElm)
        {
            string objectType = currArrElm.strObjectType;
            if (objectType == null)
            {
                return currArrElm;
            }
            if (objectType == StringResolver.ResolveString(-815909235))
            {
                FillMofifPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910072))
            {
                FillOptionPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910299))
            {
                FillStatePropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910264))
            {
                FillListPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910331))
            {
                FillIndexPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910395))
            {
                FillKeyPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910415))
            {
                FillMemberPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815909210))
            {
                FillCreatedPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815909539)
                || objectType == StringResolver.ResolveString(-815906992)
                || objectType == StringResolver.ResolveString(-815909578))
            {
                // Three types share the plain exact-path search with no details test.
                SearchEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815909513))
            {
                FillStatementPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815909476))
            {
                SearchEvents(currArrElm);
                FillCommentPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815909649))
            {
                FillExtendPropertyChange(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815907382))
            {
                SearchEvents(currArrElm);
                SearchMatchingEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815907589)
                || objectType == StringResolver.ResolveString(-815907704)
                || objectType == StringResolver.ResolveString(-815907795)
                || objectType == StringResolver.ResolveString(-815907843))
            {
                SearchMatchingEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815907859))
            {
                // Four searches in a row: exact path, object id in the details, property values in
                // the details, then matching paths. Every match updates when and Workstation, so
                // the last search that finds something decides them.
                SearchEvents(currArrElm);
                SearchByObjectId(currArrElm);
                SearchByDetailsValues(currArrElm);
                SearchMatchingEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815908155))
            {
                SearchMatchingEvents(currArrElm);
                SearchByObjectId(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815908335))
            {
                SearchEvents(currArrElm);
                SearchByObjectId(currArrElm);
                SearchMatchingEvents(currArrElm);
            }
            return currArrElm;
        }

        /// <summary>
        /// Mirrors CreatedChange for modified objects with the same exact, case-sensitive dispatch:
        /// most branches run a main search and then SearchDeletedEvents for a fixed type, and the
        /// last three types also search by object id. A null or unlisted type returns the element
        /// unchanged.
        /// </summary>
        private SQLChangeElem ModifiedChange(SQLChangeElem currArrElm)
        {
            string objectType = currArrElm.strObjectType;
            if (objectType == null)
            {
                return currArrElm;
            }
            if (objectType == StringResolver.ResolveString(-815909235)
                || objectType == StringResolver.ResolveString(-815907795))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910072)
                || objectType == StringResolver.ResolveString(-815910299)
                || objectType == StringResolver.ResolveString(-815910264))
            {
                currArrElm = SearchEvents(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815910331)
                || objectType == StringResolver.ResolveString(-815910395)
                || objectType == StringResolver.ResolveString(-815910415)
                || objectType == StringResolver.ResolveString(-815909210))
            {
                currArrElm = SearchEvents(currArrElm);
                // Deleted events of a fixed type at a matching path are added after the exact-path
                // search, so their time and workstation win when both match.
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909235));
            }
            else if (objectType == StringResolver.ResolveString(-815909513)
                || objectType == StringResolver.ResolveString(-815909539)
                || objectType == StringResolver.ResolveString(-815909578)
                || objectType == StringResolver.ResolveString(-815907843))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909235));
                SearchObjectName(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815906992))
            {
                currArrElm = SearchEvents(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909539));
                SearchObjectName(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815907227))
            {
                currArrElm = SearchServerRoleCreatedEvent(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909539));
            }
            else if (objectType == StringResolver.ResolveString(-815906974))
            {
                currArrElm = SearchServerRoleDeleteEvent(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909539));
            }
            else if (objectType == StringResolver.ResolveString(-815909476)
                || objectType == StringResolver.ResolveString(-815907382))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                SearchObjectName(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909513));
            }
            else if (objectType == StringResolver.ResolveString(-815907589)
                || objectType == StringResolver.ResolveString(-815907704))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909513));
                SearchObjectName(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815907859))
            {
                // The object-id search runs after the exact-path search, so an id match overrides
                // the time and workstation of a path match.
                currArrElm = SearchEvents(currArrElm);
                currArrElm = SearchByObjectId(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815908155))
            {
                currArrElm = SearchMatchingEvents(currArrElm);
                currArrElm = SearchByObjectId(currArrElm);
            }
            else if (objectType == StringResolver.ResolveString(-815908335))
            {
                currArrElm = SearchByObjectId(currArrElm);
            }
            return currArrElm;
        }

        /// <summary>
        /// Unescapes each detail's values in place, so the arrDetails entries keep the unescaped
        /// text after this call, then picks a search by property name: one exact name first, else
        /// four fragments tested in order against the lower-cased name. Only the first matching
        /// rule runs for each detail. Because the name is lower-cased before Contains, a fragment
        /// holding capital letters could never match.
        /// </summary>
        private void FillMofifPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = AD_Utils.UnescapeString(details.strNewVal);
                details.strOldVal = AD_Utils.UnescapeString(details.strOldVal);
                if (details.strPropName == StringResolver.ResolveString(-815909805))
                {
                    // Searches events at the exact path whose details contain a fixed prefix
                    // followed by the new value, ignoring case.
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891097) + details.strNewVal);
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891112)))
                {
                    // Name changes are matched by the name extracted from each event's details
                    // against the new and old values.
                    currArrElm = SearchNameTranslation(currArrElm, details.strNewVal, details.strOldVal);
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891130)))
                {
                    currArrElm = FilterSrvAuditEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891144)))
                {
                    currArrElm = FilterIndexEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891170)))
                {
                    // SearchName gets the whole property name and takes the quoted part from it
                    // itself.
                    currArrElm = SearchName(currArrElm, details.strPropName);
                }
            }
        }

        /// <summary>
        /// Handles option properties by exact name. For the first name the search text depends on
        /// whether the new value equals a fixed literal; the next four names each map to a fixed
        /// search text, and the last compares the values themselves through FilterValueEvents. Each
        /// detail's values are unescaped in place first.
        /// </summary>
        private void FillOptionPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = AD_Utils.UnescapeString(details.strNewVal);
                details.strOldVal = AD_Utils.UnescapeString(details.strOldVal);
                if (details.strPropName == StringResolver.ResolveString(-815910101))
                {
                    if (details.strNewVal == StringResolver.ResolveString(-815917177))
                    {
                        currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891190));
                    }
                    else
                    {
                        currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891204));
                    }
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910118))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891215));
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910139))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891239));
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910210))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891263));
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910180))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891287));
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910084))
                {
                    currArrElm = FilterValueEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
            }
        }

        /// <summary>
        /// Acts on one property name only, though every detail still has its values unescaped in
        /// place.
        /// </summary>
        private void FillStatePropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = AD_Utils.UnescapeString(details.strNewVal);
                details.strOldVal = AD_Utils.UnescapeString(details.strOldVal);
                if (details.strPropName == StringResolver.ResolveString(-815910318))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891307));
                }
            }
        }

        /// <summary>
        /// List values are unescaped and then passed through RemoveString, which unescapes once
        /// more and strips one wrapper character at each end before the comparison.
        /// </summary>
        private void FillListPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = RemoveString(AD_Utils.UnescapeString(details.strNewVal));
                details.strOldVal = RemoveString(AD_Utils.UnescapeString(details.strOldVal));
                if (details.strPropName == StringResolver.ResolveString(-815910282))
                {
                    currArrElm = FilterListValueEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
            }
        }

        /// <summary>
        /// Exact names and fragments are interleaved: an exact name, a fragment, another exact
        /// name, then a second fragment; the first rule that matches decides for each detail.
        /// </summary>
        private void FillIndexPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = RemoveString(AD_Utils.UnescapeString(details.strNewVal));
                details.strOldVal = RemoveString(AD_Utils.UnescapeString(details.strOldVal));
                if (details.strPropName == StringResolver.ResolveString(-815910376))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891323));
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891144)))
                {
                    currArrElm = FilterIndexObjectEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910344))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891345));
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891360)))
                {
                    currArrElm = FilterRoleMembersChange(currArrElm, details.strNewVal, details.strOldVal);
                }
            }
        }

        /// <summary>
        /// Fragments only, tested in order against the lower-cased name: the first hands both
        /// values to FilterIndexObjectEvents, the next two map to fixed search texts, and the last
        /// passes the member lists to FilterRoleMembersChange.
        /// </summary>
        private void FillKeyPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = RemoveString(AD_Utils.UnescapeString(details.strNewVal));
                details.strOldVal = RemoveString(AD_Utils.UnescapeString(details.strOldVal));
                if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891144)))
                {
                    currArrElm = FilterIndexObjectEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815913450)))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891097));
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891380)))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891397));
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891360)))
                {
                    currArrElm = FilterRoleMembersChange(currArrElm, details.strNewVal, details.strOldVal);
                }
            }
        }

        /// <summary>
        /// Same rules as the index variant without its second exact name: fragment, exact name,
        /// then the member fragment.
        /// </summary>
        private void FillMemberPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = RemoveString(AD_Utils.UnescapeString(details.strNewVal));
                details.strOldVal = RemoveString(AD_Utils.UnescapeString(details.strOldVal));
                if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891144)))
                {
                    currArrElm = FilterIndexObjectEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910376))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891323));
                }
                else if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891360)))
                {
                    currArrElm = FilterRoleMembersChange(currArrElm, details.strNewVal, details.strOldVal);
                }
            }
        }

        /// <summary>
        /// Unlike the list and index variants, values are only unescaped and trimmed, not passed
        /// through RemoveString.
        /// </summary>
        private void FillCreatedPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = AD_Utils.UnescapeString(details.strNewVal).Trim();
                details.strOldVal = AD_Utils.UnescapeString(details.strOldVal).Trim();

                if (details.strPropName.ToLower().Contains(StringResolver.ResolveString(-815891144)))
                {
                    currArrElm = FilterIndexEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
                else if (details.strPropName == StringResolver.ResolveString(-815909805))
                {
                    currArrElm = SearchEvents(currArrElm, StringResolver.ResolveString(-815891097));
                }
                else if (details.strPropName == StringResolver.ResolveString(-815909727))
                {
                    currArrElm = FilterExtendedPropertyEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
            }
        }

        /// <summary>
        /// Two property names search statement events with a fixed prefix joined to the new value.
        /// After all details, SearchEvents adds every event of this type at the exact path, so
        /// those events set the final time and workstation when any exist.
        /// </summary>
        private void FillStatementPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = AD_Utils.UnescapeString(details.strNewVal);
                details.strOldVal = AD_Utils.UnescapeString(details.strOldVal);
                if (details.strPropName == StringResolver.ResolveString(-815910492))
                {
                    currArrElm = FilterStmtEvents(currArrElm, StringResolver.ResolveString(-815891417) + details.strNewVal);
                }
                else if (details.strPropName == StringResolver.ResolveString(-815910558))
                {
                    currArrElm = FilterStmtEvents(currArrElm, StringResolver.ResolveString(-815891430) + details.strNewVal);
                }
            }
            // Runs once after the loop and last, so its matches override those of
            // FilterStmtEvents.
            SearchEvents(currArrElm);
        }

        /// <summary>
        /// The comment text starts nine characters after the start of a fixed marker in the path:
        /// with the marker at index 20 it starts at 29. Without the marker IndexOf gives -1 and the
        /// text starts at index 8; a path shorter than that throws, and CompareEvent's catch traces
        /// it.
        /// </summary>
        private void FillCommentPropertyChange(SQLChangeElem currArrElm)
        {
            string comment = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) + 9);

            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = AD_Utils.UnescapeString(details.strNewVal).Trim();
                details.strOldVal = AD_Utils.UnescapeString(details.strOldVal).Trim();

                string propName = details.strPropName;
                if (propName == StringResolver.ResolveString(-815910638))
                {
                    // The search text is the comment, a fixed delimiter, the new value and the
                    // delimiter again, matched against created statement events.
                    currArrElm = FilterStmtEvents(currArrElm, string.Concat(comment, StringResolver.ResolveString(-815908878), details.strNewVal, StringResolver.ResolveString(-815908878)));
                }
                else if (propName == StringResolver.ResolveString(-815910674))
                {
                    currArrElm = FilterRolePermissionEvents(currArrElm, comment, details.strNewVal);
                }
                else if (propName == StringResolver.ResolveString(-815910656)
                    || propName == StringResolver.ResolveString(-815910773))
                {
                    currArrElm = FilterSchemaEvents(currArrElm, comment, details.strNewVal);
                    // After the schema filter, events of this element's own type at a matching
                    // path are added too; the returned element is not kept.
                    SearchMatchingEvents(currArrElm);
                }
                else if (propName == StringResolver.ResolveString(-815910318)
                    || propName == StringResolver.ResolveString(-815910730)
                    || propName == StringResolver.ResolveString(-815910750))
                {
                    currArrElm = FilterOwnerEvents(currArrElm, comment, details.strNewVal);
                }
                else if (propName == StringResolver.ResolveString(-815909711))
                {
                    currArrElm = FilterStmtEvents(currArrElm, string.Concat(StringResolver.ResolveString(-815891449), details.strNewVal));
                }
                else if (propName == StringResolver.ResolveString(-815910827))
                {
                    currArrElm = FilterGrantEvents(currArrElm, comment, details.strNewVal);
                }
            }
            // After every detail has been handled, deleted events of a fixed type at a matching
            // path are added.
            SearchDeletedEvents(currArrElm, StringResolver.ResolveString(-815909513));
        }

        /// <summary>
        /// One exact property name goes to FilterDescriptionEvents with both values; every other
        /// name goes to FilterPermissionGrant with the name itself and its new value.
        /// </summary>
        private void FillExtendPropertyChange(SQLChangeElem currArrElm)
        {
            foreach (SQLChangeDetails details in currArrElm.arrDetails)
            {
                details.strNewVal = AD_Utils.UnescapeString(details.strNewVal).Trim();
                details.strOldVal = AD_Utils.UnescapeString(details.strOldVal).Trim();
                if (details.strPropName == StringResolver.ResolveString(-815909727))
                {
                    currArrElm = FilterDescriptionEvents(currArrElm, details.strNewVal, details.strOldVal);
                }
                else
                {
                    currArrElm = FilterPermissionGrant(currArrElm, details.strPropName, details.strNewVal);
                }
            }
        }

        /// <summary>
        /// Adds every event with the same change type, the same object type and exactly the same
        /// path; when detailsPart is not empty, the event's details must also contain it, trimmed
        /// and ignoring case. Example: detailsPart ' Abc ' matches details 'xx aBC yy'. Events are
        /// visited in file order, so the last match sets when and Workstation.
        /// </summary>
        private SQLChangeElem SearchEvents(SQLChangeElem currArrElm, string detailsPart)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && ev.strObjectPath == currArrElm.strObjectPath)
                {
                    if (string.IsNullOrEmpty(detailsPart))
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                    }
                    else if (ev.details.ToLower().Contains(detailsPart.Trim().ToLower()))
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// An empty detailsPart takes every event at the exact path with the same type and change
        /// type.
        /// </summary>
        private SQLChangeElem SearchEvents(SQLChangeElem currArrElm)
        {
            return SearchEvents(currArrElm, string.Empty);
        }

        /// <summary>
        /// Looks at events with change type Other whose path matches the element's through
        /// ext_object_prop, and adds those whose lower-cased details contain a name cut from the
        /// element's guid. The name is the text after the last '(' up to the final character: for
        /// guid 'x(ab)', of length 5 with '(' at 1, it starts at 2 and runs 5-1-2 = 2 characters,
        /// giving 'ab'. A failure for one event, such as a guid too short to cut, skips that event
        /// only.
        /// </summary>
        private void SearchObjectName(SQLChangeElem currArrElm)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == ChangeType.Other && ext_object_prop(ev.strObjectPath, currArrElm.strObjectPath))
                {
                    try
                    {
                        string strTrgname = currArrElm.strObjectGuid.Substring(currArrElm.strObjectGuid.LastIndexOf('(') + 1, currArrElm.strObjectGuid.Length - currArrElm.strObjectGuid.LastIndexOf('(') - 2).ToLower();
                        string separator = StringResolver.ResolveString(-815909427);
                        // The text one character past the first separator; without a separator the
                        // full name is used, so both tests below are then the same.
                        string strName = strTrgname.Contains(separator) ? strTrgname.Substring(strTrgname.IndexOf(separator) + 1) : strTrgname;
                        if (ev.details.ToLower().Contains(strTrgname) || ev.details.ToLower().Contains(strName))
                        {
                            currArrElm = AddEvents(currArrElm, ev);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Adds deleted events of the given object type, whatever the element's own change type,
        /// whose path equals the element path or matches it through ext_object_prop.
        /// </summary>
        private void SearchDeletedEvents(SQLChangeElem currArrElm, string objectType)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == ChangeType.Deleted && ev.strObjectType == objectType && ext_object_prop(ev.strObjectPath, currArrElm.strObjectPath))
                {
                    currArrElm = AddEvents(currArrElm, ev);
                }
            }
        }

        /// <summary>
        /// Adds events with the element's change type and object type whose details contain its
        /// ObjectId, ignoring case; an element without ObjectId matches nothing. When the event
        /// path holds a fixed marker it must also match the element path through ext_object_prop,
        /// otherwise the id alone is enough.
        /// </summary>
        private SQLChangeElem SearchByObjectId(SQLChangeElem currArrElm)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && !string.IsNullOrEmpty(currArrElm.ObjectId) && ev.details.ToLower().Contains(currArrElm.ObjectId.ToLower()))
                {
                    if (ev.strObjectPath.Contains(StringResolver.ResolveString(-815909396)))
                    {
                        if (ext_object_prop(ev.strObjectPath, currArrElm.strObjectPath))
                        {
                            currArrElm = AddEvents(currArrElm, ev);
                        }
                    }
                    else
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Adds an event at a matching path when its whole details text occurs inside any detail's
        /// new or old value; the break stops after the first such detail so each event is added at
        /// most once. An event with empty details is contained in every value and so always
        /// matches. The returned element is not kept; the match still reaches arrEvents.
        /// </summary>
        private void SearchByDetailsValues(SQLChangeElem currArrElm)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && ext_object_prop(ev.strObjectPath, currArrElm.strObjectPath))
                {
                    foreach (SQLChangeDetails details in currArrElm.arrDetails)
                    {
                        if (details.strNewVal.Contains(ev.details) || details.strOldVal.Contains(ev.details))
                        {
                            AddEvents(currArrElm, ev);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like SearchEvents without a details test, except that paths go through ext_object_prop,
        /// so an event path containing the fixed marker can match several element paths through
        /// AD_Utils.IsInWildcards.
        /// </summary>
        private SQLChangeElem SearchMatchingEvents(SQLChangeElem currArrElm)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && ext_object_prop(ev.strObjectPath, currArrElm.strObjectPath))
                {
                    currArrElm = AddEvents(currArrElm, ev);
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// First adds events at the exact path whose details name the object in one of three forms,
        /// when that name occurs in the new or old value. Then, if the element arrived without a
        /// user, it also adds events of a fixed type below the element's path whose column text
        /// occurs in either value. Comparisons in the first part ignore case by upper-casing both
        /// sides; those in the second keep case.
        /// </summary>
        private SQLChangeElem SearchNameTranslation(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && ev.strObjectPath == currArrElm.strObjectPath)
                {
                    string strNewName = string.Empty;
                    // Details are upper-cased before the prefix test and before GetDetailsTo, so
                    // the fixed prefixes and markers match only in upper case and the extracted
                    // name is upper-case; the values are upper-cased for the same reason.
                    if (ev.details.ToUpper().Trim().StartsWith(StringResolver.ResolveString(-815891466)))
                    {
                        // The first two forms append a fixed suffix to the extracted name, the
                        // third uses the name alone; an event matching none of the prefixes leaves
                        // the name empty and is not added.
                        strNewName = GetDetailsTo(ev.details.ToUpper(), StringResolver.ResolveString(-815891478), StringResolver.ResolveString(-815891489)) + StringResolver.ResolveString(-815891499);
                    }
                    else if (ev.details.ToUpper().Trim().StartsWith(StringResolver.ResolveString(-815891514)))
                    {
                        strNewName = GetDetailsTo(ev.details.ToUpper(), StringResolver.ResolveString(-815891523), StringResolver.ResolveString(-815891489)) + StringResolver.ResolveString(-815891535);
                    }
                    else if (ev.details.ToUpper().Trim().StartsWith(StringResolver.ResolveString(-815891547)))
                    {
                        strNewName = GetDetailsTo(ev.details.ToUpper(), StringResolver.ResolveString(-815891562), StringResolver.ResolveString(-815891489));
                    }

                    if (!string.IsNullOrEmpty(strNewName))
                    {
                        if (newVal.ToUpper().Contains(strNewName) || oldVal.ToUpper().Contains(strNewName))
                        {
                            currArrElm = AddEvents(currArrElm, ev);
                        }
                    }
                }
            }
            // AddEvents never assigns who, so this tests the user the element arrived with, not
            // whether the loop above found anything.
            if (string.IsNullOrEmpty(currArrElm.who))
            {
                // The element path plus a fixed suffix is the text that the other events'
                // unescaped paths must contain.
                string strObjPath = AD_Utils.UnescapeString(currArrElm.strObjectPath + StringResolver.ResolveString(-815911559));
                for (int j = 0; j < m_AuditTraceArray.Count; j++)
                {
                    SQLTraceEvent currElement = (SQLTraceEvent)m_AuditTraceArray[j];
                    if (currElement.strObjectType == StringResolver.ResolveString(-815910331) && AD_Utils.UnescapeString(currElement.strObjectPath).Contains(strObjPath))
                    {
                        currElement.strObjectPath = AD_Utils.UnescapeString(currElement.strObjectPath);
                        // The column text starts seven characters after the start of a fixed
                        // marker in the event path and is passed through RemoveString; without the
                        // marker IndexOf gives -1 and it starts at index 6.
                        string strColumnName = RemoveString(currElement.strObjectPath.Substring(currElement.strObjectPath.IndexOf(StringResolver.ResolveString(-815891576)) + 7));
                        if (newVal.Contains(strColumnName) || oldVal.Contains(strColumnName))
                        {
                            currArrElm = AddEvents(currArrElm, currElement);
                        }
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Takes the text between the first and last quote in propName: with quotes at 4 and 9,
        /// Substring(5, 4) returns the four characters between them. Fewer than two quotes make the
        /// length negative and the Substring throws out of this method. Events at the exact path
        /// are added when their upper-cased, trimmed details start with a fixed prefix and contain
        /// a marker, that text in upper case and the quote.
        /// </summary>
        private SQLChangeElem SearchName(SQLChangeElem currArrElm, string propName)
        {
            string quote = StringResolver.ResolveString(-815908926);
            string res = propName.Substring(propName.IndexOf(quote) + 1, propName.LastIndexOf(quote) - propName.IndexOf(quote) - 1);
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && ev.strObjectPath == currArrElm.strObjectPath && ev.details.ToUpper().Trim().StartsWith(StringResolver.ResolveString(-815891590)) && ev.details.ToUpper().Trim().Contains(StringResolver.ResolveString(-815909420) + res.ToUpper() + quote))
                {
                    currArrElm = AddEvents(currArrElm, ev);
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Filtering Server Audit events.
        /// </summary>
        private SQLChangeElem FilterSrvAuditEvents(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            // Only events with the same change type and type at exactly the same path are looked
            // at. For details starting with the first prefix, the action text is read up to one
            // end marker, or up to another when that gives nothing, then stripped of a fixed
            // string and lower-cased; the event is added when either value contains it, or when
            // one of four value markers is in a value and its paired fragment is in the action.
            // When no action can be read it is empty, and since every string contains the empty
            // string, the first test then adds the event.
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                if (element.ctChangeType == currArrElm.ctChangeType && element.strObjectType == currArrElm.strObjectType && element.strObjectPath == currArrElm.strObjectPath)
                {
                    string strAction = string.Empty;
                    if (element.details.Trim().StartsWith(StringResolver.ResolveString(-815891608)))
                    {
                        strAction = GetDetailsTo(element.details, StringResolver.ResolveString(-815891608), StringResolver.ResolveString(-815891617));
                        if (string.IsNullOrEmpty(strAction))
                        {
                            strAction = GetDetailsTo(element.details, StringResolver.ResolveString(-815891608), StringResolver.ResolveString(-815891417));
                        }
                        strAction = strAction.Replace(StringResolver.ResolveString(-815908751), string.Empty).ToLower();
                        if (newVal.ToLower().Contains(strAction) || oldVal.ToLower().Contains(strAction))
                        {
                            currArrElm = AddEvents(currArrElm, element);
                            // As soon as one test has added the event, continue moves on so the
                            // later tests are not run for it.
                            continue;
                        }
                        // Each pair test looks for a value marker, with case, in either value and
                        // for its paired fragment in the lower-cased action; the fragment is
                        // lower-cased as well so the two can meet.
                        if ((newVal.Contains(StringResolver.ResolveString(-815891629)) || oldVal.Contains(StringResolver.ResolveString(-815891629))) && strAction.Contains(StringResolver.ResolveString(-815891665).ToLower()))
                        {
                            currArrElm = AddEvents(currArrElm, element);
                            continue;
                        }
                        if ((newVal.Contains(StringResolver.ResolveString(-815891691)) || oldVal.Contains(StringResolver.ResolveString(-815891691))) && strAction.Contains(StringResolver.ResolveString(-815891724).ToLower()))
                        {
                            currArrElm = AddEvents(currArrElm, element);
                            continue;
                        }
                        if ((newVal.Contains(StringResolver.ResolveString(-815891739)) || oldVal.Contains(StringResolver.ResolveString(-815891739))) && strAction.Contains(StringResolver.ResolveString(-815891760).ToLower()))
                        {
                            currArrElm = AddEvents(currArrElm, element);
                            continue;
                        }
                        if ((newVal.Contains(StringResolver.ResolveString(-815891785)) || oldVal.Contains(StringResolver.ResolveString(-815891785))) && strAction.Contains(StringResolver.ResolveString(-815891820).ToLower()))
                        {
                            currArrElm = AddEvents(currArrElm, element);
                        }
                    }
                    else if (element.details.Trim().StartsWith(StringResolver.ResolveString(-815891844)))
                    {
                        // Details starting with the second prefix are added without comparing any
                        // values.
                        currArrElm = AddEvents(currArrElm, element);
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Filtering Index events.
        /// </summary>
        private SQLChangeElem FilterIndexEvents(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            // Looks at events with the same change type and type at exactly the same path whose
            // trimmed details start with a fixed prefix, and the test depends on which values are
            // set. Both set: the details must hold one marker and the new name. Only the old
            // value: the details must hold another marker and must themselves be a part of the
            // fixed prefix joined to the old name, so details longer than that text never match.
            // Only the new value: a third marker and the new name; both empty: nothing is added.
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                if (element.ctChangeType == currArrElm.ctChangeType && element.strObjectType == currArrElm.strObjectType && element.strObjectPath == currArrElm.strObjectPath)
                {
                    bool blnResult = false;
                    if (element.details.Trim().StartsWith(StringResolver.ResolveString(-815910046)))
                    {
                        if (oldVal.Length > 0 && newVal.Length > 0)
                        {
                            string strIndexName = AD_Utils.UnescapeString(newVal).Trim();
                            blnResult = element.details.Contains(StringResolver.ResolveString(-815891859)) && element.details.Contains(strIndexName);
                        }
                        else if (oldVal.Length > 0)
                        {
                            string strIndexName = AD_Utils.UnescapeString(oldVal).Trim();
                            string strCompare = StringResolver.ResolveString(-815909286) + strIndexName;
                            blnResult = element.details.Contains(StringResolver.ResolveString(-815891894)) && strCompare.Contains(element.details);
                        }
                        else if (newVal.Length > 0)
                        {
                            string strIndexName = AD_Utils.UnescapeString(newVal).Trim();
                            blnResult = element.details.Contains(StringResolver.ResolveString(-815891928)) && element.details.Contains(strIndexName);
                        }
                        if (blnResult)
                        {
                            currArrElm = AddEvents(currArrElm, element);
                        }
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Unlike FilterIndexEvents this ignores the element's type and path and looks at every
        /// event of one fixed type with the same change type. The old value takes priority over the
        /// new. When both are empty the name is empty, and since every string contains it, any such
        /// event whose details hold the first marker is added; in the old-value test the details
        /// are trimmed before the containment check.
        /// </summary>
        private SQLChangeElem FilterIndexObjectEvents(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                if (element.ctChangeType == currArrElm.ctChangeType && element.strObjectType == StringResolver.ResolveString(-815909124))
                {
                    bool blnResult = false;
                    if (element.details.Trim().StartsWith(StringResolver.ResolveString(-815910046)))
                    {
                        if (oldVal.Length > 0)
                        {
                            string strIndexName = AD_Utils.UnescapeString(oldVal).Trim();
                            string strCompare = StringResolver.ResolveString(-815909286) + strIndexName;
                            blnResult = element.details.Contains(StringResolver.ResolveString(-815891894)) && strCompare.Contains(element.details.Trim());
                        }
                        else if (newVal.Length > 0)
                        {
                            string strIndexName = AD_Utils.UnescapeString(newVal).Trim();
                            blnResult = element.details.Contains(StringResolver.ResolveString(-815891928)) && element.details.Contains(strIndexName);
                        }
                        else
                        {
                            string strIndexName = AD_Utils.UnescapeString(newVal).Trim();
                            blnResult = element.details.Contains(StringResolver.ResolveString(-815891859)) && element.details.Contains(strIndexName);
                        }
                        if (blnResult)
                        {
                            currArrElm = AddEvents(currArrElm, element);
                        }
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Splits the old value, or the new one when old is empty, on ';' and adds an event at the
        /// exact path whose details start with a fixed prefix and contain any trimmed part.
        /// Example: 'a; b' gives parts 'a' and ' b', tested as 'a' and 'b'. Empty parts, including
        /// the single part from an empty value, are contained in any details and so match. When no
        /// event matched at all, every non-deleted event of one fixed type is added, whatever its
        /// path.
        /// </summary>
        private SQLChangeElem FilterListValueEvents(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            bool blnIsFound = false;
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                if (element.ctChangeType == currArrElm.ctChangeType && element.strObjectType == currArrElm.strObjectType && element.strObjectPath == currArrElm.strObjectPath)
                {
                    bool blnResult = false;
                    if (element.details.Trim().StartsWith(StringResolver.ResolveString(-815910084)))
                    {
                        string values = string.Empty;
                        if (oldVal.Length > 0)
                        {
                            values = AD_Utils.UnescapeString(oldVal).Trim();
                        }
                        else if (newVal.Length > 0)
                        {
                            values = AD_Utils.UnescapeString(newVal).Trim();
                        }
                        string[] parts = values.Split(';');
                        for (int k = 0; k < parts.Length; k++)
                        {
                            if (element.details.Contains(parts[k].Trim()))
                            {
                                blnResult = true;
                                break;
                            }
                        }
                        if (blnResult)
                        {
                            currArrElm = AddEvents(currArrElm, element);
                            blnIsFound = true;
                        }
                    }
                }
            }
            if (!blnIsFound)
            {
                for (int i = 0; i < m_AuditTraceArray.Count; i++)
                {
                    SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                    if (element.ctChangeType != ChangeType.Deleted && element.strObjectType == StringResolver.ResolveString(-815910072))
                    {
                        currArrElm = AddEvents(currArrElm, element);
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Adds an event at the exact path whose details start with a fixed prefix and contain the
        /// unescaped old value or, failing that, the new value. The length checks skip empty
        /// values, so two empty values add nothing.
        /// </summary>
        private SQLChangeElem FilterValueEvents(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                if (element.ctChangeType == currArrElm.ctChangeType && element.strObjectType == currArrElm.strObjectType && element.strObjectPath == currArrElm.strObjectPath)
                {
                    bool blnResult = false;
                    if (element.details.Trim().StartsWith(StringResolver.ResolveString(-815910084)))
                    {
                        if (oldVal.Length > 0)
                        {
                            blnResult = element.details.Contains(AD_Utils.UnescapeString(oldVal).Trim());
                        }
                        if (!blnResult && newVal.Length > 0)
                        {
                            blnResult = element.details.Contains(AD_Utils.UnescapeString(newVal).Trim());
                        }
                        if (blnResult)
                        {
                            currArrElm = AddEvents(currArrElm, element);
                        }
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Same three name forms as SearchNameTranslation, but case is kept and a different end
        /// marker closes the name; the name must occur in newVal or oldVal exactly as written.
        /// </summary>
        private SQLChangeElem FilterExtendedPropertyEvents(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && ev.strObjectPath == currArrElm.strObjectPath)
                {
                    string strNewName = string.Empty;
                    if (ev.details.Trim().StartsWith(StringResolver.ResolveString(-815891466)))
                    {
                        strNewName = GetDetailsTo(ev.details, StringResolver.ResolveString(-815891478), StringResolver.ResolveString(-815891958)) + StringResolver.ResolveString(-815891499);
                    }
                    else if (ev.details.Trim().StartsWith(StringResolver.ResolveString(-815891514)))
                    {
                        strNewName = GetDetailsTo(ev.details, StringResolver.ResolveString(-815891523), StringResolver.ResolveString(-815891958)) + StringResolver.ResolveString(-815891535);
                    }
                    else if (ev.details.Trim().StartsWith(StringResolver.ResolveString(-815891547)))
                    {
                        strNewName = GetDetailsTo(ev.details, StringResolver.ResolveString(-815891562), StringResolver.ResolveString(-815891958));
                    }

                    if (!string.IsNullOrEmpty(strNewName))
                    {
                        if (newVal.Contains(strNewName) || oldVal.Contains(strNewName))
                        {
                            currArrElm = AddEvents(currArrElm, ev);
                        }
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Filtering audit events on members.
        /// </summary>
        private SQLChangeElem FilterRoleMembersChange(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            // Names are split on every character of a fixed separator string, so each of its
            // characters splits on its own. The first pass looks only at events of one fixed type
            // with the element's change type, needing a marker and one of the names in their
            // details. If none matched, a second pass rebuilds each member's full path from the
            // element's database path and adds non-deleted events of another fixed type at exactly
            // that path.
            bool blnIsRoleEvent = false;
            string marker = StringResolver.ResolveString(-815891968);
            string[] newNames = newVal.Split(StringResolver.ResolveString(-815919524).ToCharArray());
            string[] oldNames = oldVal.Split(StringResolver.ResolveString(-815919524).ToCharArray());
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                if (element.ctChangeType == currArrElm.ctChangeType && element.strObjectType == StringResolver.ResolveString(-815909124))
                {
                    bool blnResult = false;
                    if (element.details.Trim().StartsWith(StringResolver.ResolveString(-815910356)))
                    {
                        // The old names are used when there are any, else the new names; an empty
                        // value gives no names, since its one empty name would match any details.
                        if (!string.IsNullOrEmpty(oldVal))
                        {
                            blnResult = element.details.Contains(marker) && FuncName(oldNames, element.details);
                        }
                        else if (!string.IsNullOrEmpty(newVal))
                        {
                            blnResult = element.details.Contains(marker) && FuncName(newNames, element.details);
                        }
                        if (blnResult)
                        {
                            currArrElm = AddEvents(currArrElm, element);
                            blnIsRoleEvent = true;
                        }
                    }
                }
            }
            if (!blnIsRoleEvent)
            {
                string[] members;
                try
                {
                    // The database path is the element path up to a fixed marker; without the
                    // marker Substring(0, -1) throws and the catch returns the element unchanged.
                    string strDbPath = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815891576)));
                    // This pass prefers the new names, whereas the first pass preferred the old
                    // ones.
                    if (!string.IsNullOrEmpty(newVal))
                    {
                        members = newVal.Split(StringResolver.ResolveString(-815919524).ToCharArray());
                    }
                    else
                    {
                        members = oldVal.Split(StringResolver.ResolveString(-815919524).ToCharArray());
                    }
                    for (int k = 0; k < members.Length; k++)
                    {
                        // Each member is trimmed and stripped of two wrapper strings before being
                        // joined to the database path; the event paths below are stripped of the
                        // same strings, so wrapped and bare forms compare equal.
                        members[k] = strDbPath + StringResolver.ResolveString(-815891987) + members[k].Trim().Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
                    }
                }
                catch (Exception)
                {
                    return currArrElm;
                }
                for (int k = 0; k < members.Length; k++)
                {
                    for (int i = 0; i < m_AuditTraceArray.Count; i++)
                    {
                        SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                        if (element.ctChangeType != ChangeType.Deleted && element.strObjectType == StringResolver.ResolveString(-815909210) && element.strObjectPath.Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty) == members[k])
                        {
                            currArrElm = AddEvents(currArrElm, element);
                        }
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Splits the element path at a fixed marker: the part before it is the parent path, and
        /// the target name starts nine characters after the marker begins; a path without the
        /// marker, or too short, returns the element unchanged. Created events of a fixed type at
        /// the parent path are each classed by whether the name list read from their details holds
        /// the target. The first such event fixes the reference class and its user, time and
        /// workstation are kept aside; a later event is added only when its class differs from the
        /// first one's.
        /// </summary>
        private SQLChangeElem SearchServerRoleCreatedEvent(SQLChangeElem currArrElm)
        {
            string strObjectType = StringResolver.ResolveString(-815906992);
            string strObjPath = string.Empty;
            string strTrgname = string.Empty;
            string value = null;
            string strObjWho = string.Empty;
            string strObjWhen = string.Empty;
            string strObjWorkstation = string.Empty;
            try
            {
                strObjPath = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)));
                strTrgname = currArrElm.strObjectPath.Substring(strObjPath.Length + 9);
            }
            catch (Exception)
            {
                return currArrElm;
            }

            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == ChangeType.Created && ev.strObjectType == strObjectType && ev.strObjectPath == strObjPath)
                {
                    bool blnResult = false;
                    // GetDetailsToArray reads the names between two fixed markers in the details,
                    // split on a separator and with wrapper characters left out.
                    List<string> lNames = GetDetailsToArray(ev.details, StringResolver.ResolveString(-815892003), StringResolver.ResolveString(-815892020), StringResolver.ResolveString(-815908902));
                    bool blnCurrSrvRol = false;
                    for (int j = 0; j < lNames.Count; j++)
                    {
                        // Names are compared exactly, with case.
                        if (lNames[j] == strTrgname)
                        {
                            blnCurrSrvRol = true;
                            break;
                        }
                    }
                    if (blnCurrSrvRol)
                    {
                        // value is null only before the first qualifying event, so the kept user,
                        // time and workstation always come from the first one.
                        if (value == null)
                        {
                            value = strTrgname;
                            strObjWho = ev.who;
                            strObjWhen = ev.when;
                            strObjWorkstation = ev.workstation;
                        }
                        // blnResult is declared inside the loop, so this only asks whether the
                        // event's class differs from the first event's. Example: E1 and E2 list
                        // the target and E3 does not; E1 sets value, E2 matches it and is skipped,
                        // E3 differs and is added, clearing E1's kept values. With an empty target
                        // both classes give an empty value and nothing ever differs.
                        if (!blnResult && value != strTrgname)
                        {
                            blnResult = true;
                        }
                    }
                    else
                    {
                        if (value == null)
                        {
                            value = string.Empty;
                            strObjWho = ev.who;
                            strObjWhen = ev.when;
                            strObjWorkstation = ev.workstation;
                        }
                        if (!blnResult && value != string.Empty)
                        {
                            blnResult = true;
                        }
                    }

                    if (blnResult)
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                        // Clearing the kept values stops the first event from also being added
                        // after the loop.
                        strObjWho = string.Empty;
                        strObjWhen = string.Empty;
                        strObjWorkstation = string.Empty;
                    }
                }
            }

            // Fires only when all three kept values are still non-empty: no later event differed
            // from the first, and the first had a user, a time and a workstation. A first event
            // missing any of the three is never reported this way.
            if (!string.IsNullOrEmpty(strObjWho) && !string.IsNullOrEmpty(strObjWhen) && !string.IsNullOrEmpty(strObjWorkstation))
            {
                currArrElm = AddEvents(currArrElm, strObjWho, strObjWhen, strObjWorkstation);
            }
            return currArrElm;
        }

        /// <summary>
        /// Same shape as SearchServerRoleCreatedEvent for deleted events of another fixed type. An
        /// event's class is whether the part of its details from a fixed marker onward holds the
        /// target name right after one of two fixed prefixes; the same first-event rule then
        /// decides which events are added.
        /// </summary>
        private SQLChangeElem SearchServerRoleDeleteEvent(SQLChangeElem currArrElm)
        {
            string strObjectType = StringResolver.ResolveString(-815909539);
            string strObjPath = string.Empty;
            string strTrgname = string.Empty;
            string value = null;
            string strObjWho = string.Empty;
            string strObjWhen = string.Empty;
            string strObjWorkstation = string.Empty;

            try
            {
                strObjPath = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)));
                strTrgname = currArrElm.strObjectPath.Substring(strObjPath.Length + 9);
            }
            catch (Exception)
            {
                return currArrElm;
            }

            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == ChangeType.Deleted && ev.strObjectType == strObjectType && ev.strObjectPath == strObjPath)
                {
                    bool blnResult = false;
                    string rs = string.Empty;
                    try
                    {
                        if (ev.details.Contains(StringResolver.ResolveString(-815892031)))
                        {
                            // Details without the marker leave this part empty, which puts the
                            // event in the class without the target.
                            rs = ev.details.Substring(ev.details.IndexOf(StringResolver.ResolveString(-815892031)));
                        }
                    }
                    catch
                    {
                    }
                    if (rs.Contains(StringResolver.ResolveString(-815908878) + strTrgname) || rs.Contains(StringResolver.ResolveString(-815909427) + strTrgname))
                    {
                        if (value == null)
                        {
                            value = strTrgname;
                            strObjWho = ev.who;
                            strObjWhen = ev.when;
                            strObjWorkstation = ev.workstation;
                        }
                        if (!blnResult && value != strTrgname)
                        {
                            blnResult = true;
                        }
                    }
                    else
                    {
                        if (value == null)
                        {
                            value = string.Empty;
                            strObjWho = ev.who;
                            strObjWhen = ev.when;
                            strObjWorkstation = ev.workstation;
                        }
                        if (!blnResult && value != string.Empty)
                        {
                            blnResult = true;
                        }
                    }

                    if (blnResult)
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                        strObjWho = string.Empty;
                        strObjWhen = string.Empty;
                        strObjWorkstation = string.Empty;
                    }
                }
            }

            if (!string.IsNullOrEmpty(strObjWho) && !string.IsNullOrEmpty(strObjWhen) && !string.IsNullOrEmpty(strObjWorkstation))
            {
                currArrElm = AddEvents(currArrElm, strObjWho, strObjWhen, strObjWorkstation);
            }
            return currArrElm;
        }

        /// <summary>
        /// Filtering StmtEvent events.
        /// </summary>
        private SQLChangeElem FilterStmtEvents(SQLChangeElem currArrElm, string newVal)
        {
            // Builds the statement path from the element path: the database part before a first
            // fixed marker, and an object name from eight characters after that marker up to a
            // second marker, or to the end when the second is absent. ext_object may replace the
            // name with a fuller one read from deleted events. Created events of a fixed type at
            // that path are then classed by whether their details, with two wrapper strings
            // removed and lower-cased, contain newVal lower-cased, and the first-event rule of the
            // server-role searches decides what is added.
            string strName = string.Empty;
            string objName = string.Empty;
            string value = null;
            string strObjPath = string.Empty;
            string who = string.Empty;
            string when = string.Empty;
            string workstation = string.Empty;
            try
            {
                string objDB = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)));
                if (currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) != -1)
                {
                    // Example: with the first marker at index 10 and the second at 30, the name
                    // starts at 18 and is 30-10-8 = 12 characters long.
                    objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) - currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) - 8);
                }
                else
                {
                    objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8);
                }
                strName = ext_object(objName, objDB);
                // When ext_object finds no fuller name the cut name is used; the role-permission,
                // owner and grant filters use the ext_object result even when it is empty.
                strObjPath = string.IsNullOrEmpty(strName) ? objDB + StringResolver.ResolveString(-815909443) + objName : objDB + StringResolver.ResolveString(-815909443) + strName;
            }
            catch (Exception)
            {
                // Any failure while cutting the path, such as a missing first marker, returns the
                // element unchanged.
                return currArrElm;
            }

            for (int k = 0; k < m_AuditTraceArray.Count; k++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[k];
                if (ev.ctChangeType == ChangeType.Created && ev.strObjectType == StringResolver.ResolveString(-815909513) && ev.strObjectPath == strObjPath)
                {
                    bool blnResult = false;
                    if (ev.details.Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty).ToLower().Contains(newVal.ToLower()))
                    {
                        if (value == null)
                        {
                            value = newVal;
                            who = ev.who;
                            when = ev.when;
                            workstation = ev.workstation;
                        }
                        if (!blnResult && value != newVal)
                        {
                            blnResult = true;
                        }
                    }
                    else
                    {
                        if (value == null)
                        {
                            value = string.Empty;
                            who = ev.who;
                            when = ev.when;
                            workstation = ev.workstation;
                        }
                        if (!blnResult && value != string.Empty)
                        {
                            blnResult = true;
                        }
                    }
                    if (blnResult)
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                        who = string.Empty;
                        when = string.Empty;
                        workstation = string.Empty;
                    }
                }
            }

            if (!string.IsNullOrEmpty(who) && !string.IsNullOrEmpty(when) && !string.IsNullOrEmpty(workstation))
            {
                currArrElm = AddEvents(currArrElm, who, when, workstation);
            }
            return currArrElm;
        }

        /// <summary>
        /// Needs both markers in the element path; either one missing makes a Substring throw and
        /// the element is returned unchanged. The path used here ends with the second marker. Three
        /// modes depend on newVal: for one literal the first created event whose bracketed value
        /// contains the comment is added and the scan ends; for a second literal every modified
        /// event at the path is added; otherwise created events need the value and the comment
        /// after their fixed labels, while events with any other change type are added outright.
        /// </summary>
        private SQLChangeElem FilterSchemaEvents(SQLChangeElem currArrElm, string comment, string newVal)
        {
            string objName = string.Empty;
            string strObjPath = string.Empty;
            try
            {
                string objDB = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)));
                objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) - currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) - 8);
                strObjPath = objDB + StringResolver.ResolveString(-815909443) + objName + StringResolver.ResolveString(-815909460);
            }
            catch (Exception)
            {
                return currArrElm;
            }

            for (int k = 0; k < m_AuditTraceArray.Count; k++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[k];
                // For this literal every path through the block either continues or breaks, so the
                // later modes are never reached for it.
                if (newVal == StringResolver.ResolveString(-815917177))
                {
                    if (ev.ctChangeType != ChangeType.Created || ev.strObjectType != StringResolver.ResolveString(-815909476) || ev.strObjectPath != strObjPath)
                    {
                        continue;
                    }
                    // GetDetailsTo reads the value between a start and an end marker in the
                    // details; the comment is then looked for in it, ignoring case.
                    string strValue = GetDetailsTo(ev.details, StringResolver.ResolveString(-815909435), StringResolver.ResolveString(-815909080));
                    if (!strValue.ToLower().Contains(comment.ToLower()))
                    {
                        continue;
                    }
                    currArrElm = AddEvents(currArrElm, ev);
                    // break ends the whole scan, so only the first qualifying event in file order
                    // is taken.
                    break;
                }
                if (newVal == StringResolver.ResolveString(-815912716))
                {
                    if (ev.ctChangeType == ChangeType.Modified && ev.strObjectType == StringResolver.ResolveString(-815909476) && ev.strObjectPath == strObjPath)
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                    }
                }
                else if (ev.strObjectType == StringResolver.ResolveString(-815909476) && ev.strObjectPath == strObjPath)
                {
                    if (ev.ctChangeType == ChangeType.Created)
                    {
                        if (ev.details.Contains(StringResolver.ResolveString(-815892045) + newVal) && ev.details.Contains(StringResolver.ResolveString(-815892062) + comment))
                        {
                            currArrElm = AddEvents(currArrElm, ev);
                        }
                    }
                    else
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Builds the statement path as FilterStmtEvents does, but always with the ext_object name.
        /// The state text is one fixed literal, or another when newVal equals a third literal. For
        /// each created statement event at that path, the details between the first start marker
        /// and the last end marker, with wrapper strings removed, are split on the separator
        /// characters; each piece loses its first three characters and counts when it begins with
        /// the comment and a delimiter, its class being whether it contains the state.
        /// </summary>
        private SQLChangeElem FilterRolePermissionEvents(SQLChangeElem currArrElm, string comment, string newVal)
        {
            string strName = string.Empty;
            string objName = string.Empty;
            string value = null;
            string strObjPath = string.Empty;
            string who = string.Empty;
            string when = string.Empty;
            string workstation = string.Empty;
            try
            {
                string objDB = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)));
                if (currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) != -1)
                {
                    objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) - currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) - 8);
                }
                else
                {
                    objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8);
                }
                strName = ext_object(objName, objDB);
                strObjPath = objDB + StringResolver.ResolveString(-815909443) + strName;
            }
            catch (Exception)
            {
                return currArrElm;
            }

            string state = StringResolver.ResolveString(-815919370);
            if (newVal == StringResolver.ResolveString(-815912716))
            {
                state = StringResolver.ResolveString(-815892071);
            }

            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == ChangeType.Created && ev.strObjectType == StringResolver.ResolveString(-815909513) && ev.strObjectPath == strObjPath)
                {
                    bool blnResult = false;
                    // Details without the start marker, or with the last end marker before it,
                    // make the Substring throw; the exception is not caught in this method and
                    // ends the element's resolution in CompareEvent, whose catch traces it.
                    string rs = ev.details.Substring(ev.details.IndexOf(StringResolver.ResolveString(-815909435)), ev.details.LastIndexOf(StringResolver.ResolveString(-815909080)) - ev.details.IndexOf(StringResolver.ResolveString(-815909435))).Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
                    string[] rsName = rs.Split(StringResolver.ResolveString(-815908902).ToCharArray());
                    for (int k = 0; k < rsName.Length; k++)
                    {
                        // A piece shorter than three characters makes Remove throw, with the same
                        // effect.
                        rsName[k] = rsName[k].Remove(0, 3);
                        if (rsName[k].StartsWith(comment + StringResolver.ResolveString(-815908878)))
                        {
                            if (rsName[k].Contains(state))
                            {
                                if (value == null)
                                {
                                    value = state;
                                    who = ev.who;
                                    when = ev.when;
                                    workstation = ev.workstation;
                                }
                                // blnResult is declared per event, not per piece, so once set it
                                // stays true for that event's later matching pieces and each of
                                // them adds the event again.
                                if (!blnResult && value != state)
                                {
                                    blnResult = true;
                                }
                            }
                            else
                            {
                                if (value == null)
                                {
                                    value = string.Empty;
                                    who = ev.who;
                                    when = ev.when;
                                    workstation = ev.workstation;
                                }
                                if (!blnResult && value != string.Empty)
                                {
                                    blnResult = true;
                                }
                            }

                            if (blnResult)
                            {
                                currArrElm = AddEvents(currArrElm, ev);
                                who = string.Empty;
                                when = string.Empty;
                                workstation = string.Empty;
                            }
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(who) && !string.IsNullOrEmpty(when) && !string.IsNullOrEmpty(workstation))
            {
                currArrElm = AddEvents(currArrElm, who, when, workstation);
            }
            return currArrElm;
        }

        /// <summary>
        /// Builds the path like FilterStmtEvents but needs the second marker, and always uses the
        /// ext_object name. Each created statement event at that path is classed by an owner text
        /// read from its details; events without the owner marker have an empty owner. An event is
        /// added when its owner differs from the first event's owner; otherwise the first event's
        /// user is added after the loop.
        /// </summary>
        private SQLChangeElem FilterOwnerEvents(SQLChangeElem currArrElm, string comment, string newVal)
        {
            string strName = string.Empty;
            string objName = string.Empty;
            string value = null;
            string strObjPath = string.Empty;
            string who = string.Empty;
            string when = string.Empty;
            string workstation = string.Empty;
            try
            {
                string objDB = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)));
                objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) - currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) - 8);
                strName = ext_object(objName, objDB);
                strObjPath = objDB + StringResolver.ResolveString(-815909443) + strName;
            }
            catch (Exception)
            {
                return currArrElm;
            }

            for (int k = 0; k < m_AuditTraceArray.Count; k++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[k];
                if (ev.ctChangeType == ChangeType.Created && ev.strObjectType == StringResolver.ResolveString(-815909513) && ev.strObjectPath == strObjPath)
                {
                    bool found = false;
                    if (ev.details.Contains(StringResolver.ResolveString(-815892085)))
                    {
                        // The owner starts ten characters after the owner marker, which is located
                        // in the upper-cased details, and ends at another marker. Example: markers
                        // at 5 and 30 give Substring(15, 15); a missing end marker makes the
                        // length negative and the exception leaves this method.
                        string owner = ev.details.Substring(ev.details.ToUpper().IndexOf(StringResolver.ResolveString(-815892085)) + 10, ev.details.IndexOf(StringResolver.ResolveString(-815892104)) - ev.details.ToUpper().IndexOf(StringResolver.ResolveString(-815892085)) - 10);
                        if (value == null)
                        {
                            value = owner;
                            who = ev.who;
                            when = ev.when;
                            workstation = ev.workstation;
                        }
                        // Owners are compared as whole strings, so any two different owners count
                        // as different, not just the presence or absence of a target.
                        if (!found && value != owner)
                        {
                            found = true;
                        }
                    }
                    else
                    {
                        if (value == null)
                        {
                            value = string.Empty;
                            who = ev.who;
                            when = ev.when;
                            workstation = ev.workstation;
                        }
                        if (!found && value != string.Empty)
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                        who = string.Empty;
                        when = string.Empty;
                        workstation = string.Empty;
                    }
                }
            }
            if (!string.IsNullOrEmpty(who) && !string.IsNullOrEmpty(when) && !string.IsNullOrEmpty(workstation))
            {
                currArrElm = AddEvents(currArrElm, who, when, workstation);
            }
            return currArrElm;
        }

        /// <summary>
        /// Builds the path like FilterStmtEvents, always with the ext_object name, and splits each
        /// created statement event's bracketed details into pieces as FilterRolePermissionEvents
        /// does. For pieces that begin with the comment and a delimiter, the grantee text is the
        /// value compared, and an event is added when its grantee differs from the first one seen.
        /// If none differs, the first event's user is added after the loop.
        /// </summary>
        private SQLChangeElem FilterGrantEvents(SQLChangeElem currArrElm, string comment, string newVal)
        {
            string strName = string.Empty;
            string objName = string.Empty;
            string value = null;
            string strObjPath = string.Empty;
            string who = string.Empty;
            string when = string.Empty;
            string workstation = string.Empty;
            try
            {
                string objDB = currArrElm.strObjectPath.Substring(0, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)));
                if (currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) != -1)
                {
                    objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8, currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909460)) - currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) - 8);
                }
                else
                {
                    objName = currArrElm.strObjectPath.Substring(currArrElm.strObjectPath.IndexOf(StringResolver.ResolveString(-815909443)) + 8);
                }
                strName = ext_object(objName, objDB);
                strObjPath = objDB + StringResolver.ResolveString(-815909443) + strName;
            }
            catch (Exception)
            {
                return currArrElm;
            }

            string grantee = string.Empty;
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == ChangeType.Created && ev.strObjectType == StringResolver.ResolveString(-815909513) && ev.strObjectPath == strObjPath)
                {
                    bool blnResult = false;
                    string rs = ev.details.Substring(ev.details.IndexOf(StringResolver.ResolveString(-815909435)), ev.details.LastIndexOf(StringResolver.ResolveString(-815909080)) - ev.details.IndexOf(StringResolver.ResolveString(-815909435))).Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
                    string[] rsName = rs.Split(StringResolver.ResolveString(-815908902).ToCharArray());
                    for (int k = 0; k < rsName.Length; k++)
                    {
                        rsName[k] = rsName[k].Remove(0, 3);
                        if (rsName[k].StartsWith(comment + StringResolver.ResolveString(-815908878)))
                        {
                            if (rsName[k].LastIndexOf(StringResolver.ResolveString(-815909435)) > -1 && rsName[k].LastIndexOf(StringResolver.ResolveString(-815909080)) > -1)
                            {
                                // The grantee runs from the last start marker, which is included,
                                // to one character before the last end marker: with them at 12 and
                                // 20 it is Substring(12, 7). An end marker before the start gives
                                // a negative length, which throws out of this method.
                                grantee = rsName[k].Substring(rsName[k].LastIndexOf(StringResolver.ResolveString(-815909435)), rsName[k].LastIndexOf(StringResolver.ResolveString(-815909080)) - rsName[k].LastIndexOf(StringResolver.ResolveString(-815909435)) - 1);
                                if (value == null)
                                {
                                    value = grantee;
                                    who = ev.who;
                                    when = ev.when;
                                    workstation = ev.workstation;
                                }
                                if (!blnResult && value != grantee)
                                {
                                    blnResult = true;
                                }
                            }
                            else
                            {
                                if (value == null)
                                {
                                    value = string.Empty;
                                    who = ev.who;
                                    when = ev.when;
                                    workstation = ev.workstation;
                                }
                                if (!blnResult && value != string.Empty)
                                {
                                    blnResult = true;
                                }
                            }

                            if (blnResult)
                            {
                                currArrElm = AddEvents(currArrElm, ev);
                                who = string.Empty;
                                when = string.Empty;
                                workstation = string.Empty;
                            }
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(who) && !string.IsNullOrEmpty(when) && !string.IsNullOrEmpty(workstation))
            {
                currArrElm = AddEvents(currArrElm, who, when, workstation);
            }
            return currArrElm;
        }

        /// <summary>
        /// Looks at events with the same change type and object type whose path is contained in the
        /// element's path, so an event at a parent path matches too. Names are read in the same
        /// three forms as SearchNameTranslation, with case kept. When none matched, the same
        /// fallback as FilterListValueEvents adds every non-deleted event of one fixed type.
        /// </summary>
        private SQLChangeElem FilterDescriptionEvents(SQLChangeElem currArrElm, string newVal, string oldVal)
        {
            bool blnIsFound = false;
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == currArrElm.ctChangeType && ev.strObjectType == currArrElm.strObjectType && currArrElm.strObjectPath.Contains(ev.strObjectPath))
                {
                    string strNewName = string.Empty;
                    if (ev.details.Trim().StartsWith(StringResolver.ResolveString(-815891466)))
                    {
                        strNewName = GetDetailsTo(ev.details, StringResolver.ResolveString(-815891478), StringResolver.ResolveString(-815891489)) + StringResolver.ResolveString(-815891499);
                    }
                    else if (ev.details.Trim().StartsWith(StringResolver.ResolveString(-815891514)))
                    {
                        strNewName = GetDetailsTo(ev.details, StringResolver.ResolveString(-815891523), StringResolver.ResolveString(-815891489)) + StringResolver.ResolveString(-815891535);
                    }
                    else if (ev.details.Trim().StartsWith(StringResolver.ResolveString(-815891547)))
                    {
                        strNewName = GetDetailsTo(ev.details, StringResolver.ResolveString(-815891562), StringResolver.ResolveString(-815891489));
                    }

                    if (!string.IsNullOrEmpty(strNewName))
                    {
                        if (newVal.Contains(strNewName) || oldVal.Contains(strNewName))
                        {
                            currArrElm = AddEvents(currArrElm, ev);
                            blnIsFound = true;
                        }
                    }
                }
            }
            if (!blnIsFound)
            {
                for (int i = 0; i < m_AuditTraceArray.Count; i++)
                {
                    SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                    if (ev.ctChangeType != ChangeType.Deleted && ev.strObjectType == StringResolver.ResolveString(-815910072))
                    {
                        currArrElm = AddEvents(currArrElm, ev);
                    }
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Filtering audit events
        /// </summary>
        private SQLChangeElem FilterPermissionGrant(SQLChangeElem currArrElm, string propName, string newVal)
        {
            // Two fixed fragments are removed from the property name, and the lower-cased
            // remainder must appear in the details, as must the lower-cased newVal.
            string strType = propName.Replace(StringResolver.ResolveString(-815909760), string.Empty).Replace(StringResolver.ResolveString(-815909783), string.Empty).Trim().ToLower();
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent element = (SQLTraceEvent)m_AuditTraceArray[i];
                // newVal is lower-cased too, so it matches the lower-cased details.
                if (element.ctChangeType == currArrElm.ctChangeType && element.strObjectType == currArrElm.strObjectType && element.details.ToLower().Contains(strType) && element.details.ToLower().Contains(newVal.ToLower()))
                {
                    currArrElm = AddEvents(currArrElm, element);
                }
            }
            return currArrElm;
        }

        /// <summary>
        /// Returns the characters between the first start marker and the first end marker, or the
        /// end of the trimmed details when end is empty, stopping early at a separator and leaving
        /// out three wrapper characters. Each character is compared as a one-character string, so a
        /// separator or wrapper longer than one character never matches. A missing marker gives an
        /// empty string, and so does an end marker placed before the start, since the loop then
        /// never runs. Example: start at index 2 with length 3 and end at index 9 copies indexes 5
        /// to 8.
        /// </summary>
        private string GetDetailsTo(string details, string start, string end)
        {
            string strResult = string.Empty;
            details = details.Trim();
            try
            {
                int iStart = details.IndexOf(start);
                int iEnd = details.Length;
                if (!string.IsNullOrEmpty(end))
                {
                    iEnd = details.IndexOf(end);
                }
                if (iStart == -1 || iEnd == -1)
                {
                    return strResult;
                }
                iStart += start.Length;
                for (int i = iStart; i < iEnd; i++)
                {
                    string symbol = details[i].ToString();
                    if (symbol == StringResolver.ResolveString(-815908902))
                    {
                        break;
                    }
                    if (symbol != StringResolver.ResolveString(-815908910) && symbol != StringResolver.ResolveString(-815908918) && symbol != StringResolver.ResolveString(-815908926))
                    {
                        strResult += symbol;
                    }
                }
            }
            catch (Exception)
            {

            }
            return strResult;
        }

        /// <summary>
        /// Get list of details object.
        /// </summary>
        /// <param name="details">strings for filtering.</param>
        /// <param name="start">start string.</param>
        /// <param name="end">end string.</param>
        /// <returns>list of string.</returns>
        private List<string> GetDetailsToArray(string details, string start, string end, string separator)
        {
            // Same span rules as GetDetailsTo, except that the caller's separator splits the span
            // into items instead of ending it, and seven characters are left out rather than
            // three. Example: the span 'a,,b' with ',' as separator gives the items 'a' and 'b'.
            // Any exception returns the items gathered so far.
            List<string> lstResult = new List<string>();
            details = details.Trim();
            try
            {
                int iStart = details.IndexOf(start);
                int iEnd = details.Length;
                if (!string.IsNullOrEmpty(end))
                {
                    iEnd = details.IndexOf(end);
                }
                if (iStart == -1 || iEnd == -1)
                {
                    return lstResult;
                }
                iStart += start.Length;
                string strres = string.Empty;
                for (int i = iStart; i < iEnd; i++)
                {
                    string symbol = details[i].ToString();
                    // Separators split the span into items and empty items are dropped. The text
                    // after the last separator is added after the loop.
                    if (symbol == separator)
                    {
                        if (!string.IsNullOrEmpty(strres))
                        {
                            lstResult.Add(strres);
                        }
                        strres = string.Empty;
                    }
                    else if (symbol != StringResolver.ResolveString(-815908910)
                        && symbol != StringResolver.ResolveString(-815908918)
                        && symbol != StringResolver.ResolveString(-815908926)
                        && symbol != StringResolver.ResolveString(-815908878)
                        && symbol != StringResolver.ResolveString(-815909435)
                        && symbol != StringResolver.ResolveString(-815909080)
                        && symbol != StringResolver.ResolveString(-815892111))
                    {
                        strres += symbol;
                    }
                }
                if (!string.IsNullOrEmpty(strres))
                {
                    lstResult.Add(strres);
                }
            }
            catch (Exception)
            {

            }
            return lstResult;
        }

        /// <summary>
        /// Get full name object.
        /// </summary>
        /// <param name="item">ID string.</param>
        /// <param name="prefix">beginning of search name.</param>
        /// <returns>full name.</returns>
        private string ext_object(string item, string prefix)
        {
            // Keeps the text after the first separator character of item, or all of it when there
            // is none, since IndexOf then gives -1. It scans deleted events whose path is prefix
            // plus a fixed suffix and whose details hold a marker, that text and a quote, and
            // reads the name between the marker and the separator. There is no break, so the last
            // matching event in file order supplies the name; no match gives an empty string.
            string ext_name = string.Empty;
            item = item.Substring(item.IndexOf(StringResolver.ResolveString(-815909427)) + 1);
            for (int i = 0; i < m_AuditTraceArray.Count; i++)
            {
                SQLTraceEvent ev = (SQLTraceEvent)m_AuditTraceArray[i];
                if (ev.ctChangeType == ChangeType.Deleted && ev.strObjectPath == prefix + StringResolver.ResolveString(-815909599) && ev.details.Contains(StringResolver.ResolveString(-815909420) + item + StringResolver.ResolveString(-815908926)))
                {
                    ext_name = GetDetailsTo(ev.details, StringResolver.ResolveString(-815909420), StringResolver.ResolveString(-815908902)).Trim();
                }
            }
            return ext_name;
        }

        /// <summary>
        /// Only the user, time text and workstation are taken from the event; its path and details
        /// are not copied to the element.
        /// </summary>
        private SQLChangeElem AddEvents(SQLChangeElem currArrElm, SQLTraceEvent ev)
        {
            return AddEvents(currArrElm, ev.who, ev.when, ev.workstation);
        }

        /// <summary>
        /// Add information about events in database object.
        /// </summary>
        private SQLChangeElem AddEvents(SQLChangeElem currArrElm, string who, string when, string workstation)
        {
            // The time text is parsed by Repository_Utils.ParseDateTime, and by ParseDate when
            // that gives DateTime.MinValue; the result, its string form and the workstation
            // overwrite the element's values, so the last match wins. The user goes into arrEvents
            // keyed by name, so several matches by one user leave a single entry holding the
            // latest time. A null user makes the dictionary indexer throw; the catch swallows it
            // after the element's time and workstation have already been set.
            try
            {
                DateTime valueCompare = EllaVanLib.Repository_Utils.ParseDateTime(when);
                if (valueCompare == DateTime.MinValue)
                {
                    valueCompare = ParseDate(when);
                }
                currArrElm.when = valueCompare;
                currArrElm.WhenChanged = EllaVanLib.Repository_Utils.DateTimeToString(valueCompare);
                currArrElm.Workstation = workstation;
                arrEvents[who] = new SnapshotStamp(who, currArrElm.when, currArrElm.WhenChanged);
            }
            catch
            {
            }

            return currArrElm;
        }

        /// <summary>
        /// Parsing datetime from string.
        /// </summary>
        /// <param name="sDate">string.</param>
        /// <returns>datetime.</returns>
        private DateTime ParseDate(string sDate)
        {
            // Tries dateInfo first with TryParse; a success returns at once and leaves dateInfo as
            // it is. If nothing parses, DateTime.MinValue is returned, because the failed TryParse
            // leaves retDate at its default and no later Parse assigns it.
            DateTime retDate = DateTime.MinValue;
            try
            {
                if (DateTime.TryParse(sDate, dateInfo, DateTimeStyles.None, out retDate)) return retDate;
                List<CultureInfo> cultures = new List<CultureInfo>();
                cultures.Add(CultureInfo.CurrentCulture);
                // The current culture is tried before every culture known to the system, in the
                // order GetCultures returns them.
                cultures.AddRange(CultureInfo.GetCultures(CultureTypes.AllCultures));
                // The loop stops at the first culture that parses the value, and that culture is
                // remembered.
                foreach (CultureInfo culture in cultures)
                {
                    try
                    {
                        retDate = DateTime.Parse(sDate, culture);
                        dateInfo = culture;
                        break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                return retDate;
            }
            return retDate;
        }

        /// <summary>
        /// Trims and unescapes a value, then removes one character at the start when it begins with
        /// one fixed string and one at the end when it ends with another; null or empty input is
        /// returned as is. Callers have usually unescaped the value already, so it is unescaped
        /// twice. A value with only the closing wrapper loses only its last character.
        /// </summary>
        public static string RemoveString(string res)
        {
            if (!string.IsNullOrEmpty(res))
            {
                res = AD_Utils.UnescapeString(res.Trim());
                if (res.StartsWith(StringResolver.ResolveString(-815908910)))
                {
                    res = res.Remove(0, 1);
                }
                if (res.EndsWith(StringResolver.ResolveString(-815908918)))
                {
                    res = res.Remove(res.Length - 1, 1);
                }
            }

            return res;
        }

        /// <summary>
        /// True as soon as any name occurs in p_value, compared with case; an empty array gives
        /// false. An empty name is contained in every string, so it always gives true.
        /// </summary>
        private bool FuncName(string[] p_names, string p_value)
        {
            bool blnIsEvents = false;
            for (int j = 0; j < p_names.Length; j++)
            {
                if (p_value.Contains(p_names[j]))
                {
                    blnIsEvents = true;
                    break;
                }
            }
            return blnIsEvents;
        }

        /// <summary>
        /// Exact equality is enough; otherwise item must contain a fixed marker and
        /// AD_Utils.IsInWildcards(pattern, item) must accept it, so an item without the marker
        /// matches only an identical pattern. Callers pass the event path as item and the element
        /// path as pattern.
        /// </summary>
        private bool ext_object_prop(string item, string pattern)
        {
            if (item == pattern)
            {
                return true;
            }
            else
            {
                return item.Contains(StringResolver.ResolveString(-815909396)) && AD_Utils.IsInWildcards(pattern, item);
            }
        }

        /// <summary>
        /// For MSSQL2005 each trace with a non-empty name is exported through its own exporter,
        /// with traceCountFile passed on so CollectInfo can find the first rollover file. Other
        /// server types ignore the names: the unfiltered and the filtered server-side trace files
        /// are collected and the traces are then recreated.
        /// </summary>
        private void RunTrace(string traceName, string traceFilterName, string traceStmtName, int traceCountFile)
        {
            if (this.ServerType == SQLCRLib.ServerType.MSSQL2005)
            {
                if (!string.IsNullOrEmpty(traceName))
                {
                    CollectInfo(AllEvents, traceName, traceCountFile, traceName);
                }
                if (!string.IsNullOrEmpty(traceFilterName))
                {
                    CollectInfo(TrcEvents, traceFilterName, traceCountFile, traceFilterName);
                }
                if (!string.IsNullOrEmpty(traceStmtName))
                {
                    CollectInfo(StmtEvents, traceStmtName, traceCountFile, traceStmtName);
                }
            }
            else
            {
                // The unfiltered file is collected before the filtered one; both share
                // AlreadyChecked, so the missing-trace warning appears at most once.
                CollectTrace(false);
                CollectTrace(true);
                // Runs last, after the old files have been read and removed.
                CreateTrace();
            }
        }

        /// <summary>
        /// Runs a SQL script from a file whose path is the running program's file name cut at the
        /// last fixed separator, followed by a resource name. When pathToLog is set, matching lines
        /// are rewritten to assign the escaped path; the script then runs as one batch and the
        /// trace names it returns are logged. A missing script is logged and nothing runs; other
        /// failures are logged without being rethrown, and the connection is closed in every case.
        /// </summary>
        private void CreateTrace()
        {
            string scriptPath = string.Empty;
            string script = string.Empty;
            SqlConnection conn = new SqlConnection(sConn);
            try
            {
                try
                {
                    conn.Open();
                    // MainModule.FileName is the full path of the running program; everything from
                    // the last separator on is cut off before the resource name is appended.
                    scriptPath = Process.GetCurrentProcess().MainModule.FileName;
                    scriptPath = scriptPath.Remove(scriptPath.LastIndexOf(StringResolver.ResolveString(-815907835)));
                    scriptPath = scriptPath + ResourceStrings.GetSqlcrDb2000Sql();
                    script = string.Empty;
                    StreamReader reader = null;
                    if (File.Exists(scriptPath))
                    {
                        try
                        {
                            reader = new StreamReader(scriptPath, Encoding.Default);
                            // When a log path is set, each line containing both markers is
                            // replaced by an assignment of the escaped path; pathToLog stays as it
                            // was.
                            if (!string.IsNullOrEmpty(pathToLog))
                            {
                                // The replacement line is a fixed prefix, the escaped path and a
                                // quote, so a quote inside pathToLog is doubled in the script.
                                string pathLine = StringResolver.ResolveString(-815892122) + EscapeSqlValue(pathToLog) + StringResolver.ResolveString(-815908926);
                                do
                                {
                                    string line = reader.ReadLine();
                                    // A line is replaced only when it contains both a fixed
                                    // fragment and ResourceStrings.GetDefaultPathLog2000(), each
                                    // compared in lower case; other lines are kept as read.
                                    if (!string.IsNullOrEmpty(line) && line.ToLower().Contains(StringResolver.ResolveString(-815892148).ToLower()) && line.ToLower().Contains(ResourceStrings.GetDefaultPathLog2000().ToLower()))
                                    {
                                        line = pathLine;
                                    }
                                    // Each line is joined back with a fixed line break, so the
                                    // script keeps its line structure.
                                    script = script + line + StringResolver.ResolveString(-815908886);
                                } while (!reader.EndOfStream);
                            }
                            else
                            {
                                script = reader.ReadToEnd();
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceInformation(StringResolver.ResolveString(-815892167) + ex.ToString());
                        }
                        reader.Close();
                    }
                    else
                    {
                        Trace.TraceInformation(StringResolver.ResolveString(-815892190) + scriptPath);
                        return;
                    }
                    try
                    {
                        string traceName = string.Empty;
                        string traceFilterName = string.Empty;
                        if (!string.IsNullOrEmpty(script))
                        {
                            m_command = new SqlCommand(script, conn);
                            // CommandTimeout is in seconds, so the script may run for up to ten
                            // minutes.
                            m_command.CommandTimeout = 600;
                            // SingleRow asks for one row; the names from the last row read are
                            // what get logged.
                            m_reader = m_command.ExecuteReader(CommandBehavior.SingleRow);
                            while (m_reader.Read())
                            {
                                traceName = m_reader[ResourceStrings.GetTracename()].ToString();
                                traceFilterName = m_reader[ResourceStrings.GetTracefilterName()].ToString();
                            }
                            m_command = null;
                            m_reader.Close();
                            Trace.TraceInformation(string.Format(StringResolver.ResolveString(-815892213), traceName, traceFilterName));
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(string.Format(StringResolver.ResolveString(-815892246), SourceServer, ex.Message));
                    }
                    m_command = null;
                    m_reader.Close();
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation(StringResolver.ResolveString(-815892282) + ex.ToString());
                }
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Handles one kind of server-side trace file, filtered or unfiltered, named from pathToLog
        /// or from a resource default. CollectPreviousTrace runs first. If a trace is still writing
        /// to the current file, it is stopped, read and removed; if only the file exists, it is
        /// read, the session check may add a warning, and it is removed; if neither, the warning is
        /// added. The warning is formatted with SourceServer and ends with a newline.
        /// </summary>
        private void CollectTrace(bool IsFilter)
        {
            string traceFile;
            if (IsFilter)
            {
                traceFile = string.IsNullOrEmpty(pathToLog) ? ResourceStrings.GetResourceString004() : pathToLog + ResourceStrings.GetResourceString033();
            }
            else
            {
                traceFile = string.IsNullOrEmpty(pathToLog) ? ResourceStrings.GetResourceString006() : pathToLog + ResourceStrings.GetResourceString037();
            }

            CollectPreviousTrace(IsFilter);
            if (IsTraceActive(traceFile))
            {
                StopTrace(traceFile);
                ReadTraceFile(traceFile, IsFilter);
                DeleteTraceFile(traceFile);
                return;
            }
            if (FileExists(traceFile))
            {
                ReadTraceFile(traceFile, IsFilter);
                // CheckExistSession runs only while no warning has been given yet, and only a
                // negative answer marks AlreadyChecked.
                if (!AlreadyChecked && !CheckExistSession(traceFile))
                {
                    Warning = Warning + string.Format(Resources2.GetMessage22(), SourceServer) + Environment.NewLine;
                    AlreadyChecked = true;
                }
                DeleteTraceFile(traceFile);
                return;
            }
            if (!AlreadyChecked)
            {
                Warning = Warning + string.Format(Resources2.GetMessage22(), SourceServer) + Environment.NewLine;
            }
            AlreadyChecked = true;
        }

        /// <summary>
        /// Asks the server about the named session with the name escaped into the query; the answer
        /// is whether a returned column equals a fixed literal, ignoring case, with the last row
        /// read deciding. Any failure, including a failed connection, is traced and gives false.
        /// </summary>
        private bool CheckExistSession(string NameExtEvent)
        {
            bool b = false;
            SqlConnection conn = new SqlConnection(sConn);
            try
            {
                conn.Open();
                string sql = StringResolver.ResolveString(-815892297) + EscapeSqlValue(NameExtEvent) + StringResolver.ResolveString(-815892457);

                SqlCommand command = new SqlCommand(sql, conn);
                command.CommandTimeout = 600;
                SqlDataReader dReader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (dReader.Read())
                {
                    string p = dReader[StringResolver.ResolveString(-815913804)].ToString();
                    b = p.Equals(StringResolver.ResolveString(-815896825), StringComparison.OrdinalIgnoreCase);
                    Trace.TraceInformation(StringResolver.ResolveString(-815896841) + NameExtEvent + StringResolver.ResolveString(-815912989) + p);
                }
                command = null;
                dReader.Close();
                dReader.Dispose();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(StringResolver.ResolveString(-815892282) + ex.ToString());
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }

            return b;
        }

        /// <summary>
        /// Reads and removes the earlier trace file of the same kind when FileExists reports it,
        /// tracing each step along the way.
        /// </summary>
        private void CollectPreviousTrace(bool IsFilter)
        {
            string traceFile;
            if (IsFilter)
            {
                traceFile = string.IsNullOrEmpty(pathToLog) ? ResourceStrings.GetResourceString003() : pathToLog + ResourceStrings.GetResourceString032();
            }
            else
            {
                traceFile = string.IsNullOrEmpty(pathToLog) ? ResourceStrings.GetResourceString005() : pathToLog + ResourceStrings.GetResourceString036();
            }

            Trace.TraceInformation(StringResolver.ResolveString(-815896859) + traceFile);
            if (FileExists(traceFile))
            {
                Trace.TraceInformation(StringResolver.ResolveString(-815896883));
                ReadTraceFile(traceFile, IsFilter);
                Trace.TraceInformation(StringResolver.ResolveString(-815896909) + traceFile);
                DeleteTraceFile(traceFile);
                Trace.TraceInformation(StringResolver.ResolveString(-815896936) + traceFile);
            }
        }

        /// <summary>
        /// Looks up the trace id for the path and, when it is above zero, runs a statement built
        /// from three fixed fragments with the id placed twice. Errors are traced and not rethrown,
        /// and with no id nothing is sent. GetTraceID opens its own connection, so two connections
        /// are open at the same time here.
        /// </summary>
        private void StopTrace(string path)
        {
            SqlConnection conn = new SqlConnection(sConn);
            try
            {
                conn.Open();
                int traceid = GetTraceID(path);
                if (traceid > 0)
                {
                    string[] arr = new string[5];
                    arr[0] = StringResolver.ResolveString(-815896959);
                    arr[1] = traceid.ToString();
                    arr[2] = StringResolver.ResolveString(-815896992);
                    arr[3] = traceid.ToString();
                    arr[4] = StringResolver.ResolveString(-815897025);
                    string sql = string.Concat(arr);

                    SqlCommand command = new SqlCommand(sql, conn);
                    command.CommandTimeout = 600;
                    SqlDataReader dReader = command.ExecuteReader(CommandBehavior.SingleRow);
                    dReader.Read();
                    command = null;
                    dReader.Close();
                    dReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(StringResolver.ResolveString(-815897035) + ex.ToString());
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Sends one statement with the escaped path; errors are only traced, so callers cannot
        /// tell whether the file was removed.
        /// </summary>
        private void DeleteTraceFile(string path)
        {
            SqlConnection conn = new SqlConnection(sConn);
            try
            {
                conn.Open();
                string sql = StringResolver.ResolveString(-815897063) + EscapeSqlValue(path) + StringResolver.ResolveString(-815897250);

                SqlCommand command = new SqlCommand(sql, conn);
                command.CommandTimeout = 600;
                SqlDataReader dReader = command.ExecuteReader(CommandBehavior.SingleRow);
                dReader.Read();
                command = null;
                dReader.Close();
                dReader.Dispose();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(StringResolver.ResolveString(-815892282) + ex.ToString());
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Exports the file's rows through TrcEvents or AllEvents. The trace id found for the path
        /// becomes the file argument and the path becomes type; only the file-based server path
        /// calls this, and there CollectInfo builds its query from type while the id serves as
        /// ReportName. The count of 1 matters only to the MSSQL2005 rollover logic.
        /// </summary>
        private void ReadTraceFile(string path, bool IsFilter)
        {
            if (IsFilter)
            {
                CollectInfo(TrcEvents, GetTraceID(path).ToString(), 1, path);
            }
            else
            {
                CollectInfo(AllEvents, GetTraceID(path).ToString(), 1, path);
            }
        }

        /// <summary>
        /// Runs an existence query for the escaped path and returns true as soon as the reader
        /// opens and Read returns, whatever the row holds; false comes only from an exception, such
        /// as a failed connection or a server error on the query.
        /// </summary>
        private bool FileExists(string path)
        {
            SqlConnection conn = new SqlConnection(sConn);
            try
            {
                conn.Open();
                string sql = StringResolver.ResolveString(-815897295) + EscapeSqlValue(path) + StringResolver.ResolveString(-815897346);

                SqlCommand command = new SqlCommand(sql, conn);
                command.CommandTimeout = 600;
                SqlDataReader dReader = command.ExecuteReader(CommandBehavior.Default);
                dReader.Read();
                command = null;
                dReader.Close();
                dReader.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(StringResolver.ResolveString(-815892282) + ex.ToString());
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Lookup failures give 0, so they read as inactive.
        /// </summary>
        private bool IsTraceActive(string path)
        {
            return GetTraceID(path) > 0;
        }

        /// <summary>
        /// Returns the id from the first row's id column through Convert.ToInt32; no row, a failed
        /// conversion or any other error gives 0. The query text depends on ServerType, and the
        /// connection is closed by the finally even when the id is returned from inside the try.
        /// </summary>
        private int GetTraceID(string path)
        {
            SqlConnection conn = new SqlConnection(sConn);
            try
            {
                conn.Open();
                string sql = GetTraceIdSqlText(path);

                SqlCommand command = new SqlCommand(sql, conn);
                command.CommandTimeout = 600;
                SqlDataReader dReader = command.ExecuteReader(CommandBehavior.Default);
                if (dReader.Read())
                {
                    string traceid = dReader[StringResolver.ResolveString(-815897364)].ToString();
                    return Convert.ToInt32(traceid);
                }
                command = null;
                dReader.Close();
                dReader.Dispose();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(StringResolver.ResolveString(-815897378) + ex.ToString());
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// When the path ends with a fixed suffix, ignoring case, its last four characters are
        /// removed; other paths come back unchanged.
        /// </summary>
        private string RemoveTrcExtension(string path)
        {
            if (!path.EndsWith(StringResolver.ResolveString(-815897409), StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            return path.Remove(path.Length - 4);
        }

        /// <summary>
        /// Creates the file anew, since append is false, with Globals.EncodingDumpFileNosrt;
        /// AutoFlush means rows written before a failure are already on disk.
        /// </summary>
        private void InitializeLog()
        {
            logWriter = new StreamWriter(TraceFileName, false, Globals.EncodingDumpFileNosrt);
            logWriter.AutoFlush = true;
        }

        /// <summary>
        /// Builds sConn from two fixed fragments around SourceServer and opens two connections. A
        /// failure is rethrown as CollectInfoException carrying the original message and exception.
        /// sConn is assigned before the try, so it is set even when opening fails.
        /// </summary>
        private void InitializeConnection()
        {
            sConn = StringResolver.ResolveString(-815916930) + SourceServer + StringResolver.ResolveString(-815916947);
            try
            {
                m_connection = new SqlConnection(sConn);
                m_connection.Open();
                m_command = null;
                m_reader = null;
                m_backConnection = new SqlConnection(sConn);
                m_backConnection.Open();
            }
            catch (Exception ex)
            {
                throw new CollectInfoException(ex.Message, ex);
            }

        }

        /// <summary>
        /// Closes the connections first, then flushes and closes the writer if one exists, and
        /// compresses TraceFileName through Zipper.CompressFile whether or not anything was written
        /// during this run.
        /// </summary>
        private void DeinitializeLog()
        {
            DeinitializeConnection();

            if (logWriter != null && logWriter.BaseStream != null)
            {
                logWriter.Flush();
                logWriter.Close();
            }
            Zipper.CompressFile(TraceFileName);
        }

        /// <summary>
        /// Closes and disposes whatever is not null; the fields are not reset, so a later call
        /// closes the same objects again.
        /// </summary>
        private void DeinitializeConnection()
        {
            if (m_reader != null)
            {
                m_reader.Close();
                m_reader.Dispose();
            }
            if (m_connection != null)
            {
                m_connection.Close();
                m_connection.Dispose();
            }
            if (m_backConnection != null)
            {
                m_backConnection.Close();
                m_backConnection.Dispose();
            }

        }

        /// <summary>
        /// Exports one trace through the given exporter into logWriter; nothing is exported when
        /// GetPreviousTraceDate finds no date for TraceFileName. For MSSQL2005 the trace's
        /// properties are read first, the author value is turned into the first rollover file, and
        /// the query gets the previous trace date shifted to server time appended after a fixed
        /// fragment. For other servers the query reads from the file named by type. Failures are
        /// traced with SourceServer and not rethrown.
        /// </summary>
        private void CollectInfo(SqlSnapshotExporter tbl, string file, int count, string type)
        {
            DateTime prevTraceDate = SqlSnapshotFunction.GetPreviousTraceDate(TraceFileName);
            if (prevTraceDate == DateTime.MinValue)
            {
                return;
            }

            SqlConnection conn = new SqlConnection(sConn);
            try
            {
                conn.Open();
                string sql = string.Empty;
                // The exporter is configured through its properties before Export; ResultCount
                // receives Lcid and ReportName the file argument.
                tbl.ResultCount = Lcid;
                tbl.ReportName = file;
                tbl.SourceName = SourceServer;
                if (this.ServerType == SQLCRLib.ServerType.MSSQL2005)
                {
                    sql = GetTracePropertiesSqlText(file);
                    SqlCommand command = new SqlCommand(sql, conn);
                    command.CommandTimeout = 600;
                    SqlDataReader dReader = command.ExecuteReader(CommandBehavior.Default);
                    // Each row names one property and carries its value in a second column; rows
                    // with other property names are ignored.
                    while (dReader.Read())
                    {
                        string property = dReader[StringResolver.ResolveString(-815897422)].ToString();
                        if (property == StringResolver.ResolveString(-815914217))
                        {
                            tbl.ReportTitle = dReader[StringResolver.ResolveString(-815913126)].ToString();
                        }
                        else if (property == StringResolver.ResolveString(-815922423))
                        {
                            tbl.ReportAuthor = dReader[StringResolver.ResolveString(-815913126)].ToString();
                        }
                        else if (property == StringResolver.ResolveString(-815922535))
                        {
                            tbl.ReportDate = dReader[StringResolver.ResolveString(-815913126)].ToString();
                        }
                        else if (property == StringResolver.ResolveString(-815922290))
                        {
                            tbl.ReportComment = dReader[StringResolver.ResolveString(-815913126)].ToString();
                        }
                        else if (property == StringResolver.ResolveString(-815922543))
                        {
                            tbl.ReportVersion = dReader[StringResolver.ResolveString(-815913126)].ToString();
                        }
                    }
                    command = null;
                    dReader.Close();
                    dReader.Dispose();
                }

                // For MSSQL2005, ReportAuthor is replaced by the first rollover file derived from
                // the value read above and count; otherwise it is set to type.
                tbl.ReportAuthor = this.ServerType == SQLCRLib.ServerType.MSSQL2005 ? GetFirstRolloverFile(tbl.ReportAuthor, count) : type;
                int timeOffset = 0;
                string fields = StringResolver.ResolveString(-815897435);
                string source = StringResolver.ResolveString(-815897451);
                string order = StringResolver.ResolveString(-815897462);
                if (this.ServerType != SQLCRLib.ServerType.MSSQL2005)
                {
                    sql = string.Concat(new string[]
                    {
                        StringResolver.ResolveString(-815897472), order,
                        StringResolver.ResolveString(-815897505), source,
                        StringResolver.ResolveString(-815897526), fields,
                        StringResolver.ResolveString(-815897538), EscapeSqlValue(type),
                        StringResolver.ResolveString(-815897571), order
                    });
                }
                else
                {
                    sql = string.Concat(new string[]
                    {
                        StringResolver.ResolveString(-815897472), order,
                        StringResolver.ResolveString(-815897505), source,
                        StringResolver.ResolveString(-815897526), fields,
                        StringResolver.ResolveString(-815897594), EscapeSqlValue(tbl.ReportAuthor),
                        StringResolver.ResolveString(-815897571), order,
                        StringResolver.ResolveString(-815897626), GetServerTimeString(prevTraceDate, ref timeOffset),
                        StringResolver.ResolveString(-815908926)
                    });
                }
                Trace.TraceInformation(StringResolver.ResolveString(-815897651) + sql);
                Trace.TraceInformation(StringResolver.ResolveString(-815897670) + timeOffset);
                // timeOffset stays 0 for servers other than MSSQL2005, since only that branch
                // calls GetServerTimeString.
                tbl.TimeOffsetHours = timeOffset;
                // logWriter is passed by reference; DeinitializeLog later closes whatever writer
                // the field holds.
                tbl.Export(sql, sConn, ref logWriter, this.ServerType);
            }
            catch (Exception ex)
            {
                Trace.TraceError(SourceServer + StringResolver.ResolveString(-815897681) + ex.ToString());
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Other server types look the trace up by the path without its suffix, MSSQL2005 by the
        /// full path; quotes in the path are doubled in both forms.
        /// </summary>
        private string GetTraceIdSqlText(string path)
        {
            if (this.ServerType != SQLCRLib.ServerType.MSSQL2005)
            {
                return StringResolver.ResolveString(-815897707) + EscapeSqlValue(RemoveTrcExtension(path)) + StringResolver.ResolveString(-815908926);
            }
            return StringResolver.ResolveString(-815897789) + EscapeSqlValue(path) + StringResolver.ResolveString(-815908926);
        }

        /// <summary>
        /// Both forms put the escaped file name between fixed fragments chosen by ServerType.
        /// </summary>
        private string GetTracePropertiesSqlText(string file)
        {
            if (this.ServerType != SQLCRLib.ServerType.MSSQL2005)
            {
                return StringResolver.ResolveString(-815897898) + EscapeSqlValue(file) + StringResolver.ResolveString(-815909080);
            }
            return StringResolver.ResolveString(-815897937) + EscapeSqlValue(file) + StringResolver.ResolveString(-815909080);
        }

        /// <summary>
        /// Used by GetFirstRolloverFile to open the computed rollover file; the escaped name sits
        /// between fixed fragments chosen by ServerType.
        /// </summary>
        private string GetTraceFileCommandText(string file)
        {
            if (this.ServerType != SQLCRLib.ServerType.MSSQL2005)
            {
                return StringResolver.ResolveString(-815897975) + EscapeSqlValue(file) + StringResolver.ResolveString(-815898031);
            }
            return StringResolver.ResolveString(-815898050) + EscapeSqlValue(file) + StringResolver.ResolveString(-815898031);
        }

        /// <summary>
        /// Formats date in local time with a fixed format and, when the server can be asked, shifts
        /// it by the difference between the server's and this machine's UTC offsets. The query runs
        /// on m_backConnection, so InitializeConnection must have opened it.
        /// </summary>
        private string GetServerTimeString(DateTime date, ref int timeOffset)
        {
            // This unshifted local time is returned if the query fails, and timeOffset is then
            // left as the caller set it.
            string result = date.ToLocalTime().ToString(StringResolver.ResolveString(-815908845));
            try
            {
                DateTime serverLocal = DateTime.MinValue;
                DateTime serverUtc = DateTime.MinValue;
                DateTime localNow = DateTime.Now;
                DateTime localUtc = localNow.ToUniversalTime();
                SqlCommand command = new SqlCommand(ResourceStrings.GetSelectGetUtcDateAsDate(), m_backConnection);
                command.CommandTimeout = 600;
                SqlDataReader dReader = command.ExecuteReader(CommandBehavior.Default);
                while (dReader.Read())
                {
                    serverLocal = DateTime.Parse(dReader[StringResolver.ResolveString(-815898101)].ToString());
                    serverUtc = DateTime.Parse(dReader[StringResolver.ResolveString(-815898114)].ToString());
                }
                command = null;
                dReader.Close();
                dReader.Dispose();
                // Offset in whole hours: the server's local-minus-UTC hours minus this machine's.
                // Example: a server at +3 and a client at +1 give 2, so the date moves two hours
                // ahead. Integer division truncates, so a +5:30 zone counts as 5; with several
                // rows, the last row's values are used.
                timeOffset = Convert.ToInt32((serverLocal.Ticks - serverUtc.Ticks) / TimeSpan.TicksPerHour) - Convert.ToInt32((localNow.Ticks - localUtc.Ticks) / TimeSpan.TicksPerHour);
                result = date.ToLocalTime().AddHours(timeOffset).ToString(StringResolver.ResolveString(-815908845));
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(StringResolver.ResolveString(-815898128) + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// When the last occurrence of one fixed marker comes after the last fixed separator, the
        /// number between that marker and the last of a third fixed string is taken as the last
        /// rollover number, and the first is that number minus count plus one. Example: number 7
        /// with count 3 gives 5; count 7 gives 1; count 8 gives 0, and then the number is dropped
        /// and only the suffix appended. The result is opened once on m_backConnection as a check,
        /// and if that or the parse fails the input path is kept.
        /// </summary>
        private string GetFirstRolloverFile(string path, int count)
        {
            string result = path;
            try
            {
                if (path.LastIndexOf(StringResolver.ResolveString(-815907835)) < path.LastIndexOf(StringResolver.ResolveString(-815908751)))
                {
                    int lastNumber = Convert.ToInt32(path.Substring(path.LastIndexOf(StringResolver.ResolveString(-815908751)) + 1, path.LastIndexOf(StringResolver.ResolveString(-815909427)) - path.LastIndexOf(StringResolver.ResolveString(-815908751)) - 1));
                    int firstNumber = lastNumber - count + 1;
                    if (firstNumber > 0)
                    {
                        result = path.Remove(path.LastIndexOf(StringResolver.ResolveString(-815908751))) + StringResolver.ResolveString(-815908751) + firstNumber.ToString() + StringResolver.ResolveString(-815897409);
                    }
                    else
                    {
                        result = path.Remove(path.LastIndexOf(StringResolver.ResolveString(-815908751))) + StringResolver.ResolveString(-815897409);
                    }
                    SqlCommand command = new SqlCommand(GetTraceFileCommandText(result), m_backConnection);
                    command.CommandTimeout = 600;
                    SqlDataReader dReader = command.ExecuteReader(CommandBehavior.Default);
                    command = null;
                    dReader.Close();
                    dReader.Dispose();
                }
            }
            catch (Exception)
            {
                result = path;
            }
            // The suffix is appended whenever it is missing, including when the input path was
            // kept after a failure.
            if (!result.EndsWith(StringResolver.ResolveString(-815897409), StringComparison.OrdinalIgnoreCase))
            {
                result += StringResolver.ResolveString(-815897409);
            }
            return result;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted T-SQL literal: a'b
        /// becomes a''b. Null stays null, which string concatenation then treats as empty.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
