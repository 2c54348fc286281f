/// <summary>
/// Immutable row of six strings set once by the constructor and exposed through getters, with only
/// the script optional.
/// </summary>
internal sealed class SnapshotItem
{
    private readonly string _title;
    private readonly string _kind;
    private readonly string _owner;
    private readonly string _category;
    private readonly string _path;
    private readonly string _script;

    /// <summary>
    /// Parameters run title, path, owner, category, kind, script, an order unlike the fields and
    /// getters, and the builders pass them by position.
    /// </summary>
    public SnapshotItem(string title, string path, string owner, string category, string kind, string script = null)
    {
        _title = title;
        _path = path;
        _owner = owner;
        _category = category;
        _kind = kind;
        _script = script;
    }

    public string GetScript()
    {
        return _script;
    }

    public string GetKind()
    {
        return _kind;
    }

    public string GetCategory()
    {
        return _category;
    }

    public string GetOwner()
    {
        return _owner;
    }

    public string GetPath()
    {
        return _path;
    }

    public string GetTitle()
    {
        return _title;
    }

    /// <summary>
    /// Returns false for both null and empty scripts, so rows built without a script argument
    /// report none.
    /// </summary>
    public bool HasScript()
    {
        return !string.IsNullOrEmpty(GetScript());
    }
}
