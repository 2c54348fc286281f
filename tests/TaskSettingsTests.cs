/*
 * Checks how CTaskInfo handles its server list: duplicates are matched without regard to case, and
 * so are the names to remove. Also checks the default DML rules from both config versions and the
 * text each produces.
 */
using System.Collections.Generic;
using SQLCRLib.ServerSessions.Version1;
using Xunit;

namespace SQLCRLib.Tests
{
    public class TaskSettingsTests
    {
        [Fact]
        public void ServerList_DropsCaseDuplicatesAndRemovesOddServers()
        {
            CTaskInfo ti = new CTaskInfo();
            ti.ServerList.AddRange(new[] { "SRV1", "srv1", "SRV2", "Srv3" });

            // The first spelling of a duplicate is the one kept.
            Assert.Equal(new[] { "SRV1", "SRV2", "Srv3" }, ti.GetServerList());
            // Removal ignores case: "SRV3" removes "Srv3", and "srv1" removes both spellings of
            // SRV1 from ServerList.
            ti.RemoveOddServers(new List<string> { "srv1", "SRV3" });
            Assert.Equal(new[] { "SRV2" }, ti.ServerList);
        }

        [Fact]
        public void DefaultDMLRules_IncludeAllThenExclude()
        {
            List<DMLRule> rules = DMLConfig.GetDefaultRules();

            Assert.Equal("[Include]:[*][*][*][*]", rules[0].ToString());
            Assert.StartsWith("[Exclude]:[*][", rules[1].ToString());
            // Version0 rules print as tab-separated fields in parentheses, while Version1 rules
            // print as bracketed fields.
            Assert.Equal("(Exclude\tALL\tSSDB\tALL\tALL)", ServerSessions.Version0.DMLConfig.GetDefaultRules()[1].ToString());
        }
    }
}
