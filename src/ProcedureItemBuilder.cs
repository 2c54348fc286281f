/*
 * Produces one row for a procedure whose script is one of two status strings, chosen by where two
 * markers last occur in the definition.
 */
using System.Collections.Generic;

internal sealed class ProcedureItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        // If the first marker's last occurrence precedes the second's, e.g. at 10 versus 40, the
        // first status is picked; if both are absent, -1 < -1 is false and the second status is
        // used.
        string status = definition.LastIndexOf(StringResolver.ResolveString(-815909319)) < definition.LastIndexOf(StringResolver.ResolveString(-815909334)) ? StringResolver.ResolveString(-815909372) : StringResolver.ResolveString(-815909348);

        detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + itemName, itemName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), status));

        return detailsCollection;
    }
}
