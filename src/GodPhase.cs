/// <summary>
/// タッチの状態
/// </summary>
public enum GodPhase
{
    /// <summary>
    /// -1 means no touch; the other values start at 0.
    /// </summary>
    None = -1,
    Began = 0,
    Moved = 1,
    Stationary = 2,
    Ended = 3,
    Canceled = 4,
}
