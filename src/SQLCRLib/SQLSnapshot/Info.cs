/*
 * Opens two SQL Server connections to master on the DataSaver's server with integrated security,
 * then detects the server's major version and writes the mapped ServerType back onto that saver.
 * Nested collectors (Credential, Database) share the connections, command and readers: each closes
 * any open reader, runs its own query on MainConnection and turns rows into Details lists. They
 * record query failures in their own isInvalid/invalid fields instead of throwing, unless
 * LogAndFormatError throws. Private static helpers turn raw column text into dates, times,
 * permission lists and resource labels. Expected order is constructor, DetectServerVersion,
 * collectors, then Close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EllaVanLib;
using System.Diagnostics;
using System.Globalization;

namespace SQLCRLib.SQLSnapshot
{
    #region Info

    public partial class Info
    {
        public const string COMMAND_TRACE_EMPTY = "empty";

        #region public field

        /// <summary>
        /// MainConnection carries the collectors' queries through cmd and MainReader, and
        /// VersionConnection carries only the version query through VersionCommand and
        /// VersionReader. These are public so the nested classes can replace cmd and MainReader on
        /// every query.
        /// </summary>
        public SqlConnection MainConnection;
        public SqlConnection VersionConnection;
        public SqlCommand cmd;
        public SqlDataReader MainReader;
        public SqlCommand VersionCommand;
        public SqlDataReader VersionReader;

        /// <summary>
        /// Collectors pass each object's full path to PathOmit and skip the row when it returns
        /// true, before building the rest of the item.
        /// </summary>
        public OmitStoreList omitStore = new OmitStoreList();

        #endregion

        #region private field

        /// <summary>
        /// Supplies ServerName and holds ServerType; DetectServerVersion overwrites ServerType, and
        /// the ServerType property reads it back.
        /// </summary>
        private DataSaver saver;
        private readonly string connectionString = string.Empty;

        #endregion

        /// <summary>
        /// Opens both connections at once, so the caller must later call Close. On any failure it
        /// traces the server name, connection string, message and stack trace. It then throws
        /// CollectInfoException, which wraps the original exception with a resource-formatted
        /// message; no half-built instance is returned.
        /// </summary>
        public Info(DataSaver dataSaver)
        {
            saver = dataSaver;
            // Timeout is the connection-open timeout in seconds; queries set their own
            // CommandTimeout of 600 seconds on each command.
            connectionString = @"Server=" + dataSaver.ServerName + @";Timeout=1000;Database=master;Trusted_Connection=true";

            try
            {
                this.MainConnection = new SqlConnection(connectionString);
                this.MainConnection.Open();
                this.VersionConnection = new SqlConnection(connectionString);
                this.VersionConnection.Open();

                // Commands and readers start null, and every method that touches them checks for
                // null before closing a reader.
                this.cmd = null;
                this.MainReader = null;

                this.VersionCommand = null;
                this.VersionReader = null;
            }
            catch (Exception e)
            {
                string message_trace = "Exception in Info:" + dataSaver.ServerName + @" " + Environment.NewLine + @"Stack trace:
" + connectionString;

                string traceMessage = string.Format(ResourceStrings2.GetText02(), dataSaver.ServerName, e.Message);
                Trace.TraceInformation(message_trace + e.Message + e.StackTrace);
                throw new CollectInfoException(traceMessage, e);
            }
        }

        #region properties 
        /// <summary>
        /// Read-through to the saver, so this reflects whatever DetectServerVersion last stored
        /// there. The value drives which query or branch the collectors choose.
        /// </summary>
        public ServerType ServerType
        {
            get { return this.saver.ServerType; }
        }
        public string Server
        {
            get { return this.saver.ServerName; }
        
        }
        #endregion 

        #region public method

        /// <summary>
        /// Closes and disposes each reader only if one was ever created, and then closes and
        /// disposes both connections unconditionally.
        /// </summary>
        public void Close()
        {
            if (this.MainReader != null)
            {
                MainReader.Close();
                MainReader.Dispose();
            }

            if (this.VersionReader != null)
            {
                VersionReader.Close();
                VersionReader.Dispose();
            }

            this.MainConnection.Close();
            this.VersionConnection.Close();

            this.MainConnection.Dispose();
            this.VersionConnection.Dispose();
        }

        /// <summary>
        /// Runs the version query on VersionConnection and parses the major number from the text
        /// before the first dot of the "Version" column. For example, "9.00.5000" gives 9 and maps
        /// to MSSQL2005, while "8.00.2039" gives 8 and maps to MSSQL2000. If no row comes back, -1
        /// stays in place and maps to Other. A version string with no dot makes Substring receive
        /// -1, and the resulting exception propagates to the caller.
        /// </summary>
        public void DetectServerVersion()
        {
            string strQuery = string.Empty;
            // Any earlier readers are closed first, so a reader left open by a collector does not
            // stay active across this call.
            if (this.MainReader != null)
            {
                this.MainReader.Close();
            }
            if (this.VersionReader != null)
            {
                this.VersionReader.Close();
            }

            strQuery = StringResolver.ResolveString(-815921196);
            this.VersionCommand = new SqlCommand(strQuery, this.VersionConnection);
            this.VersionCommand.CommandTimeout = 600;
            // SingleRow is enough because only the first row's Version column is read.
            this.VersionReader = this.VersionCommand.ExecuteReader(CommandBehavior.SingleRow);

            string version = string.Empty;
            int server_type = -1;

            if (this.VersionReader.Read())
            {
                version = this.VersionReader["Version"].ToString();
                Trace.TraceInformation("SQLSnapshotServices. Server " + saver.ServerName + " version " + version);
                server_type = Convert.ToInt32(version.Substring(0, version.IndexOf('.')));
            }

            // The command reference is cleared, but VersionReader keeps pointing at the closed
            // reader; later null checks in other methods will therefore close it again.
            this.VersionCommand = null;
            this.VersionReader.Close();

            saver.ServerType = MapServerType(server_type);
        }

        /// <summary>
        /// True whenever MapServerType returned Other, that is, for a major version below 9 other
        /// than 8, or when the version query returned no row.
        /// </summary>
        public bool IsServerVersionProblem()
        {
            return this.saver.ServerType == ServerType.Other;
        }

        #endregion

        #region private method

        /// <summary>
        /// Any major version of 9 or higher (for example 10, 11 or 15) maps to MSSQL2005. Exactly 8
        /// maps to MSSQL2000. Every other value below 9, including the -1 no-row sentinel, maps to
        /// Other.
        /// </summary>
        private ServerType MapServerType(int server_type)
        {
            ServerType type = ServerType.MSSQL2005;
            if (server_type < 9)
            {
                switch (server_type)
                {
                    case 8:
                        type = ServerType.MSSQL2000;
                        break;
                    default:
                        type = ServerType.Other;
                        break;
                }
            }
            return type;
        }

        /// <summary>
        /// Builds the resource-formatted error using the target "server\title {object}", or "server
        /// {object}" when the title is empty. For example, "SRV" and "db1" give "SRV\db1 {object}".
        /// It traces this with the query text and the full exception. If the exception message
        /// contains "unable to open the physical file", compared in lower case, it throws a new
        /// Exception out of the caller's catch block. Otherwise it returns a local-time "[ERROR]"
        /// line with the message and a trailing newline.
        /// </summary>
        private static string LogAndFormatError(Exception e, string strQuery, string message, string serverName, string title)
        {
            string message_back = string.Format(ResourceStrings2.GetText01(), message, serverName + (title != string.Empty ? @"\" + title : string.Empty) + " {object}");

            System.Diagnostics.Trace.TraceError(message_back + Environment.NewLine + "Query: " + strQuery + Environment.NewLine + e.ToString());
            if (e.Message.ToLower().Contains("unable to open the physical file".ToLower()))
            {
                throw new Exception(message_back + ResourceStrings2.GetText04());
            }
            message_back = DateTime.Now + @" [ERROR] " + message_back + Environment.NewLine + e.Message + Environment.NewLine;
            return message_back;
        }

        /// <summary>
        /// Shorter per-item error text: local time, "[ERROR]" and the exception message only,
        /// without the query or stack.
        /// </summary>
        private static string FormatErrorStamp(Exception e)
        {
            return DateTime.Now + @" [ERROR] " + e.Message;
        }

        /// <summary>
        /// Splices column_name three times, then ver and def, between resolved text fragments in
        /// this fixed order. Arguments are inserted as given, with no quoting applied here.
        /// </summary>
        private static string BuildQueryText(string column_name, int ver, string def)
        {
            return StringResolver.ResolveString(-815921337) + column_name
                + StringResolver.ResolveString(-815921465) + column_name
                + StringResolver.ResolveString(-815921519) + column_name
                + StringResolver.ResolveString(-815921627) + ver
                + StringResolver.ResolveString(-815921735) + def;
        }

        /// <summary>
        /// Reads five columns by resolved names and interleaves them with resolved separators. A
        /// column the reader lacks makes the indexer throw, which propagates to the caller.
        /// </summary>
        private static string BuildDetailsText(System.Data.SqlClient.SqlDataReader sdr)
        {
            return StringResolver.ResolveString(-815921758) + sdr[StringResolver.ResolveString(-815921773)].ToString()
                + StringResolver.ResolveString(-815908910) + sdr[StringResolver.ResolveString(-815921987)].ToString()
                + StringResolver.ResolveString(-815921911) + sdr[StringResolver.ResolveString(-815921929)].ToString()
                + StringResolver.ResolveString(-815908878) + sdr[StringResolver.ResolveString(-815921950)].ToString()
                + StringResolver.ResolveString(-815908878) + sdr[StringResolver.ResolveString(-815921972)].ToString()
                + StringResolver.ResolveString(-815909080);
        }

        /// <summary>
        /// Compares each argument case-insensitively with the same resolved value, in a fixed
        /// priority: id, then keys_c, then keys_v, then constraint or cname. The first match picks
        /// the label, and no match yields an empty string. Every argument that is reached must be
        /// non-null, because Equals is called on it.
        /// </summary>
        private static string ResolveFlagLabel(string cr_id, string cr_keys_c, string cr_keys_v, string cr_constraint, string cr_cname)
        {
            string tempstr = "";
            if (cr_id.Equals(StringResolver.ResolveString(-815914217), StringComparison.OrdinalIgnoreCase))
            {
                tempstr = StringResolver.ResolveString(-815922008);
            }
            else if (cr_keys_c.Equals(StringResolver.ResolveString(-815914217), StringComparison.OrdinalIgnoreCase))
            {
                tempstr = StringResolver.ResolveString(-815922016);
            }
            else if (cr_keys_v.Equals(StringResolver.ResolveString(-815914217), StringComparison.OrdinalIgnoreCase))
            {
                tempstr = StringResolver.ResolveString(-815922024);
            }
            else if (cr_constraint.Equals(StringResolver.ResolveString(-815914217), StringComparison.OrdinalIgnoreCase) ||
                cr_cname.Equals(StringResolver.ResolveString(-815914217), StringComparison.OrdinalIgnoreCase))
            {
                tempstr = StringResolver.ResolveString(-815922032);
            }
            return tempstr;
        }

        /// <summary>
        /// Only MSSQL2005 gets ver and def spliced in. Every other server type gets the column name
        /// with a fixed resolved tail, and ver and def are ignored.
        /// </summary>
        private static string BuildVersionSpecificText(string column_name, int ver, string def, ServerType serverType)
        {
            if (serverType == ServerType.MSSQL2005)
            {
                return StringResolver.ResolveString(-815922040) + column_name
                    + StringResolver.ResolveString(-815922097) + ver
                    + StringResolver.ResolveString(-815921735) + def;
            }
            return StringResolver.ResolveString(-815922040) + column_name + StringResolver.ResolveString(-815922144);
        }

        /// <summary>
        /// Produces "Username: Details" from the current row; both columns must exist in the
        /// reader.
        /// </summary>
        private static string JoinTwoColumns(SqlDataReader reader)
        {
            return reader["Username"].ToString() + @": " + reader["Details"].ToString();
        }

        /// <summary>
        /// Null, DBNull and empty text return an empty string without conversion. Otherwise the
        /// value goes through Convert.ToDateTime and then Repository_Utils.DateTimeToString. A
        /// conversion failure is only traced as a warning and also yields an empty string.
        /// </summary>
        private static string FormatDateValue(Object value)
        {
            string strTemp = string.Empty;

            try
            {
                if (value != null && value != DBNull.Value && value.ToString().Length > 0)
                {
                    strTemp = Repository_Utils.DateTimeToString(Convert.ToDateTime(value));
                }
            }
            catch (Exception ex)
            {
                // value is not null here, because a null value never reaches the
                // conversion inside the try.
                Trace.TraceWarning(@"[WARN]: can not convert " + value.ToString() + Environment.NewLine + ex.ToString());
            }
            return strTemp;
        }

        /// <summary>
        /// Both arguments are ignored; this and GetFallbackValue return the same resolved string.
        /// </summary>
        private static string GetFallbackText(string objt_id, string def_text)
        {
            return StringResolver.ResolveString(-815922213);
        }

        private static string GetFallbackValue(string objt_id1, string objt_id2)
        {
            return StringResolver.ResolveString(-815922213);
        }

        /// <summary>
        /// Returns an empty string whatever the reader holds.
        /// </summary>
        private static string GetEmptyText(SqlDataReader reader)
        {
            return string.Empty;
        }

        /// <summary>
        /// Yields "True" or "False" from a case-sensitive ordinal comparison; a null argument
        /// throws.
        /// </summary>
        private static string ToBooleanText(string Usertype)
        {
            return (Usertype.Equals(StringResolver.ResolveString(-815914217))).ToString();
        }

        /// <summary>
        /// Uses exact matching in the current culture with no styles, so surrounding whitespace or
        /// any format mismatch throws FormatException. Every caller shown wraps this call in a try.
        /// </summary>
        private static DateTime ParseDateExact(string dateTimeStamp, string format)
        {
            return DateTime.ParseExact(dateTimeStamp, format, CultureInfo.CurrentCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Reads a type column first. Two type values return an empty string at once, and a third
        /// returns a single resource message with start date and time. For all other types the text
        /// is built in three parts: a type-specific part, then a schedule part chosen by the
        /// subtype column, then a start/end date range. Any exception, such as a missing column or
        /// unparsable value, is traced as a warning and makes the whole result empty.
        /// </summary>
        private static string BuildObjectScript(SqlDataReader reader)
        {
            try
            {
                string type = reader[StringResolver.ResolveString(-815916773)].ToString();

                if (type.Equals(StringResolver.ResolveString(-815916789)) || type.Equals(StringResolver.ResolveString(-815916800)))
                {
                    return string.Empty;
                }

                if (type.Equals(StringResolver.ResolveString(-815914217)))
                {
                    return string.Format(Resources2.GetMessage20(),
                        FormatDateOrNow(reader[StringResolver.ResolveString(-815922242)]),
                        FormatTimeValue(reader[StringResolver.ResolveString(-815922266)].ToString()));
                }

                // Only the type branch that matches contributes text here; an unrecognised type
                // adds nothing but still gets the schedule and date parts.
                string description = string.Empty;

                if (type == StringResolver.ResolveString(-815922290))
                {
                    description = description + string.Format(Resources2.GetMessage17(), reader[StringResolver.ResolveString(-815922324)].ToString());
                }
                else if (type == StringResolver.ResolveString(-815922298))
                {
                    description = description + string.Format(Resources2.GetMessage21(),
                        reader[StringResolver.ResolveString(-815922344)].ToString(),
                        DescribePermissions(reader[StringResolver.ResolveString(-815922324)].ToString()));
                }
                else if (type == StringResolver.ResolveString(-815922306))
                {
                    description = description + string.Format(Resources2.GetMessage18(),
                        reader[StringResolver.ResolveString(-815922344)].ToString(),
                        reader[StringResolver.ResolveString(-815922324)].ToString());
                }
                else if (type == StringResolver.ResolveString(-815922313))
                {
                    // The type and kind codes pass through GetTypeLabel and GetKindLabel, so
                    // unknown codes become empty slots in the message.
                    description += string.Format(Resources2.GetMessage19(),
                        GetTypeLabel(reader[StringResolver.ResolveString(-815922371)].ToString()),
                        GetKindLabel(reader[StringResolver.ResolveString(-815922324)].ToString()),
                        reader[StringResolver.ResolveString(-815922344)].ToString());
                }

                // The first subtype appends its time directly. The next three subtypes only pick a
                // unit word, which the message below then uses together with the interval, time
                // and end time. Any other subtype adds nothing.
                string unit = string.Empty;
                string subType = reader[StringResolver.ResolveString(-815922402)].ToString();
                if (subType == StringResolver.ResolveString(-815914217))
                {
                    description += string.Format(Resources2.GetMessage07(), FormatTimeValue(reader[StringResolver.ResolveString(-815922266)].ToString()));
                }
                else if (subType == StringResolver.ResolveString(-815922423))
                {
                    unit = Resources2.GetMessage16();
                }
                else if (subType == StringResolver.ResolveString(-815922290))
                {
                    unit = Resources2.GetMessage12();
                }
                else if (subType == StringResolver.ResolveString(-815922298))
                {
                    unit = Resources2.GetMessage06();
                }

                if (!string.IsNullOrEmpty(unit))
                {
                    description = description + string.Format(Resources2.GetMessage08(),
                        reader[StringResolver.ResolveString(-815922431)].ToString(),
                        unit,
                        FormatTimeValue(reader[StringResolver.ResolveString(-815922266)].ToString()),
                        FormatTimeOrEmpty(reader[StringResolver.ResolveString(-815922460)].ToString()));
                }

                // A missing start date falls back to the current time through FormatDateOrNow. An
                // end date that comes back empty selects the open-ended message instead of the
                // range message.
                string startDate = FormatDateOrNow(reader[StringResolver.ResolveString(-815922242)]);
                string endDate = FormatDateOrEmpty(reader[StringResolver.ResolveString(-815922482)].ToString());
                description += string.IsNullOrEmpty(endDate)
                    ? string.Format(Resources2.GetMessage09(), startDate)
                    : string.Format(Resources2.GetMessage10(), startDate, endDate);

                return description;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(StringResolver.ResolveString(-815922504) + ex.ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps five resolved codes to resource labels; null or any other code yields an empty
        /// string.
        /// </summary>
        private static string GetTypeLabel(string type)
        {
            string label = string.Empty;
            if (type != null)
            {
                if (type == StringResolver.ResolveString(-815914217))
                {
                    label = Resources2.GetMessage03();
                }
                else if (type == StringResolver.ResolveString(-815922423))
                {
                    label = Resources2.GetMessage15();
                }
                else if (type == StringResolver.ResolveString(-815922290))
                {
                    label = Resources2.GetMessage32();
                }
                else if (type == StringResolver.ResolveString(-815922298))
                {
                    label = Resources2.GetMessage04();
                }
                else if (type == StringResolver.ResolveString(-815922306))
                {
                    label = Resources2.GetMessage11();
                }
            }
            return label;
        }

        /// <summary>
        /// Same lookup as GetTypeLabel over ten kind codes, checked in this order; null or an
        /// unmatched code yields an empty string.
        /// </summary>
        private static string GetKindLabel(string type)
        {
            string label = string.Empty;
            if (type != null)
            {
                if (type == StringResolver.ResolveString(-815914217))
                {
                    label = Resources2.GetMessage31();
                }
                else if (type == StringResolver.ResolveString(-815922423))
                {
                    label = Resources2.GetMessage13();
                }
                else if (type == StringResolver.ResolveString(-815922535))
                {
                    label = Resources2.GetMessage34();
                }
                else if (type == StringResolver.ResolveString(-815922290))
                {
                    label = Resources2.GetMessage35();
                }
                else if (type == StringResolver.ResolveString(-815922543))
                {
                    label = Resources2.GetMessage33();
                }
                else if (type == StringResolver.ResolveString(-815922551))
                {
                    label = Resources2.GetMessage05();
                }
                else if (type == StringResolver.ResolveString(-815922559))
                {
                    label = Resources2.GetMessage14();
                }
                else if (type == StringResolver.ResolveString(-815922298))
                {
                    label = Resources2.GetMessage01();
                }
                else if (type == StringResolver.ResolveString(-815922567))
                {
                    label = Resources2.GetMessage36();
                }
                else if (type == StringResolver.ResolveString(-815922575))
                {
                    label = Resources2.GetMessage37();
                }
            }
            return label;
        }

        /// <summary>
        /// Parses the text as an integer and appends one resolved fragment for each set bit, from 1
        /// through 64 in ascending order. It then removes the final character of the joined text.
        /// For example, "5" sets bits 1 and 4, so the bit-1 and bit-4 fragments are joined and then
        /// shortened by one character. Non-numeric text, or a value with only higher bits such as
        /// 128, yields an empty string. Exceptions are swallowed.
        /// </summary>
        private static string DescribePermissions(string value)
        {
            string result = string.Empty;
            try
            {
                int flags;
                if (int.TryParse(value, out flags))
                {
                    if ((flags & 1) != 0)
                    {
                        result += StringResolver.ResolveString(-815922586);
                    }
                    if ((flags & 2) != 0)
                    {
                        result += StringResolver.ResolveString(-815922599);
                    }
                    if ((flags & 4) != 0)
                    {
                        result += StringResolver.ResolveString(-815922616);
                    }
                    if ((flags & 8) != 0)
                    {
                        result += StringResolver.ResolveString(-815922632);
                    }
                    if ((flags & 16) != 0)
                    {
                        result += StringResolver.ResolveString(-815922650);
                    }
                    if ((flags & 32) != 0)
                    {
                        result += StringResolver.ResolveString(-815922665);
                    }
                    if ((flags & 64) != 0)
                    {
                        result += StringResolver.ResolveString(-815922682);
                    }
                    if (!string.IsNullOrEmpty(result))
                    {
                        result = result.Remove(result.Length - 1);
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Null, DBNull or empty input keeps the current local time; otherwise the text is parsed
        /// with one resolved format. The result is printed with another resolved format. A parse or
        /// format failure leaves the result empty instead of falling back to the current time.
        /// </summary>
        private static string FormatDateOrNow(object value)
        {
            string strTemp = string.Empty;
            DateTime dTemp = DateTime.Now;
            try
            {
                if (value != null && value != DBNull.Value && value.ToString().Length != 0)
                {
                    dTemp = ParseDateExact(value.ToString(), StringResolver.ResolveString(-815922705));
                }

                strTemp = dTemp.ToString(StringResolver.ResolveString(-815922697), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
            }
            return strTemp;
        }

        /// <summary>
        /// Input equal to one resolved value returns empty at once; anything else must parse
        /// exactly. Empty text, which is what DBNull.ToString gives, fails the parse, and a null
        /// argument throws inside the try. In both cases the result is an empty string.
        /// </summary>
        private static string FormatDateOrEmpty(string value)
        {
            string strTemp = string.Empty;
            DateTime dTemp = DateTime.Now;
            try
            {
                if (value.Equals(StringResolver.ResolveString(-815922722)))
                {
                    return string.Empty;
                }
                dTemp = ParseDateExact(value, StringResolver.ResolveString(-815922705));
                strTemp = dTemp.ToString(StringResolver.ResolveString(-815922697), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
            }
            return strTemp;
        }

        /// <summary>
        /// Five-character input is prefixed with a resolved string before parsing. Input equal to
        /// that prefix alone is replaced by a fixed resolved time. Both paths parse with the same
        /// time format and print with a display format. Null or unparsable input returns an empty
        /// string.
        /// </summary>
        private static string FormatTimeValue(string value)
        {
            DateTime dTemp = DateTime.Now;
            try
            {
                if (value.Length == 5)
                {
                    value = StringResolver.ResolveString(-815913155) + value;
                }
                if (value.Equals(StringResolver.ResolveString(-815913155)))
                {
                    dTemp = ParseDateExact(StringResolver.ResolveString(-815922735), StringResolver.ResolveString(-815922750));
                    return dTemp.ToString(StringResolver.ResolveString(-815922761), CultureInfo.CurrentCulture);
                }
                dTemp = ParseDateExact(value.ToString(), StringResolver.ResolveString(-815922750));
                return dTemp.ToString(StringResolver.ResolveString(-815922761), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Input equal to the same resolved prefix used by FormatTimeValue gives an empty string.
        /// Other input is parsed and printed like FormatTimeValue, but without padding
        /// five-character values. Failures also give an empty string.
        /// </summary>
        private static string FormatTimeOrEmpty(string value)
        {
            DateTime dTemp = DateTime.Now;
            try
            {
                if (value.Equals(StringResolver.ResolveString(-815913155)))
                {
                    return string.Empty;
                }
                dTemp = ParseDateExact(value.ToString(), StringResolver.ResolveString(-815922750));
                return dTemp.ToString(StringResolver.ResolveString(-815922761), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
        #endregion

        #region public class Credential

        /// <summary>
        /// Collects credential rows for one server. isInvalid and invalid gather newline-separated
        /// errors from the whole run, while each Details item carries its own error state.
        /// </summary>
        public class Credential
        {
            Info serverInfo;

            public bool isInvalid;
            public string invalid = string.Empty;

            public Credential(Info info)
            {
                serverInfo = info;

                isInvalid = false;
                invalid = string.Empty;
            }

            /// <summary>
            /// Only MSSQL2005, which covers every major version of 9 or higher, runs the query.
            /// MSSQL2000 and Other get an empty list without touching the connection.
            /// </summary>
            public List<Details> GetDetails()
            {
                if (serverInfo.ServerType != ServerType.MSSQL2005)
                {
                    return EmptyDetails();
                }
                else
                {
                    return ReadDetails();
                }
            }

            private List<Details> EmptyDetails()
            {
                return new List<Details>();
            }

            /// <summary>
            /// Runs the credential query on MainConnection through the shared cmd and MainReader,
            /// making one Details per row. Each item's path is the server name, a resolved segment
            /// and the credential name. The first exception stops reading, and any remaining rows
            /// are not returned. A row that was being built when it failed is still added, marked
            /// invalid, so callers can see which item broke.
            /// </summary>
            private List<Details> ReadDetails()
            {
                List<Details> credentialDetails = new List<Details>();
                string strQuery = string.Empty;
                Details credentialDetail = null;

                string path_temp = serverInfo.Server + StringResolver.ResolveString(-815911353);
                string path_temp2 = path_temp;

                try
                {
                    if (serverInfo.MainReader != null)
                    {
                        serverInfo.MainReader.Close();
                    }
                    if (serverInfo.VersionReader != null)
                    {
                        serverInfo.VersionReader.Close();
                    }

                    strQuery = StringResolver.ResolveString(-815911384);

                    serverInfo.cmd = new SqlCommand(strQuery, serverInfo.MainConnection);
                    serverInfo.cmd.CommandTimeout = 600;
                    serverInfo.MainReader = serverInfo.cmd.ExecuteReader(CommandBehavior.Default);

                    string query = strQuery;
                    while (serverInfo.MainReader.Read())
                    {
                        // strQuery holds the query text only while a row is in progress, or during
                        // ExecuteReader. If Read itself fails after a completed row, it is empty,
                        // so the logged query is blank.
                        strQuery = query;
                        credentialDetail = new Details();
                        credentialDetail.server = serverInfo.Server;

                        credentialDetail.name = serverInfo.MainReader["name"].ToString();
                        path_temp2 = path_temp + credentialDetail.name;
                        // Omitted rows are dropped before any further column is read; nulling the
                        // row keeps the catch block from adding a skipped item.
                        if (serverInfo.omitStore.PathOmit(path_temp2))
                        {
                            credentialDetail = null;
                            continue;
                        }
                        credentialDetail.path = path_temp2;
                        credentialDetail.credential_id = serverInfo.MainReader["credential_id"].ToString();
                        credentialDetail.credential_identity = serverInfo.MainReader["credential_identity"].ToString();
                        credentialDetail.modify_date = SQLSnapshot.Info.FormatDateValue(serverInfo.MainReader["modify_date"]);
                        credentialDetail.create_date = SQLSnapshot.Info.FormatDateValue(serverInfo.MainReader["create_date"]);

                        strQuery = "";
                        credentialDetails.Add(credentialDetail);
                        // Clearing the reference after adding keeps the catch block from adding a
                        // completed row a second time.
                        credentialDetail = null;
                    }
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    invalid = invalid + (invalid.Length == 0 ? string.Empty : Environment.NewLine) + SQLSnapshot.Info.LogAndFormatError(e, strQuery, StringResolver.ResolveString(-815910299), serverInfo.Server, StringResolver.ResolveString(-815913111));

                    if (credentialDetail != null)
                    {
                        credentialDetail.isInvalid = true;
                        credentialDetail.invalid = SQLSnapshot.Info.FormatErrorStamp(e);
                        credentialDetails.Add(credentialDetail);
                    }
                }
                // These reader closes sit after the try rather than in a finally; they run unless
                // LogAndFormatError throws.
                if (serverInfo.MainReader != null)
                {
                    serverInfo.MainReader.Close();
                }
                if (serverInfo.VersionReader != null)
                {
                    serverInfo.VersionReader.Close();
                }

                return credentialDetails;
            }
            /// <summary>
            /// One credential row. The column values are copied as text, and the dates are already
            /// formatted by FormatDateValue or empty. isInvalid and invalid are set only for a row
            /// that failed while being read.
            /// </summary>
            public class Details
            {
                public bool isInvalid;
                public DetailsType detailsType = DetailsType.Credential;
                public string path = string.Empty;
                public string invalid = string.Empty;

                public string server = string.Empty;
                public string name = string.Empty;
                public string credential_id = string.Empty;
                public string credential_identity = string.Empty;
                public string create_date = string.Empty;
                public string modify_date = string.Empty;

            }
        }
        #endregion

        #region public class Database

        public partial class Database
        {
            Info serverInfo;

            /// <summary>
            /// Set on any query or per-database failure; invalid accumulates one formatted error
            /// per failure, separated by newlines.
            /// </summary>
            public bool isInvalid;
            public string invalid = string.Empty;

            public Database(Info info)
            {
                serverInfo = info;
            }

            /// <summary>
            /// Lists databases with a query chosen by ServerType, so DetectServerVersion must have
            /// run first. It passes the list, the "server\DATABASES\" prefix and each name to
            /// ReadDatabase. Failures for one row are caught inside the loop, so one bad database
            /// does not stop the rest. A failure of the query itself is caught outside it, and the
            /// readers are closed in a finally on every path.
            /// </summary>
            public List<Details> GetDetails()
            {
                List<Details> _Details = new List<Details>();
                string strQuery = string.Empty;

                string path_temp = serverInfo.Server + @"\DATABASES\";
                try
                {
                    if (serverInfo.MainReader != null)
                    {
                        serverInfo.MainReader.Close();
                    }
                    if (serverInfo.VersionReader != null)
                    {
                        serverInfo.VersionReader.Close();
                    }

                    strQuery = DatabaseManagment.ScriptsDB.GetDatabases(serverInfo.ServerType);

                    serverInfo.cmd = new SqlCommand(strQuery, serverInfo.MainConnection);
                    serverInfo.cmd.CommandTimeout = 600;
                    serverInfo.MainReader = serverInfo.cmd.ExecuteReader(CommandBehavior.Default);

                    while (serverInfo.MainReader.Read())
                    {
                        string database_name = string.Empty;
                        try
                        {
                            database_name = serverInfo.MainReader["Name"].ToString();
                            ReadDatabase(_Details, path_temp, database_name);
                        }
                        catch (Exception e2)
                        {
                            isInvalid = true;
                            // The error title is the database name, or a resolved fallback when
                            // the failure happened before the name was read.
                            invalid = invalid + (invalid.Length == 0 ? string.Empty : Environment.NewLine) + SQLSnapshot.Info.LogAndFormatError(e2, strQuery, StringResolver.ResolveString(-815909235), serverInfo.Server, string.IsNullOrEmpty(database_name) ? StringResolver.ResolveString(-815913111) : database_name);
                        }
                    }
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    invalid = invalid + (invalid.Length == 0 ? string.Empty : Environment.NewLine) + SQLSnapshot.Info.LogAndFormatError(e, strQuery, StringResolver.ResolveString(-815909235), serverInfo.Server, StringResolver.ResolveString(-815913111));
                }
                finally
                {
                    if (serverInfo.MainReader != null)
                    {
                        serverInfo.MainReader.Close();
                    }
                    if (serverInfo.VersionReader != null)
                    {
                        serverInfo.VersionReader.Close();
                    }
                }

                return _Details;
            }
        }
        #endregion
    }
    #endregion
}
