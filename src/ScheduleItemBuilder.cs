/*
 * Derives server, primary and secondary names from the definition and emits server-level and
 * name-level rows. With no primary name a single fixed server row results; otherwise a row for the
 * primary name comes first, then the server row with a different kind, then a row for the
 * secondary name if one is present. The name rows share their prefix, separator and category with
 * DatabaseItemBuilder's row.
 */
using System.Collections.Generic;

internal sealed class ScheduleItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        string server = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893763));
        string secondaryName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893725));
        string primaryName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815893779));

        if (string.IsNullOrEmpty(primaryName))
        {
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893797), parentPath + StringResolver.ResolveString(-815893819), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909137), server));
        }
        else
        {
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893743) + primaryName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815916122) + primaryName, primaryName, StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909501)));
            // This server row matches the one ServerItemBuilder emits, including its kind and
            // server script.
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893797), parentPath + StringResolver.ResolveString(-815893819), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909487), server));

            if (!string.IsNullOrEmpty(secondaryName))
            {
                // The secondary row gets the server as script, unlike the primary row above, which
                // has none.
                detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893743) + secondaryName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815916122) + secondaryName, secondaryName, StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909487), server));
            }
        }

       return detailsCollection;
    }
}
