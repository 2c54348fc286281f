/*
 * Extracts a login name from the definition and returns it as a single row with no script; title,
 * path and owner all carry that name, which is empty when the key is absent.
 */
using System.Collections.Generic;

internal sealed class LoginItemBuilder : ISnapshotRowQuery
{
    public List<SnapshotItem> BuildEntries(string parentPath, string itemName, string definition)
    {
        List<SnapshotItem> detailsCollection = new List<SnapshotItem>();
        string loginName = TextParser.ExtractFirstField(definition, StringResolver.ResolveString(-815894095));

        detailsCollection.Add(new SnapshotItem(StringResolver.ResolveString(-815893947) + loginName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815916724) + loginName, loginName, StringResolver.ResolveString(-815908335), StringResolver.ResolveString(-815909501)));
        return detailsCollection;
    }
}
