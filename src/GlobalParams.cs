/*
 * Holds static helpers and shared state for the whole game: aspect-ratio checks for picking a
 * screen layout, PlayerPrefs and sound key strings, and counters and stage data that any class can
 * read or change.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalParams : MonoBehaviour
{
    public static bool IsIphoneX() {
        // Width divided by height; in landscape the ratio is above 1, so IsIPad returns true
        // there.
        float r = ((float)Screen.width) / ((float)Screen.height);
        // 1125 by 2436 gives about 0.462, so true; 750 by 1334 gives about 0.562, so false.
        return r <= 0.47;
    }

    public static bool IsIPad() {
        float r = ((float)Screen.width) / ((float)Screen.height);
        // 1536 by 2048 gives 0.75, so true. Ratios between 0.47 and 0.7 make both checks false.
        return r >= 0.7;
    }

   public static string BGM_GAME_KEY = "bgm_game";
   public static string BUTTON_SE_KEY = "se_button";
   public static string PUT_SE_KEY = "se_put";
   public static string STAR_SE_KEY = "se_star";
   public static string CLEAR_SE_KEY = "se_clear";
   public static int TotalGetStars = 0;
   public static bool IsCamouflage = false;
   public static bool isRanking = false;
   /// <summary>
   /// Seven entries, all zero until other code fills them.
   /// </summary>
   public static int[] BaseStageNum = new int[7];
   public static List<string[]> StageDatas = new List<string[]>();

   // debugmode
   public static bool isDebug = false;
   public static string SUPER_RELEASE_KEY = "SUPER_RELEASE_KEY";
   public static string SPECIAL_RELEASE_KEY = "SPECIAL_RELEASE_KEY";
   public static string GOD_RELEASE_KEY = "GOD_RELEASE_KEY";
   public static string ULTIMATE_RELEASE_KEY = "ULTIMATE_RELEASE_KEY";
   public static string HARD_DIALOG_KEY = "HARD_DIALOG_KEY";
   public static string SUPER_DIALOG_KEY = "SUPER_DIALOG_KEY";
   public static string SPECIAL_DIALOG_KEY = "SPECIAL_DIALOG_KEY";
   public static string GOD_DIALOG_KEY = "GOD_DIALOG_KEY";


}
