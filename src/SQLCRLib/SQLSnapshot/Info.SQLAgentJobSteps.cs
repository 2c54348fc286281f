using System.Collections.Generic;

namespace SQLCRLib.SQLSnapshot
{
    public partial class Info
    {
        public partial class SQLAgentJobSteps
        {
            private Info snapshotInfo;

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
        }
    }
}
