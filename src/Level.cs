/// <summary>
/// 難易度
/// </summary>
public enum Level
{
    /// <summary>
    /// BoxModel casts the level number (0 to 6) straight into this enum.
    /// </summary>
    easy = 0,
    normal = 1,
    hard = 2,
    super = 3,
    special = 4,
    god = 5,
    ultimate = 6,
}
