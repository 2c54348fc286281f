/*
 * Implements ISnapshotRowQuery by returning two SnapshotItem entries. The first is for the
 * instance, and its connection value is a field taken from conStr. The second is named from
 * another field of conStr. dbName is not used.
 */
using System.Collections.Generic;

/// <summary>
/// Builds an entry for the instance and one for the dependent object
/// </summary>
internal sealed class DependentEntryBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string instName, string dbName, string conStr)
    {
        List<SnapshotItem> result = new List<SnapshotItem>();
        // When the extracted field is null or empty, the whole conStr becomes the connection
        // value.
        string connection = TextParser.ExtractFirstField(conStr, StringResolver.ResolveString(-815893763));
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

        // There is no fallback here, so an empty dependentName is concatenated as is. This entry
        // uses the five-argument SnapshotItem form, which passes no connection value.
        string dependentName = TextParser.ExtractFirstField(conStr, StringResolver.ResolveString(-815908963));
        result.Add(new SnapshotItem(
            StringResolver.ResolveString(-815893947) + dependentName + StringResolver.ResolveString(-815909080),
            instName + StringResolver.ResolveString(-815916724) + dependentName,
            dependentName,
            StringResolver.ResolveString(-815908335),
            StringResolver.ResolveString(-815909501)));
        return result;
    }
}
