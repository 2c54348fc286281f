/*
 * Always emits a schema row whose script is the extracted database name, or the whole definition
 * when that field is missing. When a server name is also found, three more rows follow: a row
 * shaped like LoginItemBuilder's for that name, the schema row again with another kind, and a
 * server row carrying the database name as its script.
 */
using System.Collections.Generic;

internal sealed class SchemaItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();

        string dbname = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815894009));
        if (string.IsNullOrEmpty(dbname))
        {
            // Falling back to the full definition keeps the script non-empty whenever the
            // definition itself is non-empty.
            dbname = definition;
        }

        detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815894029), parentPath + StringResolver.ResolveString(-815894064), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908335), StringResolver.ResolveString(-815909137), dbname));
        string serverName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893779));
        if (!string.IsNullOrEmpty(serverName))
        {
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893947) + serverName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815916724) + serverName, serverName, StringResolver.ResolveString(-815908335), StringResolver.ResolveString(-815909501)));
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815894029), parentPath + StringResolver.ResolveString(-815894064), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908335), StringResolver.ResolveString(-815909487), dbname));
            // Same title, path, owner and category as ServerItemBuilder's row, but with a
            // different kind and the database name as script.
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893797), parentPath + StringResolver.ResolveString(-815893819), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909137), dbname));
        }
        
        return detailsCollection;
    }
}
