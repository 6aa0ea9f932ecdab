using System.Collections.Generic;
using UnityEngine;

public class PlayData : SavableSingleton<PlayData>
{
    /// <summary>
    /// One record per stage: level, stage number and stars.
    /// </summary>
    public struct Stage
    {
        int level;
        int stage;
        int star;
    }

    public string playerName = string.Empty;
    public int experience;
    public List<Stage> stages = new List<Stage>();
}
