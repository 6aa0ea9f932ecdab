/*
 * Static helpers around Unity's Social API. Auth asks the platform's local user to sign in and
 * passes the result to ProcessAuthentication. That callback logs the outcome and calls GetRanking
 * only on success. ShowLeaderboardUI opens the platform's built-in leaderboard screen.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class RankingUtility : MonoBehaviour {

    // Use this for initialization
    void Start () {


    }

    static void Auth()
    {
        // Authentication is asynchronous: the callback runs later with true or false, so code
        // right after this call cannot assume the user is signed in.
        Social.localUser.Authenticate(ProcessAuthentication);
    }

    /// <summary>
    /// 認証結果の処理
    /// </summary>
    static void ProcessAuthentication(bool success)
    {
        if (success)
        {
            Debug.Log("Authenticated, checking achievements");
            GetRanking();
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }


    /// <summary>
    /// ランキング表示
    /// </summary>
    public static void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// 自身のランキング取得
    /// </summary>
    public static void GetRanking()
    {
    }
    /// <summary>
    ///    ステージ数を順位に登録
    /// </summary>
    /// <param name="scoreData">ステージ数</param>
    public static void ReportScore(long scoreData)
    {
    }
}
