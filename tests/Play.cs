// Test helpers: a clean engine for each test, host's scenes and commands, and a stage's blocks
// dragged into the box as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
    readonly StringWriter log = new StringWriter();

    /// <summary>A clean engine; the game's static fields live on as in one run, so what the tests rely on is set here.</summary>
    protected Play()
    {
        Engine.Reset();
        Engine.Log = log.WriteLine;
        Engine.SetScreen(750, 1334);
        Scenes.Register();
        foreach (var field in typeof(IronSourceEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) field.SetValue(null, null);
        GlobalParams.StageDatas.Clear();
        Utility.CsvRead(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/csv/stagedata.csv")));
        GlobalParams.IsCamouflage = GlobalParams.isRanking = false;
    }

    protected string Log => log.ToString();

    protected static void Start(string scene) => Commands.Start(scene);

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Commands.Run(command);
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static AudioSource Bgm => UnityEngine.Object.FindObjectsOfType<AudioSource>().First(a => a.loop);

    protected static AudioSource Se => UnityEngine.Object.FindObjectsOfType<AudioSource>().First(a => !a.loop);

    protected static BlockObject[] Blocks => UnityEngine.Object.FindObjectsOfType<BlockObject>();

    protected static int Filled => BoxModel.Instance.BoxFieldData.Cast<int>().Sum();

    protected static void Mouse(string command, Vector3 world)
    {
        var screen = Camera.main.WorldToScreenPoint(world);
        Run(FormattableString.Invariant($"{command} {screen.x} {screen.y}"));
    }

    /// <summary>The puzzle for that stage, with the ad SDK initialised as at launch.</summary>
    protected static void OpenStage(int level, int stage)
    {
        SingletonMonoBehaviour<AdManager>.Instance.Init();
        GameManager.StageLevel = level;
        GameManager.StageNumber = stage;
        Start("game");
        Run("wait 0.1");
    }

    /// <summary>The result screen after clearing that stage; level 1 has 21 stages.</summary>
    protected static void OpenResult(int level, int stage)
    {
        ResultManager.CurrentLevel = GameManager.StageLevel = level;
        ResultManager.CurrentStage = GameManager.StageNumber = stage;
        StageSelectManager.MaxStage = 21;
        Start("Result");
    }

    protected static List<string[]> Shape(int type) =>
        Utility.CsvBlockRead(Resources.Load<TextAsset>("csv/" + type + "_data").text);

    /// <summary>A cell of a field block of that type that no other block covers, so a press there picks that block.</summary>
    protected static BlockMassObject Grip(int type) =>
        UnityEngine.Object.FindObjectsOfType<BlockMassObject>().FirstOrDefault(m =>
            m.transform.parent.GetComponent<BlockObject>().currentStatus == BlockObject.Status.Field &&
            m.transform.parent.GetComponent<SpriteRenderer>().sprite.name == type + "_image" &&
            Physics2D.OverlapPoint(m.transform.position, 512).transform.parent == m.transform.parent);

    /// <summary>Where a block of that type sits when its shape's top-left is on the box cell (col, row).</summary>
    protected static Vector3 Place(int type, int col, int row)
    {
        var shape = Shape(type);
        return BoxModel.Instance.GetLeftTopMassPos() + new Vector3(0.56f * (col + (shape[0].Length - 1) / 2f), -0.56f * (row + (shape.Count - 1) / 2f));
    }

    /// <summary>The pointer that holds a block of that type at that place: the held block sits above it by half its height plus 0.3.</summary>
    protected static Vector3 Pointer(int type, int col, int row) => Place(type, col, row) - new Vector3(0, Shape(type).Count * 0.28f + 0.3f);

    /// <summary>Drags a field block of that type and drops it with its shape's top-left on the box cell (col, row).</summary>
    protected static void Drag(int type, int col, int row)
    {
        Mouse("down", Grip(type).transform.position);
        Run("wait 0.2");
        Mouse("move", Pointer(type, col, row));
        Run("wait 0.2");
        Mouse("up", Pointer(type, col, row));
        Run("wait 0.1");
    }

    /// <summary>Each block of the stage with the box column and row of its shape's top-left, from one tiling of the box.</summary>
    protected static List<(int type, int col, int row)> Solve(int level, int stage)
    {
        var data = GlobalParams.StageDatas.First(d => d[0] == level.ToString() && d[1] == stage.ToString());
        var types = data.Skip(2).Take(13).Select(int.Parse).TakeWhile(t => t != 0).ToList();
        int cols = new[] { 5, 5, 6, 6, 7, 8, 8 }[level - 1], rows = new[] { 4, 5, 5, 6, 6, 6, 6 }[level - 1];
        var filled = new bool[cols, rows];
        var placed = new List<(int, int, int)>();

        bool Fits(List<string[]> shape, int x, int y, bool value)
        {
            for (int r = 0; r < shape.Count; r++)
                for (int c = 0; c < shape[r].Length; c++)
                    if (shape[r][c] == "1" && (x + c < 0 || x + c >= cols || y + r >= rows || filled[x + c, y + r] == value)) return false;
            return true;
        }

        void Mark(List<string[]> shape, int x, int y, bool value)
        {
            for (int r = 0; r < shape.Count; r++)
                for (int c = 0; c < shape[r].Length; c++)
                    if (shape[r][c] == "1") filled[x + c, y + r] = value;
        }

        bool Tile()
        {
            int cell = Enumerable.Range(0, cols * rows).FirstOrDefault(i => !filled[i % cols, i / cols], -1);
            if (cell < 0) return true;
            foreach (var type in types.Distinct().ToList())
            {
                var shape = Shape(type);
                int x = cell % cols - Array.IndexOf(shape[0], "1"), y = cell / cols;
                if (!Fits(shape, x, y, true)) continue;
                Mark(shape, x, y, true);
                types.Remove(type);
                placed.Add((type, x, y));
                if (Tile()) return true;
                placed.RemoveAt(placed.Count - 1);
                types.Add(type);
                Mark(shape, x, y, false);
            }
            return false;
        }

        Assert.True(Tile());
        return placed;
    }

    /// <summary>Drags every block of the stage into the box, uncovered ones first.</summary>
    protected static void Clear(int level, int stage)
    {
        var placements = Solve(level, stage);
        while (placements.Count > 0)
        {
            var next = placements.First(p => Grip(p.type) != null);
            Drag(next.type, next.col, next.row);
            placements.Remove(next);
        }
    }
}
