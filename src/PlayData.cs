/*
 * Saved player record holding a name, experience, and the star count earned per level and stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayData : SavableSingleton<PlayData>
{
    [System.Serializable]
    public struct Stage
    {
        public int level;
        public int stage;
        public int star;
    }

    public string playerName = string.Empty;
    public int experience;
    public List<Stage> stages = new List<Stage>();
}
