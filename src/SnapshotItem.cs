/// <summary>
/// Immutable report entry. The constructor arguments map in order to title, path, owner, category
/// and kind, with the optional last one as script.
/// </summary>
internal sealed class SnapshotItem
{
    private readonly string _dataSourceReference;
    private readonly string _objectPath;
    private readonly string _objectName;
    private readonly string _objectType;
    private readonly string _parentPath;
    private readonly string serverName;

    public SnapshotItem(string dataSourceReference, string parentPath, string objectName, string objectType, string objectPath, string serverName = null)
    {
        _dataSourceReference = dataSourceReference;
        _parentPath = parentPath;
        _objectName = objectName;
        _objectType = objectType;
        _objectPath = objectPath;
        this.serverName = serverName;
    }

    public string GetScript()
    {
        return serverName;
    }

    public string GetKind()
    {
        return _objectPath;
    }

    public string GetCategory()
    {
        return _objectType;
    }

    public string GetOwner()
    {
        return _objectName;
    }

    public string GetPath()
    {
        return _parentPath;
    }

    public string GetTitle()
    {
        return _dataSourceReference;
    }

    /// <summary>
    /// Null and empty scripts both count as having no script.
    /// </summary>
    public bool HasScript()
    {
        return !string.IsNullOrEmpty(GetScript());
    }
}
