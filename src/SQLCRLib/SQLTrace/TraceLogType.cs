/*
 * Declares three trace log kinds: all entries, filtered entries and statements.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SQLCRLib.SQLTrace
{
    public enum TraceLogType
    {
        All,
        Filtered,
        Stmt
    }
}
