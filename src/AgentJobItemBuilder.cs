/*
 * Turns one agent-job definition string into snapshot rows. It pulls step, server and job values
 * out of the text with TextParser.ExtractFirstField, then emits one to three SnapshotItem rows
 * whose titles and paths are resolved label strings joined onto the parent path. Every row carries
 * the server value as its script. Without a step name only the job-level row is produced; with
 * one, a step row and the job-level row follow, plus a row for the named job when a job name is
 * also present.
 */
using System.Collections.Generic;

internal sealed class AgentJobItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        // ExtractFirstField returns an empty string, never null, when a key is missing, so the
        // emptiness tests below are the only check needed on these values.
        string stepName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893844));
        string server = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893763));
        string jobName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893725));

        // No step name: only the job-level row is emitted, with the fixed placeholder owner; its
        // kind differs from the one the same row gets in the branch below.
        if (string.IsNullOrEmpty(stepName))
        {
            detailsCollection.Add(new SnapshotItem(SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job + StringResolver.ResolveString(-815893861) + SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job_Step + StringResolver.ResolveString(-815893861), parentPath + StringResolver.ResolveString(-815893901), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908155), StringResolver.ResolveString(-815909137), server));
        }
        else
        {
            detailsCollection.Add(new SnapshotItem(SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job + StringResolver.ResolveString(-815893861) + SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job_Step + StringResolver.ResolveString(-815909435) + stepName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815893871) + stepName, stepName, StringResolver.ResolveString(-815908155), StringResolver.ResolveString(-815909501), server));
            detailsCollection.Add(new SnapshotItem(SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job + StringResolver.ResolveString(-815893861) + SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job_Step + StringResolver.ResolveString(-815893861), parentPath + StringResolver.ResolveString(-815893901), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908155), StringResolver.ResolveString(-815909487), server));

            // Rows are appended in step, job-level, named-job order, and the returned list keeps
            // that order.
            if (!string.IsNullOrEmpty(jobName))
            {
                detailsCollection.Add(new SnapshotItem(SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job + StringResolver.ResolveString(-815909435) + jobName + StringResolver.ResolveString(-815909080) + SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job_Step + StringResolver.ResolveString(-815893861), parentPath + StringResolver.ResolveString(-815916122) + jobName + StringResolver.ResolveString(-815893934), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908155), StringResolver.ResolveString(-815909487), server));
            }
        }

        return detailsCollection;
    }
}
