/*
 * Returns one SnapshotItem for the instance, with instName as both its path and its name, conStr
 * passed on unchanged as the connection, and dbName ignored.
 */
using System.Collections.Generic;

/// <summary>
/// Builds a single entry named after the instance
/// </summary>
internal sealed class FallbackEntryBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string instName, string dbName, string conStr)
    {
        List<SnapshotItem> result = new List<SnapshotItem>();
        result.Add(new SnapshotItem(
            StringResolver.ResolveString(-815893704) + instName + StringResolver.ResolveString(-815909080),
            instName,
            instName,
            StringResolver.ResolveString(-815909649),
            StringResolver.ResolveString(-815909137),
            conStr));
        return result;
    }
}
