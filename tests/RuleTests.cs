// The rules, branches and error paths that the jobs rest on.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every helper called here without a qualifier (OpenStage, Grip, Drag, Mouse, Run, Pointer,
/// Filled, Log and the rest) comes from Play. Static state such as PlayerPrefs and GlobalParams is
/// set directly before the scene that reads it starts.
/// </summary>
public class RuleTests : Play
{
    [Fact]
    public void BlocksThatDoNotFitSlideBack()
    {
        OpenStage(1, 1);
        var domino = Grip(2).transform.parent.GetComponent<BlockObject>();
        // The domino's start position is kept so the slide-back can be checked as an exact match,
        // not just as "somewhere off the box".
        var field = domino.transform.position;
        // Outside the box: the right cell would stand past the last column.
        Drag(2, 4, 0);
        Run("wait 0.3");
        // No cell counts after the refused drop.
        Assert.Equal(0, Filled);
        Assert.Equal(field, domino.transform.position);
        // Over a filled cell: the overlap sprite shows while it is held there.
        Drag(8, 0, 0);
        Mouse("down", Grip(2).transform.position);
        Mouse("move", Pointer(2, 0, 0));
        Run("wait 0.2");
        // The sprite is read while the button is still down, because the overlap look only holds
        // during the drag.
        Assert.Equal("2_image_overlap", domino.GetComponent<SpriteRenderer>().sprite.name);
        Mouse("up", Pointer(2, 0, 0));
        Run("wait 0.3");
        // The 3 cells are block 8's from the earlier drag: the domino was refused and is back in
        // Field status.
        Assert.Equal(3, Filled);
        Assert.Equal(BlockObject.Status.Field, domino.currentStatus);
        // Two cells on one box cell: dropped while it still grows, both cells lie over box cell 3.
        var between = Pointer(2, 3, 0) - new Vector3(0.28f, 0);
        Mouse("down", Grip(2).transform.position);
        // The three moves come with no wait and are followed at once by the release, so the drop
        // lands before the grow step finishes.
        Mouse("move", between);
        Mouse("move", between);
        Mouse("move", between);
        Mouse("up", between);
        Run("wait 0.3");
        Assert.Equal(3, Filled);
        Assert.Equal(BlockObject.Status.Field, domino.currentStatus);
        // Held across filled cell (1,0) and free cell (1,1), then moved below them: (1,0) is left and (1,1) now counts.
        Mouse("down", Grip(2).transform.position);
        Run("wait 0.2");
        // Raised 0.34 so its cells lie across the filled cell and the free one; the second move
        // lowers it 0.26 below the target.
        Mouse("move", Pointer(2, 1, 1) + new Vector3(0, 0.34f));
        Run("wait 0.1");
        Mouse("move", Pointer(2, 1, 1) - new Vector3(0, 0.26f));
        Run("wait 0.2");
        Mouse("up", Pointer(2, 1, 1) - new Vector3(0, 0.26f));
        Run("wait 0.1");
        // 5 is block 8's three cells plus both of the domino's cells.
        Assert.Equal(5, Filled);
    }

    [Theory]
    [InlineData(1, 0, 2, 2)]
    [InlineData(2, 0, 1, 1)]
    [InlineData(1, 3, 2, 3)]
    public void StarsFallWithHintsUsedAndOnlyABetterResultIsSaved(int hints, int saved, int stars, int savedAfter)
    {
        // The stored result and the running total are set together, so the save check compares
        // against the same starting value.
        PlayerPrefs.SetInt("LEVEL_1_1_KEY", saved);
        GlobalParams.TotalGetStars = saved;
        OpenStage(1, 1);
        // Each hint is paid for through the movie-ad button. Per the rows, 1 hint leaves 2 stars
        // and 2 hints leave 1. In the last row, 2 stars do not replace the 3 already saved.
        for (int i = 0; i < hints; i++) Run("click HintButton", "click MovieAdButton");
        Clear(1, 1);
        Run("wait 1.5");
        // An earned star is at scale 0.9 and an unearned one at 0, compared to three decimal
        // places.
        for (int i = 1; i <= 3; i++) Assert.Equal(i <= stars ? 0.9f : 0f, GameObject.Find("icon_star_on_" + i).transform.localScale.x, 3);
        Assert.Equal(savedAfter, PlayerPrefs.GetInt("LEVEL_1_1_KEY"));
        Assert.Equal(savedAfter, GlobalParams.TotalGetStars);
    }

