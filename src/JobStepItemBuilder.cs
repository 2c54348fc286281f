/*
 * Emits two rows for one job step that match in title, path, owner, category and server script and
 * differ only in kind, so the returned list always holds two entries with the same path.
 */
using System.Collections.Generic;

internal sealed class JobStepItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        // There is no empty-name branch here, unlike AgentJobItemBuilder: an empty step name still
        // yields both rows, with the path ending at the separator.
        string stepName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893844));
        string server = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893763));

        detailsCollection.Add(new SnapshotItem(SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job + StringResolver.ResolveString(-815893861) + SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job_Step + StringResolver.ResolveString(-815909435) + stepName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815893871) + stepName, stepName, StringResolver.ResolveString(-815908155), StringResolver.ResolveString(-815909501), server));
        detailsCollection.Add(new SnapshotItem(SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job + StringResolver.ResolveString(-815893861) + SQLCRLib.SQLSnapshot.DetailsType.SQLAgent_Job_Step + StringResolver.ResolveString(-815909435) + stepName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815893871) + stepName, stepName, StringResolver.ResolveString(-815908155), StringResolver.ResolveString(-815909137), server));

        return detailsCollection;
    }
}
