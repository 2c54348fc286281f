/*
 * Classifies one object by a kind field read from its definition and returns at most one row. Each
 * of two recognised kinds gets its own child-row shape, any other kind gets a plain item row, and
 * a definition containing a marker string gets an empty list. Every row carries as its script a
 * label composed from two other definition fields. TableItemBuilder uses the same branching and
 * differs only in how that label is built.
 */
using System;
using System.Collections.Generic;

internal sealed class ModeItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        // Both fields are concatenated even when empty, so a definition lacking them still gives a
        // label made only of the fixed pieces.
        string name = StringResolver.ResolveString(-815908934) + TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815908963)) + StringResolver.ResolveString(-815908977) + TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815908985));
        string objectKind = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815909002));
        string childName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815909022));

        // objectKind is never null because ExtractField starts from string.Empty, so Equals cannot
        // throw; the comparison ignores case.
        if (objectKind.Equals(StringResolver.ResolveString(-815909042), StringComparison.OrdinalIgnoreCase))
        {
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + itemName + StringResolver.ResolveString(-815909061) + childName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + itemName + StringResolver.ResolveString(-815909106) + childName + StringResolver.ResolveString(-815908918), childName, StringResolver.ResolveString(-815909124), StringResolver.ResolveString(-815909137), name));
        }
        else if (objectKind.Equals(StringResolver.ResolveString(-815909154), StringComparison.OrdinalIgnoreCase))
        {
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + itemName + StringResolver.ResolveString(-815909165) + childName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + itemName + StringResolver.ResolveString(-815909183) + childName, childName, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909137), name));
        }
        else if (!definition.ToUpper().Contains(StringResolver.ResolveString(-815909221)))
        {
            detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + itemName, itemName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), name));
        }

        return detailsCollection;
    }
}
