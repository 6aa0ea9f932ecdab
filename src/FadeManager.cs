/*
 * Runs a timed scene change as one coroutine: alpha climbs linearly to 1 over interval seconds,
 * the scene loads while fully covered, then alpha falls back to 0 over the same interval.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// フェードしながらシーンを切り替えるクラス。alphaは暗幕の不透明度で、描画はレンダラがする。
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
    public float alpha = 0f;

    bool isFading = false;

    /// <summary>
    /// interval秒でフェードアウト、シーン読み込み、interval秒でフェードイン。フェード中の呼び出しは無視する
    /// </summary>
    public void LoadScene(string scene, float interval)
    {
        if (isFading) return;
        isFading = true;
        StartCoroutine(Fade(scene, interval));
    }

    IEnumerator Fade(string scene, float interval)
    {
        for (float time = 0f; time < interval; time += Time.deltaTime)
        {
            alpha = time / interval;
            yield return null;
        }
        // The loop stops short of 1 (with interval 0.5 and 0.1 s frames alpha ends at 0.8), so it
        // is set exactly here; an interval of 0 skips both loops and just loads.
        alpha = 1f;
        SceneManager.LoadScene(scene);
        for (float time = 0f; time < interval; time += Time.deltaTime)
        {
            alpha = 1f - time / interval;
            yield return null;
        }
        alpha = 0f;
        isFading = false;
    }
}