    [Theory]
    [InlineData(5, 5, 8, "1 / 2")]
    [InlineData(1, 20, 21, "2 / 2")]
    public void StageListOpensThreePastTheHighestStarredAndStartsOnThePageOfTheFirstWithoutStars(int from, int to, int lastOpen, string page)
    {
        // Each stage from `from` to `to` gets one star. lastOpen is `to` + 3, so 5 starred stages
        // open up to stage 8. With 1–20 starred, the list stops at 21. The page is the one holding
        // the first stage without stars: stage 1 on page 1, stage 21 on page 2.
        for (int stage = from; stage <= to; stage++) PlayerPrefs.SetInt("LEVEL_1_" + stage + "_KEY", 1);
        StageSelectManager.LevelNumber = 1;
        Start("StageSelect");
        Assert.Equal(page, Find<Text>("StageNumberText").text);
        for (int stage = 1; stage <= 21; stage++)
        {
            Assert.Equal(stage > lastOpen, GameObject.Find("button" + stage).transform.Find("LockImage").GetComponent<Image>().enabled);
        }
    }

    [Fact]
    public void StagePagesSlideToTheNextAndBack()
    {
        StageSelectManager.LevelNumber = 1;
        Start("StageSelect");
        Run("click StageNextButton", "wait 0.5");
        Assert.Equal("2 / 2", Find<Text>("StageNumberText").text);
        // After Next, StageBase sits 640 left of its start at 1216. Back returns it there.
        Assert.Equal(1216f - 640f, GameObject.Find("StageBase").transform.localPosition.x, 3);
        Assert.Equal(2.4f, GameObject.Find("button21").transform.localScale.x);
        Assert.Equal(0f, GameObject.Find("button1").transform.localScale.x);
        Run("click StageBackButton", "wait 0.5");
        Assert.Equal("1 / 2", Find<Text>("StageNumberText").text);
        Assert.Equal(1216f, GameObject.Find("StageBase").transform.localPosition.x, 3);
    }

    [Theory]
    [InlineData(29, false, false)]
    [InlineData(30, false, true)]
    [InlineData(0, true, true)]
    public void SuperOpensWithThirtyStarsOnHardOrItsReleaseFlag(int stars, bool released, bool opens)
    {
        // Stage n of level 3 gets clamp(stars − 3(n−1), 0, 3) stars. For 29, stages 1–9 get 3 each
        // (27) and stage 10 gets 2. For 30, all ten get 3.
        for (int stage = 1; stage <= 10; stage++) PlayerPrefs.SetInt("LEVEL_3_" + stage + "_KEY", Math.Clamp(stars - 3 * (stage - 1), 0, 3));
        if (released) PlayerPrefs.SetInt(GlobalParams.SUPER_RELEASE_KEY, 1);
        Start("Difficult");
        Run("click SuperButton", "wait 0.1");
        Assert.Equal(opens ? "StageSelect" : "Difficult", Engine.SceneName);
        // The popup gives the shortfall, for example 30 − 29 = 1.
        if (!opens) Assert.Equal(30 - stars + "個", Find<Text>("popup_text3").text);
    }

