/*
 * Collects the SQL Agent job steps of one server for a snapshot as Details records that hold every
 * column as text. GetDetails reads only from MSSQL2005 servers. ReadJobSteps runs the step query
 * on the shared Info connection and closes the shared readers both before the query and after it,
 * on success or failure. Each row gets a report path under the server's SQLAgent\Steps branch, and
 * rows whose path the omit store rejects are left out. A failure marks this object invalid with a
 * logged message, and a row caught half-filled is still returned, marked invalid with an error
 * stamp.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;

using EllaVanLib;
using EllaVanLib.DataBase.SQLCR;
using ICSharpCode.SharpZipLib.Zip;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public partial class SQLAgentJobSteps
        {
            /// <summary>
            /// Shared snapshot state: ReadJobSteps replaces its cmd and MainReader and closes both
            /// of its readers.
            /// </summary>
            private Info snapshotInfo;

            /// <summary>
            /// Set by ReadJobSteps when the query or a row read throws; invalid then holds the
            /// logged messages, one per line.
            /// </summary>
            public bool isInvalid;
            public string invalid = string.Empty;

            public SQLAgentJobSteps(Info info)
            {
                snapshotInfo = info;
                isInvalid = false;
                invalid = string.Empty;
            }

            /// <summary>
            /// Job steps are read only from MSSQL2005 servers; other server types give an empty
            /// list and no error.
            /// </summary>
            public List<Details> GetDetails()
            {
                if (snapshotInfo.ServerType != ServerType.MSSQL2005)
                    return new List<Details>();
                return ReadJobSteps();
            }

            /// <summary>
            /// One job step row. Every value is the ToString text of its column, so a database null
            /// becomes an empty string. isInvalid and invalid are set only on the row that was
            /// being filled when reading failed.
            /// </summary>
            public class Details
            {
                public bool isInvalid = false;
                public DetailsType detailsType = DetailsType.SQLAgent_Job_Step;
                public string path = string.Empty;
                public string invalid = string.Empty;
                public string server = string.Empty;
                public string job_name = string.Empty;
                public string step_id = string.Empty;
                public string name = string.Empty;
                public string subsystem = string.Empty;
                public string cmdexec_success_code = string.Empty;
                public string on_success_action = string.Empty;
                public string on_fail_action = string.Empty;
                public string retry_attempts = string.Empty;
                public string retry_interval = string.Empty;
                public string output_file_name = string.Empty;
                public string step_uid = string.Empty;
            }

            private List<Details> ReadJobSteps()
            {
                List<Details> detailString = new List<Details>();

                string sqlQuery = string.Empty;
                Details detail = null;
                // Base of every step path: for server SRV, job Nightly and step Backup, the row
                // path becomes SRV\SQLAgent\Steps\Nightly\Backup.
                string pathForReport = snapshotInfo.Server + @"\SQLAgent\Steps\";
                string path = pathForReport;

                string charFix = " 'resolve Encoding'";
                try
                {
                    // Any reader left open by an earlier read is closed before a new reader is
                    // opened on MainConnection.
                    if (snapshotInfo.MainReader != null)
                        snapshotInfo.MainReader.Close();
                    if (snapshotInfo.VersionReader != null)
                        snapshotInfo.VersionReader.Close();

                    // The query text depends on the server type, and the command is stored on the
                    // shared Info and given 600 seconds to run.
                    sqlQuery = SQLCRLib.DatabaseManagment.ScriptsDB.GetSQLAgentJobSteps(snapshotInfo.ServerType);
                    snapshotInfo.cmd = new SqlCommand(sqlQuery, snapshotInfo.MainConnection);
                    snapshotInfo.cmd.CommandTimeout = 600;


                    snapshotInfo.MainReader = snapshotInfo.cmd.ExecuteReader(CommandBehavior.Default);
                    while (snapshotInfo.MainReader.Read())
                    {
                        detail = new Details();
                        detail.server = snapshotInfo.Server;
                        detail.job_name = snapshotInfo.MainReader["job_name"].ToString();
                        detail.name = snapshotInfo.MainReader["name"].ToString();
                        // Only the job and step names are read before the omit check, because the
                        // path is built from them; the other columns are read only for rows that
                        // are kept.
                        path = pathForReport + detail.job_name + @"\" + detail.name;
                        if (!snapshotInfo.omitStore.PathOmit(path))
                        {
                            detail.path = path;
                            detail.step_id = snapshotInfo.MainReader["step_id"].ToString();
                            detail.subsystem = snapshotInfo.MainReader["subsystem"].ToString();
                            detail.cmdexec_success_code = snapshotInfo.MainReader["cmdexec_success_code"].ToString();
                            detail.on_success_action = snapshotInfo.MainReader["on_success_action"].ToString();
                            detail.on_fail_action = snapshotInfo.MainReader["on_fail_action"].ToString();
                            detail.retry_attempts = snapshotInfo.MainReader["retry_attempts"].ToString();
                            detail.retry_interval = snapshotInfo.MainReader["retry_interval"].ToString();
                            detail.output_file_name = snapshotInfo.MainReader["output_file_name"].ToString();
                            detail.step_uid = snapshotInfo.MainReader["step_uid"].ToString();
                            sqlQuery = charFix;
                            detailString.Add(detail);
                        }
                        // Cleared after each row, so the catch block sees only a row still being
                        // filled and never adds an omitted row or a stored row a second time.
                        detail = null;
                    }
                }
                catch (Exception e)
                {
                    isInvalid = true;
                    // Messages are joined with line breaks, and the first is added without a
                    // leading one.
                    invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + Info.LogAndFormatError(e, sqlQuery, "SQLAgentJobSteps", snapshotInfo.Server, charFix);
                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(e);
                        detailString.Add(detail);
                    }
                }
                // Reached after success and after a caught failure, so the readers never stay
                // open; MainReader keeps pointing at the closed reader.
                if (snapshotInfo.MainReader != null)
                    snapshotInfo.MainReader.Close();
                if (snapshotInfo.VersionReader != null)
                    snapshotInfo.VersionReader.Close();

                return detailString;
            }
        }
    }
}
