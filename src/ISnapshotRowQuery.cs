/*
 * Contract for building a list of snapshot items from a path, a name and a server.
 */
using System.Collections.Generic;

internal interface ISnapshotRowQuery
{
    List<SnapshotItem> BuildEntries(string path, string name, string server);
}
