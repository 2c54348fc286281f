/*
 * Builds one database row from a name extracted out of the definition; no script is passed, so
 * HasScript is false for this row.
 */
using System.Collections.Generic;

internal sealed class DatabaseItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        // A missing key yields an empty name, and the row is still added with empty name segments
        // in its title, path and owner.
        string databaseName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893725));

        detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893743) + databaseName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815916122) + databaseName, databaseName, StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909501)));

        return detailsCollection;
    }
}
