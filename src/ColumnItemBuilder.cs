/*
 * Wraps a column in a single SnapshotItem whose title, path and owner all embed the item name,
 * keeping the raw definition as its script so HasScript is true whenever the definition is
 * non-empty.
 */
using System.Collections.Generic;

internal sealed class ColumnItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();

        detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + itemName + StringResolver.ResolveString(-815893682), itemName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815893689), definition));
        return detailsCollection;
    }
}
