/*
 * Prepares the title scene. Awake changes camera and canvas scaling on iPhone X, applies the saved
 * mute setting and requests the 50 banner. Start requests an interstitial, hides the rank widgets
 * when ranking is off, starts the game BGM and fills the rank text from PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;

/// <summary>
/// タイトルシーンを管理するクラス。
/// </summary>
public class TitleManager : MonoBehaviour
{
    [SerializeField]
    private Camera mainCamera;
    [SerializeField]
    private CanvasScaler canvasScaler;

    void Awake()
    {
        // もしiPhone Xなら、これやれ
        if (GlobalParams.IsIphoneX())
        {
            // Canvasの引き伸ばしを解除
            mainCamera.orthographicSize = 6.0f;
            canvasScaler.matchWidthOrHeight = 0.0f;
        }

        // 設定されているボリュームを設定する
        SingletonMonoBehaviour<SoundManager>.Instance.volume.mute = SingletonMonoBehaviour<PrefsManager>.Instance.GetSoundMute();
        SingletonMonoBehaviour<AdManager>.Instance.Show50Banner();
    }
    // Use this for initialization
    void Start()
    {
        // 広告の表示
        SingletonMonoBehaviour<AdManager>.Instance.ShowInterstitial();
        if (!GlobalParams.isRanking) {
            GameObject.Find("rank_image").GetComponent<Image>().enabled = false;
            GameObject.Find("stagerankText").GetComponent<Text>().enabled = false;
            GameObject.Find("rank_kurai_image").GetComponent<Image>().enabled = false;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(GlobalParams.BGM_GAME_KEY);
        // Runs even when the widgets were hidden above. Find still reaches the Text because only
        // its component was disabled, not its GameObject.
        GameObject.Find("stagerankText").GetComponent<Text>().text = PlayerPrefs.GetInt("Rank",0).ToString();
    }
}
