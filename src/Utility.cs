/*
 * Static helpers: per-scene sound setup, opening a store page in the browser, and splitting CSV
 * text into rows of fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class Utility : MonoBehaviour {
    public static void InitSceneSound() {
        // Mute is applied before BGM starts so playback follows the saved setting.
        SingletonMonoBehaviour<SoundManager>.Instance.volume.mute =
            SingletonMonoBehaviour<PrefsManager>.Instance.GetSoundMute();
        // ゲーム中BGMセット&再生
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(GlobalParams.BGM_GAME_KEY);
    }

    public static void TransitionAppStore() {
        Application.OpenURL("http://play.google.com/store/apps/details?id=com.telsaro.sukkiri");
    }

    /// <summary>
    /// Appends to GlobalParams.StageDatas, so each call adds its rows after any already loaded.
    /// </summary>
    public static void CsvRead(string csv) {
        StringReader sr = new StringReader(csv);

        while (sr.Peek() > -1) {
            string str = sr.ReadLine();
            // RemoveEmptyEntries drops empty fields: "a,,b" yields two fields and a blank line
            // yields an empty array.
            GlobalParams.StageDatas.Add(str.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public static List<string[]> CsvBlockRead(string csv) {
        StringReader sr = new StringReader(csv);
        List<string[]> buf = new List<string[]>();

        while (sr.Peek() > -1) {
            string str = sr.ReadLine();
            buf.Add(str.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries));
        }

        return buf;
    }
}
