// One short test for each job of the game, through the real scenes host builds and its commands.
using System.Linq;
using GodTouches;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Play base constructor runs before each test: it resets the engine, re-reads the stage table
/// and clears the ad event handlers. The assembly turns off test parallelization, so the game's
/// static fields never see two tests at once.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void LaunchSchedulesNotificationsInitialisesAdsReadsBundledDataAndFadesToTitle()
    {
        // Play's constructor already filled the stage table. Emptying it here means the count of
        // 82 checked below can only come from what the Splash scene reads on its own.
        GlobalParams.StageDatas.Clear();
        // Mute is saved before launch, so the mute check below shows that launch reads the saved
        // flag.
        PlayerPrefs.SetInt(PrefsManager.SOUND_MUTE_KEY, 1);
        Start("Splash");
        Run("wait 2");
        Assert.Equal(60, Application.targetFrameRate);
        // 86400 s is one day and 259200 s is three days.
        Assert.Contains("[Notification] in 86400 s", Log);
        Assert.Contains("[Notification] in 259200 s", Log);
        Assert.True(SoundManager.Instance.volume.mute);
        Assert.Contains("[IronSource] init", Log);
        Assert.Equal(82, GlobalParams.StageDatas.Count);
        // Play's constructor sets the ranking flag to false, and launch is expected to leave it
        // false.
        Assert.False(GlobalParams.isRanking);
        Assert.Equal("Title", Engine.SceneName);
    }

    [Fact]
    public void TitleRequestsAdsPlaysBgmShowsRankAndStartOpensDifficulty()
    {
        // The saved rank is expected as the text's content even though its image and text stay
        // disabled while ranking is off.
        PlayerPrefs.SetInt("Rank", 7);
        Start("Title");
        Run("wait 0.1");
        Assert.Contains("[IronSource] loadBanner BANNER BOTTOM", Log);
        Assert.False(Find<Image>("rank_image").enabled);
        Assert.False(Find<Text>("stagerankText").enabled);
        Assert.Equal("7", Find<Text>("stagerankText").text);
        Assert.Equal("bgm_game", Bgm.clip.name);
        Assert.True(Bgm.isPlaying);
        Run("click StartButton", "wait 0.1");
        Assert.Equal("Difficult", Engine.SceneName);
    }

    [Fact]
    public void SoundButtonFlipsAndSavesMute()
    {
        Start("Title");
        // Each click flips the flag. The first click takes it from its unset 0 to 1 and shows the
        // off sprite, and the second click reverses both.
        Run("click SoundButton", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt(PrefsManager.SOUND_MUTE_KEY));
        Assert.True(Bgm.mute);
        Assert.Equal("btn_sound_off", Find<Image>("SoundButton").sprite.name);
        Run("click SoundButton", "wait 0.1");
        Assert.False(Bgm.mute);
        Assert.Equal("btn_sound_on", Find<Image>("SoundButton").sprite.name);
    }

    [Fact]
    public void LeaderboardButtonIsHiddenAndShowsTheLeaderboard()
    {
        Start("Title");
        Run("wait 0.1");
        Assert.False(Find<Image>("GameCenterButton").enabled);
        Assert.False(Find<Button>("GameCenterButton").enabled);
        // The button is hidden and disabled, so OnClick is called directly. The stub Social logs
        // instead of showing a board.
        Find<GameCenterButton>("GameCenterButton").OnClick();
        Assert.Contains("[Social] the leaderboard UI would show", Log);
    }

    [Fact]
    public void DifficultyScreenCountsStarsOffsetsOnceAndGraysLockedLevels()
    {
        // With 3 stars on level 1 stage 1 and 2 on level 2 stage 4, the totals expected below are
        // 3 of 63 (21 stages × 3) and 2 of 30 (10 stages × 3).
        PlayerPrefs.SetInt("LEVEL_1_1_KEY", 3);
        PlayerPrefs.SetInt("LEVEL_2_4_KEY", 2);
        PlayerPrefs.SetInt(GlobalParams.SPECIAL_RELEASE_KEY, 1);
        Start("Difficult");
        // The scene is started twice, and the offsets below must still be the single running sum
        // 0, 21, 31, …, 71 (21 stages, then 10 for each later level), not added twice.
        Start("Difficult");
        Run("wait 0.1");
        Assert.Equal("3/63", Find<Text>("EasyStarText").text);
        Assert.Equal("2/30", Find<Text>("NormalStarText").text);
        Assert.Equal(new[] { 0, 21, 31, 41, 51, 61, 71 }, GlobalParams.BaseStageNum);
        // Only the Special lock was released, so its gray cover stays off while Super and Ultimate
        // stay grayed.
        Assert.True(Find<Image>("SuperGrayImage").enabled);
        Assert.False(Find<Image>("SpecialGrayImage").enabled);
        Assert.True(Find<Image>("UltimateGrayImage").enabled);
    }

    [Fact]
    public void LockedDifficultyShowsMissingStarsUntilATapAndOpenOnesShowTheirStages()
    {
        Start("Difficult");
        // Super is locked, so the popup names the level to play (HARD) and the stars needed (30)
        // instead of opening stages.
        Run("wait 0.1", "click SuperButton");
        Assert.True(Find<Image>("base_popup").enabled);
        Assert.Equal("HARDで", Find<Text>("popup_text1").text);
        Assert.Equal("30個", Find<Text>("popup_text3").text);
        // A tap anywhere on the screen closes the popup.
        Run("down 10 10", "up 10 10");
        Assert.False(Find<Image>("base_popup").enabled);
        Assert.False(Find<Text>("popup_text5").enabled);
        Run("click HardButton", "wait 0.1");
        Assert.Equal("StageSelect", Engine.SceneName);
        // Hard is expected to open stage select with level number 3.
        Assert.Equal(3, StageSelectManager.LevelNumber);
        Start("Difficult");
        Run("click BackButton", "wait 0.1");
        Assert.Equal("Title", Engine.SceneName);
    }

    [Fact]
    public void StageListShowsStarsNumbersWithOffsetAndLocks()
    {
        // Two stars on level 2 stage 2: button2 shows 2 + 21 (the level 2 offset) = 23, with its
        // second star on and its third off.
        PlayerPrefs.SetInt("LEVEL_2_2_KEY", 2);
        Start("Difficult");
        Run("wait 0.1", "click NormalButton", "wait 0.1");
        var button = GameObject.Find("button2").transform;
        Assert.Equal("23", button.Find("StageNumberText").GetComponent<Text>().text);
        Assert.Equal("icon_star_on", button.Find("Star2").GetComponent<Image>().sprite.name);
        Assert.Equal("icon_star_off", button.Find("Star3").GetComponent<Image>().sprite.name);
        Assert.False(GameObject.Find("button5").transform.Find("LockImage").GetComponent<Image>().enabled);
        // The lock images are expected to be off up to button5 and on from button6.
        Assert.True(GameObject.Find("button6").transform.Find("LockImage").GetComponent<Image>().enabled);
        Assert.Equal("1 / 1", Find<Text>("StageNumberText").text);
        Run("click BackButton", "wait 0.1");
        Assert.Equal("Difficult", Engine.SceneName);
    }

    [Fact]
    public void OpenStageStartsThePuzzleAndLockedOneDoesNothing()
    {
        // Stage select needs a level number, since no difficulty screen ran first.
        StageSelectManager.LevelNumber = 1;
        Start("StageSelect");
        // button4 is locked, so after the wait the scene has not changed.
        Run("click button4", "wait 1");
        Assert.Equal("StageSelect", Engine.SceneName);
        Run("click button2", "wait 1.2");
        Assert.Equal("game", Engine.SceneName);
        Assert.Equal(2, GameManager.StageNumber);
        Assert.Equal(1, GameManager.StageLevel);
        Assert.Equal("STAGE2", Find<Text>("StageNumberText").text);
    }

    [Fact]
    public void DraggedBlockGrowsFitsSnapsAndFreesItsCellsWhenLifted()
    {
        // Level 1's box is 5 columns by 4 rows, matching Solve's table in Play.
        OpenStage(1, 1);
        Assert.Equal(7, Blocks.Length);
        Assert.Equal(new[] { 5, 4 }, new[] { BoxModel.Instance.BoxFieldData.GetLength(0), BoxModel.Instance.BoxFieldData.GetLength(1) });
        // Grip picks a cell that no other block covers, so the press lifts the type 8 block and
        // not one lying over it.
        var block = Grip(8).transform.parent;
        var field = block.position;
        Mouse("down", Grip(8).transform.position);
        Mouse("move", Pointer(8, 0, 0));
        Run("wait 0.2");
        // While held, the block is expected to grow to a 0.8 scale and change to its imageset
        // sprite.
        Assert.Equal(0.8f, block.localScale.x, 3);
        Assert.Equal("8_imageset", block.GetComponent<SpriteRenderer>().sprite.name);
        Mouse("up", Pointer(8, 0, 0));
        Run("wait 0.1");
        // On release the block snaps so that its shape's top-left sits on box cell (0, 0). Its
        // cells then sum to 3 in the box data.
        Assert.Equal(Place(8, 0, 0).x, block.position.x, 3);
        Assert.Equal(3, Filled);
        Assert.Equal("se_put", Se.clip.name);
        // A press on the box's top-left cell lifts the placed block and frees its cells at once.
        Mouse("down", BoxModel.Instance.GetLeftTopMassPos());
        Assert.Equal(0, Filled);
        // Dropping outside the box, below it at y = -3, sends the block back to its start position
        // on the field after 0.3 s.
        Mouse("move", new Vector3(0, -3));
        Mouse("up", new Vector3(0, -3));
        Run("wait 0.3");
        Assert.Equal((Vector2)field, (Vector2)block.position);
        Assert.Equal(BlockObject.Status.Field, block.GetComponent<BlockObject>().currentStatus);
    }

    [Fact]
    public void FilledBoxShowsClearPopupSavesStarsAndATapOpensResult()
    {
        // One star is already saved. Clearing with 3 stars should add only the difference to the
        // total: 1 + (3 − 1) = 3.
        PlayerPrefs.SetInt("LEVEL_1_1_KEY", 1);
        GlobalParams.TotalGetStars = 1;
        OpenStage(1, 1);
        Clear(1, 1);
        Run("wait 1.5");
        Assert.True(Find<SpriteRenderer>("screenshot").enabled);
        Assert.True(Find<Text>("clear_text").enabled);
        Assert.Equal(0.9f, GameObject.Find("icon_star_on_3").transform.localScale.x, 3);
        Assert.Equal(3, PlayerPrefs.GetInt("LEVEL_1_1_KEY"));
        Assert.Equal(3, GlobalParams.TotalGetStars);
        Run("down 10 10", "up 10 10", "wait 1");
        Assert.Equal("Result", Engine.SceneName);
    }

    [Fact]
    public void HintShowsTheNextBlockAtItsPlaceAfterTheVideoAndClosingGivesTouchesBack()
    {
        OpenStage(1, 1);
        // The hint button first opens the video ad dialog. Only after the video does the hint
        // appear.
        Run("click HintButton");
        Assert.True(GameManager.Instance.IsShowMovieAdDialog);
        Run("click MovieAdButton", "wait 0.1");
        var hint = GameObject.Find("HintObject(Clone)");
        Assert.Equal("15_image", hint.GetComponent<SpriteRenderer>().sprite.name);
        // The hint is expected to be the type 15 shape with its top-left at box column 3, row 0.
        Assert.Equal(Place(15, 3, 0).x, hint.transform.position.x, 3);
        Assert.Equal(Place(15, 3, 0).y, hint.transform.position.y, 3);
        Assert.Equal("btn_hint_2", Find<Image>("HintButton").sprite.name);
        Assert.False(GameManager.Instance.IsShowMovieAdDialog);
        // Opening the dialog again and closing it must remove the dialog object and clear its
        // flag, so touches reach the puzzle again.
        Run("click HintButton", "click CloseButton");
        Assert.Null(GameObject.Find("MovieAd(Clone)"));
        Assert.False(GameManager.Instance.IsShowMovieAdDialog);
    }

    [Fact]
    public void RetryReloadsTheStage()
    {
        OpenStage(1, 1);
        // Placing one block first makes the reload visible: the box is empty again and every block
        // is back on the field.
        Drag(8, 0, 0);
        Run("click RetryButton", "wait 1.5");
        Assert.Equal("game", Engine.SceneName);
        Assert.Equal(0, Filled);
        Assert.All(Blocks, b => Assert.Equal(BlockObject.Status.Field, b.currentStatus));
    }

    [Fact]
    public void BackReturnsToTheStageListUnlessCleared()
    {
        StageSelectManager.LevelNumber = 1;
        OpenStage(1, 1);
        // While the stage counts as cleared, Back is ignored. Once the flag is false, it fades to
        // stage select within 1.2 s.
        GameManager.Instance.IsClear = true;
        Run("click BackButton", "wait 1.2");
        Assert.Equal("game", Engine.SceneName);
        GameManager.Instance.IsClear = false;
        Run("click BackButton", "wait 1.2");
        Assert.Equal("StageSelect", Engine.SceneName);
    }

    [Fact]
    public void ResultShowsTheStageAndNextOpensTheNextStageOnceTheBannerLoads()
    {
        OpenResult(1, 3);
        // Next stays disabled until the banner has loaded, about 0.1 s in.
        Assert.False(Find<Button>("NextButton").interactable);
        Assert.Equal("STAGE 3", Find<Text>("StageNumberText").text);
        Assert.Equal("se_clear", Se.clip.name);
        Run("wait 0.1");
        Assert.True(Find<Button>("NextButton").interactable);
        Run("click NextButton", "wait 1");
        Assert.Equal("game", Engine.SceneName);
        // Next opens the stage after the cleared one: 3 + 1 = 4.
        Assert.Equal(4, GameManager.StageNumber);
    }

    [Fact]
    public void ReviewDialogYesSavesTheNextLevelsReleaseAndOpensTheStoreNoCloses()
    {
        // Clearing stage 5 of level 3 shows the review popup. Yes releases Super, the level after
        // Hard, and opens the store.
        OpenResult(3, 5);
        Assert.True(Find<Image>("base_popup").enabled);
        Run("click ReleaseYesButton");
        Assert.Equal(1, PlayerPrefs.GetInt(GlobalParams.SUPER_RELEASE_KEY));
        Assert.Contains("[OpenURL] http://play.google.com/store/apps/details", Log);
        Assert.False(Find<Image>("base_popup").enabled);
        // For level 4, No closes the popup and leaves Special unreleased at 0.
        OpenResult(4, 5);
        Run("click ReleaseNoButton");
        Assert.False(Find<Text>("popup_text2").enabled);
        Assert.Equal(0, PlayerPrefs.GetInt(GlobalParams.SPECIAL_RELEASE_KEY));
    }

    [Fact]
    public void ShareSendsTheStageAndTheCapturedScreen()
    {
        OpenStage(1, 1);
        Clear(1, 1);
        Run("wait 1", "down 10 10", "up 10 10", "wait 1", "click ShareButton");
        // The logged share has the stage's text and a captured image of at least one byte.
        Assert.Matches(@"\[Share\] 1すてーじクリア！.* \(image [1-9]\d* bytes\)", Log);
        // These four bytes begin the PNG file signature, so the capture encodes as PNG.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, ResultManager.ScreenShot.EncodeToPNG().Take(4));
    }

    [Fact]
    public void AdsShowOneBannerAtATimeReloadInterstitialsAndForwardPause()
    {
        for (int i = 1; i <= 3; i++) PlayerPrefs.SetInt("LEVEL_1_" + i + "_KEY", 1);
        Start("Splash");
        Run("wait 2");
        // At launch the old banner must be destroyed before the bottom banner loads. IndexOf is -1
        // if the destroy is missing, which falls outside the range.
        Assert.InRange(Log.IndexOf("[IronSource] destroyBanner"), 0, Log.IndexOf("[IronSource] loadBanner BANNER BOTTOM"));
        // Closing an interstitial is expected to load the next one at once.
        Assert.Contains("InterstitialAdClosedEvent\n[IronSource] loadInterstitial", Log);
        OpenResult(1, 1);
        Run("wait 0.1", "pause");
        // The result screen shows a rectangle banner, and pausing the app is passed on to the ad
        // SDK.
        Assert.Contains("[IronSource] loadBanner RECTANGLE BOTTOM", Log);
        Assert.Contains("[IronSource] onApplicationPause True", Log);
    }

    [Fact]
    public void FadeLoadsTheSceneBetweenFadingOutAndInAndIgnoresACallMeanwhile()
    {
        Start("Title");
        FadeManager.Instance.LoadScene("Difficult", 0.4f);
        // This second call comes while the first fade runs and is expected to be dropped.
        FadeManager.Instance.LoadScene("StageSelect", 0.4f);
        Run("wait 0.2");
        Assert.Equal("Title", Engine.SceneName);
        // After 0.2 s of a 0.4 s fade out, alpha should be near 0.2 / 0.4 = 0.5.
        Assert.InRange(FadeManager.Instance.alpha, 0.4f, 0.6f);
        Run("wait 0.3");
        Assert.Equal("Difficult", Engine.SceneName);
        Run("wait 0.5");
        Assert.Equal(0f, FadeManager.Instance.alpha);
        // The fade in is done and the scene is still Difficult, so the StageSelect call never ran.
        Assert.Equal("Difficult", Engine.SceneName);
    }

    [Fact]
    public void SoundPlaysBgmAndEffectsWithVolumeAndMute()
    {
        Start("Title");
        Run("click StartButton");
        Assert.Equal(0.8f, Bgm.volume);
        Assert.Equal("se_button", Se.clip.name);
        Assert.True(Se.isPlaying);
        // The volume fields should reach both sources within 0.1 s, while StopBgm stops the music
        // at once.
        SoundManager.Instance.volume.bgm = 0.2f;
        SoundManager.Instance.volume.mute = true;
        Run("wait 0.1");
        Assert.Equal(0.2f, Bgm.volume);
        Assert.True(Bgm.mute && Se.mute);
        SoundManager.Instance.StopBgm();
        Assert.False(Bgm.isPlaying);
    }

    [Fact]
    public void GodTouchesDemoDragsAndPutsBackAndStandsAsideForALongPress()
    {
        Start("GodTouchesDemo");
        var move = GameObject.Find("Move").transform;
        var drag = GameObject.Find("LongPressDrag").transform;
        var (home, dragHome) = (move.position, drag.position);
        // The Move object follows the pointer, so it projects onto the pointer's screen point and
        // goes home on release.
        Run("down 100 100", "move 200 300");
        Assert.Equal(new Vector2(200, 300), (Vector2)Camera.main.WorldToScreenPoint(move.position));
        Run("up 200 300");
        Assert.Equal(home, move.position);
        // Holding for 0.6 s counts as a long press. The drag object then moves by the pointer's
        // offset (50, 20) while Move stays where the press put it.
        Run("down 100 100", "wait 0.6", "move 150 120");
        Assert.True(drag.GetComponent<ClickLongPressDrag>().IsRunning);
        Assert.Equal(dragHome + new Vector3(50, 20), drag.position);
        Assert.Equal(new Vector3(100, 100), move.position);
        Run("up 150 120");
        Assert.False(drag.GetComponent<ClickLongPressDrag>().IsRunning);
    }
}
