/*
 * Boots the app from the splash scene. Awake fixes the frame rate at 60, switches canvas matching
 * to width on iPhone X and schedules two local notifications. Start applies the saved mute flag,
 * keeps this object across scene loads, initialises ads and starts two download coroutines.
 * GetText loads the stage CSV and GetJson the ad-flag JSON, each falling back to a bundled
 * Resources file. The isFinishCsvRead and isFinishJsonRead flags hold back the title scene until
 * both are read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// SplashSceneを管理するクラス。
/// </summary>
public class SplashManager : MonoBehaviour
{
    [SerializeField]
    private CanvasScaler canvasScaler;

    private bool isFinishCsvRead;
    private bool isFinishJsonRead;
    void Awake()
    {
        // FPSの固定　これ数値かえるとゲーム速さ変わんのやめてー
        Application.targetFrameRate = 60;

        // 画面サイズ変更 
        if (GlobalParams.IsIphoneX())
        {
            canvasScaler.matchWidthOrHeight = 0.0f;
        }

        // 通知の設定
        UniLocalNotification.Initialize();
        // Delays are in seconds: 86400 is one day and 259200 is three days from now.
        UniLocalNotification.Register(86400, "スッキリ", "ちょっと息抜きしてスッキリしない？");
        UniLocalNotification.Register(259200, "スッキリ", "最近かまってくれないね？一緒にスッキリしよっ！");
       
    }
    private void Start()
    {
        // 設定されているボリュームを設定する
        SingletonMonoBehaviour<SoundManager>.Instance.volume.mute = SingletonMonoBehaviour<PrefsManager>.Instance.GetSoundMute();

        // シーンが切り替わってもこのオブジェクトを破棄しない様にする
        DontDestroyOnLoad(this);

        // 広告SDKの初期化
        SingletonMonoBehaviour<AdManager>.Instance.Init();

        // Both downloads run at once. Whichever finishes second sees both flags true and starts
        // TitleScene, so the title loads once, after both data sets are in.
        StartCoroutine("GetText");
        StartCoroutine("GetJson");
    }
    /// <summary>
    /// A network error or a reply other than 200 falls back to the bundled CSV.
    /// </summary>
    IEnumerator GetText()
    {
        string uri = "https://www.elverex.example/apps/sukkiri_android/stagedata.csv";
        var request = UnityWebRequest.Get(uri);
        yield return request.Send();

        // エラーが起こったときの処理
        if (request.isNetworkError || request.responseCode != 200)
        {
            Debug.Log(request.error);
            TextAsset csvFile = Resources.Load("csv/stagedata") as TextAsset;
            Utility.CsvRead(csvFile.text);
        }
        // 通信正しく行われたときの処理
        else if (request.responseCode == 200)
        {
            Utility.CsvRead(request.downloadHandler.text);
        }
        // The response text was already passed to CsvRead, so the request can be disposed before
        // the finished flag is set.
        request.Dispose();
        isFinishCsvRead = true;
        if (isFinishCsvRead && isFinishJsonRead)
        {
            StartCoroutine("TitleScene");
        }
    }

    /// <summary>
    /// This coroutine never sets a finished flag itself. A network error, a 200 reply and any other
    /// reply all end in JsonRead, which sets isFinishJsonRead. Any new branch must also go through
    /// JsonRead, or the title scene is never started.
    /// </summary>
    IEnumerator GetJson()
    {
        string uri = "https://www.elverex.example/apps/sukkiri_android/sukkiri_ad.json";
        var request = UnityWebRequest.Get(uri);
        yield return request.Send();

        // エラーが起こったときの処理
        if (request.isNetworkError)
        {
            Debug.Log(request.error);
            TextAsset jsonFile = Resources.Load("json/ad") as TextAsset;
            Debug.Log("Json取得失敗");
            // The fallback reads the bundled default ad flags.
            JsonRead(jsonFile.text);
        }
        // 通信正しく行われたときの処理
        else if (request.responseCode == 200)
        {
            JsonRead(request.downloadHandler.text);
        }
        else
        {
            TextAsset jsonFile = Resources.Load("json/ad") as TextAsset;
            Debug.Log("Json取得失敗");
            JsonRead(jsonFile.text);
        }
        request.Dispose();

    }

    private void JsonRead(string json)
    {
        // The explicit bool casts expect JSON booleans under "camouflage" and "ranking". If
        // anything here throws, the flag below is never set.
        JsonData data = JsonMapper.ToObject(json);//JSONテキストをデシリアライズ(オブジェクト化)

        GlobalParams.IsCamouflage = (bool)data["camouflage"];
        GlobalParams.isRanking = (bool)data["ranking"];
        GlobalParams.IsCamouflage = false;
        GlobalParams.isRanking = false;

        isFinishJsonRead = true;
        if (isFinishCsvRead && isFinishJsonRead)
        {
            StartCoroutine("TitleScene");
        }
    }

    IEnumerator TitleScene()
    {
        // Waits 0.7 s on the splash, then fades to Title over 0.4 s.
        yield return new WaitForSeconds(0.7f);
        FadeManager.Instance.LoadScene("Title", 0.4f);
    }
    private void OnApplicationPause(bool isPause)
    {
    }
}
