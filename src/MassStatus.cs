/// <summary>
/// マスの状態
/// </summary>
public enum MassStatus
{
    /// <summary>
    /// None is the default that BlockObject and BlockMassObject start from.
    /// </summary>
    None = 0,
    Single = 1,
    Overlap = 2,
    Inbox = 3,
    TouchInbox = 4,
}