    [Theory]
    [InlineData(2, 5, false, false)]
    [InlineData(3, 4, false, false)]
    [InlineData(6, 5, false, false)]
    [InlineData(4, 5, true, false)]
    [InlineData(5, 5, false, true)]
    public void ReviewDialogShowsOnceForLevelsThreeToFiveFromStageFiveOutsideCamouflage(int level, int stage, bool camouflage, bool shown)
    {
        GlobalParams.IsCamouflage = camouflage;
        OpenResult(level, stage);
        Assert.Equal(shown, Find<Image>("base_popup").enabled);
        // Restarting the Result scene must not show the dialog again.
        Start("Result");
        Assert.False(Find<Image>("base_popup").enabled);
    }

    [Fact]
    public void NextAfterTheLevelsLastStageOpensTheDifficultyScreen()
    {
        OpenResult(1, 21);
        Run("wait 0.1", "click NextButton", "wait 1");
        Assert.Equal("Difficult", Engine.SceneName);
    }

    [Fact]
    public void CsvReadingDropsEmptyFieldsAndTheStageScreensSkipHeaderAndBlankRows()
    {
        // "1,,0" loses its empty middle field, the blank line gives an empty row, and the trailing
        // newline adds no row.
        Assert.Equal(new[] { new[] { "1", "0" }, new string[0], new[] { "1", "1" } }, Utility.CsvBlockRead("1,,0\n\n1,1\n"));
        GlobalParams.StageDatas.Clear();
        // StageDatas keeps the header and blank rows (3 entries). MaxStage of 1 shows that
        // StageSelect skips both of them.
        Utility.CsvRead("Stage,Num\n\n1,1,2\n");
        Assert.Equal(3, GlobalParams.StageDatas.Count);
        StageSelectManager.LevelNumber = 1;
        Start("StageSelect");
        Assert.Equal(1, StageSelectManager.MaxStage);
    }

    [Fact]
    public void GodTouchPhasesFollowTheMouseButton()
    {
        Assert.Equal(GodPhase.None, GodTouch.GetPhase());
        Assert.Equal(Vector3.zero, GodTouch.GetPosition());
        Engine.SetMouse(new Vector3(10, 20), true);
        Assert.Equal(GodPhase.Began, GodTouch.GetPhase());
        // A step is needed before the next press reads as Moved. The delta is (15−10, 30−20) = (5,
        // 10).
        Engine.Step();
        Engine.SetMouse(new Vector3(15, 30), true);
        Assert.Equal(GodPhase.Moved, GodTouch.GetPhase());
        Assert.Equal(new Vector3(5, 10), GodTouch.GetDeltaPosition());
        Engine.SetMouse(new Vector3(15, 30), false);
        Assert.Equal(GodPhase.Ended, GodTouch.GetPhase());
        Assert.Equal(new Vector3(15, 30), GodTouch.GetPosition());
    }

    [Fact]
    public void LaunchFallsBackOnAReplyOtherThan200AndReadsAGoodReply()
    {
        // The server folder starts empty, so every request in the first launch is answered with
        // 404.
        var server = Directory.CreateTempSubdirectory().FullName;
        void Launch()
        {
            Engine.SetServer(server);
            GlobalParams.StageDatas.Clear();
            Start("Splash");
            Run("wait 2");
            Assert.Equal("Title", Engine.SceneName);
        }

        Launch();
        // 82 entries are the data the launch falls back on after the 404s.
        Assert.Equal(82, GlobalParams.StageDatas.Count);
        // The server folder now holds the files the game asked for.
        foreach (Match asked in Regex.Matches(Log, @"GET \S+?//[^/]+/(\S+) -> 404"))
        {
            var file = Path.Combine(server, asked.Groups[1].Value);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // JSON requests get both flags set; every other file gets a one-row stage CSV.
            File.WriteAllText(file, file.EndsWith(".json") ? "{\"camouflage\": true, \"ranking\": true}" : "Stage,Num\n1,1,2,0\n");
        }
        // The engine is reset but the server folder is kept, so the second launch reads the
        // written files.
        Engine.Reset();
        Launch();
        // 2 entries are the CSV header plus its single row.
        Assert.Equal(2, GlobalParams.StageDatas.Count);
    }
}
