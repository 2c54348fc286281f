using System.IO;
using System.Reflection;
using System.Text;
using EllaVanLib;
using SQLCRLib;
using SQLCRLib.SQLSnapshot;

namespace DBBuilder
{
    /// <summary>
    /// Appends collected column details to an unsorted snapshot dump, one record a line:
    /// path#field~value#... with the path and values escaped.
    /// </summary>
    public class SqlDumper
    {
        private readonly string dumpFileName;

        public SqlDumper(string dumpFileName)
        {
            this.dumpFileName = dumpFileName;
        }

        public void SaveDump(Info.DBColumns.Details details)
        {
            StringBuilder record = new StringBuilder(AD_Utils.EscapeString(details.path, true)).Append(Globals.DUMP_DELIM_FIELD);
            foreach (FieldInfo field in typeof(Info.DBColumns.Details).GetFields())
            {
                record.Append(field.Name).Append(Globals.DUMP_DELIM_FIELDNAME);
                record.Append(AD_Utils.EscapeString(field.GetValue(details).ToString(), true)).Append(Globals.DUMP_DELIM_FIELD);
            }
            File.AppendAllText(dumpFileName, record.AppendLine().ToString(), Globals.EncodingDumpFileNosrt);
        }
    }
}
