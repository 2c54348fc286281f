namespace SQLCRLib
{
    /// <summary>
    /// Holds parameters needed to retrieve report from inner memory.
    /// </summary>
    public class SessionReportRunnerInnerData
    {
        // Specifies type of report content.
        private readonly ReportContentType contentType;
        // Specifies type of report result.
        private readonly SQLCRLib.ServerSessions.Version1.ReportResultType resultType;

        /// <summary>
        /// Storage constructor. Initialization of type of report result and content type.
        /// </summary>
        /// <param name="resultType">Type of report result.</param>
        /// <param name="contentType">Type of report content.</param>
        public SessionReportRunnerInnerData(SQLCRLib.ServerSessions.Version1.ReportResultType resultType, ReportContentType contentType)
        {
            // Both values are set only here and never change after construction.
            this.resultType = resultType;
            this.contentType = contentType;
        }

        /// <summary>
        /// Type of report content.
        /// </summary>
        public ReportContentType ContentType
        {
            get { return contentType; }
        }

        /// <summary>
        /// Type of report result.
        /// </summary>
        public SQLCRLib.ServerSessions.Version1.ReportResultType ResultType
        {
            get { return resultType; }
        }
    }
}
