/*
 * Difficulty-select screen. On Start it totals earned and possible stars per difficulty 1–7 from
 * GlobalParams.StageDatas and PlayerPrefs, writes them as earned/max text, and sums TotalGetStars.
 * It also greys out locked buttons for difficulties 4–7. ReleaseCheck either loads StageSelect
 * with the chosen level or shows a popup giving the missing stars, and the next mouse press hides
 * it. A static flag makes the BaseStageNum table build only once per run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DifficultManager : MonoBehaviour {
    [SerializeField] private CanvasScaler canvasScaler;
    [SerializeField] private Image superGrayScaleImage;
    [SerializeField] private Image specialGrayScaleImage;
    [SerializeField] private Image godGrayScaleImage;
    [SerializeField] private Image ultimateGrayScaleImage;

    /// <summary>
    /// Indexed by difficulty minus one.
    /// </summary>
    private readonly int[] stars = new int[7];
    private readonly int[] maxStars = new int[7];

    /// <summary>
    /// Static, so it survives reloads of this scene and keeps BaseStageNum from being added to
    /// twice.
    /// </summary>
    private static bool isStageCount = false;
    private bool isDialog = false;

    public Camera mainCamera;

    private void Awake() {
        if (!GlobalParams.IsIphoneX())
            return;
        // On screens matched by IsIphoneX, the camera size becomes 6 and the canvas scales by
        // width.
        mainCamera.orthographicSize = 6;
        canvasScaler.matchWidthOrHeight = 0;
    }

    private void Start() {
        StarCount();
        SetButtonGrayScaleImage();
    }

    private void Update() {
        // Any mouse press while the popup is showing closes it.
        if (!Input.GetMouseButtonDown(0) || !isDialog) return;
        GameObject.Find("base_popup").GetComponent<Image>().enabled = false;
        GameObject.Find("img_popup").GetComponent<Image>().enabled = false;
        GameObject.Find("img_popup_star").GetComponent<Image>().enabled = false;
        GameObject.Find("popup_text1").GetComponent<Text>().enabled = false;
        GameObject.Find("popup_text2").GetComponent<Text>().enabled = false;
        GameObject.Find("popup_text3").GetComponent<Text>().enabled = false;
        GameObject.Find("popup_text4").GetComponent<Text>().enabled = false;
        GameObject.Find("popup_text5").GetComponent<Text>().enabled = false;
        isDialog = false;
    }

    private void StarCount() {
        string[] objStarNames = {"EasyStarText", "NormalStarText", "HardStarText", "SuperStarText", "SpecialStarText", "GodStarText", "UltimateStarText"};

        foreach (var t in GlobalParams.StageDatas) {
            // Skips rows with at most one field and the header row whose first field is "Stage".
            if (t.Length <= 1) continue;
            if (t[0] == "Stage") continue;
            int big = int.Parse(t[0]);
            int small = int.Parse(t[1]);
            // Each stage adds its saved star count (default 0) and 3 to the maximum.
            stars[big - 1] += PlayerPrefs.GetInt("LEVEL_" + big + "_" + small + "_KEY", 0);
            maxStars[big - 1] += 3;

            if (big < 7 && !isStageCount) {
                // Counts stages of difficulty big into the slot one above its index; difficulty 7
                // is not counted.
                ++GlobalParams.BaseStageNum[big];
            }
        }

        if (!isStageCount) {
            for (int i = 1; i < 7; ++i) {
                // Prefix sum: if slot 0 holds 0 and difficulties 1 and 2 have 10 and 12 stages,
                // slots become 0, 10, 22, so each slot gives the stages before that difficulty.
                GlobalParams.BaseStageNum[i] += GlobalParams.BaseStageNum[i - 1];
            }
        }

        GlobalParams.TotalGetStars = 0;
        for (int i = 0; i < 7; ++i) {
            GameObject.Find(objStarNames[i]).GetComponent<Text>().text = stars[i] + "/" + maxStars[i];
            GlobalParams.TotalGetStars += stars[i];
        }
        isStageCount = true;
    }

    public void ReleaseCheck(int stage) {
        // Difficulties 1–3 are always open.
        if (stage <= 3) {
            StageSelectManager.LevelNumber = stage;
            SceneManager.LoadScene("StageSelect");
            return;
        }

        string releaseKey = string.Empty;
        string diffName = string.Empty;
        switch (stage) {
            case 4:
                releaseKey = GlobalParams.SUPER_RELEASE_KEY;
                diffName = "HARDで";
                break;
            case 5:
                releaseKey = GlobalParams.SPECIAL_RELEASE_KEY;
                diffName = "SUPERで";
                break;
            case 6:
                releaseKey = GlobalParams.GOD_RELEASE_KEY;
                diffName = "SPECIALで";
                break;
            case 7:
                releaseKey = GlobalParams.ULTIMATE_RELEASE_KEY;
                diffName = "GODで";
                break;
        }

        // Opens when the saved unlock flag is set, the previous difficulty (index stage-2) has at
        // least 30 stars, or debug is on; e.g. stage 5 checks stars[3].
        if (PlayerPrefs.GetInt(releaseKey, 0) >= 1 || stars[stage - 2] >= 30 || GlobalParams.isDebug) {
            StageSelectManager.LevelNumber = stage;
            SceneManager.LoadScene("StageSelect");
        }
        else {
            GameObject.Find("base_popup").GetComponent<Image>().enabled = true;
            GameObject.Find("img_popup").GetComponent<Image>().enabled = true;
            GameObject.Find("img_popup_star").GetComponent<Image>().enabled = true;
            GameObject.Find("popup_text1").GetComponent<Text>().enabled = true;
            GameObject.Find("popup_text2").GetComponent<Text>().enabled = true;
            GameObject.Find("popup_text3").GetComponent<Text>().enabled = true;
            GameObject.Find("popup_text4").GetComponent<Text>().enabled = true;
            GameObject.Find("popup_text5").GetComponent<Text>().enabled = true;
            GameObject.Find("popup_text1").GetComponent<Text>().text = diffName;
            // Shows the shortfall; 22 stars earned gives "8個".
            GameObject.Find("popup_text3").GetComponent<Text>().text = (30 - stars[stage - 2]) + "個";
            isDialog = true;
        }
    }

    private void SetButtonGrayScaleImage() {
        // Same rule as ReleaseCheck; stars[2] is the difficulty just below Super.
        bool isSuperRelease = PlayerPrefs.GetInt(GlobalParams.SUPER_RELEASE_KEY, 0) >= 1 || stars[2] >= 30;
        bool isSpecialRelease = PlayerPrefs.GetInt(GlobalParams.SPECIAL_RELEASE_KEY, 0) >= 1 || stars[3] >= 30;
        bool isGodRelease = PlayerPrefs.GetInt(GlobalParams.GOD_RELEASE_KEY, 0) >= 1 || stars[4] >= 30;
        bool isUltimateRelease = PlayerPrefs.GetInt(GlobalParams.ULTIMATE_RELEASE_KEY, 0) >= 1 || stars[5] >= 30;

        superGrayScaleImage.enabled = !isSuperRelease;
        specialGrayScaleImage.enabled = !isSpecialRelease;
        godGrayScaleImage.enabled = !isGodRelease;
        ultimateGrayScaleImage.enabled = !isUltimateRelease;
    }
}
