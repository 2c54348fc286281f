/*
 * Applies the same row shape and status rule as ProcedureItemBuilder: one row titled and pathed by
 * the item name, with a status picked by the last positions of two markers in the definition.
 */
using System.Collections.Generic;

internal sealed class ProgramItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> collDetails = new List<SnapshotItem>();
        // A definition holding only the second marker gives -1 < its index, so the first status
        // applies.
        string status = definition.LastIndexOf(StringResolver.ResolveString(-815909319)) < definition.LastIndexOf(StringResolver.ResolveString(-815909334)) ? StringResolver.ResolveString(-815909372) : StringResolver.ResolveString(-815909348);

        collDetails.Add(new SnapshotItem(
            StringResolver.ResolveString(-815909051) + itemName + StringResolver.ResolveString(-815909080),
            parentPath + StringResolver.ResolveString(-815909088) + itemName,
            itemName,
            StringResolver.ResolveString(-815909235),
            StringResolver.ResolveString(-815909137),
            status));

        return collDetails;
    }
}
