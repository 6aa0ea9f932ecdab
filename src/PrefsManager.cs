/*
 * Saves the sound mute setting in PlayerPrefs as 1 or 0. A key that was never set reads as not
 * muted.
 */
using UnityEngine;

public class PrefsManager : SingletonMonoBehaviour<PrefsManager>
{
   public static string SOUND_MUTE_KEY = "SOUND_MUTE_KEY";

   public bool GetSoundMute() {
        return PlayerPrefs.GetInt (SOUND_MUTE_KEY, 0) == 1;
    }

    public void SetSoundMute(bool isMute) {
        PlayerPrefs.SetInt(SOUND_MUTE_KEY, isMute ? 1 : 0);
    }

}
