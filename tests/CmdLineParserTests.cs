using SQLCRLib;
using SQLCRLib.ServerSessions.Version1;
using Xunit;

namespace SQLCRLib.Tests
{
    public class CmdLineParserTests
    {
        [Fact]
        public void ParseParams_InlineLine_FillsTaskInfo()
        {
            CTaskInfo ti = new CTaskInfo();

            bool ok = CmdLineParser.ParseParams("-SMTP_SRV=mail.local;-SMTP_SRV_Port=2525;-savePath=C%3a%5crepo", ref ti);

            Assert.True(ok);
            Assert.Equal("mail.local", ti.SmtpServer);
            Assert.Equal(2525, ti.SmtpPort);
            Assert.Equal(@"C:\repo", ti.LocalSavePath);
        }
    }
}
