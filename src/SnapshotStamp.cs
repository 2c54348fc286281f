using System;

/// <summary>
/// Immutable record of a label, a detail string and a capture time; the constructor takes the time
/// second, between label and detail.
/// </summary>
internal sealed class SnapshotStamp
{
    private readonly string _label;
    private readonly string _detail;
    private readonly DateTime _capturedAt;

    public SnapshotStamp(string label, DateTime capturedAt, string detail)
    {
        _label = label;
        _detail = detail;
        _capturedAt = capturedAt;
    }

    public string GetLabel()
    {
        return _label;
    }

    public string GetDetail()
    {
        return _detail;
    }

    public DateTime GetCapturedAt()
    {
        return _capturedAt;
    }
}
