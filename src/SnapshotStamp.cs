using System;

/// <summary>
/// Holds a label, a detail and a capture time; the constructor takes the time second but it is
/// returned by its own getter.
/// </summary>
internal sealed class SnapshotStamp
{
    private readonly string _objectPath;
    private readonly string _objectType;
    private readonly DateTime serverName;

    public SnapshotStamp(string objectPath, DateTime serverName, string objectType)
    {
        _objectPath = objectPath;
        _objectType = objectType;
        this.serverName = serverName;
    }

    public string GetLabel()
    {
        return _objectPath;
    }

    public string GetDetail()
    {
        return _objectType;
    }

    public DateTime GetCapturedAt()
    {
        return serverName;
    }
}
