/*
 * Builds at most one SnapshotItem from fields read out of conStr. A kind field selects one of two
 * object-specific shapes, and each shape combines dbName and the object name into a query text and
 * a path under the instance. Any other kind yields a database-level entry, unless the upper-cased
 * conStr contains a given marker, in which case the list comes back empty.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Builds entries depending on the kind of the object
/// </summary>
internal sealed class MultiEntryBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string instName, string dbName, string conStr)
    {
        List<SnapshotItem> result = new List<SnapshotItem>();
        // The connection is put together from two extracted fields placed between resolved
        // literals. Unlike PlainEntryBuilder, it never falls back to the whole conStr.
        string connection = StringResolver.ResolveString(-815908934)
            + TextParser.ExtractFirstField(conStr, StringResolver.ResolveString(-815908963))
            + StringResolver.ResolveString(-815908977)
            + TextParser.ExtractFirstField(conStr, StringResolver.ResolveString(-815908985));
        string objectKind = TextParser.ExtractFirstField(conStr, StringResolver.ResolveString(-815909002));
        string objectName = TextParser.ExtractFirstField(conStr, StringResolver.ResolveString(-815909022));

        // The kind is compared ordinally and ignores case. Equals is called on objectKind, so a
        // null kind would throw here.
        if (objectKind.Equals(StringResolver.ResolveString(-815909042), StringComparison.OrdinalIgnoreCase))
        {
            // Both object branches build the query from the same prefix and suffix pieces. They
            // differ only in the middle literal and in the fourth SnapshotItem argument.
            string query = StringResolver.ResolveString(-815909051) + dbName
                + StringResolver.ResolveString(-815909061) + objectName
                + StringResolver.ResolveString(-815909080);
            string path = instName + StringResolver.ResolveString(-815909088) + dbName
                + StringResolver.ResolveString(-815909106) + objectName
                + StringResolver.ResolveString(-815908918);
            result.Add(new SnapshotItem(query, path, objectName,
                StringResolver.ResolveString(-815909124),
                StringResolver.ResolveString(-815909137),
                connection));
        }
        else if (objectKind.Equals(StringResolver.ResolveString(-815909154), StringComparison.OrdinalIgnoreCase))
        {
            string query = StringResolver.ResolveString(-815909051) + dbName
                + StringResolver.ResolveString(-815909165) + objectName
                + StringResolver.ResolveString(-815909080);
            // Unlike the first branch, this path ends with objectName and has no trailing literal.
            string path = instName + StringResolver.ResolveString(-815909088) + dbName
                + StringResolver.ResolveString(-815909183) + objectName;
            result.Add(new SnapshotItem(query, path, objectName,
                StringResolver.ResolveString(-815909210),
                StringResolver.ResolveString(-815909137),
                connection));
        }
        else if (!conStr.ToUpper().Contains(StringResolver.ResolveString(-815909221)))
        {
            // This entry is reached only when the kind matched neither literal. conStr is
            // upper-cased before the Contains test, so the marker is searched for in an upper-case
            // copy.
            result.Add(new SnapshotItem(
                StringResolver.ResolveString(-815909051) + dbName + StringResolver.ResolveString(-815909080),
                instName + StringResolver.ResolveString(-815909088) + dbName,
                dbName,
                StringResolver.ResolveString(-815909235),
                StringResolver.ResolveString(-815909137),
                connection));
        }
        // The list is empty when the marker was found and the kind matched neither literal.
        return result;
    }
}
