using System.Collections.Generic;

/// <summary>
/// Switch-on-string maps of the node builders and the exporter: null until first use, then built
/// once by their callers.
/// </summary>
internal static class StringSwitchMaps
{
    /// <summary>
    /// Lower-case object type to node builder index.
    /// </summary>
    internal static Dictionary<string, int> NodeBuilderIndexes;

    /// <summary>
    /// Object type to exporter row handler index.
    /// </summary>
    internal static Dictionary<string, int> ObjectTypeIndexes;

    /// <summary>
    /// Trace event class to exporter event handler index.
    /// </summary>
    internal static Dictionary<string, int> EventClassIndexes;
}
