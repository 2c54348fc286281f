/*
 * Returns one SnapshotItem for the instance, built the same way as the first entry of
 * DependentEntryBuilder. Its connection is a field taken from conStr, or the whole conStr when
 * that field is null or empty. dbName is not used.
 */
using System.Collections.Generic;

/// <summary>
/// Builds a single entry for the instance
/// </summary>
internal sealed class PlainEntryBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string instName, string dbName, string conStr)
    {
        List<SnapshotItem> result = new List<SnapshotItem>();
        string connection = TextParser.ExtractFirstField(conStr, StringResolver.ResolveString(-815893763));
        // The fallback means the entry's connection is empty only when conStr itself is empty.
        if (string.IsNullOrEmpty(connection))
        {
            connection = conStr;
        }
        result.Add(new SnapshotItem(StringResolver.ResolveString(-815893797),
            instName + StringResolver.ResolveString(-815893819),
            StringResolver.ResolveString(-815909396),
            StringResolver.ResolveString(-815907859),
            StringResolver.ResolveString(-815909137),
            connection));
        return result;
    }
}
