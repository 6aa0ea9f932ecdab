/*
 * Builds the stage-select screen for the difficulty in LevelNumber. Start resets MaxStage, reads
 * this level's rows from GlobalParams.StageDatas with their saved star counts, and creates one
 * StageButton per stage. Buttons go in pages of 20, placed 640 units apart under baseObject, and
 * the screen then jumps to the first page holding an unstarred stage. NextButton and
 * PreviousButton slide baseObject one page in a 0.3 s tween and ignore input via isScroll until
 * ScrollComplete. PageUpdate and SelectButtonHide find buttons by their "buttonN" names to show
 * the current page at scale 2.4 and collapse the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class StageSelectManager : MonoBehaviour {

    /// <summary>
    /// 1-based difficulty. It is compared with the CSV's level column and used as
    /// BaseStageNum[LevelNumber - 1].
    /// </summary>
    public static int LevelNumber = 0;
    public GameObject baseObject;

    private int maxPage = 1;
    /// <summary>
    /// Static stage count for the current level. StageDataRead fills it, and ResultManager reads it
    /// to decide when the level is finished.
    /// </summary>
    public static int MaxStage = 0;
    private int currentPage = 1;
    private List<int> stars = new List<int>();

    public GameObject StageButton;

    /// <summary>
    /// True while a page tween runs. NextButton and PreviousButton return early until
    /// ScrollComplete clears it.
    /// </summary>
    private bool isScroll = false;
    private Text stageNumberText;
    [SerializeField]
    private CanvasScaler canvasScaler;

    public Camera mainCamera;
    void Awake()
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
    void Start () {
        // Reset because the field is static: StageDataRead only increments it, so without this the
        // count would pile up on every visit.
        MaxStage = 0;
        // The page text is found before the stage buttons, whose labels share its name.
        stageNumberText = GameObject.Find("StageNumberText").GetComponent<Text>();
        StageDataRead();
        // Twenty stages per page, rounded up. 45 stages give 44/20+1 = 3 pages, 40 give 2, and 0
        // give 1, since -1/20 truncates to 0.
        maxPage = (MaxStage - 1) / 20 + 1;

        // Unlocks up to three stages past the highest stage with any stars, even if earlier stages
        // have gaps. With stars on stages 1, 2 and 5, this gives 5 + 3 = 8, so stages 1–8 open.
        int prevLockStageNumber = 0;
        for (int i = 0; i < MaxStage; i++)
        {
            if (stars[i] > 0)
            {
                prevLockStageNumber = i + 1;
            }
        }
        prevLockStageNumber += 3;

        // Becomes the first page holding a stage with 0 stars, or page 1 if every stage has stars.
        int jumpPage = -1;
        
        for (int i = 0; i < maxPage; i++)
        {
            //インスタンス化数
            int instantiateNum = MaxStage - i * 20 < 20 ? MaxStage - i * 20 : 20;
            // Full pages get 20 buttons and the last page gets the remainder: 45 stages give 20,
            // 20 and 5.
            for (int j = 0; j < instantiateNum; j++)
            {
                // それぞれの位置を定義
                float[] posX = { -1446.0f, -1290.0f, -1137.0f, -986.0f};
                float[] posY = { 287.0f, 139.0f, -12.0f, -163.0f ,-313.0f};
                // A 4-column by 5-row grid, shifted 640 per page. For example, j = 6 falls in
                // column 2 and row 1, at (-1137 + i*640, 139).
                Vector3 imagePosition = new Vector3(posX[j % 4] + i * 640, posY[j / 4]);
                GameObject obj = Instantiate(StageButton, imagePosition, Quaternion.identity, baseObject.transform);
                obj.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
                // Instantiate with a parent treats the position as world space, so the grid
                // position is applied again as a local one.
                obj.transform.localPosition = imagePosition;
                int stageNumber = i * 20 + j;

                // GlobalParams.isDebug unlocks every stage.
                bool isStageRelease = stageNumber < prevLockStageNumber || GlobalParams.isDebug;

                obj.GetComponent<StageButton>().Init(stars[stageNumber], stageNumber+1, isStageRelease);
                // This "buttonN" name is the only way PageUpdate and SelectButtonHide find each
                // tile.
                obj.name = "button" + (stageNumber+1);
                if (jumpPage == -1 && stars[stageNumber] == 0)
                {
                    jumpPage = i + 1;
                }
            }
        }
        if (jumpPage == -1)
        {
            jumpPage = 1;
        }
        // This extra button stays at zero scale and alpha, locked with stage 0. It keeps its clone
        // name rather than a "buttonN" name, so the paging code never touches it.
        GameObject stageButtonPrefab = Resources.Load("Prefabs/StageButton") as GameObject;
        GameObject hiddenButton = Instantiate(stageButtonPrefab, baseObject.transform);
        hiddenButton.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        hiddenButton.GetComponent<Transform>().localScale = new Vector3(0, 0);
        hiddenButton.GetComponent<StageButton>().Init(0 , 0,false);
        PageUpdate();
        SelectButtonHide();

        // Moves straight to the page with no tween, so isScroll is not involved.
        JumpPage(jumpPage);
        // With a single page, the next arrow and the page text are only made transparent.
        // NextButton already returns early because currentPage equals maxPage.
        if (maxPage == 1)
        {
            GameObject.Find("StageNextButton").GetComponent<CanvasRenderer>().SetAlpha(0.0f);
            stageNumberText.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        }

    }
    /// <summary>
    /// ステージ数の登録
    /// </summary>
    private void StageDataRead()
    {
        foreach (var stageData in GlobalParams.StageDatas)
        {
            // Skips rows with at most one cell and the header row whose first cell is "Stage".
            // Other rows must hold integers in both columns, or int.Parse throws.
            if (stageData.Length <= 1) continue;
            if (stageData[0] == "Stage") continue;
            int level = int.Parse(stageData[0]);
            if (level != LevelNumber) continue;
            int stageNumber = int.Parse(stageData[1]);

            // ここでステージをプレイヤーズプレフスから読み込む
            stars.Add(PlayerPrefs.GetInt("LEVEL_" + level + "_" + stageNumber + "_KEY", 0));
            MaxStage++;
        }
    }

    /// <summary>
    /// 矢印Nextボタンをクリックしたとき
    /// </summary>
    public void NextButton()
    {
        if (currentPage >= maxPage || isScroll)
        {
            return;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        Transform tr = this.baseObject.GetComponent<Transform>();
        // The incoming page is scaled up by PageUpdate right away so it is visible while sliding.
        // The page left behind is only collapsed when the tween calls ScrollComplete.
        tr.DOLocalMoveX(tr.localPosition.x - 640.0f, 0.3f).OnComplete(ScrollComplete);
        isScroll = true;
        this.currentPage++;
        PageUpdate();
        GameObject.Find("StageBackButton").GetComponent<CanvasRenderer>().SetAlpha(1.0f);
        if (currentPage >= maxPage)
        {
            GameObject.Find("StageNextButton").GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        }
    }

    /// <summary>
    /// 矢印Backボタンをクリックしたとき
    /// </summary>
    public void PreviousButton()
    {
        if (currentPage <= 1 || isScroll)
        {
            return;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        Transform tr = this.baseObject.GetComponent<Transform>();
        tr.DOLocalMoveX(tr.localPosition.x + 640.0f, 0.3f).OnComplete(ScrollComplete);
        isScroll = true;
        this.currentPage--;
        PageUpdate();
        GameObject.Find("StageNextButton").GetComponent<CanvasRenderer>().SetAlpha(1.0f);
        if (currentPage <= 1)
        {
            GameObject.Find("StageBackButton").GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        }
    }

    /// <summary>
    /// 指定ページへと移動
    /// </summary>
    /// <param name="page">指定ページ</param>
   private void JumpPage(int page)
   {
        Transform tr = this.baseObject.GetComponent<Transform>();
        // Shifts by whole pages from the current one. Going from page 1 to page 3 moves x by
        // -1280.
        tr.localPosition = new Vector3(tr.localPosition.x - 640.0f * (page-currentPage), tr.localPosition.y);
        this.currentPage = page;

        PageUpdate();
        if (currentPage >= maxPage)
        {
            GameObject.Find("StageNextButton").GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        }
        if (currentPage <= 1)
        {
            GameObject.Find("StageBackButton").GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        }
    }

    /// <summary>
    /// スクロールが完了したら呼ぶ処理
    /// </summary>
    private void ScrollComplete()
    {
        isScroll = false;
        SelectButtonHide();
    }

    /// <summary>
    /// 選択ボタンをとじる関数
    /// </summary>
    private void SelectButtonHide()
    {
        // ページ内に無い閉じる
        for (int i = 1; i <= MaxStage; i++)
        {
            // Keeps the current page's range. Page 2 keeps button21–button40 and collapses all
            // others.
            if (i > (currentPage - 1) * 20 && i <= currentPage * 20)
            {
                continue;
            }
            var nextObjName = "button" + i;
            GameObject nextObj = GameObject.Find(nextObjName);
            // A missing name returns null, which the check skips.
            if (nextObj)
            {
                nextObj.GetComponent<Transform>().localScale = new Vector3(0, 0);
            }
        }

    }

    /// <summary>
    /// 数字を更新する処理
    /// </summary>
    private void PageUpdate()
    {
        // Shows the page counter, e.g. "2 / 3".
        stageNumberText.text = currentPage + " / " + maxPage;
        for (int i = 1; i <= 20; i++)
        {
            // Page 2 looks up button21 to button40. Names past the last stage on a short final
            // page are not found and are skipped.
            var nextObjName = "button" + ((currentPage - 1) * 20 + i);
            GameObject nextObj = GameObject.Find(nextObjName);
            if (nextObj)
            {
                nextObj.GetComponent<Transform>().localScale = new Vector3(2.4f, 2.4f);
            }
        }
        
    }
}
