/*
 * Tests for CmdLineParser.ParseParams, which fills a CTaskInfo from a ';'-separated list of
 * -name=value items and returns false at the first bad item.
 */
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

            // A list value such as SRVL=a;b runs on until the next dash item, and an empty value
            // is allowed. savePath is URL-decoded, so C%3a%5crepo becomes C:\repo.
            bool ok = CmdLineParser.ParseParams(" -SMTP_SRV=mail.local;-SMTP_SRV_Port=2525;-SMTP_Pass=;-SRVL=a;b;-adminsList=x@l;y@l;-savePath=C%3a%5crepo ", ref ti);

            Assert.True(ok);
            Assert.Equal(new[] { "a", "b" }, ti.ServerList.ToArray());
            Assert.Equal(new object[] { "x@l", "y@l" }, ti.lstAdminAddrs.ToArray());
            Assert.Equal("mail.local", ti.SmtpServer);
            Assert.Equal(2525, ti.SmtpPort);
            Assert.Equal(string.Empty, ti.SmtpPass);
            Assert.Equal(@"C:\repo", ti.LocalSavePath);
        }

        [Fact]
        public void ParseParams_BadItem_StopsThereAndKeepsEarlierItems()
        {
            CTaskInfo noDash = new CTaskInfo();
            CTaskInfo unknown = new CTaskInfo();
            CTaskInfo noValue = new CTaskInfo();

            Assert.False(CmdLineParser.ParseParams("SMTP_User=b;-SMTP_Pass=c", ref noDash));
            // Parsing stops at the unknown item, so the SMTP_SRV value set before it is kept.
            Assert.False(CmdLineParser.ParseParams("-SMTP_SRV=a;-nope=1", ref unknown));
            Assert.False(CmdLineParser.ParseParams("-SMTP_SRV", ref noValue));

            Assert.Equal(string.Empty, noDash.SmtpPass);
            Assert.Equal("a", unknown.SmtpServer);
        }

        [Fact]
        public void ParseParams_FullEditionOptions_AreIgnoredInTheFreeEdition()
        {
            CTaskInfo ti = new CTaskInfo();

            // These options parse without error but leave the defaults in place: history off, 24
            // months, saving to the database on.
            Assert.True(CmdLineParser.ParseParams("-storeOn=true;-storeMonths=3;-SaveToDB=false", ref ti));

            Assert.False(ti.bSaveHistory);
            Assert.Equal(24, ti.iMonthsToSave);
            Assert.True(ti.bSaveToDB);
        }
    }
}
