/*
 * Returns a single server row with a fixed title, a path made of the parent path plus a fixed
 * suffix, and the extracted server value, possibly empty, as its script.
 */
using System.Collections.Generic;

internal sealed class ServerItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        string server = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893763));
        detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893797), parentPath + StringResolver.ResolveString(-815893819), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909487), server));
        return detailsCollection;
    }
}
