/*
 * Runs the stage-clear screen. Start stops the BGM, plays the clear sound, shows the cleared stage
 * number, requests ads, may show a one-time review popup, and keeps the Next button locked for
 * five seconds through the static CanNextButtonTouch property. The first Next click advances
 * GameManager.StageNumber and fades to the next stage, or past the level's last stage to the
 * difficulty screen. The popup's Yes and No handlers hide it; Yes also stores a flag under the
 * next level's release key and opens the store.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

/// <summary>
/// リザルトシーンを管理するクラス
/// </summary>
public class ResultManager : MonoBehaviour
{
    /// <summary>
    /// ゲームクリア画面でNEXTボタンが押せるかどうかを管理
    /// </summary>
    public static BoolReactiveProperty CanNextButtonTouch = new BoolReactiveProperty(false);

    /// <summary>
    /// 現在クリアしたstageを 格納
    /// </summary>
    public static int CurrentStage = 0;
    /// <summary>
    /// Start reads GlobalParams.BaseStageNum[CurrentLevel - 1], so this must be at least 1 by the
    /// time the scene starts.
    /// </summary>
    public static int CurrentLevel = 0;

    /// <summary>
    /// 結果画面のスクショが入ります。
    /// </summary>
    public static Texture2D ScreenShot = null;

    #region SerializeField

    [SerializeField]
    private Button nextButton;
    public Camera mainCamera;
    [SerializeField]
    private CanvasScaler canvasScaler;

    [SerializeField]
    private ParticleSystem particle;

    #endregion

    /// <summary>
    /// Runs before Start, so the camera size and canvas matching are changed before anything is
    /// laid out. On other devices the scene's own settings stay.
    /// </summary>
    private void Awake()
    {
        // もしiPhone Xなら、これやれ
        if (!GlobalParams.IsIphoneX())
        {
            return;
        }

        // Canvasの引き伸ばしを解除
        mainCamera.orthographicSize = 6.0f;
        canvasScaler.matchWidthOrHeight = 0.0f;
    }
    // Use this for initialization
    void Start()
    {
        GameObject.Find("rank_image").GetComponent<Image>().enabled = false;
        GameObject.Find("stagerankText").GetComponent<Text>().enabled = false;
        GameObject.Find("rank_kurai_image").GetComponent<Image>().enabled = false;

        SingletonMonoBehaviour<SoundManager>.Instance.StopBgm();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.CLEAR_SE_KEY);

        // The shown number adds the level's base offset to the stage within the level. For
        // example, CurrentStage 3 on level 2 shows 3 + BaseStageNum[1].
        GameObject.Find("StageNumberText").GetComponent<Text>().text =
        "STAGE " + (CurrentStage + GlobalParams.BaseStageNum[CurrentLevel - 1]);
        SingletonMonoBehaviour<AdManager>.Instance.ShowInterstitial();

        ReviewDialog();

        // The rank text is filled even though its widgets were just hidden. GameObject.Find still
        // reaches them because only the components were disabled, not the GameObjects.
        GameObject.Find("stagerankText").GetComponent<Text>().text = PlayerPrefs.GetInt("Rank", 0).ToString();

        particle.Play();

        // 5秒だけ次へボタンをクリックさせないようにする
        CanNextButtonTouch.TakeUntilDestroy(this).Subscribe(value =>
        {
            nextButton.interactable = value;
        });
        nextButton.interactable = false;
        // CanNextButtonTouch is static, so it may still be true from an earlier clear screen.
        // Resetting it here keeps the button locked until the timer below fires.
        CanNextButtonTouch.Value = false;
        // After 5 seconds the property turns true, and the subscription above makes the button
        // interactable. TakeUntilDestroy drops the timer if the scene is left first.
        Observable.Timer(TimeSpan.FromSeconds(5)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            CanNextButtonTouch.Value = true;
        });
        SingletonMonoBehaviour<AdManager>.Instance.ShowRectangle();
        // Take(1) handles only the first click, so a double tap cannot advance the stage twice or
        // start two scene loads.
        nextButton.OnClickAsObservable().Take(1).TakeUntilDestroy(this).Subscribe(_ =>
        {
            nextButton.interactable = true;
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(GlobalParams.BGM_GAME_KEY);
            SingletonMonoBehaviour<AdManager>.Instance.Show50Banner();

            // Pre-increments the shared stage number. For example, after stage 20 with MaxStage
            // 20, StageNumber becomes 21 > 20 and the difficulty screen loads; otherwise the game
            // scene reloads with the next stage.
            if (++GameManager.StageNumber > StageSelectManager.MaxStage)
            {
                // 次のステージが無い場合は難易度を選択する画面に遷移する
                SingletonMonoBehaviour<SoundManager>.Instance.volume.bgm = 0.8f;
                FadeManager.Instance.LoadScene("Difficult", 0.4f);
            }
            else
            {
                FadeManager.Instance.LoadScene("game", 0.4f);
            }
        });
    }

    /// <summary>
    /// Shows the popup at most once per level, and only for levels 3 to 5 and stages 5 and up. It
    /// never shows when IsCamouflage is set. The flag is saved before showing, so the popup will
    /// not come back for that level.
    /// </summary>
    private void ReviewDialog()
    {
        // レビューダイアログを表示
        string level_key = ConvertLevelDialogToString(CurrentLevel);
        if (GlobalParams.IsCamouflage ||
            CurrentLevel <= 2 ||
            CurrentLevel >= 6 ||
            CurrentStage <= 4) {
            return;
        }

        //// 既に表示しているのでスキップ
        if (PlayerPrefs.GetInt(level_key, 0) >= 1)
        {
            return;
        }
        // 表示していない場合は表示 表示済みに
        PlayerPrefs.SetInt(level_key, 1);
        PlayerPrefs.Save();
        ShowDialog(true);
    }

    public void YesButtonTouched()
    {
        ShowDialog(false);
        // Writes 1 under the next level's release key, e.g. SUPER_RELEASE_KEY when CurrentLevel is
        // 3. Save commits it before the app leaves for the store.
        PlayerPrefs.SetInt(ConvertLevelReleaseToString(CurrentLevel + 1), 1);
        PlayerPrefs.Save();
        Utility.TransitionAppStore();
    }
    public void NoButtonTouched()
    {
        ShowDialog(false);
    }

    /// <summary>
    /// Hides the popup by switching each part's Image, Text and Button components instead of
    /// deactivating GameObjects, so GameObject.Find can still locate them later.
    /// </summary>
    private void ShowDialog(bool isShow)
    {
        GameObject.Find("base_popup").GetComponent<Image>().enabled = isShow;
        GameObject.Find("img_popup").GetComponent<Image>().enabled = isShow;
        GameObject.Find("img_popup_star").GetComponent<Image>().enabled = isShow;
        GameObject.Find("popup_text1").GetComponent<Text>().enabled = isShow;
        GameObject.Find("popup_text2").GetComponent<Text>().enabled = isShow;
        GameObject.Find("ReleaseNoButton").GetComponent<Image>().enabled = isShow;
        GameObject.Find("ReleaseNoButton").GetComponent<Button>().enabled = isShow;
        GameObject.Find("ReleaseYesButton").GetComponent<Image>().enabled = isShow;
        GameObject.Find("ReleaseYesButton").GetComponent<Button>().enabled = isShow;
    }

    /// <summary>
    /// Maps levels 3–6 to their one-time review flags; any other level gets an empty key.
    /// </summary>
    private string ConvertLevelDialogToString(int level)
    {
        switch (level)
        {
            case 3:
                return GlobalParams.HARD_DIALOG_KEY;
            case 4:
                return GlobalParams.SUPER_DIALOG_KEY;
            case 5:
                return GlobalParams.SPECIAL_DIALOG_KEY;
            case 6:
                return GlobalParams.GOD_DIALOG_KEY;
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Release keys are looked up one level ahead (4–7), since the caller passes CurrentLevel + 1.
    /// </summary>
    private string ConvertLevelReleaseToString(int level)
    {
        switch (level)
        {
            case 4:
                return GlobalParams.SUPER_RELEASE_KEY;
            case 5:
                return GlobalParams.SPECIAL_RELEASE_KEY;
            case 6:
                return GlobalParams.GOD_RELEASE_KEY;
            case 7:
                return GlobalParams.ULTIMATE_RELEASE_KEY;
            default:
                return string.Empty;
        }
    }
}
