/*
 * Drives one stage tile on the stage-select grid. StageSelectManager calls Init with the saved
 * star count, the 1-based stage number within the level and the unlock state. Init toggles the
 * lock images, lights up to three stars and writes the two-digit label. Clicks, selection and
 * release do nothing while the tile is locked. On an unlocked tile, a click stores the stage and
 * level in GameManager and fades to the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// ステージ選択のボタンを管理
/// </summary>
public class StageButton : MonoBehaviour, ISelectHandler, IPointerUpHandler
{
    /// <summary>ステージのNo.</summary>
    public int StageNumber = 1;
    /// <summary>星の数</summary>
    public int Star = 0;
    /// <summary>ステージが解放されているかどうか</summary>
    public bool IsStageRelease = false;

    /// <summary>
    /// クリックしたとき
    /// </summary>
    public void OnClick()
    {
        if (!IsStageRelease)
        {
            return;
        }
        // These static fields are the only hand-off to the game scene, so they are set before the
        // load starts.
        GameManager.StageNumber = this.StageNumber;
        GameManager.StageLevel = StageSelectManager.LevelNumber;
        FadeManager.Instance.LoadScene("game", 0.5f);
    }
    
    /// <summary>
    /// ボタンを初期化する
    /// </summary>
    /// <param name="star">星取得数</param>
    /// <param name="stageNumber">ステージ数</param>
    /// <param name="isRelease">解放状態</param>
    public void Init(int star, int stageNumber,bool isRelease=false)
    {
        this.Star = star;
        this.StageNumber = stageNumber;
        this.IsStageRelease = isRelease;

        // 解放状態に応じて鍵の表示を切り替え
        if (isRelease)
        {
            transform.Find("LockImage").GetComponent<Image>().enabled = false;
            transform.Find("IconLockImage").GetComponent<Image>().enabled = false;
        }
        else
        {
            transform.Find("LockImage").GetComponent<Image>().enabled = true;
            transform.Find("IconLockImage").GetComponent<Image>().enabled = true;
        }
        Image star1 = transform.Find("Star1").GetComponent<Image>();
        Image star2 = transform.Find("Star2").GetComponent<Image>();
        Image star3 = transform.Find("Star3").GetComponent<Image>();

        Texture2D texture2DOff = Resources.Load("Textures/StageSelect/icon_star_off") as Texture2D;
        Texture2D texture2DOn = Resources.Load("Textures/StageSelect/icon_star_on") as Texture2D;

        // New sprites are built from the loaded textures on every Init call, with the pivot at the
        // bottom-left corner.
        Sprite spriteOff = Sprite.Create(texture2DOff, new Rect(0, 0, texture2DOff.width, texture2DOff.height), Vector2.zero);
        Sprite spriteOn = Sprite.Create(texture2DOn, new Rect(0, 0, texture2DOn.width, texture2DOn.height), Vector2.zero);


        // Stars fill in order. A count of 2 lights Star1 and Star2 and leaves Star3 off; 0 or less
        // leaves all three off.
        star1.sprite = star >= 1 ? spriteOn : spriteOff;
        star2.sprite = star >= 2 ? spriteOn : spriteOff;
        star3.sprite = star >= 3 ? spriteOn : spriteOff;
        // Adds the level's base offset and pads to two digits. With a base of 20, stage 5 shows
        // "25"; with a base of 0 it shows "05". LevelNumber must be at least 1 here.
        transform.Find("StageNumberText").GetComponent<Text>().text = (stageNumber+GlobalParams.BaseStageNum[StageSelectManager.LevelNumber - 1]).ToString("00");
    }

    /// <summary>
    /// ボタンを押して離していない時に押されたフラグを立てる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSelect(BaseEventData eventData)
    {
        if (!IsStageRelease)
        {
            return;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        // Grows to 2.6 while pressed; release returns it to 2.4, the resting scale PageUpdate
        // gives visible tiles.
        this.transform.DOScale(new Vector3(2.6f,2.6f), 0.025f);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsStageRelease)
        {
            return;
        }
        transform.DOScale(new Vector3(2.4f, 2.4f), 0.05f);
    }
}
